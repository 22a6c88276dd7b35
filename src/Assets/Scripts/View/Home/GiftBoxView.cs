/*
 * Builds the gift box popup, which holds a table of GiftBoxRowView rows and a bundle-receive
 * button. Assigning UserLetters reconciles the table with the new array: rows whose letter is no
 * longer present are destroyed, letters that have no row get a new one, and then the table is
 * repositioned. ShowPopup hands this object to PopupManager and then loads row icons in a
 * coroutine. The receive callbacks supplied to CreateInstance are passed down to every row and to
 * the bundle button.
 */
using System;
using System.Linq;
using System.Collections;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Common;
using App.View.Window;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using App.Scene.Common;

namespace App.View.Home
{
  /// <summary>
  /// プレゼント箱ビュー
  /// </summary>
  sealed class GiftBoxView : MonoBehaviour
  {
    private static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(GiftBoxView).Name;

    /// <summary>
    /// プレゼント
    /// </summary>
    /// <value>User letters.</value>
    public UserLetter[] UserLetters
    {
      set
      {
        var grid = gameObject.GetChildComponent<UITable>(Controls.Table);
        // The rows are read before any are destroyed or added, so new rows are not compared
        // against each other. For example, with rows {A, B} and value {B, C}, A is destroyed, C is
        // created and B is kept.
        var rows = grid.GetComponentsInChildren<GiftBoxRowView>();

        rows.ForEach(x =>
          {
            // Letters are matched with ==. A letter that appears twice in value with no existing
            // row gets two rows.
            if (!value.Any(y => y == x.UserLetter))
            {
              NGUITools.Destroy(x.gameObject);
            }
          });

        value.ForEach(x =>
          {
            if (!rows.Any(y => y.UserLetter == x))
            {
              // Rows receive the field value current at this moment, so CreateInstance must have
              // stored onClickBtnReceive before UserLetters is assigned.
              GiftBoxRowView.CreateInstance(grid.gameObject, x, onClickBtnReceive);
            }
          });

        grid.Reposition();
      }
    }
    private Action<UserLetter> onClickBtnReceive;
    private Action onClickBtnBundleReceive;

    public static GiftBoxView CreateInstance(Action<UserLetter> onClickBtnReceive, Action onClickBtnBundleReceive)
    {
      // The instance is created without a parent; ShowPopup later passes it to PopupManager.
      var prefab = (GameObject)Instantiate(Resources.Load<GameObject>(PrefabPath));
      prefab.name = typeof(GiftBoxView).Name;
      var instance = prefab.GetComponent<GiftBoxView>();
      instance.onClickBtnReceive = onClickBtnReceive;
      instance.onClickBtnBundleReceive = onClickBtnBundleReceive;
      return instance;
    }

    public static void ShowEmptyPopup()
    {
      DialogManager.Instance.ShowOK(
        LocalizationKey.gift_box_popup_message_empty,
        null
      );
    }

    public void ShowPopup()
    {
      PopupManager.Instance.ShowContents(
        LocalizationKey.gift_box_title,
        new PopupButtonInfo
        {
          ButtonBgType = PopupButtonBgType.BtnClose,
          TitleKey = LocalizationKey.btn_close,
          OnClick = () => PopupManager.Instance.Close()
        },
        true,
        gameObject
      );

      // Textures start loading only after the popup content has been handed over.
      LoadTexturesAsync();
    }

    internal void LoadTexturesAsync()
    {
      // AddTo stops the coroutine when this view is destroyed.
      Observable.FromCoroutine<Unit>(_ => TextureLoadCoroutine())
        .Subscribe()
        .AddTo(this);
    }

    private IEnumerator TextureLoadCoroutine()
    {
      // Rows are gathered once, in hierarchy order, so rows added after this call are not loaded
      // by this run.
      var rows = GetComponentsInChildren<GiftBoxRowView>();
      foreach (var x in rows)
      {
        // Each row is yielded through WaitForLoadingGiftBoxRowTexture before the loop moves on to
        // the next one.
        yield return new WaitForLoadingGiftBoxRowTexture(x);
      }
    }

    void OnEnable()
    {
      // This subscribes each time the view is enabled, and AddTo ties disposal to destruction
      // rather than to disabling.
      var btnBundleReceive = gameObject.GetChildComponent<MonsumButton>(Controls.BtnBundleReceive);
      btnBundleReceive.OnClickAsObservableWithRepeatCommonChain(this)
        .Subscribe(x => onClickBtnBundleReceive())
        .AddTo(this);
    }

    enum Controls
    {
      [StringValue("Scroll/ScrollView/Table")]
      Table,
      [StringValue("BtnBundleReceive")]
      BtnBundleReceive,
    }
  }
}
