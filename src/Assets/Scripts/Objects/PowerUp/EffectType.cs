/*
 * What a pitch power-up does to the player it hits: freezes them, or turns their jump, kick or speed
 * off, up or down.
 */
namespace Assets.Scripts.Objects.PowerUp
{
    public enum EffectType
    {
        None,
        Freeze,
        JumpOff,
        JumpUp,
        KickOff,
        KickUp,
        SpeedDown,
        SpeedUp
    }
}
