// Stand-in for Plugin.InAppBilling's PurchaseError: why a purchase failed.
namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// Purchase failure reasons.
    /// </summary>
    public enum PurchaseError
    {
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        ItemUnavailable,
        GeneralError,
        AppStoreUnavailable,
        ProductRequestFailed,
        RestoreFailed,
        InvalidProduct,
        DeveloperError,
        ServiceUnavailable
    }
}
