namespace Assets.Scripts.Core.Dough.Rewarding
{
    /// <summary>
    /// Kinds of reward an offer can hold.
    /// </summary>
    public static class RewardType
    {
        public enum ID
        {
            Currency,
            Card
        }
    }
}
