// Stand-in for Plugin.InAppBilling's ItemType.
namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// The kind of product.
    /// </summary>
    public enum ItemType
    {
        InAppPurchase
    }
}
