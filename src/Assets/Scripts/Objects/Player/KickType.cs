/*
 * Kick kinds, with None at 0 as the default for an unset field.
 */
namespace Assets.Scripts.Objects.Player
{
    public enum KickType
    {
        None,
        Normal,
        Low,
        High,
    }
}
