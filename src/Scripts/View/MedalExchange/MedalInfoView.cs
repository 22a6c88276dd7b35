/*
 * Shows, for gold, silver and bronze medals, the icon, the amount owned and the amount left after
 * subtracting what the given exchange rows need. OnEnable caches the six labels and sets the icons
 * from ViewCacheController, so Set works only after the view has been enabled. Set reads the owned
 * amounts from GameConfig.Cache on every call, so calling it again refreshes all six labels.
 */
using System.Linq;
using App.Api.EnumModel;
using App.Api.DomainModel;
using App.Scene.Common;
using UnityEngine;

namespace App.View.MedalExchange
{
    internal sealed class MedalInfoView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("Gold/Icon")] IconGoldMedal,
            [StringValue("Silver/Icon")] IconSilverMedal,
            [StringValue("Bronze/Icon")] IconBronzeMedal,
            [StringValue("Gold/Current")] CurrentGoldMedal,
            [StringValue("Silver/Current")] CurrentSilverMedal,
            [StringValue("Bronze/Current")] CurrentBronzeMedal,
            [StringValue("Gold/Remaining")] RemainingGoldMedal,
            [StringValue("Silver/Remaining")] RemainingSilverMedal,
            [StringValue("Bronze/Remaining")] RemainingBronzeMedal,
        }

        private UILabel currentGold;
        private UILabel currentSilver;
        private UILabel currentBronze;
        private UILabel remainingGold;
        private UILabel remainingSilver;
        private UILabel remainingBronze;

        private void OnEnable()
        {
            currentGold = this.GetChildComponent<UILabel>(Controls.CurrentGoldMedal);
            currentSilver = this.GetChildComponent<UILabel>(Controls.CurrentSilverMedal);
            currentBronze = this.GetChildComponent<UILabel>(Controls.CurrentBronzeMedal);
            remainingGold = this.GetChildComponent<UILabel>(Controls.RemainingGoldMedal);
            remainingSilver = this.GetChildComponent<UILabel>(Controls.RemainingSilverMedal);
            remainingBronze = this.GetChildComponent<UILabel>(Controls.RemainingBronzeMedal);

            this.GetChildComponent<UITexture>(Controls.IconGoldMedal).mainTexture = ViewCacheController.Instance.GoldMedalTexture;
            this.GetChildComponent<UITexture>(Controls.IconSilverMedal).mainTexture = ViewCacheController.Instance.SilverMedalTexture;
            this.GetChildComponent<UITexture>(Controls.IconBronzeMedal).mainTexture = ViewCacheController.Instance.BronzeMedalTexture;
        }

        /// <summary>
        /// Remaining per medal is owned minus the sum over all passed rows; for example, 500 silver
        /// owned with rows needing 120 and 80 shows 300.
        /// </summary>
        internal void Set(MedalExchangeRowView[] rowViews)
        {
            currentGold.text = GetAmountWithUnit(GameConfig.Cache.GoldMedal.Amount);
            currentSilver.text = GetAmountWithUnit(GameConfig.Cache.SilverMedal.Amount);
            currentBronze.text = GetAmountWithUnit(GameConfig.Cache.BronzeMedal.Amount);
            remainingGold.text = GetAmountWithUnit(GameConfig.Cache.GoldMedal.Amount - rowViews.Sum(x => x.NeedTotalGoldMedal));
            remainingSilver.text = GetAmountWithUnit(GameConfig.Cache.SilverMedal.Amount - rowViews.Sum(x => x.NeedTotalSilverMedal));
            remainingBronze.text = GetAmountWithUnit(GameConfig.Cache.BronzeMedal.Amount - rowViews.Sum(x => x.NeedTotalBronzeMedal));
        }

        private string GetAmountWithUnit(int amount)
        {
            // "#,0" turns 1234 into "1,234" and keeps the minus sign on negatives, followed by the
            // medal category's unit name.
            return string.Format("{0:#,0}{1}", amount, ItemInfo.GetUnitName(ItemCategory.medal));
        }
    }
}
