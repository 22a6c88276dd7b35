/*
 * Controls the home screen character: it loads its model when the key changes, answers taps with a
 * sound effect, a speech message and a callback, plays a win motion at random intervals, and
 * tweens the parent between positions. Messages are filtered when the key is set by gender,
 * personality, time zone and time window. They are then served by category in rotation:
 * ShowMessage tries the active category, and ShowNextCategoryMessage moves on and retries until
 * every category has been skipped in a row. Motions are animator bool parameters named after
 * MotionName values. The motion timers and the message-hiding timer are kept as disposables so
 * that StopMotion and HideMessage can cancel them.
 */
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Util;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using App.Api;
using App.Api.DomainModel;
using App.Api.EnumModel;

namespace App.View.Home
{
  /// <summary>
  /// ホームのキャラクタービュー
  /// </summary>
  sealed class HomeCharacter : MonoBehaviour
  {
    private static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(HomeCharacter).Name;
    /// <summary>
    /// Measured in seconds, this is how often StartRandomMotion reschedules itself.
    /// </summary>
    private const int RandomMotionInterval = 10;
    /// <summary>
    /// This bound is passed to RandomUtil.GetRandom to pick the delay, in seconds, before a win
    /// motion.
    /// </summary>
    private const int StartMotionMax = 9;
    private const float RunTime = 1f;
    private const float WinTime = 3f;
    private const float MessageActiveTime = 3f;
    private const int DefautWindowLayerDepth = 203;
    private const double OnClickIntervalSec = 1d;

    /// <summary>
    /// This counts the enum's names and drives both the category wraparound and the skip limit. The
    /// rotation assumes categories are numbered from 0 to MessageCategoryMax - 1.
    /// </summary>
    private static readonly int MessageCategoryMax = Enum.GetNames(typeof(HomeCharacterMessageCategory)).Count();
    private enum Controls
    {
      [StringValue("UITopPanel")]
      UITopPanel,
      [StringValue("UITopPanel/Message")]
      Message,
      [StringValue("model")]
      Model,
    }

    internal Vector3 DefaultPos { get; set; }

    private string _characterKey;
    internal App.Api.DomainModel.CharacterInfo CharacterInfo
    {
      get { return App.Api.DomainModel.CharacterInfo.GetItem(CharacterKey); }
    }
    internal string CharacterKey
    {
      get
      {
        return _characterKey;
      }
      set
      {
        // Assigning the same key again skips the model reload and message filtering.
        if (_characterKey == value)
          return;

        _characterKey = value;
        ModelUtil.InitCharacterModel(gameObject, value, new Vector3(180.0f, 180.0f, 180.0f), false, modelGO =>
              {
                // A destroyed Unity object compares equal to null, so a model that finishes
                // loading after this character is gone is thrown away.
                if (this == null)
                {
                  Destroy(modelGO);
                  return;
                }

                // Until this callback runs, animator is null and the Motion setter ignores every
                // change.
                animator = gameObject.GetComponentInChildren<Animator>();
              });
        // The time is captured once so that every message is tested against the same instant. The
        // list is rebuilt only when the key changes.
        var unixNow = DateTimeUtil.UnixNow;
        characterMessages = MonsumCache.StaticData.home_character_messages
          .Where(x => x.gender_key == CharacterInfo.gender_key && x.personality_key == CharacterInfo.personality_key)
          .Where(x => x.AppTimeZone == MonsumUtil.AppTimeZoneNow || x.AppTimeZone == AppTimeZone.all)
          .Where(x => x.start_time <= unixNow && x.end_time > unixNow)
          .ToArray();
      }
    }

    internal MyPage MyPage { get; set; }

    internal long OshiraseLastUpdateTimes { get; set; }

    internal Action OnClick { get; set; }
    internal Action OnLongPress { get; set; }

    private MotionName _motion;
    private MotionName Motion
    {
      get
      {
        return _motion;
      }
      set
      {
        if (_motion == value)
          return;

        // While the animator is not ready, the change is dropped and _motion keeps its old value.
        if (animator == null || !animator.isInitialized)
          return;

        // The old parameter is cleared before the new one is set, so only one motion bool is true
        // at a time.
        animator.SetBool(_motion.ToString(), false);
        _motion = value;
        animator.SetBool(value.ToString(), true);
      }
    }

    private GameObject _modelGO;
    private GameObject ModelGO
    {
      get
      {
        if (_modelGO == null)
        {
          // The lookup is cached. It runs again only if the cached object has been destroyed.
          _modelGO = gameObject.FindChildGO(Controls.Model.StringValue());
        }

        return _modelGO;
      }
    }
    private Animator animator;
    private IDisposable startMotion;
    private IDisposable waitMotion;
    private IDisposable winMotion;
    private IDisposable hideMessageSub;
    private HomeCharacterMessage[] characterMessages;
    private Action onRunCompletion;
    private Vector3 runningTo = Vector3.zero;
    private bool initialized;
    private int skippedMessageCategories;

