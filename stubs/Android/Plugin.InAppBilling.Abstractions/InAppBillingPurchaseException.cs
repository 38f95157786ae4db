// Stand-in for Plugin.InAppBilling's InAppBillingPurchaseException (never thrown here).
using System;

namespace Plugin.InAppBilling.Abstractions
{
    /// <summary>
    /// A failed purchase.
    /// </summary>
    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error)
            : base(error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }
}
