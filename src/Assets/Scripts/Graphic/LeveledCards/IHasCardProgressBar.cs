namespace Assets.Scripts.Graphic.LeveledCards
{
    public interface IHasCardProgressBar
    {
        /// <summary>
        /// Draws the linked card's progress toward its next level.
        /// </summary>
        void SetProgressBar();
    }
}