    private HomeCharacterMessageCategory _activeMessageCategory;
    private HomeCharacterMessageCategory ActiveMessageCategory
    {
      get
      {
        return _activeMessageCategory;
      }
      set
      {
        // Incrementing past the last category wraps to unread_info. With five names, for example,
        // a value of 5 becomes unread_info.
        if ((int)value >= MessageCategoryMax)
        {
          value = HomeCharacterMessageCategory.unread_info;
        }
        _activeMessageCategory = value;
      }
    }

    internal static HomeCharacter CreateInstance(GameObject parent)
    {
      var prefab = Resources.Load<GameObject>(PrefabPath);
      var instance = NGUITools.AddChild(parent, prefab);
      instance.name = typeof(HomeCharacter).Name;
      UIPanel topPanel = instance.GetChildComponent<UIPanel>(Controls.UITopPanel);
      topPanel.gameObject.SetLayerRecursive(LayerMask.NameToLayer(
                         Layers.UITop.StringValue()));
      if (Layers.Window.Equals(Layers.UITop))
      {
        topPanel.depth = DefautWindowLayerDepth;
      }

      return instance.GetComponent<HomeCharacter>();
    }

    internal void InitObservable()
    {
      if (initialized)
        return;

      initialized = true;
      // The initialized flag above keeps repeated calls from adding duplicate subscriptions.
      // OnClick and OnLongPress are invoked without null checks, so they must be set before the
      // first tap.
      var btn = GetComponent<UIButton>();
      btn.OnClickAsObservable()
        .Subscribe(_ =>
        {
          Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button);
          ShowMessage();
          OnClick();
        }
        )
      .AddTo(this);

