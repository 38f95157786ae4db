// Stand-in for Plugin.InAppBilling's CrossInAppBilling: the one billing object.
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    /// <summary>
    /// Gives the billing object (an InAppBillingImplementation).
    /// </summary>
    public static class CrossInAppBilling
    {
        private static readonly InAppBillingImplementation current = new InAppBillingImplementation();

        public static IInAppBilling Current
        {
            get { return current; }
        }
    }
}
