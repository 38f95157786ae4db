// Stand-in for Plugin.InAppBilling's IInAppBilling: the billing calls the game makes.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// The store's billing service.
    /// </summary>
    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();

        Task DisconnectAsync();

        /// <summary>
        /// Null when nothing was bought.
        /// </summary>
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string verifyPurchase);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    }
}
