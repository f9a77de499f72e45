/*
 * What kind of opponent a multiplayer match is played against.
 */
namespace Assets.Scripts.Playfab.Data
{
    public enum OpponentType
    {
        /// <summary>Another player (or a stand-in the server finds for one).</summary>
        Player,
        /// <summary>A league boss, drawn larger.</summary>
        Boss
    }
}
