namespace Assets.Scripts.Data.ConditionalReward
{
    /// <summary>
    /// What a reward node does: grant a currency amount, grant a card amount, grant one of its
    /// children picked by weight (OR), or give each child its own chance (AND).
    /// </summary>
    public enum ConditionalRewardType
    {
        Currency,
        Card,
        OR,
        AND
    }
}
