/*
 * Runs the login-bonus screen. Assigning XloginLog builds one sheet per gift list, marks stamps
 * already earned as stamped and newly earned ones for animation, and picks the background texture.
 * BeforeFadeIn puts the widgets in their start state. AfterFadeIn runs the intro animations in
 * parallel, while a timer chain plays the pending stamps sheet by sheet through
 * NextSheetAnimation. Only when that chain ends does a click on the container play a sound and
 * invoke OnClickScreen. XloginLog must be set with a non-empty gift list before BeforeFadeIn,
 * since both call sheets.First().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Manager;
using App.View.Common;
using UnityEngine;
using UniRx;

namespace App.View.LoginBonus
{
	internal sealed class LoginBonusSceneView :MonsumSceneViewBase
	{
		public override Boolean ShowHeader
		{
			get { return false; }
		}

		public override Boolean ShowFooter
		{
			get { return false; }
		}

		public override Boolean NeedRelayout
		{
			get { return true; }
		}		

		/// <summary>
		/// Setting this rebuilds the sheet grid. A null value only clears the grid and leaves the
		/// sheets array unchanged.
		/// </summary>
		internal XloginLog XloginLog
		{
			get
			{
				return this._xloginLog;
			}
			set
			{
				this._xloginLog = value;
				// Old sheets are destroyed before new ones are created, so repeated assignments do
				// not stack sheets in the grid.
				NGUITools.DestroyChildren(this.sheetGrid.transform);
				if (value == null)
				{
					return;
				}
				this.sheets = value.GiftshipInfosList.Select(x =>
				{
					LoginBonusSheetView sheet = LoginBonusSheetView.CreateInstance(this.sheetGrid.gameObject);
					sheet.GiftshipInfos = x;
					return sheet;
				}).ToArray();
				((LoginBonusSheetView)(this.sheets.First())).Hide = true;
				// Stamps are numbered across all sheets, sheet by sheet and row by row. With
				// StampedIndex 3 and StampEndIndex 5, stamps 0 to 2 show as stamped, 3 and 4 are
				// queued for the push animation, and 5 onward stay blank.
				this.sheets.SelectMany((LoginBonusSheetView x) =>
					x.Rows.Select((LoginBonusRowView y) => y.stampView)).ForEachWithIndex((LoginBonusStampView x, Int32 i) =>
				{
					if (i < value.StampedIndex)
					{
						x.IsStamped = true;
					}
					else if (i < value.StampEndIndex)
					{
						x.IsStampAnimation = true;
					}
				});
				this.sheetGrid.Reposition();
				this.messageLabel.text = value.message;
				// NORMAL uses normalTexture, and every other category uses specialTexture.
				if (value.LoginBonusCategory == Api.EnumModel.LoginBonusCategory.NORMAL)
				{
					this.background.mainTexture = this.normalTexture;
				}
				else
				{
					this.background.mainTexture = this.specialTexture;
				}
			}
		}

		/// <summary>
		/// Created under titleGO on first access and then reused, so repeated fade-ins do not
		/// instantiate another title.
		/// </summary>
		private LoginBonusTextAnimationView NormalTitleAnimation
		{
			get
			{
				if (this._normalTitleAnimation == null)
				{
					this._normalTitleAnimation = LoginBonusTextAnimationView.CreateInstance(this.titleGO);
				}
				return this._normalTitleAnimation;
			}
		}

		private LoginBonusSpTextAnimationView SpecialTitleAnimation
		{
			get
			{
				if (this._specialTitleAnimation == null)
				{
					this._specialTitleAnimation = LoginBonusSpTextAnimationView.CreateInstance(this.titleGO);
				}
				return this._specialTitleAnimation;
			}
		}

		/// <summary>
		/// Called without a null check from the click handler once the animations end, so it must
		/// be assigned by then.
		/// </summary>
		public Action OnClickScreen { get; set; }

		/// <summary>
		/// Caches child widgets by the paths in Controls, and the other methods assume this has
		/// run. The grid and its centring component share the same child object.
		/// </summary>
		public override void OnPreload()
		{
			this.titleGO = this.FindChildGO(Controls.TilteContainer);
			this.tapScreenGO = this.FindChildGO(Controls.TapScreen);
			this.background = this.GetChildComponent<UITexture>(Controls.Background);
			this.messageBg = this.GetChildComponent<UISprite>(Controls.Message);
			this.messageLabel = this.GetChildComponent<UILabel>(Controls.MessageLabel);
			this.fairy = this.GetChildComponent<UIWidget>(Controls.Fairy);
			this.fairySprite = this.GetChildComponent<UISprite>(Controls.FairySprite);
			this.sheetGrid = this.GetChildComponent<UIGrid>(Controls.UIWrapGrid);
			this.uiCenter = this.GetChildComponent<UICenterOnChild>(Controls.UIWrapGrid);
		}

		/// <summary>
		/// The subscription is tied to this component through AddTo.
		/// </summary>
		public override void OnEnableChanged(Boolean enable)
		{
			if (!enable)
			{
				return;
			}
			this.GetChildComponent<UIWidget>((Enum)Controls.Container)
				.OnClickAsObservableWithRepeatCommonChain(this)
				.Subscribe(x =>
				{
					// Clicks made during the intro and the stamp sequence are ignored.
					if (!this.isAnimationEnd)
					{
						return;
					}
					SoundManager.Instance.PlaySe(SEType.S0002Button);
					this.OnClickScreen();
				}).AddTo(this);
		}

		public override void BeforeFadeIn()
		{
			// Stamp playback begins at the sheet the log names, not necessarily the first one.
			this.sheetIndex = this.XloginLog.BeginSheetIndex;
			this.tapScreenGO.SetActive(false);
			this.background.transform.localPosition = BackgroundDefaultPosition;
			// The grid is centred on the first sheet before the fade-in, and AfterFadeIn later
			// slides it to the start sheet.
			this.uiCenter.CenterOn(this.sheets.First().transform);
			this.messageBg.gameObject.SetActive(false);
			// The fairy, message and titles start hidden so that the AfterFadeIn animations reveal
			// them.
			this.fairySprite.alpha = 0;
			this.isAnimationEnd = false;
			this.NormalTitleAnimation.gameObject.SetActive(false);
			this.SpecialTitleAnimation.gameObject.SetActive(false);
		}

		public override void AfterFadeIn()
		{
			// Merge runs six animations at once. The message and sheet pop-ins wait 0.3 s and 1 s
			// first. The empty subscription only starts them, and TakeUntilDisable stops them if
			// the view is disabled.
			Observable.FromCoroutine<Unit>(this.AsyncBackgroundAnimation)
				.Merge(Observable.FromCoroutine<Unit>(this.GetTextAsyncAnimation),
					Observable.FromCoroutine<Unit>(this.AsyncFairyAlphaAnimation),
					Observable.FromCoroutine<Unit>(this.AsyncFairyScaleAnimation),
					Observable.Concat(Observable.Timer(TimeSpan.FromSeconds(MessageDelaySec)).Select(_ => Unit.Default),
						Observable.FromCoroutine<Unit>(this.AsyncMessageScaleAnimation)),
					Observable.Concat(Observable.Timer(TimeSpan.FromSeconds(SheetDelaySec)).Select(_ => Unit.Default),
						Observable.FromCoroutine<Unit>(this.AsyncSheetScaleAnimation)))
			    .TakeUntilDisable(this).Subscribe(_ => { })
			    .AddTo(this);

			LoginBonusSheetView sheet = this.sheets.ElementAtOrDefault(this.sheetIndex);
			// This is a lazy sequence with one entry per pending stamp on the start sheet: a 0.3 s
			// wait followed by that stamp's push animation.
			IEnumerable<IObservable<Unit>> stampObservables = sheet.Rows
				.Where(x => x.stampView.IsStampAnimation)
				.Select((LoginBonusRowView x) =>
				        Observable.Concat(Observable.Timer(TimeSpan.FromSeconds(StampAnimIntervalSec))
				                          .Select(__ => Unit.Default),
				                          Observable.FromCoroutine((IObserver<Unit> y) =>
				                          x.stampView.AsyncPushAnimation(y))));

			// After 2 s the grid centres on the start sheet and Concat plays its stamps one after
			// another. Completion advances sheetIndex and hands over to NextSheetAnimation. For
			// example, with pending stamps on sheets 0 and 1 only, sheet 0 plays, then sheet 1
			// after a 0.5 s delay, and then sheet 2 ends the chain.
			Observable.Timer(TimeSpan.FromSeconds(StampAnimDelaySec))
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					this.uiCenter.CenterOn(sheet.transform);
					Observable.Concat(stampObservables)
					.TakeUntilDisable(this)
					.Subscribe(__ => { }, () =>
					{
						++this.sheetIndex;
						this.NextSheetAnimation();
					})
					.AddTo(this);
				}).AddTo(this);
		}

		/// <summary>
		/// This is not an iterator, so the title object is activated as soon as FromCoroutine calls
		/// it. The returned enumerator then drives the observer.
		/// </summary>
		private IEnumerator GetTextAsyncAnimation(IObserver<Unit> observer)
		{
			if (this.XloginLog.LoginBonusCategory == Api.EnumModel.LoginBonusCategory.NORMAL)
			{
				this.NormalTitleAnimation.gameObject.SetActive(true);
				return this.NormalTitleAnimation.AsyncAnimation(observer);
			}
			this.SpecialTitleAnimation.gameObject.SetActive(true);
			return this.SpecialTitleAnimation.AsyncPushAnimation(observer);
		}

		/// <summary>
		/// Recursive step that plays the current sheet's pending stamps and then advances. It stops
		/// when the index runs past the last sheet or reaches a sheet with no pending stamp, even
		/// if later sheets have some.
		/// </summary>
		private void NextSheetAnimation()
		{
			LoginBonusSheetView sheet = this.sheets.ElementAtOrDefault(this.sheetIndex);
			if (sheet != null && sheet.Rows.Any(x => x.stampView.IsStampAnimation))
			{
				Observable.Timer(TimeSpan.FromSeconds(SheetSlideDelaySec))
					.TakeUntilDisable(this)
					.Subscribe(_ =>
						{
							this.uiCenter.CenterOn(sheet.transform);
							Observable.Concat(sheet.Rows
								.Where(x => x.stampView.IsStampAnimation)
								.Select((LoginBonusRowView x) =>
											Observable.Concat(Observable.Timer(TimeSpan.FromSeconds(StampAnimIntervalSec))
							             .Select(__ => Unit.Default),
							             Observable.FromCoroutine((IObserver<Unit> y) =>
							             x.stampView.AsyncPushAnimation(y)))))
					          .TakeUntilDisable(this).Subscribe(__ => { }, () =>
						{
							++this.sheetIndex;
							this.NextSheetAnimation();
						})
						.AddTo(this);
					})
				    .AddTo(this);
			}
			else
			{
				// This is the only place input is enabled and the tap prompt is shown.
				this.isAnimationEnd = true;
				this.tapScreenGO.SetActive(true);
			}
		}

		/// <summary>
		/// Moves the background by BackgroundMoveDiff from its current position. From the default
		/// (0, 400) it ends at (0, -300) after 1.7 s.
		/// </summary>
		private IEnumerator AsyncBackgroundAnimation(IObserver<Unit> observer)
		{
			yield return new TweenPositionCoroutines(this.background.gameObject, this.background.transform.localPosition,
				this.background.transform.localPosition + BackgroundMoveDiff, BackgroundAnimSec, iTween.LoopType.none);
			observer.OnNext(Unit.Default);
		}

		private IEnumerator AsyncFairyScaleAnimation(IObserver<Unit> observer)
		{
			yield return new TweenScaleCoroutines(this.fairy.gameObject, FairyFromScale, FairyToScale, FairyScaleTimeSec);
			observer.OnNext(Unit.Default);
		}

		private IEnumerator AsyncFairyAlphaAnimation(IObserver<Unit> observer)
		{
			// Fades the fairy in over 1 s. It then starts an endless linear ping-pong bob between
			// y 5 and -5 every 0.5 s. The observer is notified as soon as the bob starts.
			yield return new TweenAlphaCoroutines(this.fairySprite, 0, 1, 1f);
			iTweenWrapper.iTweenValueTo(this.gameObject, new Vector3(0, 5), new Vector3(0, -5), 0.5f, x =>
			{
				this.fairySprite.transform.localPosition = (Vector3)x;
			}, null, null, iTween.LoopType.pingPong, iTween.EaseType.linear);
			observer.OnNext(Unit.Default);
		}

		private IEnumerator AsyncMessageScaleAnimation(IObserver<Unit> observer)
		{
			// The scale is forced to one after the tween, so the bubble ends at full size.
			this.messageBg.transform.localScale = MessageScaleAnimBeginScale;
			this.messageBg.gameObject.SetActive(true);
			yield return new TweenScaleCoroutines(this.messageBg.gameObject, Vector3.zero, Vector3.one, MessageScaleAnimTimeSec);
			this.messageBg.transform.localScale = Vector3.one;
			observer.OnNext(Unit.Default);
		}

		/// <summary>
		/// The first sheet is unhidden at scale (0.3, 1), squeezed to (0.1, 1) over 0.1 s, then
		/// grown to full size over 0.05 s, reusing the message scale constants.
		/// </summary>
		private IEnumerator AsyncSheetScaleAnimation(IObserver<Unit> observer)
		{
			LoginBonusSheetView sheet = this.sheets.First();
			sheet.transform.localScale = MessageScaleAnimBeginScale;
			sheet.Hide = false;
			yield return new TweenScaleCoroutines(sheet.gameObject, sheet.transform.localScale,
				MessageScaleAnimMiddleScale, SheetScaleAnimBeginTimeSec);
			yield return new TweenScaleCoroutines(sheet.gameObject, MessageScaleAnimMiddleScale, Vector3.one,
				SheetScaleAnimMiddleTimeSec);
			sheet.transform.localScale = Vector3.one;
			observer.OnNext(Unit.Default);
		}

		/// <summary>
		/// Child paths that FindChildGO and GetChildComponent resolve relative to this view.
		/// </summary>
		private enum Controls
		{
			[StringValue("Background")]
			Background,
			[StringValue("TapScreen")]
			TapScreen,
			[StringValue("Container")]
			Container,
			[StringValue("Container/Title")]
			TilteContainer,
			[StringValue("Container/Fairy")]
			Fairy,
			[StringValue("Container/Fairy/Sprite")]
			FairySprite,
			[StringValue("Container/Message")]
			Message,
			[StringValue("Container/Message/Label")]
			MessageLabel,
			[StringValue("Container/ScrollView/UIWrapGrid")]
			UIWrapGrid
		}

		/// <summary>
		/// All durations and delays are in seconds.
		/// </summary>
		private const Single BackgroundAnimSec = 1.7f;
		private const Single FairyScaleTimeSec = 0.3f;
		private const Single MessageDelaySec = 0.3f;
		private const Single MessageScaleAnimTimeSec = 0.1f;
		private const Single SheetDelaySec = 1f;
		private const Single SheetScaleAnimBeginTimeSec = 0.1f;
		private const Single SheetScaleAnimMiddleTimeSec = 0.05f;
		private const Single StampAnimIntervalSec = 0.3f;
		private const Single StampAnimDelaySec = 2f;
		private const Single SheetSlideDelaySec = 0.5f;

		/// <summary>
		/// The background starts 400 units up and slides down 700 units during the intro.
		/// </summary>
		private static readonly Vector3 BackgroundDefaultPosition = new Vector3(0, 400, 0);
		private static readonly Vector3 BackgroundMoveDiff = new Vector3(0, -700, 0);

		private static readonly Vector3 FairyFromScale = new Vector3(2, 2, 0);
		private static readonly Vector3 FairyToScale = Vector3.one;

		private static readonly Vector3 MessageScaleAnimBeginScale = new Vector3(0.3f, 1);
		private static readonly Vector3 MessageScaleAnimMiddleScale = new Vector3(0.1f, 1);

		[SerializeField]
		private Texture2D normalTexture;

		[SerializeField]
		private Texture2D specialTexture;

		private XloginLog _xloginLog;

		private LoginBonusTextAnimationView _normalTitleAnimation;

		private LoginBonusSpTextAnimationView _specialTitleAnimation;



		private GameObject titleGO;

		private GameObject tapScreenGO;

		private UITexture background;

		private UISprite messageBg;

		private UILabel messageLabel;

		private UIWidget fairy;

		private UISprite fairySprite;

		private UIGrid sheetGrid;

		private UICenterOnChild uiCenter;

		/// <summary>
		/// In GiftshipInfosList order, so sheetIndex indexes into it directly.
		/// </summary>
		private LoginBonusSheetView[] sheets;

		/// <summary>
		/// The sheet whose stamps are animating. It is incremented after each sheet finishes, so it
		/// can exceed the last index.
		/// </summary>
		private Int32 sheetIndex;

		private Boolean isAnimationEnd;
	}
}
