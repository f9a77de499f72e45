/*
 * Card lock states with explicit, gapped values, so stored numbers stay fixed.
 */
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Objects.Player
{
    public enum CardLockState
    {
        Locked = 0,
        Airplane = 10,
        PausedAirplane = 20,
        UnconfirmedUnlocked = 30,
        Unlocked = 50
    }
}
