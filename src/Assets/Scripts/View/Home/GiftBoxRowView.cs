/*
 * Shows one gift letter as a table row with its name and amount, title, time limit and, for acard
 * gifts, a role frame sprite. Assigning UserLetter writes all of these into child widgets at once.
 * CreateInstance loads the prefab, attaches it under a parent, assigns the letter, stores the
 * receive callback and wires the button, in that order, so a click always has a letter to pass on.
 * The icon texture is loaded separately by LoadTextureAsync, which skips repeat loads and ignores
 * results that arrive after the row is destroyed.
 */
using UnityEngine;
using App.Api;
using App.Define;
using App.Define.Resource;
using App.View.Common;
using App.Api.DomainModel;
using App.Api.EnumModel;
using System;
using UniRx;

namespace App.View.Home
{
  /// <summary>
  /// プレゼント箱一行ビュー
  /// </summary>
  sealed class GiftBoxRowView : MonoBehaviour
  {
    /// <summary>
    /// The prefab must be named after this class inside the home view prefab directory, or
    /// Resources.Load returns nothing.
    /// </summary>
    private static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(GiftBoxRowView).Name;
    private UserLetter _userLetter;
    public UserLetter UserLetter
    {
      get
      {
        return _userLetter;
      }
      set
      {
        _userLetter = value;
        // The setter reads value.giftship_info straight away, so a null letter or null gift info
        // throws here.
        gameObject.GetChildComponent<UILabel>(Controls.NameLabel).text = value.giftship_info.NameWithAmount;
        gameObject.GetChildComponent<UILabel>(Controls.TitleLabel).text = value.title;
        gameObject.GetChildComponent<UILabel>(Controls.LimitLabel).text = value.LimitTimeValue;

        if (value.giftship_info.GiftObjectType == GiftObjectType.acard)
        {
          // The cast relies on acard gifts carrying a CharacterInfo as their Content.
          var characterInfo = (App.Api.DomainModel.CharacterInfo)value.giftship_info.Content;
          var champSprite = gameObject.GetChildComponent<UISprite>(Controls.RoleSprite);
          champSprite.spriteName = characterInfo.RoleFrameSpriteName;
          champSprite.gameObject.SetActive(true);
        }
      }
    }
    private Action<UserLetter> onClickBtnReceive;

    public static GiftBoxRowView CreateInstance(GameObject parent, UserLetter userLetter, Action<UserLetter> onClickBtnReceive)
    {
      var prefab = Resources.Load<GameObject>(PrefabPath);
      // The layer is set on the loaded prefab asset before AddChild, so the new child and its
      // descendants start on the Window layer.
      prefab.SetLayerRecursive(LayerMask.NameToLayer(Layers.Window.StringValue()));
      var newGO = NGUITools.AddChild(parent, prefab);
      newGO.name = typeof(GiftBoxRowView).Name;
      var instance = newGO.GetComponent<GiftBoxRowView>();
      // The letter is assigned before the button is wired, so the click handler never sees a null
      // UserLetter.
      instance.UserLetter = userLetter;
      instance.onClickBtnReceive = onClickBtnReceive;
      instance.InitButton();
      return instance;
    }

		/// <summary>
    /// テクスチャのロードが完了しているか
    /// </summary>
    private bool isTextureLoaded;

    /// <summary>
    /// テクスチャの読み込みを待っているときにDestroyされた場合のフラグ
    /// </summary>
    private bool isDestroy;

    void OnDestroy()
    {
      isDestroy = true;
    }

    /// <summary>
    /// When the texture is already loaded this returns without calling onComplete; onComplete runs
    /// only after a successful load on a live row.
    /// </summary>
    internal void LoadTextureAsync(Action onComplete)
    {
      if (isTextureLoaded)
        return;

      UserLetter.giftship_info.LoadTexture(
        texture =>
        {
          // テクスチャの読み込みが完了してもPrefabが削除されている可能性がある
          if (isDestroy)
            return;

          gameObject.GetChildComponent<UITexture>(Controls.IconTexture).mainTexture = texture;
          // The flag is set only after the texture is applied, so a load that ends after
          // destruction leaves it false.
          isTextureLoaded = true;

          onComplete();
        }
      );
    }

    private void InitButton()
    {
      var btnReceive = gameObject.GetChildComponent<MonsumButton>(Controls.BtnReceive);
      // The handler reads UserLetter at click time, so reassigning the letter changes what is
      // passed; AddTo ends the subscription when this row is destroyed.
      btnReceive.OnClickAsObservableWithRepeatCommonChain(this)
        .Subscribe(x => onClickBtnReceive(UserLetter))
        .AddTo(this);
    }

    /// <summary>
    /// Each string is a child path relative to the row root, resolved by GetChildComponent.
    /// </summary>
    enum Controls
    {
      [StringValue("Icon/Texture")]
      IconTexture,
      [StringValue("Icon/RoleSprite")]
      RoleSprite,
      [StringValue("Name")]
      NameLabel,
      [StringValue("Title")]
      TitleLabel,
      [StringValue("Limit")]
      LimitLabel,
      [StringValue("BtnReceive")]
      BtnReceive,
    }
  }
}
