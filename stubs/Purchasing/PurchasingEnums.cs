// Stand-in for Unity IAP (UnityEngine.Purchasing): the enumerations the game's purchase code names.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    /// <summary>How the editor's fake store would ask the user; kept as a setting only.</summary>
    public enum FakeStoreUIMode
    {
        Default,
        StandardUser,
        DeveloperUser
    }
}
