/*
 * Shows a gacha banner with an optional countdown. CreateInstance adds the cached prefab under the
 * parent. SetData loads the banner image at this widget's size and, when show_time_left_flag is
 * set, starts a CountDownTimer. The timer writes the remaining time into a label on each tick and
 * an end message when it finishes. While the object is enabled, a click plays a sound and calls
 * OnClick.
 */
using System;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Util;
using UniRx;
using UnityEngine;

namespace App.View.Home
{
  class GachaBannerButton : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(GachaBannerButton).Name;

    enum Controls
    {
      [StringValue("Texture")]          Texture,
      [StringValue("RemainTime")]       RemainTimeContainer,
      [StringValue("RemainTime/Label")] RemainTimeLabel
    }

    static GameObject _prefab = null;

    /// <summary>
    /// May be null; a click then only plays the sound.
    /// </summary>
    internal Action OnClick { get; set; }

    /// <summary>
    /// Created lazily on the first SetData that needs it and reused by later calls.
    /// </summary>
    CountDownTimer countDownTimer;

    static GameObject Prefab
    {
      get
      {
        if (_prefab == null) { _prefab = Resources.Load<GameObject>(PrefabPath); }
        return _prefab;
      }
    }

    internal static GachaBannerButton CreateInstance(GameObject parent)
    {
      var content = NGUITools.AddChild(parent, Prefab);
      content.name = typeof(GachaBannerButton).Name;
      var component = content.GetComponent<GachaBannerButton>();
      return component;
    }

    internal void SetData(GachaBannerInfo gachaBannerInfo, GachaBaseInfo gachaBaseInfo, long dataGetTime)
    {
      var widget = GetComponent<UIWidget>();
      this.GetChildComponent<UITexture>(Controls.Texture).mainTexture = MonsumCache.GetCacheImage(CacheImageType.GachaBanner, gachaBannerInfo.image_url, widget.width, widget.height);

      var remainTimeContainer = this.FindChildGO(Controls.RemainTimeContainer);
      // The remaining-time container is visible only when the flag is set; otherwise no timer is
      // started.
      remainTimeContainer.SetActive(gachaBaseInfo.show_time_left_flag);

      if (gachaBaseInfo.show_time_left_flag)
      {
        // タイマー起動
        if (countDownTimer == null)
        {
          countDownTimer = new CountDownTimer();
        }
        // The end time is time_left plus dataGetTime; for example, 3600 and 1000000 give 1003600
        // for CreateDateTime.
        countDownTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(gachaBaseInfo.time_left + dataGetTime), (ticks) =>
        {
          this.GetChildComponent<UILabel>(Controls.RemainTimeLabel).text = MonsumLocalization.GetCountDownStr(ticks);
        }, () =>
        {
          // Once the countdown ends, the label switches from the remaining time to the gacha end
          // text.
          this.GetChildComponent<UILabel>(Controls.RemainTimeLabel).text = MonsumLocalization.Get(LocalizationKey.popup_title_gacha_end);
        });
      }
    }

    void OnEnable()
    {
      // TakeUntilDisable ends this subscription on disable, so each enable leaves exactly one
      // click handler.
      GetComponent<UIButton>().OnClickAsObservable(0.05)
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
