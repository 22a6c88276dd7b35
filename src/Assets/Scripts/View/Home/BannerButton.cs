/*
 * Shows a clickable home banner. The prefab is cached in a static field after its first load, and
 * CreateInstance adds a copy under the parent. Assigning BannerInfo loads the banner image from
 * the cache at this widget's size. While the object is enabled, each click plays a button sound
 * and then calls OnClick.
 */
using System;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Resource;
using App.Manager;
using UniRx;
using UnityEngine;

namespace App.View.Home
{
  internal sealed class BannerButton : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(BannerButton).Name;

    enum Controls
    {
      [StringValue("Texture")] Texture
    }

    static GameObject _prefab = null;

    internal BannerInfo BannerInfo
    {
      set
      {
        var widget = gameObject.GetComponent<UIWidget>();
        // The widget's width and height are passed so the cached image is requested at the
        // banner's displayed size.
        this.GetChildComponent<UITexture>(Controls.Texture).mainTexture = MonsumCache.GetCacheImage(CacheImageType.EventBanner, value.image_url, widget.width, widget.height);
      }
    }
    
    /// <summary>
    /// May be left null; a click then only plays the sound.
    /// </summary>
    internal Action OnClick { get; set; }
    
    static GameObject Prefab
    {
      get
      {
        if (_prefab == null) { _prefab = Resources.Load<GameObject>(PrefabPath); }
        return _prefab;
      }
    }

    internal static BannerButton CreateInstance(GameObject parent)
    {
      var content = NGUITools.AddChild(parent, Prefab);
      content.name = typeof(BannerButton).Name;
      return content.GetComponent<BannerButton>();
    }
    
    /// <summary>
    /// The subscription is made again on every enable. TakeUntilDisable ends it on disable, so
    /// repeated enable and disable cycles leave only one handler.
    /// </summary>
    void OnEnable()
    {
      gameObject.GetComponent<UIButton>().OnClickAsObservable(0.05)
        .TakeUntilDisable(this)
        .Subscribe(_ =>
        {
          Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button, 0);
          
          if (OnClick != null) { OnClick(); }
        })
        .AddTo(this);
    }
  }
}
