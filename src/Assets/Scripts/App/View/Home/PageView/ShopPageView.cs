/*
 * Shop page that shows the player's medal holdings and, while a medal shop event runs, a panel of
 * event medals. Medal counts and icons come from the cached game config and the view cache each
 * time the page is enabled. The event panel is built only when SetEventMedalPossesionPanel is
 * called, and its entries are updated later through RefreshEventMedalShopInfo.
 */
namespace App.View.Home.PageView
{
    using Api.DomainModelDecorator;
    using Common;
    using Define;
    using Scene.Common;
    using UnityEngine;

    internal sealed class ShopPageView : PageViewBase
    {
        /// <summary>
        /// This runs on every enable, so the counts reflect the cache at the moment the page
        /// appears rather than when it was created.
        /// </summary>
        private void OnEnable()
        {
            this.GetChildComponent<UILabel>(Controls.GoldMedalCount).text = App.Api.DomainModel.GameConfig.Cache.GoldMedal.Decorate().Amount;
            this.GetChildComponent<UILabel>(Controls.SilverMedalCount).text = App.Api.DomainModel.GameConfig.Cache.SilverMedal.Decorate().Amount;
            this.GetChildComponent<UILabel>(Controls.BronzeMedalCount).text = App.Api.DomainModel.GameConfig.Cache.BronzeMedal.Decorate().Amount;

            this.GetChildComponent<UITexture>(Controls.GoldMedalIcon).mainTexture = ViewCacheController.Instance.GoldMedalTexture;
            this.GetChildComponent<UITexture>(Controls.SilverMedalIcon).mainTexture = ViewCacheController.Instance.SilverMedalTexture;
            this.GetChildComponent<UITexture>(Controls.BronzeMedalIcon).mainTexture = ViewCacheController.Instance.BronzeMedalTexture;
        }

        public void SetEventMedalPossesionPanel()
        {
            var medalShopEventInfos = Data.Cache.MonsumCache.MedalShopEventInfosNow;
            var medalShopEventGo = this.FindChildGO(Controls.MedalShopEvent);
            // The event section is shown only when current event infos exist and the event is in
            // publishing. The activeSelf check below reuses that result, so medalShopEventInfos is
            // non-null inside the branch.
            medalShopEventGo.SetActive(medalShopEventInfos != null && Data.Cache.MonsumCache.MedalShopEventInPublishing);

            if (medalShopEventGo.activeSelf)
            {
                var panelGO = this.FindChildGO(Controls.PanelEventMedalPossession);
                // One event medal view is created under the panel for each event info. Existing
                // children of the panel are left in place.
                medalShopEventInfos.ForEach(x => EventMedalPossesionView.CreateInstance(panelGO, x));

                // NOTE: レイアウトを初期化しないとTableコンポーネントで画像のずれが発生するため、初期化
                var grid = panelGO.GetComponent<UIGrid>();
                grid.Reposition();

                // The whole panel subtree, including the views just created, is moved onto the
                // UITop layer.
                panelGO.SetLayerRecursive(LayerMask.NameToLayer(Layers.UITop.StringValue()));
            }
        }

        public void RefreshEventMedalShopInfo()
        {
            // Only active event medal views are found, since GetComponentsInChildren skips
            // inactive objects by default.
            var views = GetComponentsInChildren<EventMedalPossesionView>();
            views.ForEach(x => x.RefreshEventMedalShopInfo());
        }

        /// <summary>
        /// Child object paths relative to this view, given by each member's StringValue.
        /// </summary>
        private enum Controls
        {
            [StringValue("MedalPossession")]                MedalPossession,
            [StringValue("MedalPossession/Panel/Title")]    MedalPossessionTitle,
            [StringValue("MedalPossession/Panel/Container")]            MedalPossessionContainer,
            [StringValue("MedalPossession/Panel/Container/Gold/Count")]  GoldMedalCount,
            [StringValue("MedalPossession/Panel/Container/Gold/Icon")]   GoldMedalIcon,
            [StringValue("MedalPossession/Panel/Container/Silver/Count")]  SilverMedalCount,
            [StringValue("MedalPossession/Panel/Container/Silver/Icon")]   SilverMedalIcon,
            [StringValue("MedalPossession/Panel/Container/Bronze/Count")]  BronzeMedalCount,
            [StringValue("MedalPossession/Panel/Container/Bronze/Icon")]   BronzeMedalIcon,

            [StringValue("MedalShopEvent")]                              MedalShopEvent,
            [StringValue("MedalShopEvent/EventMedalPossession")]         EventMedalPossession,
            [StringValue("MedalShopEvent/PanelEventMedalPossesion")]     PanelEventMedalPossession,
        }
    }
}
