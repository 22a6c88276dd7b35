/*
 * Lets the player choose whether to pay for a gacha play with charge stone or free stone.
 * ShowPopup instantiates the prefab and fills it through SetData, using the single-play or
 * continuous-play cost info. It then stores the callback and shows the popup through PopupManager
 * with a Close button. Each stone button closes the popup and passes onClickPlay to Close, with
 * true for charge stone and false for free stone.
 */
using System;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Scene.Common;
using App.View.Common;
using App.View.Window;
using UniRx;
using UnityEngine;

namespace App.View.Gacha
{
  sealed class GachaSelectStonePopupView : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewGacha.StringValue() + typeof(GachaSelectStonePopupView).Name;

    enum Controls
    {
      [StringValue("Discount")]               Discount,
      [StringValue("BtnChargeStone")]         BtnChargeStone,
      [StringValue("BtnChargeStone/Stone/Icon")] IconChargeStone,
      [StringValue("BtnChargeStone/Stone/Cost")] LabelChargeStoneCost,
      [StringValue("ChargeStone/Label")]      LabelChargeStoneHasNum,
      [StringValue("BtnFreeStone")]           BtnFreeStone,
      [StringValue("BtnFreeStone/Stone/Icon")]   IconFreeStone,
      [StringValue("BtnFreeStone/Stone/Cost")]   LabelFreeStoneCost,
      [StringValue("FreeStone/Label")]        LabelFreeStoneHasNum
    }

    /// <summary>
    /// The handlers read this field only when a button is clicked, so assigning it after
    /// instantiation, when OnEnable may already have subscribed, still works.
    /// </summary>
    Action<bool> onClickPlay;

    public static void ShowPopup(GachaBaseInfo gachaBaseInfo, bool once, int hasChargeStone, int hasFreeStone, Action<bool> onClickPlay)
    {
      var content = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
      content.name = typeof(GachaSelectStonePopupView).Name;

      var component = content.GetComponent<GachaSelectStonePopupView>();

      component.SetData(gachaBaseInfo, once, hasChargeStone, hasFreeStone);
      component.onClickPlay = onClickPlay;

      PopupManager.Instance.ShowContents(gachaBaseInfo.name, new PopupButtonInfo()
      {
        ButtonBgType = PopupButtonBgType.BtnClose,
        TitleKey = LocalizationKey.btn_close,
        OnClick = () => { PopupManager.Instance.Close(); }
      }, true, content);
    }

    void SetData(GachaBaseInfo gachaBaseInfo, bool once, int hasChargeStone, int hasFreeStone)
    {
      // once selects once_gacha_cost_info; otherwise continuous_gacha_cost_info is used.
      var stoneInfo = once ? gachaBaseInfo.gacha_info.once_gacha_cost_info : gachaBaseInfo.gacha_info.continuous_gacha_cost_info;

      // A discount applies while the cap is positive and the play count is below it. For example,
      // a cap of 3 with 1 play gives true, 3 plays give false, and a cap of 0 always gives false.
      var isDiscount = 0 < stoneInfo.discount_max_count && stoneInfo.discount_max_count > stoneInfo.discount_play_count;
      var discountObj = this.FindChildGO(Controls.Discount);
      // Removing old children keeps a single DiscountIcon under this object.
      discountObj.transform.DestroyChildren();
      discountObj.SetActive(isDiscount);

      // The icon is created even without a discount; it then sits under the inactive object and
      // stays hidden.
      var di = DiscountIcon.CreateInstance(discountObj);
      di.SetData(stoneInfo.discount_max_count, stoneInfo.discount_play_count, stoneInfo.discount_charge_stone_num);

      // The charge cost shows the discounted price only while a discount applies; the free stone
      // cost below is never discounted.
      this.GetChildComponent<UILabel>(Controls.LabelChargeStoneCost).text        = (isDiscount ? stoneInfo.discount_charge_stone_num : stoneInfo.require_charge_stone_num).ToString();
      this.GetChildComponent<UILabel>(Controls.LabelChargeStoneHasNum).text      = MonsumLocalization.Get(LocalizationKey.possession) + " : " + hasChargeStone + MonsumLocalization.Get(LocalizationKey.default_item_unit);

      this.GetChildComponent<UILabel>(Controls.LabelFreeStoneCost).text          = stoneInfo.require_free_stone_num.ToString();
      this.GetChildComponent<UILabel>(Controls.LabelFreeStoneHasNum).text        = MonsumLocalization.Get(LocalizationKey.possession) + " : " + hasFreeStone + MonsumLocalization.Get(LocalizationKey.default_item_unit);

      this.GetChildComponent<UITexture>(Controls.IconChargeStone).mainTexture    = ViewCacheController.Instance.ChargeStoneTexture;
      this.GetChildComponent<UITexture>(Controls.IconFreeStone).mainTexture      = ViewCacheController.Instance.FreeStoneTexture;

      // The free stone button is enabled only when the player holds at least the required amount.
      // For example, 5 required with 5 held enables it, while 4 held grays it out. The charge
      // button gets no such check here.
      var isFreeStoneHas = stoneInfo.require_free_stone_num <= hasFreeStone;

      var btnFreeStone = this.GetChildComponent<MonsumButton>(Controls.BtnFreeStone);
      btnFreeStone.SetGrayOut(!isFreeStoneHas);
      btnFreeStone.InteractionEnabled = isFreeStoneHas;
    }

    /// <summary>
    /// Both subscriptions end on disable through TakeUntilDisable, so enabling again does not stack
    /// handlers.
    /// </summary>
    void OnEnable()
    {
      // 有償
      this.GetChildComponent<UIButton>(Controls.BtnChargeStone).OnClickAsObservable(0.05)
        .TakeUntilDisable(this)
        .Subscribe(_ =>
        {
          // Closes this popup and gives Close the callback that starts a charge stone play.
          PopupManager.Instance.Close(false, PopupManager.CloseType.LIFO, () => { onClickPlay(true); });
        })
        .AddTo(this);

      // 無償
      this.GetChildComponent<UIButton>(Controls.BtnFreeStone).OnClickAsObservable(0.05)
        .TakeUntilDisable(this)
        .Subscribe(_ =>
        {
          // Same as above, but the callback starts a free stone play.
          PopupManager.Instance.Close(false, PopupManager.CloseType.LIFO, () => { onClickPlay(false); });
        })
        .AddTo(this);
    }
  }
}
