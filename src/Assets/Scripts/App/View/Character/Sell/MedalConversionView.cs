/*
 * Shows gold, silver and bronze medal totals for a set of characters. OnEnable assigns the cached
 * medal textures whenever the object becomes active. SetMedalCount asks
 * MedalSaleAllocation.Calculation for the totals and writes each one with delimiters. The
 * selection panel and the confirmation popup both use this view.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.Api.Fireball;
using App.Scene.Common;

namespace App.View.Character.Sell
{
    internal sealed class MedalConversionView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("Gold/Icon")]
            GoldMedalIcon,
            [StringValue("Silver/Icon")]
            SilverMedalIcon,
            [StringValue("Bronze/Icon")]
            BronzeMedalIcon,
            [StringValue("Gold/EndCount")]
            GoldMedalEndCount,
            [StringValue("Silver/EndCount")]
            SilverMedalEndCount,
            [StringValue("Bronze/EndCount")]
            BronzeMedalEndCount
        }

        /// <summary>
        /// Runs on every activation, so the icons are filled from the cache even when the object is
        /// reused or re-enabled.
        /// </summary>
        private void OnEnable()
        {
            this.GetChildComponent<UITexture>(Controls.GoldMedalIcon).mainTexture = ViewCacheController.Instance.GoldMedalTexture;
            this.GetChildComponent<UITexture>(Controls.SilverMedalIcon).mainTexture = ViewCacheController.Instance.SilverMedalTexture;
            this.GetChildComponent<UITexture>(Controls.BronzeMedalIcon).mainTexture = ViewCacheController.Instance.BronzeMedalTexture;
        }

        /// <summary>
        /// Recomputes from the whole array on each call and overwrites all three labels, rather
        /// than adding to earlier totals.
        /// </summary>
        public void SetMedalCount(UserCharacterInfo[] userCharacterInfos)
        {
            var saleAllocation = MedalSaleAllocation.Calculation(userCharacterInfos);
            this.GetChildComponent<UILabel>(Controls.GoldMedalEndCount).text = saleAllocation.gold.ToStringWithDelimiter();
            this.GetChildComponent<UILabel>(Controls.SilverMedalEndCount).text = saleAllocation.silver.ToStringWithDelimiter();
            this.GetChildComponent<UILabel>(Controls.BronzeMedalEndCount).text = saleAllocation.bronze.ToStringWithDelimiter();
        }
    }
}
