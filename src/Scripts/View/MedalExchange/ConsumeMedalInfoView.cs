/*
 * Fills the medal-cost panel of the exchange confirmation. Given the exchange rows, it sets the
 * gold, silver and bronze medal icons from ViewCacheController. It writes each colour's summed
 * cost with digit grouping and the medal unit name. Child controls are looked up by path each time
 * Set runs, and when an eventInfo is passed the panel is left as it is.
 */
using System.Linq;
using App.Define;
using App.Localize;
using App.Scene.Common;
using App.Api.DomainModel;
using UnityEngine;

namespace App.View.MedalExchange
{
    /// <summary>
    /// メダル交換タブ - 消費するメダル情報View.
    /// </summary>
    internal sealed class ConsumeMedalInfoView : MonoBehaviour
    {
        /// <summary>
        /// コントロールの一覧定義.
        /// </summary>
        private enum Controls
        {
            [StringValue("Gold/Icon")]
            IconGoldMedal,

            [StringValue("Silver/Icon")]
            IconSilverMedal,

            [StringValue("Bronze/Icon")]
            IconBronzeMedal,

            [StringValue("Gold/Amount")]
            ConsumeGoldMedal,

            [StringValue("Silver/Amount")]
            ConsumeSilverMedal,

            [StringValue("Bronze/Amount")]
            ConsumeBronzeMedal,
        }

        /// <summary>
        /// Gold Medal.
        /// </summary>
        private UITexture uiTextureGold;

        /// <summary>
        /// Silver Medal.
        /// </summary>
        private UITexture uiTextureSilver;

        /// <summary>
        /// Bronze Medal.
        /// </summary>
        private UITexture uiTextureBronze;

        /// <summary>
        /// Consume Gold Medal.
        /// </summary>
        private UILabel consumeGold;

        /// <summary>
        /// Consume Silver Medal.
        /// </summary>
        private UILabel consumeSilver;

        /// <summary>
        /// Consume Bronze Medal.
        /// </summary>
        private UILabel consumeBronze;

        /// <summary>
        /// Raises the enable event.
        /// </summary>
        private void OnEnable()
        {
        }

        /// <summary>
        /// 必要なメダルの情報を表示します.
        /// </summary>
        ///  <param name="rowViews">Row views.</param>
        ///  <param name="eventInfo">Event info.</param>
        internal void Set(MedalExchangeRowView[] rowViews, MedalShopEventInfo eventInfo = null)
        {
            // Only the normal medal case is handled here; a non-null eventInfo leaves icons and
            // labels unchanged. An empty rowViews array gives sums of 0.
            if (eventInfo == null)
            {
                this.GetChildComponent<UITexture>(Controls.IconGoldMedal).mainTexture = ViewCacheController.Instance.GoldMedalTexture;
                this.GetChildComponent<UITexture>(Controls.IconSilverMedal).mainTexture = ViewCacheController.Instance.SilverMedalTexture;
                this.GetChildComponent<UITexture>(Controls.IconBronzeMedal).mainTexture = ViewCacheController.Instance.BronzeMedalTexture;
                // Each label shows the sum over all rows of that colour's NeedTotal value. For
                // example, rows needing 1200 and 300 gold show 1,500 plus the unit under a culture
                // that groups with commas.
                this.GetChildComponent<UILabel>(Controls.ConsumeGoldMedal).text = GetAmountWithUnit(rowViews.Sum(x => x.NeedTotalGoldMedal));
                this.GetChildComponent<UILabel>(Controls.ConsumeSilverMedal).text = GetAmountWithUnit(rowViews.Sum(x => x.NeedTotalSilverMedal));
                this.GetChildComponent<UILabel>(Controls.ConsumeBronzeMedal).text = GetAmountWithUnit(rowViews.Sum(x => x.NeedTotalBronzeMedal));
            }
        }

        /// <summary>
        /// 単位付きに変換
        /// </summary>
        /// <returns>単位付き数字</returns>
        /// <param name="amount">Amount.</param>
        private string GetAmountWithUnit(int amount)
        {
            // The #,0 format groups digits with the current culture's separator and prints 0
            // rather than an empty string for zero. The unit name is the one for the medal item
            // category.
            return string.Format("{0:#,0}{1}", amount, ItemInfo.GetUnitName(Api.EnumModel.ItemCategory.medal));
        }
    }
}
