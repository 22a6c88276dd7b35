/*
 * Shows the shop popup and uses Unity IAP to list and buy the consumable products named in cached
 * static data. ShowPopup creates the view, builds the shared ConfigurationBuilder the first time,
 * and reads productInfos. The caller then calls InitProducts, which either starts IAP
 * initialization or, once a store controller exists, fills the rows straight away. The controller,
 * the builder and the product list are static, so they outlive one popup and later popups skip
 * initialization. ProcessPurchase hands each bought product to the caller and leaves it pending
 * until ConfirmPending, while failures become localization keys passed to onFailed.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Util;
using App.View.Window;
using UniRx;
using UnityEngine;

namespace App.View.Shop
{
    /// <summary>
    /// ショップポップアップ
    /// </summary>
    internal sealed class ShopPopupView : MonoBehaviour, UnityEngine.Purchasing.IStoreListener
    {
        private static readonly string PrefabPath =
            PrefabDirectoryPath.ViewShop.StringValue() + typeof(ShopPopupView).Name;

        private enum Controls
        {
            [StringValue("Container/Scroll/ScrollView")]
            ScrollView,
            [StringValue("Container/Scroll/ScrollView/Table")]
            Table,
            [StringValue("Container/Panel/BtnRegulation")]
            BtnRegulation,
        }

        /// <summary>
        /// Each ShowPopup refreshes this from MonsumCache. It sets the row order, the display names
        /// and the product codes registered with the builder.
        /// </summary>
        private static ProductInfo[] productInfos;

        /// <summary>
        /// This stays null until OnInitialized. After that, every later InitProducts reuses it
        /// instead of initializing again.
        /// </summary>
        private static UnityEngine.Purchasing.IStoreController m_StoreController;

        /// <summary>
        /// 商品コード設定.
        /// </summary>
        private string[] ProductCodes
        {
            set
            {
                // Each code is registered as Consumable on the shared builder, so ShowPopup must
                // have created the builder first. Initialize runs asynchronously with this view as
                // listener and reports back through OnInitialized or OnInitializeFailed.
                value.ForEach(x => builder.AddProduct(x, UnityEngine.Purchasing.ProductType.Consumable));
                UnityEngine.Purchasing.UnityPurchasing.Initialize(this, builder);
            }
        }

        private static UnityEngine.Purchasing.ConfigurationBuilder builder;

        private System.Action<UnityEngine.Purchasing.Product> purchaseProcess;
        private System.Action<LocalizationKey> onFailed;
        /// <summary>
        /// Null means there is no cap. When it is set, products whose localized price is higher are
        /// shown greyed out.
        /// </summary>
        private int? buyablePrice;
        private System.Action onClose;

        /// <summary>
        /// 商品設定
        /// </summary>
        /// <value>The products.</value>
        private UnityEngine.Purchasing.Product[] Products
        {
            set
            {
                UITable table = this.GetChildComponent<UITable>(Controls.Table);
                table.GetComponent<UIWidget>().ClearAnchors();
                // Old rows are destroyed first, so assigning Products again rebuilds the list
                // instead of adding duplicate rows.
                table.transform.DestroyChildren();
                // The loop walks productInfos and not the store's list, so the row order comes
                // from static data. Codes with no matching store product, or with
                // availableToPurchase false, are skipped.
                productInfos.ForEach(x =>
                {

                    var product = value.FirstOrDefault(y => y.definition.id == x.product_code);
                    if (product != null && product.availableToPurchase)
                    {
                        bool disable = false;
                        if (this.buyablePrice.HasValue)
                        {
                            // Example: with buyablePrice 500 and a localized price of 600, 500 <
                            // 600 makes the row disabled. A price of exactly 500 stays enabled.
                            disable = (this.buyablePrice.Value < product.metadata.localizedPrice);
                        }
                        // The click callback holds only the product id. Purchase looks the product
                        // up again through the store controller.
                        ProductView.CreateInstance(table.gameObject, x.display_name, product.metadata.localizedPriceString, () => Purchase(product.definition.id), disable);
                    }
                });
                // Layout is recalculated only after every row exists, and then the scroll view is
                // reset to its starting position.
                table.ResizeHeight(-1, 138);
                table.Reposition();
                this.GetChildComponent<UIScrollView>(Controls.ScrollView).ResetPosition();
            }
        }

        /// <summary>
        /// ショップモーダルの表示
        /// </summary>
        internal static ShopPopupView ShowPopup(Action onClose)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            GameObject go = Instantiate(prefab);
            go.name = typeof(ShopPopupView).Name;


            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
            // The builder is created once and shared by all later popups, and the Google Play
            // public key is set on it at that point.
            if (builder == null)
            {
                builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());
                builder.Configure<UnityEngine.Purchasing.IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            }
            productInfos = MonsumCache.StaticData.product_infos;
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

            PopupButtonInfo popupButtonInfo = new PopupButtonInfo()
            {
                ButtonBgType = PopupButtonBgType.BtnClose,
                TitleKey = LocalizationKey.btn_close,
                OnClick = () => PopupManager.Instance.Close(onClose)
            };

            PopupManager.Instance.ShowContents(
                LocalizationKey.shop_popup_title_shop, popupButtonInfo, true, go);
            // The returned view has no rows yet. The caller has to call InitProducts to fill them.
            ShopPopupView comp = go.GetComponent<ShopPopupView>();
            comp.onClose = onClose;
            return comp;
        }

        /// <summary>
        /// Stores the callbacks and the price cap, then fills the rows either now or once IAP
        /// initialization completes.
        /// </summary>
        public void InitProducts(System.Action<UnityEngine.Purchasing.Product> purchaseProcess, System.Action<LocalizationKey> onFailed, int? buyablePrice = default(int?))
        {
            this.purchaseProcess = purchaseProcess;
            this.onFailed = onFailed;
            this.buyablePrice = buyablePrice;

            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
            if (m_StoreController == null)
            {
                // On the first run the loading indicator stays up until OnInitialized clears it
                // after building the rows.
                ProductCodes = productInfos.Select(x => x.product_code).ToArray();
            }
            else
            {
                Products = m_StoreController.products.all;
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
            }
        }

        public void OnInitialized(UnityEngine.Purchasing.IStoreController controller, UnityEngine.Purchasing.IExtensionProvider extensions)
        {
            // The controller is saved in the static field, so later popups and Purchase can use it
            // without initializing again.
            m_StoreController = controller;
            Products = m_StoreController.products.all;
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
        }

        public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error)
        {
            // Only PurchasingUnavailable gets the "disabled" message. AppNotKnown,
            // NoProductsAvailable and every other reason share the generic initialization-failure
            // key.
            switch (error)
            {
                case UnityEngine.Purchasing.InitializationFailureReason.AppNotKnown:
                case UnityEngine.Purchasing.InitializationFailureReason.NoProductsAvailable:
                default:
                    this.onFailed(LocalizationKey.shop_dialog_message_iap_initialize_failed);
                    break;
                case UnityEngine.Purchasing.InitializationFailureReason.PurchasingUnavailable:
                    this.onFailed(LocalizationKey.shop_dialog_message_iap_disabled);
                    break;
            }
        }

        public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason reason)
        {
            // This generic key remains for any reason that none of the cases below matches.
            LocalizationKey localizeKey = LocalizationKey.shop_dialog_message_purchase_failed;
            switch (reason)
            {
                case UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable:
                    localizeKey = LocalizationKey.shop_dialog_message_iap_disabled;
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending:
                    localizeKey = LocalizationKey.shop_dialog_message_iap_existing_purchase_pending;
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable:
                    localizeKey = LocalizationKey.shop_dialog_message_iap_product_unavailable;
                    break;
                case UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled:
                    localizeKey = LocalizationKey.shop_dialog_message_iap_user_cancelled;
                    break;
            }
            this.onFailed(localizeKey);
        }

        public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
        {
            this.purchaseProcess(args.purchasedProduct);
            // Returning Pending keeps the transaction open in Unity IAP. It is finished only when
            // ConfirmPending passes the product to ConfirmPendingPurchase.
            return UnityEngine.Purchasing.PurchaseProcessingResult.Pending;
        }

        public void ConfirmPending(UnityEngine.Purchasing.Product product)
        {
            // This needs m_StoreController, which is set only in OnInitialized.
            m_StoreController.ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// 購入処理を始める.
        /// </summary>
        private void Purchase(string productCode)
        {
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;

            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productCode);

            // If the id is not found or the product is unavailable, the method returns without
            // starting a purchase.
            if (product != null && product.availableToPurchase)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android, a salted hash of the cached uid is passed as the payload
                    // argument of InitiatePurchase. Other platforms call it without a payload.
                    string sha256UID = APIUtil.SaltedHash(MonsumCache.Uid);
                    m_StoreController.InitiatePurchase(product, sha256UID);
                }
                else
                {
                    m_StoreController.InitiatePurchase(product);
                }
            }
        }

        private void OnEnable()
        {
            // FirstOrDefault with Repeat takes one click and then subscribes again, so every click
            // is handled. TakeUntilDisable ends the subscription when the view is disabled. A
            // click closes the shop popup and then opens the regulations web view, passing this
            // popup's onClose along to it.
            this.GetChildComponent<UIButton>(Controls.BtnRegulation).OnClickAsObservable(0.05).FirstOrDefault().Repeat().TakeUntilDisable(this).Subscribe(_ =>
            {
                App.Manager.PopupManager.Instance.Close(() =>
                {
                    var onClose = this.onClose;
                    App.Manager.PopupManager.Instance.ShowWeb(App.Localize.LocalizationKey.regulations,
                        "http://game.example/webview/law.html", true, null, onClose);
                });
            }).AddTo(this);
        }
    }
}
