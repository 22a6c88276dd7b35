/*
 * Shows the beginner boost popup. ShowPopup instantiates the prefab, writes the subtitle formatted
 * with the given rank, and hands the object to PopupManager under a fixed title. The popup has a
 * single OK button that closes it.
 */
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Window;
using UnityEngine;

namespace App.View.Home
{
  sealed class BeginnerBoostPopupView : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(BeginnerBoostPopupView).Name;

    enum Controls
    {
      [StringValue("SubTitle")]          SubTitle
    }
    
    public static void ShowPopup(int beginnerMaxRank)
    {
      var content = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
      content.name = typeof(BeginnerBoostPopupView).Name;
      // beginnerMaxRank is inserted into the localized subtitle format.
      content.GetChildComponent<UILabel>(Controls.SubTitle).text = MonsumLocalization.GetWithFormat(LocalizationKey.beginner_boost_popup_sub_title, beginnerMaxRank);
      
      var component = content.GetComponent<BeginnerBoostPopupView>();
      component._ShowPopup();
    }

    void _ShowPopup()
    {
      // The OK button only closes the popup; it runs no other callback.
      PopupManager.Instance.ShowContents(LocalizationKey.beginner_boost_popup_title, new PopupButtonInfo{ ButtonBgType = PopupButtonBgType.BtnPositive, TitleKey = LocalizationKey.btn_ok, OnClick = () => { PopupManager.Instance.Close(); }}, true, this.gameObject);
    }
  }
}
