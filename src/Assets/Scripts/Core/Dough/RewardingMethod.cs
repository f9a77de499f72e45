namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// When a purchase reward is handed out: as soon as the store reports the purchase, or only
    /// once the server has validated the receipt.
    /// </summary>
    public enum RewardingMethod
    {
        Unvalidated,
        AfterValidation
    }
}