      btn.OnLongPressAsObservable()
        .Subscribe(_ =>
        {
          Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button);
          OnLongPress();
        }
        )
      .AddTo(this);
    }

    private void ShowMessage()
    {
      // With no filtered messages, a tap plays the sound and calls OnClick but shows nothing.
      if (characterMessages.IsEmpty())
      {
        return;
      }

      bool shouldShow = false;
      switch (ActiveMessageCategory)
      {
        case HomeCharacterMessageCategory.unread_info:
          // Unread info qualifies only when notices were updated after they were last opened.
          shouldShow = OshiraseLastUpdateTimes > MonsumCache.OshiraseLastOpenTime;
          break;
        case HomeCharacterMessageCategory.not_received_gift:
          shouldShow = !MonsumCache.UserLetters.IsEmpty();
          break;
        case HomeCharacterMessageCategory.event_open:
          shouldShow = MonsumCache.MedalShopEventInfosNow.Any();
          break;
        case HomeCharacterMessageCategory.tips:
          shouldShow = true;
          break;
        case HomeCharacterMessageCategory.etc:
          shouldShow = true;
          break;
        default:
          // Any category value not listed here throws.
          throw new InvalidOperationException();
      }

      if (!shouldShow)
      {
        ShowNextCategoryMessage();
        return;
      }

      var availableMessages = characterMessages.Where(x => x.HomeCharacterMessageCategory == ActiveMessageCategory).ToArray();
      if (availableMessages.IsEmpty())
      {
        ShowNextCategoryMessage();
        return;
      }
      // A successful show resets the run of consecutive skips.
      skippedMessageCategories = 0;

      // Disposing the previous hide timer here stops it from hiding the new message early.
      HideMessage();

      var panel = this.FindChildGO(Controls.Message);
      panel.GetComponentInChildren<UILabel>().text = availableMessages.Random().message;
      panel.SetActive(true);
      hideMessageSub = Observable.Timer(TimeSpan.FromSeconds(MessageActiveTime))
        .TakeUntilDisable(this)
        .Subscribe(__ => HideMessage())
        .AddTo(this);

      // The next tap starts from the following category. For example, after unread_info is shown,
      // the next tap tries not_received_gift.
      ActiveMessageCategory++;
    }

    // The next category's message, unless every category has been skipped in a row.
    private void ShowNextCategoryMessage()
    {
      // Traced with categories numbered 0 to 4: if all five fail, the fifth skip resets the
      // counter and stops, and five wrapped increments leave the category where it started.
      ActiveMessageCategory++;
      if (++skippedMessageCategories >= MessageCategoryMax)
      {
        skippedMessageCategories = 0;
        return;
      }
      ShowMessage();
    }

    internal void StartRandomMotion()
    {
      // Two timers are started here. One plays Win after a random delay, and the other calls this
      // method again after RandomMotionInterval. Each callback disposes and clears its own handle,
      // so after StopMotion has cleared a handle, its callback does nothing.
      var random = RandomUtil.GetRandom(StartMotionMax);
      waitMotion = Observable.Return(Unit.Default)
        .Delay(TimeSpan.FromSeconds(random))
        .First()
        .TakeUntilDisable(this)
        .Subscribe(_ =>
        {
          if (waitMotion == null)
            return;

          waitMotion.Dispose();
          waitMotion = null;

          Win();
        })
      .AddTo(this);

      startMotion = Observable.Return(Unit.Default)
        .Delay(TimeSpan.FromSeconds(RandomMotionInterval))
        .First()
        .TakeUntilDisable(this)
        .Subscribe(_ =>
        {
          if (startMotion == null)
            return;

          startMotion.Dispose();
          startMotion = null;

          StartRandomMotion();
        })
      .AddTo(this);
    }

    private void Win()
    {
      // No win motion plays while the character is moving.
      if (Motion == MotionName.Move)
        return;

      Motion = MotionName.Win;
      winMotion = Observable.Return(Unit.Default)
      .Delay(TimeSpan.FromSeconds(WinTime))
      .First()
      .TakeUntilDisable(this)
      .Subscribe(___ =>
        {
          if (winMotion == null)
            return;

          // If a move has started in the meantime, Motion is not reset to Wait.
          if (Motion == MotionName.Move)
            return;

          Motion = MotionName.Wait;
        })
      .AddTo(this);
    }

    internal void Run(Vector3 from, Vector3 to, Action completion, bool animation = true)
    {
      HideMessage();

      if (animation)
      {
        // StopMotion runs before the new completion is stored, so a run still in progress snaps to
        // its target and fires its old completion first.
        StopMotion();
        onRunCompletion = completion;

        transform.parent.localPosition = from;
        // Inside this branch animation is always true, so the duration is always RunTime.
        iTweenWrapper.iTweenValueTo(gameObject, from, to, animation ? RunTime : 0.0f, v =>
            {
              transform.parent.localPosition = (Vector3)v;
            }, v =>
            {
              runningTo = to;
              Motion = MotionName.Move;
              // The model faces the direction of travel. For example, going from x = 0 to x = 100
              // gives 0 - 100 < 0, so the angle is 90 degrees.
              if (transform.parent.localPosition.x - to.x < 0f)
              {
                ModelGO.transform.localEulerAngles = new Vector3(0f, 90f);
              }
              else
              {
                ModelGO.transform.localEulerAngles = new Vector3(0f, -90f);
              }
            }, v =>
            {
              // A zero runningTo marks that no run is in progress, which StopMotion checks.
              runningTo = Vector3.zero;
              Motion = MotionName.Wait;
              ModelGO.transform.localEulerAngles = new Vector3(0f, 180f);
              StartRandomMotion();
              completion();
            }, iTween.LoopType.none, iTween.EaseType.linear);
      }
      else
      {
        // Without animation, the character jumps to the target and completion runs at once, with
        // motions and facing left unchanged.
        transform.parent.localPosition = to;
        completion();
      }
    }

    internal void StopMotion()
    {
      HideMessage();
      Motion = MotionName.Wait;
      ModelGO.transform.localEulerAngles = new Vector3(0f, 180f);
      iTweenWrapper.Stop(gameObject);
      // If a run was cut short, the character snaps to its target and the pending completion fires
      // exactly once.
      if (runningTo != Vector3.zero)
      {
        transform.parent.localPosition = runningTo;
        runningTo = Vector3.zero;
        if (onRunCompletion != null)
        {
          onRunCompletion();
          onRunCompletion = null;
        }
      }

      if (waitMotion != null)
      {
        waitMotion.Dispose();
        waitMotion = null;
      }
      if (startMotion != null)
      {
        startMotion.Dispose();
        startMotion = null;
      }
      if (winMotion != null)
      {
        winMotion.Dispose();
        winMotion = null;
      }
    }

    internal void HideMessage()
    {
      this.FindChildGO(Controls.Message).SetActive(false);
      // Disposing the timer stops a later tick from hiding a message shown after this call.
      if (hideMessageSub != null)
      {
        hideMessageSub.Dispose();
      }
    }
  }

  /// <summary>
  /// SetState only performs the one-time OnInit and never applies state colours, so hover and press
  /// do not change how this button looks.
  /// </summary>
  sealed class HomeCharacterUIButton : UIButton
  {
    public override void SetState(UIButtonColor.State state, bool immediate)
    {
      if (!mInitDone)
      {
        mInitDone = true;
        OnInit();
      }
    }
  }
}
