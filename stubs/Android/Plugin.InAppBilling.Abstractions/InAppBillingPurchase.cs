// Stand-in for Plugin.InAppBilling's InAppBillingPurchase: a bought product.
namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// One purchase.
    /// </summary>
    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
    }
}
