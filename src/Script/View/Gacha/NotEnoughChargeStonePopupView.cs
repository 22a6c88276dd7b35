/*
 * Tells the player they do not have enough charge stone. ShowPopup instantiates the prefab, writes
 * the title, the required count and the held count through write-only properties, and shows it
 * through PopupManager. The popup has a shop button that closes it and then calls onClickShop, and
 * a cancel button that only closes it.
 */
using System;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Common;
using App.View.Window;
using UnityEngine;

namespace App.View.Gacha
{
  sealed class NotEnoughChargeStonePopupView : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewGacha.StringValue() + typeof(NotEnoughChargeStonePopupView).Name;

    enum Controls
    {
      [StringValue("LabelTitle")]             LabelTitle,
      [StringValue("LabelDescription")]       LabelDescription,
      [StringValue("LabelFreeStone")]         LabelFreeStone
    }

    /// <summary>
    /// This property only writes to the label; nothing is stored on the component.
    /// </summary>
    string Title
    {
      set { this.GetChildComponent<UILabel>(Controls.LabelTitle).text = value; }
    }

    int RequireNum
    {
      // value is inserted into the localized "required charge stone" message.
      set { this.GetChildComponent<UILabel>(Controls.LabelDescription).text = MonsumLocalization.GetWithFormat(LocalizationKey.popup_message_require_charge_stone_num, value); }
    }

    int HasNum
    {
      // The label is built as the localized possession word, " : ", the number and the localized
      // unit.
      set { this.GetChildComponent<UILabel>(Controls.LabelFreeStone).text = MonsumLocalization.Get(LocalizationKey.possession) + " : " + value + MonsumLocalization.Get(LocalizationKey.default_item_unit); }
    }

    /// <summary>
    /// title fills the label inside the content, while the popup frame uses a fixed localized
    /// title.
    /// </summary>
    internal static void ShowPopup(string title, int requireNum, int hasNum, Action onClickShop)
    {
      var content = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
      content.name = typeof(NotEnoughChargeStonePopupView).Name;

      var component = content.GetComponent<NotEnoughChargeStonePopupView>();

      component.Title       = title;
      component.RequireNum  = requireNum;
      component.HasNum      = hasNum;

      PopupManager.Instance.ShowContents(LocalizationKey.popup_title_charge_stone_not_enough, new PopupButtonInfo()
      {
        ButtonBgType = PopupButtonBgType.BtnPositive,
        TitleKey = LocalizationKey.btn_to_shop,
        OnClick = () =>
        {
          // onClickShop is handed to Close, so it is triggered by closing the popup and not called
          // directly by the button.
          PopupManager.Instance.Close(() =>
          {
            onClickShop();
          });
        }
      }, new PopupButtonInfo()
      {
        ButtonBgType = PopupButtonBgType.BtnNegative,
        TitleKey = LocalizationKey.btn_cancel,
        OnClick = () => { PopupManager.Instance.Close(); }
      }, false, true, content);
    }
  }
}
