/*
 * The action flags of one player for one update: move left or right, jump, and the plain, high or
 * low kick.
 */
namespace Assets.Scripts.AI
{
    public interface IPlayerControls
    {
        bool MoveLeft { get; set; }
        bool MoveRight { get; set; }
        bool Jump { get; set; }
        bool Kick { get; set; }
        bool KickHigh { get; set; }
        bool KickLow { get; set; }

        /// <summary>
        /// Sets every flag at once in high/low-kick mode (the plain kick off).
        /// </summary>
        void SetAll(bool moveLeft, bool moveRight, bool jump, bool kickHigh, bool kickLow, bool ability);
    }
}
