// Stand-in for Plugin.InAppBilling's Android implementation: the player has paid for nothing.
// Connecting succeeds, the purchase list is empty, a purchase buys nothing. Only a test's own call
// to MarkPurchasedForTest adds a purchase.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    /// <summary>
    /// Billing for an unpaid player; safe to call from any thread.
    /// </summary>
    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly List<string> purchased = new List<string>();

        /// <summary>
        /// No billing activity is ever started, so there is nothing to handle.
        /// </summary>
        public static void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string verifyPurchase)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (purchased)
            {
                IEnumerable<InAppBillingPurchase> purchases = purchased.Select(id => new InAppBillingPurchase { ProductId = id }).ToList();
                return Task.FromResult(purchases);
            }
        }

        /// <summary>
        /// For tests only: from now on GetPurchasesAsync lists productId as bought. The game never
        /// calls this.
        /// </summary>
        public void MarkPurchasedForTest(string productId)
        {
            lock (purchased)
            {
                if (!purchased.Contains(productId))
                {
                    purchased.Add(productId);
                }
            }
        }
    }
}
