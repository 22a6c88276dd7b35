/*
 * Wraps FoxPlugin analytics calls, and every public entry returns without sending when
 * AppDefine.UseFoxAanalysis is false. SendConversion sends at most once per run, guarded by the
 * static conversionSent flag. SendPurchaseLtv queues sku, currency and price parameters, then
 * reuses SendLtv for the Purchase LTV before sending a separate purchase event.
 */
namespace App.Util
{
    using System;
    using App.Define;
    using UnityEngine;
    using UnityEngine.Purchasing;

    internal static class FoxUtil
    {
        private const string TargetCurrency = "JPY";

        /// <summary>
        /// Set after the first conversion is sent and never cleared, so later calls do nothing for
        /// the rest of the run.
        /// </summary>
        private static bool conversionSent = false;

        internal enum EventTypes
        {
            TutorialComplete,
            Purchase
        }

        /// <summary>
        /// Each value is passed to FoxPlugin.sendLtv as its integer id, and its enum name is used
        /// as the event name.
        /// </summary>
        internal enum LtvTypes
        {
            TutorialComplete = 8553,
            Purchase = 8554
        }

        internal static void SendConversion()
        {
            if (AppDefine.UseFoxAanalysis && !FoxUtil.conversionSent)
            {
                FoxPlugin.sendConversion("default");
                FoxUtil.conversionSent = true;
            }
        }

        internal static void SendLtv(LtvTypes ltvType, string uid = null)
        {
            if (!AppDefine.UseFoxAanalysis)
            {
                return;
            }

            // Only TutorialComplete sends a named event here; the Purchase event is sent by
            // SendPurchaseLtv after this method returns.
            switch (ltvType)
            {
                case LtvTypes.TutorialComplete:
                    FoxPlugin.sendEvent(Enum.GetName(typeof(LtvTypes), ltvType), null, null, 0);
                    break;
            }

            // A null or empty uid selects the sendLtv overload that takes no user id.
            if (string.IsNullOrEmpty(uid))
            {
                FoxPlugin.sendLtv((int)ltvType);
            }
            else
            {
                FoxPlugin.sendLtv((int)ltvType, uid);
            }
        }

        internal static void SendPurchaseLtv(Product product, string uid = null)
        {
            if (!AppDefine.UseFoxAanalysis)
            {
                return;
            }

            // The decimal price is truncated to an int, e.g. 120.99 becomes 120, and this value
            // feeds both the parameter and the event.
            int productPrice = (int)product.metadata.localizedPrice;

            // These are added just before SendLtv below, so they precede the Purchase LTV send.
            FoxPlugin.addParameter("_sku", product.definition.id);
            FoxPlugin.addParameter("_currency", FoxUtil.TargetCurrency);
            FoxPlugin.addParameter("_price", productPrice.ToString());

            FoxUtil.SendLtv(LtvTypes.Purchase, uid);
            // Sends a quantity of 1 with the same truncated price and fixed currency.
            FoxPlugin.sendEventPurchase(
                Enum.GetName(typeof(LtvTypes), LtvTypes.Purchase),
                null,
                null,
                null,
                product.definition.id,
                string.Empty,
                productPrice,
                1,
                FoxUtil.TargetCurrency);
        }

        internal static void SendStartSession()
        {
            if (!AppDefine.UseFoxAanalysis)
            {
                return;
            }

            FoxPlugin.sendStartSession();
        }
    }
}
