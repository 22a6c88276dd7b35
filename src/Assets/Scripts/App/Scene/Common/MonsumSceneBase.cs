/*
 * Runs one Unity scene as a stack of scene views under the "UI Root/Container" object, and links
 * scenes loaded on top of each other into a chain through beforeScene. LoadSceneAsync either adds
 * a scene to that chain (additive) or destroys the whole chain (single), while PopScene and
 * PopToScene walk back down it and unload the scenes they leave. Inside a scene, sceneViewList
 * works as a stack whose last entry is the active view. Push, pop, replace and re-push all swap
 * views inside a FadeOut callback and end with FadeIn, so the fade overlay covers each swap.
 * OnAcitveSceneChanged rewires the global header and footer menu whenever the active view changes.
 * The rest are shared flows for API calls, image caching, gifts, missions, quests, gacha and error
 * popups, and they all route through these navigation calls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using App.Api.Base;
using App.Api.Client;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Api.Gacha;
using App.Api.Missions;
using App.Api.Quest;
using App.Api.UserLetters;
using App.Common;
using App.Data;
using App.Data.Cache;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Scene.Argument;
using App.Scene.Friend;
using App.Util;
using App.View;
using App.View.Character.Detail;
using App.View.Character.Box;
using App.View.Common;
using App.View.Control;
using App.View.Friend;
using App.View.Gacha;
using App.View.Giftship;
using App.View.Mission;
using App.View.Quest;
using App.View.Home;
using App.View.Tutorial;
using App.View.MedalExchange;
using App.View.Window;

namespace App.Scene.Common
{
	/// <summary>
	/// Subclasses supply the scene type and the first view. The sealed empty Initialize overrides
	/// and the private Awake and Start keep the startup order fixed: Awake preloads views, and
	/// Start either prepares the scene itself or leaves that to the scene that loaded it.
	/// </summary>
	internal abstract class MonsumSceneBase : PresenterBase
	{
		/// <summary>
		/// Default duration for both fades. Subclasses can change it through
		/// SceneFadeInAnimationTime and SceneFadeOutAnimationTime, and passing an explicit duration
		/// to FadeIn or FadeOut overrides it for a single fade.
		/// </summary>
		private const float SceneFadeSec = 0.3f;
		/// <summary>
		/// Window used by ThrottleFirst in OnEnable: after one Escape press triggers Back, further
		/// presses within one second are dropped.
		/// </summary>
		private const float BackKeyIntervalSec = 1f;

		/// <summary>
		/// The StringValue of each member is a hierarchy path below the scene object; FindChildGO
		/// and GetChildComponent are called with these members to reach the root, camera, view
		/// container and fade overlay.
		/// </summary>
		protected enum Controls
		{
			[StringValue("UI Root")]
			UIRoot,
			[StringValue("UI Root/Camera")]
			Camera,
			[StringValue("UI Root/Container")]
			Container,
			/// <summary>
			/// Holds the UIPanel and TweenAlpha that FadeIn and FadeOut drive to cover and uncover
			/// the container.
			/// </summary>
			[StringValue("UI Root/Fade")]
			Fade
		}
		
		protected virtual float SceneFadeInAnimationTime { get { return SceneFadeSec; } }
		protected virtual float SceneFadeOutAnimationTime { get { return SceneFadeSec; } }
		/// <summary>
		/// Read once in Awake to show or hide the shared touch-effect object for this scene.
		/// </summary>
		protected virtual bool ShowTouchEffect { get { return true; } }

		protected abstract SceneTypes GetSceneType();
		protected abstract SceneViewTypes GetFirstSceneViewType();

		/// <summary>
		/// Views that every scene instantiates, inactive, in Awake. Popping a view whose name is in
		/// AllPreload deactivates it instead of destroying it, so it can be reused.
		/// </summary>
		private static readonly SceneViewTypes[] DefaultPreloadSceneView = {
			SceneViewTypes.MissionSceneView,
			SceneViewTypes.CharacterBoxSceneView
		};
		
		/// <summary>
		/// Extra views a subclass wants preloaded; AllPreload appends them after the defaults.
		/// </summary>
		protected virtual SceneViewTypes[] PreloadSceneViews { get { return new SceneViewTypes[0]; } }
		
		protected sealed override IPresenter[] Children { get { return EmptyChildren; } }
		/// <summary>
		/// Written by the previous scene before this one is activated (LoadSceneAsync), or by the
		/// scene above before it is popped (PopScene); null when none was passed.
		/// </summary>
		protected object Argument { get; set; }
		private TweenAlpha _fadeTweenAlpha;
		/// <summary>
		/// Scene directly beneath this one in the additive chain, or null at the root. Walking this
		/// link gives the chain from the top down to the root.
		/// </summary>
		private MonsumSceneBase beforeScene;
		/// <summary>
		/// Set to true when another scene activates this one, so that Start returns early; in that
		/// case the caller runs PrepareAsync and StartCore itself.
		/// </summary>
		protected bool AwakeFromOtherScene { get; set; }
		private bool isBusy;
		/// <summary>
		/// View stack: the last entry is the visible view and earlier entries stay inactive beneath
		/// it. An entry named HomeSceneView is never removed by the pop and replace paths.
		/// </summary>
		private List<MonsumSceneViewBase> sceneViewList = new List<MonsumSceneViewBase>();
		/// <summary>
		/// Null when the stack is empty, so callers that touch its members must handle that case.
		/// </summary>
		internal MonsumSceneViewBase ActiveSceneView { get { return sceneViewList.Count() == 0 ? null : sceneViewList[sceneViewList.Count() - 1]; } }
		/// <summary>
		/// Write-only switch. false sets the UI camera's receiver mask to the Nothing layer mask,
		/// and true sets it from the Everything layer. The same mask is then copied to the
		/// touch-effect camera so both cameras accept or refuse input together.
		/// </summary>
		protected bool TouchEnabled { set {
				this.GetChildComponent<UICamera>(Controls.Camera).eventReceiverMask = !value
						? LayerMask.GetMask(Layers.Nothing.StringValue())
						: LayerMask.NameToLayer(Layers.Everything.StringValue());
				TouchEffectController.Instance.GetChildComponent<UICamera>("Camera").eventReceiverMask = this.GetChildComponent<UICamera>(Controls.Camera).eventReceiverMask;
			}
		}
		/// <summary>
		/// Looks up the overlay tween once and keeps it for later calls.
		/// </summary>
		private TweenAlpha FadeTweenAlpha {
			get { return _fadeTweenAlpha = _fadeTweenAlpha == null ? this.GetChildComponent<TweenAlpha>(Controls.Fade) : _fadeTweenAlpha; }
		}
		/// <summary>
		/// Builds a new array on each access, defaults first, then the subclass list; entries that
		/// repeat are not removed.
		/// </summary>
		private SceneViewTypes[] AllPreload {
			get {
				var preload = DefaultPreloadSceneView.ToList();
				preload.AddRange(PreloadSceneViews);
				return preload.ToArray();
			}
		}
		/// <summary>
		/// Forwards the fading state to the active view and does nothing when there is none.
		/// </summary>
		private bool FadeOutRunning {
			set { if(ActiveSceneView != null){ ActiveSceneView.FadeOutRunning = value; } }
		}
		private QuestTutorialView _questTutorialView;
		/// <summary>
		/// Created inside the container the first time it is read, and reused after that.
		/// </summary>
		protected QuestTutorialView QuestTutorialView { get { return this._questTutorialView = this._questTutorialView != null ? this._questTutorialView : QuestTutorialView.CreateInstance(this.FindChildGO(Controls.Container)); } }
		private PhotonController _photonController;
		public PhotonController PhotonController{
			get{
				// Fetched from PhotonController.Get the first time it is read, and cached after
				// that.
				return this._photonController=this._photonController!=null?this._photonController:PhotonController.Get();
			}
		}
		/// <summary>
		/// True when not in a network room, or when this client is the room's master client.
		/// </summary>
		public bool IsSoloOrHost{
			get{
				return !global::PhotonNetwork.inRoom||global::PhotonNetwork.isMasterClient;
			}
		}

		/// <summary>
		/// Called from OnValidate so the root and camera children carry the UI components this
		/// class reads.
		/// </summary>
		protected virtual void AddRequireComponents()
		{
			this.GetOrAddChildComponent<MonsumUIRoot>(Controls.UIRoot);
			this.GetOrAddChildComponent<MonsumUICamera>(Controls.Camera);
		}

		/// <summary>
		/// Default footer handling: returns to MainScene on its home view and passes the chosen
		/// page in the argument. PopToScene returns false and does nothing if that scene and view
		/// are already showing.
		/// </summary>
		protected virtual void OnPageSelected(FooterMenuPages page)
		{
			var arg = new MainSceneArgument();
			arg.SelectedPage = page;
			PopToScene(
				SceneTypes.MainScene,
				argument: arg,
				toSceneView: SceneViewTypes.HomeSceneView
			);
		}

		/// <summary>
		/// Overrides may finish later or asynchronously. Start keeps the scene object inactive
		/// until completion runs, and LoadSceneAsync waits for it before pushing the first view.
		/// </summary>
		protected virtual void PrepareAsync(Action completion) { completion(); }

		/// <summary>
		/// Hook run after a pushed view is initialized and activated, and before the menu refresh
		/// and fade-in.
		/// </summary>
		protected virtual void OnAwakeSceneView(MonsumSceneViewBase sceneView) { } 
		protected virtual void BeforeFadeInSceneView(){}
		protected virtual void AfterFadeInSceneView(){}
		protected virtual void BeforeFadeOutSceneView(){}
		protected virtual void AfterFadeOutSceneView(){}

		private void OnValidate()
		{
			AddRequireComponents();
		}

		/// <summary>
		/// Sets process-wide frame rate, vsync, physics step and input settings each time a scene
		/// awakes. The object is named after its scene type because LoadSceneAsync finds the new
		/// scene with GameObject.Find(sceneType name), and PopScene unloads the Unity scene by
		/// transform.name, so Unity scene names must match the SceneTypes names.
		/// </summary>
		private void Awake()
		{
			base.Awake();
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = 60;
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			Time.fixedDeltaTime = 1f / 60f;
			Input.multiTouchEnabled = false;
			Screen.fullScreen = false;

			transform.name = GetSceneType().ToString();
			// Keeps the scene object alive across single-mode loads; LoadSceneAsync then destroys
			// the old chain explicitly.
			DontDestroyOnLoad(gameObject);
			TouchEffectController.Instance.gameObject.SetActive(ShowTouchEffect);

			Singleton<LocalNotificationManager>.Instance.CancelAllNotifications();

			// Each preloaded view is named after its enum value so that PushSceneView finds it by
			// name instead of instantiating a second copy, and it is left inactive until pushed.
			AllPreload.ForEach(x =>
			{
				var prefab = GetSceneViewPrefab(x);
				var child = NGUITools.AddChild(this.FindChildGO(Controls.Container), prefab);
				child.name = x.ToString();
				child.SetActive(false);
				var sceneView = child.GetComponent<MonsumSceneViewBase>();
				sceneView.OnPreload();
			});
		}

		protected sealed override void BeforeInitialize() { }
		protected sealed override void Initialize(Unit argument) { base.Initialize(argument); }
		protected sealed override void Initialize() { }

		/// <summary>
		/// Sends the start-session event on every scene start. A scene reached from another scene
		/// returns here because its loader drives startup. Otherwise the object is hidden during
		/// PrepareAsync, then shown, the scene's BGM starts, the first view is pushed and the
		/// loading view is cleared.
		/// </summary>
		private void Start()
		{
			base.Start();
			FoxUtil.SendStartSession();

			if (AwakeFromOtherScene) { return; }
			
			gameObject.SetActive(false);
			
			PrepareAsync(() =>
			{
				gameObject.SetActive(true);
				
				Singleton<SoundManager>.Instance.PlayBgm(GetBgm(GetSceneType()), SceneFadeInAnimationTime);
				StartCore();

				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
			});
		}
		 
		/// <summary>
		/// None selects the subclass's first view. No fade-out is used because nothing is on screen
		/// yet.
		/// </summary>
		private void StartCore(SceneViewTypes sceneView = SceneViewTypes.None)
		{
			PushSceneView(sceneView == SceneViewTypes.None ? GetFirstSceneViewType() : sceneView, needFadeOut: false);
		}

		/// <summary>
		/// The Escape subscription is created on each enable and ended by TakeUntilDisable. Presses
		/// are ignored before the tutorial is complete, and while loading or while a popup or
		/// dialog is open. The scene also registers itself with the URL-scheme and memory-warning
		/// managers, so the most recently enabled scene receives them.
		/// </summary>
		private void OnEnable()
		{
			Observable.EveryUpdate()
				.Where(_ => Input.GetKeyDown(KeyCode.Escape))
				.ThrottleFirst(TimeSpan.FromSeconds(BackKeyIntervalSec))
				.TakeUntilDisable(this)
				.Subscribe(_ => {
					if(!MonsumCache.IsTutorialCompleted) {
						return;
					}
					if (LoadingView.Instance.LoadingType != LoadingView.LoadingTypes.None ||
						PopupManager.Instance.IsOpened ||
						DialogManager.Instance.IsOpened) { return; }
					Back();
				})
				.AddTo(this);

			Singleton<UrlSchemeManager>.Instance.ActiveScene = this;
			Singleton<MemoryWarningManager>.Instance.ActiveScene = this;
		}

		/// <summary>
		/// Loads another Unity scene behind a fade-out. Additive mode links the new scene above
		/// this one, and single mode destroys this scene and every scene beneath it. The new scene
		/// is marked AwakeFromOtherScene, given the argument, prepared, and started on sceneView
		/// (or its first view). NotifyView stays paused until three frames after completion runs.
		/// </summary>
		protected void LoadSceneAsync(SceneTypes sceneType,
			LoadingView.LoadingTypes loadingType = LoadingView.LoadingTypes.Scene,
			bool isAdditive = true,
			object argument = null,
			Action completion = null,
			SceneViewTypes sceneView = SceneViewTypes.None)
		{
			NotifyView.Instance.IsWait = true;
			FadeOut(onComplete: () => {
				LoadingView.Instance.LoadingType = loadingType;
				var sceneName = sceneType.ToString();
				
				// Declared before assignment so that the subscription can dispose of itself inside
				// its own callback.
				IDisposable loadScene = null;
				loadScene = Observable.FromCoroutine<Unit>(x =>
				{
					var operation = SceneManager.LoadSceneAsync(sceneName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
					return AsyncOperationLoad(operation, x);
				})
				.Subscribe(_ =>
				{
					loadScene.Dispose();
					gameObject.SetActive(false);
			
					// Relies on Awake naming the scene root after its scene type.
					var nextScene = GameObject.Find(sceneName).GetComponent<MonsumSceneBase>();
					// The new scene stays inactive while its flag, argument and link are set, and
					// is activated only after the menu is hidden.
					nextScene.gameObject.SetActive(false);
					nextScene. AwakeFromOtherScene = true;
					nextScene.Argument = argument;

					if (isAdditive) { nextScene.beforeScene = this; }
					else {
						// Walks down the chain destroying each scene, and stops after the root,
						// whose beforeScene is null. Example: root Main with Quest above it and
						// this scene on top destroys this scene, then Quest, then Main.
						for (var scene = this; ; )
						{
							var next = scene.beforeScene;
							NGUITools.Destroy(scene.gameObject);
			
							if (next == null) { break; }
							scene = next;
						}
					}

					var menu = GlobalMenuController.Instance;
					// Hides the header and footer until the new scene's first view sets them again
					// in OnAcitveSceneChanged.
					menu.SetVisibility(false, false);

					nextScene.gameObject.SetActive(true);
					SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

					nextScene.PrepareAsync(() =>
					{
						// Changes the BGM only when the target scene uses a different track; the
						// new track starts in the stop callback, after the old one has faded.
						if(Singleton<SoundManager>.Instance.CurrentBgm != GetBgm(sceneType)) {
							Singleton<SoundManager>.Instance.StopBgm(SceneFadeOutAnimationTime, () => Singleton<SoundManager>.Instance.PlayBgm(GetBgm(sceneType), SceneFadeInAnimationTime));
						}
						nextScene.StartCore(sceneView);

						// The loading view stays up for battle starts and while a URL-scheme
						// action is running; otherwise it is cleared here.
						if (loadingType != LoadingView.LoadingTypes.BattleStart && !Singleton<UrlSchemeManager>.Instance.IsRunning)
						{
							LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
						}
						if (completion != null)
						{
							completion();
						}
						// Releases NotifyView three Update frames after the new scene has started.
						Observable.TimerFrame(3, FrameCountType.Update)
							.First()
							.Subscribe((_) => NotifyView.Instance.IsWait = false);
					});
				});
			});
		}

		/// <summary>
		/// Waits for the load only if it has not finished, then emits a single Unit and completes,
		/// so the subscriber in LoadSceneAsync runs once.
		/// </summary>
		private IEnumerator AsyncOperationLoad(AsyncOperation operation, IObserver<Unit> observer)
		{
			if (!operation.isDone) { yield return operation; }
		
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		/// <summary>
		/// Returns false without doing anything when the active Unity scene is already the target
		/// and either no view was asked for or the active view has that name. If the target is
		/// beneath in the chain, the scenes above it are popped; otherwise the target is loaded in
		/// single mode, which replaces the whole chain. Returns true in both of those cases.
		/// </summary>
		protected bool PopToScene(SceneTypes sceneType,
			bool fade = true,
			LoadingView.LoadingTypes loadingType = LoadingView.LoadingTypes.Scene,
			object argument = null,
			SceneViewTypes toSceneView = SceneViewTypes.None)
		{
			if (SceneManager.GetActiveScene().name == sceneType.ToString() && (toSceneView == SceneViewTypes.None || ActiveSceneView.name == toSceneView.ToString()))
			{
				return false;
			}

			var scene = this;
			var hitScene = false;
			// This first pass only finds out whether the target exists below; scene is reset
			// before the second pass.
			for (; scene.beforeScene != null; scene = scene.beforeScene)
			{
				if (scene.beforeScene.GetSceneType() == sceneType)
				{
					hitScene = true;
					break;
				}
			}

			if (hitScene)
			{
				scene = this;
				MonsumSceneBase next;
				// Each scene between this one and the target is popped with no fade, and next is
				// read before PopScene starts tearing that scene down. Example: root Main, then A,
				// then this scene B, with target Main: B pops silently, then the loop stops at A.
				for (; scene.beforeScene != null; scene = next)
				{
					if (scene.beforeScene.GetSceneType() == sceneType) { break; }
					next = scene.beforeScene;
					scene.PopScene(false, false);
				}
				// The scene directly above the target pops with the requested fade, the argument
				// and the view, which reveals the target.
				scene.PopScene(fade, fade, argument, toSceneView);
			}
			else
			{
				LoadSceneAsync(sceneType, loadingType, false, argument, sceneView: toSceneView);
			}
			return true;
		}

		/// <summary>
		/// Returns false at the root. Otherwise the scene beneath gets the argument and the
		/// AwakeFromOtherScene flag, this scene fades out and is destroyed, and the scene beneath
		/// is reactivated and fades in. After the fade-in, this Unity scene and any unused assets
		/// are unloaded.
		/// </summary>
		protected bool PopScene(bool needFadeOut = true,
			bool needFadeIn = true,
			object argument = null,
			SceneViewTypes toSceneView = SceneViewTypes.None)
		{
			if (beforeScene == null) { return false; }

			beforeScene.Argument = argument;
			beforeScene.AwakeFromOtherScene = true;

			if(Singleton<SoundManager>.Instance.CurrentBgm != GetBgm(beforeScene.GetSceneType())) {
				Singleton<SoundManager>.Instance.StopBgm(SceneFadeOutAnimationTime);
			}

			BeforeFadeOut();

			FadeOut(
				duration: needFadeOut ? default(float?) : 0f,
				onComplete: () =>
				{
					AfterFadeOut();

					// Captured before the object is destroyed; it equals the Unity scene name
					// because of the naming done in Awake.
					var sceneName = transform.name;
					var beforeManagementScene = SceneManager.GetSceneByName(beforeScene.GetSceneType().ToString());

					NGUITools.Destroy(gameObject);
					beforeScene.gameObject.SetActive(true);
					SceneManager.SetActiveScene(beforeManagementScene);

					// The lower scene's overlay is played in FadeOut's direction with zero
					// duration, so that scene starts fully covered, and FadeIn then reveals it.
					beforeScene.FadeTweenAlpha.duration = 0f;
					iTweenWrapper.Play(beforeScene.FadeTweenAlpha, true);

					Singleton<SoundManager>.Instance.PlayBgm(GetBgm(beforeScene.GetSceneType()), SceneFadeInAnimationTime);

					// When a view is requested, the lower scene's stack is unwound to it without
					// fading before the menu refresh and fade-in.
					if (toSceneView != SceneViewTypes.None)
					{
						beforeScene.PopToSceneView(toSceneView, false);
					}
					beforeScene.OnAcitveSceneChanged();
					beforeScene.FadeIn(
						duration: needFadeIn ? default(float?) : 0f,
						onComplete: () =>
						{
							// Before unloading, every root object outside the DontDestroyOnLoad
							// scene is moved into the revealed scene, so that UnloadScene does not
							// remove objects created while this scene was active.
							GameObject[] caches = Array.FindAll(FindObjectsOfType<GameObject>(), x
							                                    => x.scene.name != "DontDestroyOnLoad" && x.transform.parent == null);

							foreach (GameObject cache in caches)
							{
								SceneManager.MoveGameObjectToScene(cache, beforeManagementScene);
							}

							SceneManager.UnloadScene(sceneName);
							Resources.UnloadUnusedAssets();
						});
				});
			return true;
		}

		/// <summary>
		/// Reuses a child already named after the view type (a preloaded or hidden view), or else
		/// instantiates its prefab. After the fade-out the previous view is hidden but kept in the
		/// stack, and the new view is appended, initialized and shown. The callbacks run in this
		/// order: beforeFadeIn, OnAwakeSceneView, menu refresh, fade-in, afterFadeIn, then
		/// afterTimeFrame three frames later.
		/// </summary>
		internal void PushSceneView(SceneViewTypes sceneViewType,
		                            bool needFadeOut = true,
		                            bool needFadeIn = true,
		                            Action<MonsumSceneViewBase> beforeFadeIn = null,
		                            Action<MonsumSceneViewBase> afterFadeIn = null,
		                            Action afterTimeFrame = null)
		{
			var container = this.FindChildGO(Controls.Container);
			
			var childSceneView = container.GetChilds(false).FirstOrDefault(x => x.name == sceneViewType.ToString());
			if(childSceneView == null)
			{
				GameObject sceneViewPrefab = GetSceneViewPrefab (sceneViewType);
				var action = NGUITools.AddChild(container,sceneViewPrefab);
				action.name = sceneViewType.ToString();
				childSceneView = action;
			}
				
			var sceneView = childSceneView.GetComponent<MonsumSceneViewBase>();
			sceneView.gameObject.SetActive(false);

			// Replaced on every push, so whichever view was pushed last controls touch input
			// through TouchEnabled.
			sceneView.OnTouchEnabledChanged = enabled =>
			{
				TouchEnabled = enabled;
			};

			FadeOut(
				duration: needFadeOut ? default(float?) : 0f,
				onComplete: () =>
				{
					// Hidden, not removed, so popping the new view shows it again.
					if (ActiveSceneView != null) { ActiveSceneView.gameObject.SetActive(false); }
					sceneViewList.Add(sceneView);
					// Init runs on every push, including for reused views, so views must allow
					// being initialized more than once.
					sceneView.Init();
					sceneView.IsInitialized = true;
					sceneView.gameObject.SetActive(true);

					if (beforeFadeIn != null) { beforeFadeIn(sceneView); }
					OnAwakeSceneView(sceneView);

					OnAcitveSceneChanged();
					FadeIn(
						duration: needFadeIn ? default(float?) : 0f,
						onComplete: () =>
						{
							if (afterFadeIn != null) { afterFadeIn(sceneView); }
							
							Observable.TimerFrame(3, FrameCountType.Update)
							.First()
							.Subscribe((_) =>
							{
								if(afterTimeFrame != null){ afterTimeFrame(); }
							});
						});
				});
		}

		/// <summary>
		/// If the bottom entry of the stack is the requested view, this unwinds to it. Otherwise,
		/// after one fade-out, entries are taken off the reversed list and each one is hidden or
		/// destroyed, then the view is pushed with no second fade-out. The number of entries taken
		/// is the list count passed through Prev(). For example, with [Home, Mission, Gacha] and
		/// two removals, Gacha and Mission go and Home is kept.
		/// </summary>
		internal void RePushSceneView(SceneViewTypes sceneViewType,
			bool fade = true,
			Action<MonsumSceneViewBase> beforeFadeIn = null,
			Action<MonsumSceneViewBase> afterFadeIn = null)
		{
			var currentView = sceneViewList.First();
			if (currentView.name == sceneViewType.ToString())
            {
				PopToSceneView(sceneViewType, fade);
            }
            else
            {
				FadeOut(
					duration: fade ? default(float?) : 0f,
					onComplete: () =>
	                {
						sceneViewList.Reverse();
						Enumerable.Range(0, (sceneViewList.Count()).Prev())
						          .ForEach(_ =>
		                {
			                var sv = sceneViewList.First();
			                // Preloaded views and HomeSceneView are only hidden so they can be
			                // reused; any other view gets BeforeDestroy and is destroyed.
			                if (AllPreload.Any(x => x.ToString() == sv.name) || sv.name == "HomeSceneView") {
				                sv.gameObject.SetActive(false);
							}else {
				                sv.BeforeDestroy();
				                NGUITools.Destroy(sv.gameObject);
							}
							if (sv.name != "HomeSceneView") { sceneViewList.Remove(sv); }
		                });

		                PushSceneView(sceneViewType, false, fade, beforeFadeIn, afterFadeIn);
	                });
            }
		}

		/// <summary>
		/// Does nothing on an empty stack. Otherwise the active view is hidden or destroyed
		/// (following the same preload and HomeSceneView rule as the pops) and taken off the stack,
		/// unless it is HomeSceneView, in which case the new view is stacked above it. The new view
		/// is then pushed without a second fade-out.
		/// </summary>
		internal void ReplaceSceneView(SceneViewTypes sceneViewType,
		                               bool fade = true,
		                               Action<MonsumSceneViewBase> beforeFadeIn = null,
		                               Action<MonsumSceneViewBase> afterFadeIn = null)
		{
			if (sceneViewList.Count() == 0) { return; }

			FadeOut(
				duration: fade ? default(float?) : 0f,
				onComplete: () =>
				{
					if (AllPreload.Any(x => x.ToString() == ActiveSceneView.name) || ActiveSceneView.name == "HomeSceneView") {
						ActiveSceneView.gameObject.SetActive(false);
					}else {
						ActiveSceneView.BeforeDestroy();
						NGUITools.Destroy(ActiveSceneView.gameObject);
					}
					if (ActiveSceneView.name != "HomeSceneView") { sceneViewList.Remove(ActiveSceneView); }
					PushSceneView(sceneViewType, false, fade, beforeFadeIn, afterFadeIn);
				});
		}

		/// <summary>
		/// Returns at once when the requested view is already active. If the view is not in the
		/// stack, every entry is popped silently and the view is pushed. If it is at index i, Count
		/// − i − 2 entries are popped silently and one more pop, with the fade, reveals it.
		/// Example: [Home, Quest, Stage, Detail] to Quest gives 4 − 1 − 2 = 1 silent pop, then a
		/// faded pop.
		/// </summary>
		protected void PopToSceneView(SceneViewTypes sceneViewType, bool fade = true, Action<MonsumSceneViewBase> beforeFadeIn = null)
		{
			if(ActiveSceneView.name == sceneViewType.ToString()){return ;}
			FadeOut(
				duration: fade ? default(float?) : 0f,
				onComplete: () =>
				{
					var targetViewIdx = sceneViewList.IndexWhere(x => x.name == sceneViewType.ToString());
					if (targetViewIdx == -1)
					{
						Enumerable.Range(0, sceneViewList.Count())
						          .ForEach(x => PopSceneView(false, false));
						PushSceneView(sceneViewType, false, fade, beforeFadeIn);
					}
					else
					{
						Enumerable.Range(0, sceneViewList.Count() - targetViewIdx - 2)
						          .ForEach(x => PopSceneView(false, false));
						PopSceneView(false, fade, beforeFadeIn);
					}
				});
		}

		/// <summary>
		/// Returns false on an empty stack and true otherwise, even though the work happens later
		/// in the fade-out callback. If the stack is left empty, completion gets null and no
		/// fade-in runs. Otherwise the view below is shown, beforeFadeIn runs, and completion
		/// receives that view after the fade-in.
		/// </summary>
		internal bool PopSceneView(bool needFadeOut = true, bool needFadeIn = true, Action<MonsumSceneViewBase> beforeFadeIn = null, Action<MonsumSceneViewBase> completion = null)
		{
			if (sceneViewList.Count() == 0) { return false; }

			FadeOut(
				duration: needFadeOut ? default(float?) : 0f,
				onComplete: () =>
				{
					if (AllPreload.Any(x => x.ToString() == ActiveSceneView.name) || ActiveSceneView.name == "HomeSceneView") {
						ActiveSceneView.gameObject.SetActive(false);
					}else {
						ActiveSceneView.BeforeDestroy();
						NGUITools.Destroy(ActiveSceneView.gameObject);
					}
					if (ActiveSceneView.name != "HomeSceneView") { sceneViewList.Remove(ActiveSceneView); }

					OnAcitveSceneChanged();
					// ActiveSceneView is read again after the removal; it can still be the same
					// HomeSceneView, which is re-shown.
					if (ActiveSceneView == null)
					{
						if (completion != null) { completion(null); }
						return;
					}

					ActiveSceneView.gameObject.SetActive(true);

					if (beforeFadeIn != null) { beforeFadeIn(ActiveSceneView); }
					FadeIn(
						duration: needFadeIn ? default(float?) : 0f,
						onComplete: () =>
						{
							if (completion != null) { completion(ActiveSceneView); }
						});
				});
			return true;
		}

		/// <summary>
		/// Each of the four fade hooks calls the active view's matching method first, then the
		/// scene-level virtual hook.
		/// </summary>
		private void BeforeFadeIn()
		{
			if(ActiveSceneView != null){ ActiveSceneView.BeforeFadeIn(); }
			BeforeFadeInSceneView();
		}

        private void AfterFadeIn()
		{
			if(ActiveSceneView != null){ ActiveSceneView.AfterFadeIn(); }
			AfterFadeInSceneView();
		}

		private void BeforeFadeOut()
		{
			if(ActiveSceneView != null){ ActiveSceneView.BeforeFadeOut(); }
			BeforeFadeOutSceneView();
		}

        private void AfterFadeOut()
		{
			if(ActiveSceneView != null){ ActiveSceneView.AfterFadeOut(); }
			AfterFadeOutSceneView();
		}

        /// <summary>
        /// Covers the screen at alpha 1 and plays the overlay tween backward to reveal it, then
        /// hides the overlay and runs AfterFadeIn and onComplete. A null duration means the scene's
        /// fade-in time, and 0 snaps at once. The multiplayer controller is told the new active
        /// view once the fade time has passed.
        /// </summary>
        protected void FadeIn(float? duration = null, Action onComplete = null)
		{
			this.FindChildGO(Controls.Fade).SetActive(true);
			this.GetChildComponent<UIPanel>(Controls.Fade).alpha = 1f;
			FadeTweenAlpha.duration = !duration.HasValue ? SceneFadeInAnimationTime : duration.Value;

			BeforeFadeIn();
			this.RunAfterDelay(() => { MultiPlayController.Instance.ActiveSceneView = ActiveSceneView; }, FadeTweenAlpha.duration);
			iTweenWrapper.Play(FadeTweenAlpha, false, () =>
			{
				this.FindChildGO(Controls.Fade).SetActive(false);
				
				AfterFadeIn();
				if (onComplete != null) { onComplete(); }
			});
		}

		/// <summary>
		/// Starts from a clear overlay and plays the tween forward to cover the screen, and flags
		/// the active view as fading out until the tween ends. The overlay object is left active
		/// and covering; only FadeIn deactivates it, so each FadeOut needs a later FadeIn to
		/// uncover the screen.
		/// </summary>
		protected void FadeOut(float? duration = null, Action onComplete = null)
		{
			FadeOutRunning = true;
			this.FindChildGO(Controls.Fade).SetActive(true);
			this.GetChildComponent<UIPanel>(Controls.Fade).alpha = 0f;
			FadeTweenAlpha.duration = !duration.HasValue ? SceneFadeOutAnimationTime : duration.Value;

			BeforeFadeOut();
			iTweenWrapper.Play(FadeTweenAlpha, true, () =>
			{
				FadeOutRunning = false;
				AfterFadeOut();
				if (onComplete != null) { onComplete(); }
			});
		}

		/// <summary>
		/// A view's SpecifiedBackAction takes priority. Otherwise the top view is popped when there
		/// are at least two, and else the whole scene is popped; at the root, PopScene returns
		/// false and nothing happens.
		/// </summary>
		internal void Back(bool fade = true, object argument = null)
		{
			if(ActiveSceneView == null || ActiveSceneView.SpecifiedBackAction == null) {
				if (sceneViewList.Count() > 1) {
					PopSceneView(fade);
				} else {
					PopScene(fade, fade, argument);
				}
			}else{
				ActiveSceneView.SpecifiedBackAction();
			}
		}

		/// <summary>
		/// Does nothing without an active view. Otherwise every menu callback and the header data
		/// are set again, so handlers always act on this scene. Back is enabled when there is a
		/// scene beneath or more than one view, and the view is anchored below the header.
		/// </summary>
		private void OnAcitveSceneChanged()
		{
			if (ActiveSceneView == null) { return; }
			
			var menu = GlobalMenuController.Instance;
			menu.SetVisibility(ActiveSceneView.ShowHeader, ActiveSceneView.ShowFooter);
			menu.HeaderTitle = ActiveSceneView.HeaderTitle;
			menu.OnBackClick = () => Back();
			menu.OnClickChargeStone = () => this.ShowShopStonePopup();
			// An empty gift box shows a popup instead of the list. Otherwise the box view is built
			// with two handlers, one for receiving a single letter and one for receiving all
			// letters.
			menu.OnClickGift = () =>
			{
				if (MonsumCache.UserLetters.IsEmpty())
				{
					GiftBoxView.ShowEmptyPopup();
					return;
				}

				GiftBoxView view = null;
				view = GiftBoxView.CreateInstance(userLetter =>
				{
					// A single letter is refused before any request when the character box is full
					// and the letter gives a card.
					if (MonsumCache.DynamicData.user_character_infos.Count() >= MonsumCache.DynamicData.max_character
					    && userLetter.giftship_info.GiftObjectType == GiftObjectType.acard)
					{
						ShowMaxCharacterNoticeView();
						return;
					}

					LoadingView.Instance.ShowShortLoadingTopDepth(290);
					var param = new UserLetterPutParam { id = userLetter.id };

					// updateDomainModel is false because the response is applied through
					// UpdateDynamicData.
					StartApiRequestAsync(param, (isSuccess, response) =>
					{
						if (isSuccess)
						{
							var res = (UserLetterResponse)response;
							res.UpdateDynamicData();
							if (ActiveSceneView is HomeSceneView)
							{
								var homeView = (HomeSceneView) ActiveSceneView;
								homeView.Refresh();
							}
							// Captured before the asynchronous scroll-view rebuild so the rebuild
							// refers to the view that was active when the request finished.
							var activeView = ActiveSceneView;
							ViewCacheController.Instance.InitCharacterScrollView(false, onComplete: () =>
							{
								LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

								DialogManager.Instance.ShowOK(
									LocalizationKey.gift_receive_success,
									() =>
									{
										// Closes the gift popup when no letters remain, and
										// otherwise refreshes it with the letters the server
										// returned.
										if (res.user_letters.IsEmpty()) {
											PopupManager.Instance.Close();
										} else {
											view.UserLetters = res.user_letters;
											view.LoadTexturesAsync();
										}
									}
								);
							}, activeSceneView: activeView);
						} else {
							// On failure the list is fetched again, so the box does not show
							// letters that may already have been received.
							ReloadGiftBox(view);
						}
					}, updateDomainModel: false);
				}, () =>
				{
					// Bulk receive is refused only when the box is full and every letter is a
					// card; mixed sets are sent, and the server reports cards it could not deliver
					// in cannot_receive_chara_flag.
					if (MonsumCache.DynamicData.user_character_infos.Count() >= MonsumCache.DynamicData.max_character) {
						if (MonsumCache.UserLetters.All(x => x.giftship_info.GiftObjectType == GiftObjectType.acard)) {
							ShowMaxCharacterNoticeView();
							return;
						}
					}

					LoadingView.Instance.ShowShortLoadingTopDepth(290);
					var param = new UserLetterBulkPostParam();

					StartApiRequestAsync(param, (isSuccess, response) =>
					{
						if (isSuccess) {
							var res = (UserLetterBulkResponse)response;
							res.UpdateDynamicData();
							var activeView = ActiveSceneView;
							ViewCacheController.Instance.InitCharacterScrollView(false, onComplete: () =>
							{
								LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;

								view.UserLetters = res.user_letters;
								view.LoadTexturesAsync();

								// An empty result shows the "nothing received" dialog; otherwise
								// the received items are listed, and the gift popup closes
								// afterwards only if no letters remain.
								if (res.giftship_infos.IsEmpty()) {
									DialogManager.Instance.Show(LocalizationKey.gift_receive_empty);
								} else {
									ShowGiftshipReceivePopup(
										res.giftship_infos,
										res.cannot_receive_chara_flag,
										GiftshipReceivePopupView.GiftshipTypes.Gift,
										onClose: () => { if (res.user_letters.IsEmpty()) { PopupManager.Instance.Close(); } }
									);
								}
							}, activeSceneView: activeView);
						} else {
							ReloadGiftBox(view);
						}
					}, updateDomainModel: false);
				});

				view.UserLetters = MonsumCache.UserLetters;
				view.ShowPopup();
			};
			menu.OnClickMission = () => ShowMissionSceneView(sceneView => {
				var missionSceneView = (MissionSceneView)sceneView;
				missionSceneView.OnClickRecieveAll = missionType =>
				{
					var param = new RewardsBulkPutParam(missionType.ToString());
					ReceiveMissionReward(param, missionSceneView);
				};
				missionSceneView.OnClickReceive = missionInfo =>
				{
					// Refused when a card reward would push the count past the maximum. Example:
					// maximum 100 with 98 owned — an amount of 3 gives 101 and is refused, while 2
					// gives 100 and is allowed.
					if(missionInfo.reward.GiftObjectType == GiftObjectType.acard && 
					                                     MonsumCache.DynamicData.max_character < MonsumCache.DynamicData.user_character_infos.Count() + missionInfo.reward.amount)
					{
						ShowMaxCharacterNoticeView();
						return;
					}
					var param = new RewardsPutParam(missionInfo.mission_key);
					ReceiveMissionReward(param, missionSceneView);
				};
				missionSceneView.OnMissionOpen = missionInfo =>
				{
					var popup = MissionDetailPopupView.CreateInstance();
					popup.UserMissionInfo = missionInfo;
					PopupManager.Instance.ShowContents(
						title: missionInfo.name,
						button: new PopupButtonInfo { TitleKey = LocalizationKey.btn_ok, OnClick = () => PopupManager.Instance.Close() },
						animate: true,
						contents: popup.gameObject
					);
                    // Opening a mission tells the server it has been seen; the new flag is cleared
                    // locally only on success, and failures are silent because handleError is
                    // false.
                    var param = new App.Api.Missions.OpenPostParam { mission_key = missionInfo.mission_key};
					StartApiRequestAsync(param, (isSuccess, response) =>{
		                if (isSuccess) {
		                    missionInfo.new_flag = false;
		                    missionSceneView.Refresh();
		                }
					}, handleError: false);
				};
			});
			menu.OnClickFriend = () =>
			{
				// Inside FriendScene this unwinds to the friend menu, with no fade when it is
				// already showing; from any other scene FriendScene is loaded additively.
				if (this is FriendScene)
				{
					PopToSceneView(SceneViewTypes.FriendMenuSceneView, fade: !(ActiveSceneView is FriendMenuSceneView));
				}
				else
				{
					LoadSceneAsync(SceneTypes.FriendScene);
				}
			};
			menu.NewsWebViewCall = WebViewCallReceiver;
			menu.OnPageSelected = OnPageSelected;
			
			// The stone counts and header are set only once both the dynamic data and the game
			// config cache exist.
			var dynamicData = MonsumCache.DynamicData;
			if(dynamicData != null && GameConfig.Cache != null)
			{
				menu.ChargeStone = GameConfig.Cache.ChargeStone.Amount;
				menu.FreeStone = GameConfig.Cache.FreeStone.Amount;
				menu.SetHeaderData(dynamicData.LastCacheTime, dynamicData.header_info, MonsumCache.StaticData.game_config);
			}
			var canGoBack = beforeScene != null || sceneViewList.Count() > 1;
			menu.CanGoBack = canGoBack;
			menu.FooterPageButtonEnabled = ActiveSceneView.FooterEnabled;
			// The footer's current-page button stays clickable outside MainScene; inside MainScene
			// it is clickable only when going back is possible.
			menu.CanClickSelectedPageButton = GetSceneType() != SceneTypes.MainScene || canGoBack;
			menu.OnClickIconBeginner = () => BeginnerBoostPopupView.ShowPopup(MonsumCache.BeginnerBoost.max_rank);
			var oy = 0;
			// The view's top edge moves up by the header height minus the header's top anchor.
			// Example: height 120 and anchor 20 give an offset of −100; with no header the offset
			// is 0.
			if(ActiveSceneView.ShowHeader) { oy -= menu.HeaderHeight - menu.HeaderTopAnchorAbsolute; }
			ActiveSceneView.GetComponent<UIWidget>().SetAnchor(this.FindChildGO(Controls.Container), 0, 0, 0, oy);
		}

		/// <summary>
		/// Copies the items into an array for the popup; OK closes the popup and passes onClose to
		/// Close.
		/// </summary>
		private void ShowGiftshipReceivePopup(IEnumerable<GiftshipInfo> collected, bool cannotReceiveChara, GiftshipReceivePopupView.GiftshipTypes type, Action onClose = null)
		{
			var giftshipPopup = GiftshipReceivePopupView.CreateInstance();
			giftshipPopup.GiftshipInfos = collected.ToArray();
			giftshipPopup.ExistsCannotRecieveChara = cannotReceiveChara;
			giftshipPopup.GiftshipType = type;

			PopupManager.Instance.ShowContents(
				title: LocalizationKey.giftship_receive_title,
				button: new PopupButtonInfo
				{
					ButtonBgType = PopupButtonBgType.BtnPositive,
					TitleKey = LocalizationKey.btn_ok,
					OnClick = () => PopupManager.Instance.Close(onClose)
				},
				contents: giftshipPopup.gameObject
			);
		}

		/// <summary>
		/// Fetches the letters again and refreshes the open box. Failure sends the player back to
		/// the title screen through the API error popup.
		/// </summary>
		private void ReloadGiftBox(GiftBoxView view)
		{
			LoadingView.Instance.ShowShortLoadingTopDepth(290);
			StartApiRequestAsync(new App.Api.UserLetters.GetParam(), (isSuccess, response) =>
			{
				if (isSuccess) {
					var res = (UserLetterResponse)response;
					res.UpdateDynamicData();
					view.UserLetters = res.user_letters;
					ViewCacheController.Instance.InitCharacterScrollView(false, onComplete: () =>
					{
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
						view.LoadTexturesAsync();
					});
				} else {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					ShowReturnTitleApiErrorPopupView();
				}
			}, updateDomainModel: false);
		}

		/// <summary>
		/// Sends the tutorial-complete event only for a single-reward request whose mission key
		/// equals the configured tutorial mission; bulk receives never send it.
		/// </summary>
		private void SendLtvTutorialComplete(ParamBase param)
		{
			if (param is RewardsPutParam && ((RewardsPutParam)param).mission_key == GameConfig.Cache.tutorial_mission_key)
			{
				FoxUtil.SendLtv(FoxUtil.LtvTypes.TutorialComplete);
			}
		}

		/// <summary>
		/// Fetches quest and stage states, then pushes the quest list. dataGetTime is taken when
		/// the response arrives, and the same value is passed to the quest list, the stage list and
		/// the preparation argument. A failed fetch just clears the loading view.
		/// </summary>
		protected void ShowQuestSelectSceneView(bool needFadeIn = true, Action<QuestSelectSceneView> beforeFadeIn = null, string overrideTitle = null, bool eventQuestEnable = false)
		{
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			StartApiRequestAsync(new StatesGetParam(), (isSuccess, response) =>
			{
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				if(!isSuccess){ return; }

				var dataGetTime = DateTimeUtil.UnixNow;
				var states = (StatesGetResponse)response;
				PushSceneView(SceneViewTypes.QuestSelectSceneView, needFadeOut: true, needFadeIn: needFadeIn,
				              beforeFadeIn: v =>
				{
					var questSelectSceneView = (QuestSelectSceneView)v;
					// When the caller supplies a callback, the quest list is deactivated after it
					// runs; PushQuestSceneView uses this to push a stage list straight on top.
					if (beforeFadeIn != null) {
						beforeFadeIn(questSelectSceneView);
						questSelectSceneView.gameObject.SetActive(false);
					}
					questSelectSceneView.OverrideTitle = overrideTitle;
					questSelectSceneView.SetData(states.quest_state_infos, states.stage_state_infos, dataGetTime);
					
					// Without an override title the tab follows eventQuestEnable; with one, the
					// event tab is always chosen.
					if (string.IsNullOrEmpty(overrideTitle)) {
						questSelectSceneView.ActiveTab = eventQuestEnable ? QuestType.event_quest : QuestType.normal_quest;
					} else {
						questSelectSceneView.ActiveTab = QuestType.event_quest;
					}

					questSelectSceneView.OnQuestSelected = questState =>
					{
						this.PushSceneView(SceneViewTypes.StageSelectSceneView, needFadeOut: true, needFadeIn: true, beforeFadeIn: v2 =>
						{
							var stageSelectSceneView = (StageSelectSceneView)v2;
							// The stage list is given only the stage states whose quest_key
							// matches the selected quest.
							stageSelectSceneView.SetData(questState, states.stage_state_infos.Where(x => x.quest_key == questState.key).ToArray(), dataGetTime);
							
							// Shared by the two handlers: a row click builds the argument and
							// returns the stamina check through result, and the later selection
							// loads StagePreparationScene with the last argument built, or null if
							// no row was clicked.
							App.Scene.Argument.StagePreparationSceneArgument arg = null;
							stageSelectSceneView.OnClickRow = (stageState, result) =>
							{
								arg = new StagePreparationSceneArgument
									  {
										  QuestState = questState,
										  StageState = stageState,
										  DataGetTime = dataGetTime
									  };
								result(this.CheckStamina(arg.CalculatedCost));
							};
							stageSelectSceneView.OnStageSelected = stageState => 
								LoadSceneAsync(SceneTypes.StagePreparationScene, argument: arg);
							stageSelectSceneView.OnQuestTimeEnd = needFade => Back(fade: needFade);
							// Multiplayer entry loads the preparation scene without an argument.
							stageSelectSceneView.OnClickMultiPlayEntry = () =>
								LoadSceneAsync(SceneTypes.StagePreparationScene);

							// The finger guide is wired only after the tutorial is complete, while
							// the first stage is not cleared, and only if the row with that fixed
							// key exists. It points at the menu while the menu is shown, points
							// back at the row when it closes on a row, and is hidden otherwise.
							if(!MonsumCache.IsFirstStageClear && MonsumCache.IsTutorialCompleted)
							{
								var rowView = stageSelectSceneView.GetRowViewByKey("quest_normal_10001_1");
								if(rowView != null)
								{
									stageSelectSceneView.OnShowMultiPlaySelectMenuView = (show, transform, row) =>
                                        {
                                            if (show)
                                            {
                                                QuestTutorialView.ShowIcon(transform.position, new Vector3(0f, 0f), FingerDimensions.TopRight);
                                            }
                                            else {
                                                if (row)
                                                {
                                                    QuestTutorialView.ShowIcon(rowView.transform.position, new Vector3(0f, 0f), FingerDimensions.BottomRight);
                                                }
                                                else
                                                {
                                                    QuestTutorialView.HideIcon();
                                                }
                                            }                                            
                                        };
								}
							}
						});
					};
					questSelectSceneView.OnActiveTabChanged = tab =>
					{
						// Returning to the normal tab runs the fade-in hook again so the subclass
						// can restore its guide; any other tab hides the icon.
						if(tab == QuestType.normal_quest) { AfterFadeInSceneView(); }
						else {
							QuestTutorialView.HideIcon();
						}
					};
				});
			});
		}

		/// <summary>
		/// Takes messages of the form "action:param", where action is url, event_medal_shop or
		/// quest, and everything after the first colon is param. Example: "quest:abc" gives action
		/// quest and param abc. Messages that do not match are ignored.
		/// </summary>
		internal void WebViewCallReceiver(string message)
		{
			var reg = new Regex(@"^(?<action>(url|event_medal_shop|quest)):(?<param>.*)");
			var m = reg.Match(message);
			if(!m.Success){ return; }

			WebViewCallReceiverProcess(m.Groups["action"].Value, m.Groups["param"].Value);
		}

		private void WebViewCallReceiverProcess(string actionName, string param)
		{
			switch (actionName)
			{
				case "event_medal_shop":
					PushMedalExchangeEventSceneView(param);
					break;
				case "quest":
					// The popup hosting the web view is closed first, and the quest flow starts in
					// its close callback.
					PopupManager.Instance.Close(() => PushQuestSceneView(param));
					break;
				case "url":
					Application.OpenURL(param.Trim());
					break;
			}
		}

		private void PushMedalExchangeEventSceneView(string eventKey)
		{
			// Already on the medal event view: the popup is just closed.
			if (ActiveSceneView.name == SceneViewTypes.MedalExchangeEventSceneView.ToString())
			{
				PopupManager.Instance.Close();
				return;
			}

			// Only events in the current medal-shop list qualify; an unknown or ended key closes
			// the popup and shows the event-ended dialog.
			var eventInfo = MonsumCache.MedalShopEventInfosNow.FirstOrDefault(x => x.key == eventKey);
			if (eventInfo == null)
			{
				PopupManager.Instance.Close(() => DialogManager.Instance.ShowOK(LocalizationKey.medal_exchange_event_dialog_message_event_end));
				return;
			}

			PopupManager.Instance.Close(() =>
			{
				Action<MonsumSceneViewBase> onLoaded = (pushedSceneView) => this.InitMedalExchangeEventSceneView((MedalExchangeEventSceneView)pushedSceneView, eventInfo);
				this.PushSceneView(SceneViewTypes.MedalExchangeEventSceneView, beforeFadeIn: onLoaded);
			});
		}

		/// <summary>
		/// Looks up the quest by key in freshly fetched states and stops quietly if it is not
		/// found. Otherwise the quest list opens with no fade-in and the quest's name as its title,
		/// and the stage list is pushed on top with no fade-out, so the stage list is what appears.
		/// </summary>
		private void PushQuestSceneView(string questKey)
		{
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			StartApiRequestAsync(new StatesGetParam(), (isSuccess, response) =>
			{
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				if (!isSuccess) { return; }

				var dataGetTime = DateTimeUtil.UnixNow;
				var states = (StatesGetResponse)response;
				var questState = states.quest_state_infos.FirstOrDefault(x => x.key == questKey);
				if (questState == null) { return; }

				ShowQuestSelectSceneView(false, questSelectSceneView =>
				{
					PushSceneView(SceneViewTypes.StageSelectSceneView, needFadeOut: false, needFadeIn: true, beforeFadeIn: v2 =>
					{
						var stageSelectSceneView = (StageSelectSceneView)v2;
						// Clears the quest list's title override once the stage list is being
						// built over it.
						questSelectSceneView.OverrideTitle = string.Empty;
						stageSelectSceneView.SetData(questState, states.stage_state_infos.Where(x => x.quest_key == questState.key).ToArray(), dataGetTime);
							
						App.Scene.Argument.StagePreparationSceneArgument arg = null;
						stageSelectSceneView.OnClickRow = (stageState, result) =>
												          {
													          arg = new StagePreparationSceneArgument
													                {
														                QuestState = questState,
														                StageState = stageState,
														                DataGetTime = dataGetTime
													                };
													          result(this.CheckStamina(arg.CalculatedCost));
												          };
						stageSelectSceneView.OnStageSelected = stageState => this.LoadSceneAsync(SceneTypes.StagePreparationScene, argument: arg);
						stageSelectSceneView.OnQuestTimeEnd = needFade => Back(fade: needFade);
						stageSelectSceneView.OnClickMultiPlayEntry = () => LoadSceneAsync(SceneTypes.StagePreparationScene);
					});
				}, questState.name);
			});
		}

		/// <summary>
		/// Fetches the gacha list, caches the images of entries that have them, then shows the
		/// gacha view by replacing the top view or by re-pushing the view stack. A failed fetch
		/// calls this method again with replaceScene set to true.
		/// </summary>
		protected void PushGachaSceneView(GachaBaseInfo baseInfo = null, bool replaceScene = false)
		{
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			StartApiRequestAsync(new App.Api.Gacha.GetParam(), (isSuccess, response) => 
			{
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				if (isSuccess) {
					var getResponse = (App.Api.Gacha.GetResponse)response;
					var imageUrls = getResponse.gacha_base_infos.Where(x => x.gacha_info != null && x.gacha_info.image_urls != null).SelectMany(x => x.gacha_info.image_urls);
					StartCacheImagesAsync(
						imageUrls, 
						CacheImageType.GachaImage, 
						completion: () =>
						{
							Action <MonsumSceneViewBase> beforeFadeIn;
							if (replaceScene) {
								beforeFadeIn = (pushedSceneView) =>
								{
									var sceneView = (GachaSceneView)pushedSceneView;
									InitGachaSceneView(sceneView, getResponse.gacha_base_infos, baseInfo);
								};
								this.ReplaceSceneView(SceneViewTypes.GachaSceneView, beforeFadeIn: beforeFadeIn);
							} else {
								beforeFadeIn = (pushedSceneView) =>
								{
									var sceneView = (GachaSceneView)pushedSceneView;
									InitGachaSceneView(sceneView, getResponse.gacha_base_infos, baseInfo);
								};
								this.RePushSceneView(SceneViewTypes.GachaSceneView, beforeFadeIn: beforeFadeIn);
							}
						});
				} else {
					PushGachaSceneView(baseInfo, true);
				}
			});
		}

		/// <summary>
		/// Connects the gacha view's buttons: single and multi draws first check that the character
		/// box has room, and the end-of-event callback always uses the gacha that was selected when
		/// the view was built.
		/// </summary>
		private void InitGachaSceneView(GachaSceneView sceneView, GachaBaseInfo[] gachaBaseInfos, GachaBaseInfo selectGachaBaseInfo)
		{
			sceneView.SetData(
				gachaBaseInfos: gachaBaseInfos,
				dataGetTime: DateTimeUtil.UnixNow,
				onClickDetail: gachaBaseInfo =>
                {
                    PopupManager.Instance.ShowWeb(gachaBaseInfo.name, gachaBaseInfo.gacha_info.detail_webview_url);
                },
				onClickOnce: gachaBaseInfo =>
				{
					this.CheckMaxCharacter(() =>
					{
						// Single draws that can be used only once go to their own discount
						// confirmation; all other draws go to stone selection.
						if(gachaBaseInfo.gacha_info.only_once_flag)
						{
							ShowGachaDiscountOnlyOnceConfirmPopup(gachaBaseInfo);
						}
						else
						{
							ShowGachaSelectStonePopup(gachaBaseInfo, once: true);
						}
					});
				},
				onClickContinuous: gachaBaseInfo =>
				{
					CheckMaxCharacter(() =>
					{
						ShowGachaSelectStonePopup(gachaBaseInfo, once: false);
					});
				},
				onEndGacha: () =>
				{
					ShowGachaEndPopup(selectGachaBaseInfo);
				},
				selectGachaBaseInfo: selectGachaBaseInfo
			);
		}

		/// <summary>
		/// Stops with the end popup if the event has ended. Otherwise the player chooses charge or
		/// free stones, the price is worked out and, for charge stones, checked against the stones
		/// held, then a confirmation is shown. The event end is checked again after the
		/// confirmation closes, before the request is sent.
		/// </summary>
		private void ShowGachaSelectStonePopup(GachaBaseInfo gachaBaseInfo, bool once)
		{
			if (gachaBaseInfo.IsEventEnd) {
				ShowGachaEndPopup(gachaBaseInfo);
				return;
			}

			GachaSelectStonePopupView.ShowPopup(
				gachaBaseInfo: gachaBaseInfo,
				once: once,
				hasChargeStone: GameConfig.Cache.ChargeStone.Amount,
				hasFreeStone: GameConfig.Cache.FreeStone.Amount,
				onClickPlay: isCharge =>
				{
					var costInfo = once ? gachaBaseInfo.gacha_info.once_gacha_cost_info : gachaBaseInfo.gacha_info.continuous_gacha_cost_info;
					// The discount applies while uses remain. Example: discount_max_count 1 with 0
					// plays gives the discounted charge price, and after 1 play the full price
					// applies. Free-stone draws never use a discounted price.
					bool isDiscount = costInfo.discount_max_count > 0 && costInfo.discount_max_count > costInfo.discount_play_count;
					int stone = 0;
					if (isCharge) {
						stone = !isDiscount ? costInfo.require_charge_stone_num : costInfo.discount_charge_stone_num;
					} else {
						stone = costInfo.require_free_stone_num;
					}

					// Only charge stones are checked locally; a shortage offers the shop, and
					// free-stone costs are not checked here.
					if (isCharge && stone > GameConfig.Cache.ChargeStone.Amount) {
						NotEnoughChargeStonePopupView.ShowPopup(
							title: gachaBaseInfo.name,
							requireNum: stone,
							hasNum: GameConfig.Cache.ChargeStone.Amount,
							onClickShop: () => this.ShowShopStonePopup());
						return;
					}
					
					PopupManager.Instance.ShowConfirm(
					    title: gachaBaseInfo.name,
					    message: MonsumLocalization.GetWithFormat(isCharge ? LocalizationKey.gacha_round_confirm : LocalizationKey.gacha_free_confirm, stone),
					    positiveButton: new PopupButtonInfo
					    {
						    ButtonBgType = PopupButtonBgType.BtnPositive,
						    TitleKey = LocalizationKey.btn_ok,
						    OnClick = () => PopupManager.Instance.Close(false, PopupManager.CloseType.LIFO, () =>
						    {
							    if (gachaBaseInfo.IsEventEnd) {
									ShowGachaEndPopup(gachaBaseInfo);
								} else {
									StartGachaApiRequestAsync(gachaBaseInfo, costInfo, isCharge);
								}
						    })
					    },
					    negativeButton: new PopupButtonInfo
					    {
						    ButtonBgType = PopupButtonBgType.BtnNegative,
						    TitleKey = LocalizationKey.btn_cancel,
						    OnClick = () => PopupManager.Instance.Close()
					    }
				    );
				}
			);
			
		}

		/// <summary>
		/// By default, closing this popup fetches the gacha list again and replaces the current
		/// view; a caller can supply its own action instead.
		/// </summary>
		protected void ShowGachaEndPopup(GachaBaseInfo gachaBaseInfo, System.Action onClick = null)
		{
			PopupManager.Instance.Show(
				title: LocalizationKey.gacha_end_msg_1,
				message: LocalizationKey.gacha_end_msg_2,
				button: new PopupButtonInfo
				{
					ButtonBgType = PopupButtonBgType.BtnClose,
					TitleKey = LocalizationKey.btn_ok,
					OnClick = () => PopupManager.Instance.Close(() => 
                    {
						if (onClick == null) {
							PushGachaSceneView(gachaBaseInfo, true);
						} else {
							onClick();
						}
					})
				}
			);
		}

		/// <summary>
		/// Draws that can be used only once are paid for with charge stones at
		/// discount_charge_stone_num, and are checked against the stones held before confirmation.
		/// </summary>
		private void ShowGachaDiscountOnlyOnceConfirmPopup(GachaBaseInfo gachaBaseInfo)
		{
			var costInfo = gachaBaseInfo.gacha_info.once_gacha_cost_info;
			var stone = costInfo.discount_charge_stone_num;
			if (stone > GameConfig.Cache.ChargeStone.Amount) {
				NotEnoughChargeStonePopupView.ShowPopup(
					title: gachaBaseInfo.name,
					requireNum: stone,
					hasNum: GameConfig.Cache.ChargeStone.Amount,
					onClickShop: () => this.ShowShopStonePopup());
				return;
			}

			GachaDiscountOnlyOnceConfirmPopupView.ShowPopup(
				gachaBaseInfo: gachaBaseInfo,
				hasChargeStone: GameConfig.Cache.ChargeStone.Amount,
				onClickOk: () =>
				{
					PopupManager.Instance.Close(false, PopupManager.CloseType.LIFO,
						() => StartGachaApiRequestAsync(gachaBaseInfo, costInfo, true));
				}
			);
		}

		/// <summary>
		/// Sends the gacha key, the draw count and the item key of the chosen stone type. On
		/// success the cached characters and items are overwritten, the character list is rebuilt,
		/// and the screen fades out before the animation view is pushed.
		/// </summary>
		private void StartGachaApiRequestAsync(GachaBaseInfo gachaBaseInfo, GachaCostInfo costInfo, bool isCharge)
		{
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			StartApiRequestAsync(new PlayPostParam(gachaBaseInfo.gacha_key, costInfo.lottery_count, isCharge ? GameConfig.Cache.charge_stone_item_key : GameConfig.Cache.free_stone_item_key), (isSuccess, response) => 
			{
				var res = (PlayResponse)response;
				if (isSuccess) {
					MonsumCache.DynamicData.user_character_infos = res.user_character_infos;
					MonsumCache.DynamicData.item_amount_infos = res.item_amount_infos;
					ViewCacheController.Instance.InitCharacterScrollView(false, onComplete: () =>
					{
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
						var action = new Action(() => ShowGachaAnimationView(gachaBaseInfo, res.gacha_result_infos, false));
						FadeOut(onComplete: action);
					});
				} else {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				}
			});
		}

		/// <summary>
		/// Pushed with no fade-out because the caller has already faded the screen. When the
		/// animation completes, the results view is shown.
		/// </summary>
		protected void ShowGachaAnimationView(GachaBaseInfo gachaBaseInfo, GachaResultInfo[] gachaResultInfos, bool friend, Action onOk = null)
		{
			Action <MonsumSceneViewBase> beforeFadeIn = (pushed) => 
			{
				var gachaAnimationView = (GachaAnimationSceneView)pushed;
				gachaAnimationView.GachaBaseInfo = gachaBaseInfo;
				gachaAnimationView.GachaResultInfos = gachaResultInfos;
				gachaAnimationView.OnComplete = () =>
				{
					ShowGachaResultSceneView(gachaResultInfos, friend, onOk);
				};
			};

			PushSceneView(SceneViewTypes.GachaAnimationSceneView, false, true, beforeFadeIn);
		}

		private void ShowGachaResultSceneView(GachaResultInfo[] gachaResultInfos, bool friend, Action onOk)
		{
			Action<MonsumSceneViewBase> beforeFadeIn = (pushed) =>
			{
				var gachaResultSceneView = (GachaResultSceneView)pushed;
				gachaResultSceneView.GachaResultInfos = gachaResultInfos;
				// Tapping a character opens its detail view only after the tutorial is complete.
				gachaResultSceneView.OnClickCharacterIconView = (characterInfo) =>
				{
					if(MonsumCache.IsTutorialCompleted)
					{
						Action<MonsumSceneViewBase> onLoaded = (p) =>
						{
							var scene = (CharacterDetailSceneView)p;
							scene.SetInit(CharacterDetailSceneViewType.GachaMedal, null, characterInfo);
						};
						this.PushSceneView(SceneViewTypes.CharacterDetailSceneView, beforeFadeIn: onLoaded);
					}
				};
				gachaResultSceneView.OnClickBtnOK = () =>
				{
					if (onOk == null) {
						PushGachaSceneView();
					} else {
						onOk();
					}
				};
				// The Back key does the same thing as OK, so leaving the results always goes
				// through onOk or back to the gacha list.
				gachaResultSceneView.SpecifiedBackAction = gachaResultSceneView.OnClickBtnOK;
			};

			// A friend draw re-pushes the stack; other draws replace the animation view with the
			// results.
			if (friend) {
				this.RePushSceneView(SceneViewTypes.GachaResultSceneView, beforeFadeIn: beforeFadeIn);
			} else {
				this.ReplaceSceneView(SceneViewTypes.GachaResultSceneView, beforeFadeIn: beforeFadeIn);
			}
	    }

		/// <summary>
		/// Title and any unlisted scene map to None, which LoadSceneAsync and PopScene then treat
		/// as the scene's track.
		/// </summary>
		private BGMType GetBgm(SceneTypes sceneType)
		{
			switch (sceneType)
			{
				case SceneTypes.BattleScene:
					return BGMType.B1000Normal;
				case SceneTypes.DownloadScene:
                    return BGMType.B8000Opening;
				case SceneTypes.MainScene:
				case SceneTypes.StagePreparationScene:
				case SceneTypes.BattleResultScene:
				case SceneTypes.GachaScene:
				case SceneTypes.MedalExchangeScene:
				case SceneTypes.FriendScene:
					return BGMType.B0000Mypage;
				case SceneTypes.TitleScene:
				default:
					return BGMType.None;
			}
		}
		
		/// <summary>
		/// The prefab path is the group's directory string followed by the enum name. Any view type
		/// without a case throws NotImplementedException, so a new view type needs a case here
		/// before it can be pushed or preloaded.
		/// </summary>
		private GameObject GetSceneViewPrefab(SceneViewTypes sceneViewType)
		{
			switch (sceneViewType)
			{
				// コンテンツダウンロード
				case SceneViewTypes.DownloadSceneView:
					return Resources.Load<GameObject>(PrefabDirectoryPath.ViewDownload.StringValue() + sceneViewType);
				// タイトル
				case SceneViewTypes.PurcharseNoticeSceneView:
				case SceneViewTypes.TermsOfUseSceneView:
				case SceneViewTypes.TitleSceneView:
					return Resources.Load<GameObject>(PrefabDirectoryPath.ViewTitle.StringValue() + sceneViewType);
				// ホーム
				case SceneViewTypes.HomeSceneView:
					return Resources.Load<GameObject>(PrefabDirectoryPath.ViewHome.StringValue() + sceneViewType);
				// login bonus
				case SceneViewTypes.LoginBonusSceneView:
					return Resources.Load<GameObject>(PrefabDirectoryPath.ViewLoginBonus.StringValue() + sceneViewType);
				// クエスト
				case SceneViewTypes.QuestSelectSceneView:
				case SceneViewTypes.StageSelectSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewQuest.StringValue() + sceneViewType);
				// ステージ準備
				case SceneViewTypes.SupportUserSelectSceneView:
				case SceneViewTypes.StagePreparationSceneView:
				case SceneViewTypes.StagePreparationMultiRoomSelectSceneView:
				case SceneViewTypes.StagePreparationMultiRoomSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewStagePreparation.StringValue() + sceneViewType);
				// バトル
				case SceneViewTypes.BattleSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewBattle.StringValue() + sceneViewType);
				// バトル結果
				case SceneViewTypes.BattleResult1SceneView:
                case SceneViewTypes.BattleResult2SceneView:
				case SceneViewTypes.BattleResultMultiPlaySceneView:
				case SceneViewTypes.SupportUserListSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewBattleResult.StringValue() + sceneViewType);
				// ミッション
				case SceneViewTypes.MissionSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewMission.StringValue() + sceneViewType);
				// キャラクター
				case SceneViewTypes.EditDeckSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewCharacterEditDeck.StringValue() + sceneViewType);
				case SceneViewTypes.JobChangeBaseSelectSceneView:
				case SceneViewTypes.JobChangeJobSelectSceneView:
				case SceneViewTypes.JobChangeConfirmSceneView:
				case SceneViewTypes.JobChangeAnimationSceneView:
					return Resources.Load<GameObject>(PrefabDirectoryPath.ViewCharacterJobChange.StringValue() + sceneViewType);
				case SceneViewTypes.CharacterDetailSceneView:
				case SceneViewTypes.CharacterDetailCardSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewCharacterDetail.StringValue() + sceneViewType);
				case SceneViewTypes.CharacterBoxSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewCharacterBox.StringValue() + sceneViewType);
				case SceneViewTypes.CharacterSellSelectSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewCharacterSell.StringValue() + sceneViewType);
				case SceneViewTypes.SynthesisConfirmSceneView:
				case SceneViewTypes.SynthesisSelectSceneView:
				case SceneViewTypes.SynthesisResultSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewSynthesis.StringValue() + sceneViewType);
				// ITEM
                case SceneViewTypes.ItemListSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewItem.StringValue() + sceneViewType);
				// GACHA
				case SceneViewTypes.GachaSceneView:
				case SceneViewTypes.GachaAnimationSceneView:
				case SceneViewTypes.GachaGetAnimationSceneView:
				case SceneViewTypes.GachaResultSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewGacha.StringValue() + sceneViewType);
				// Medal Exchange
				case SceneViewTypes.MedalExchangeSceneView:
				case SceneViewTypes.MedalExchangeEventSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewMedalExchange.StringValue() + sceneViewType);
				// FRIEND
				case SceneViewTypes.FriendMenuSceneView:
				case SceneViewTypes.FriendListSceneView:
				case SceneViewTypes.FriendSearchSceneView:
				case SceneViewTypes.FriendSearchResultSceneView:
				case SceneViewTypes.FriendRequestListSceneView:
				case SceneViewTypes.FriendInviteSceneView:
                    return Resources.Load<GameObject>(PrefabDirectoryPath.ViewFriend.StringValue() + sceneViewType);
				// Setting
				case SceneViewTypes.ImportantTermSceneView:
				case SceneViewTypes.GameSettingSceneView:
				case SceneViewTypes.UserInfoSceneView:
				case SceneViewTypes.UserInfoUpdateSceneView:
				case SceneViewTypes.OtherSceneView:
					return Resources.Load<GameObject>(PrefabDirectoryPath.ViewSetting.StringValue() + sceneViewType);
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Overwrites the cached items and characters and redraws the header counts.
		/// </summary>
		protected void RefreshDynamicData(ItemAmountInfo[] itemAmountInfos, UserCharacterInfo[] userCharacterInfos)
		{
			MonsumCache.DynamicData.item_amount_infos = itemAmountInfos;
			MonsumCache.DynamicData.user_character_infos = userCharacterInfos;
			GlobalMenuController.Instance.RefreshHeader();
		}

		/// <summary>
		/// Stops at the full-box notice when the owned count is at or above the maximum. Example:
		/// maximum 100 with 100 owned shows the notice, and 99 runs the action.
		/// </summary>
		protected void CheckMaxCharacter(Action continuesAction)
		{
			if(MonsumCache.DynamicData.user_character_infos.Count() >= MonsumCache.DynamicData.max_character)
			{
				ShowMaxCharacterNoticeView();
			}
			else
			{
				continuesAction();
			}
		}
			
		/// <summary>
		/// Shows owned versus maximum with three ways out: sell, synthesize or expand. Sell and
		/// synthesize close every popup and then push their view, while expand opens its popup only
		/// after the others have closed.
		/// </summary>
		protected void ShowMaxCharacterNoticeView()
		{
			var popup = MaxCharacterNoticeView.CreateInstance();
			popup.SetNum(MonsumCache.DynamicData.max_character,MonsumCache.DynamicData.user_character_infos.Count());
			
			popup.OnClickSell = () => {
				PopupManager.Instance.CloseAll();
				this.PushSceneView(SceneViewTypes.CharacterSellSelectSceneView);
			};
			popup.OnClickSynthesis = () => {
				PopupManager.Instance.CloseAll();
				Action<MonsumSceneViewBase> onLoaded = (pushedSceneView) => this.InitSynthesisBaseSelectCharacterBoxSceneView((CharacterBoxSceneView)pushedSceneView);
				this.PushSceneView(SceneViewTypes.CharacterBoxSceneView, beforeFadeIn: onLoaded);
			};
			popup.OnClickExpand = () => {
				PopupManager.Instance.CloseAll(() =>
				{
					this.ShowExpandCharacterBoxPopup();
				});
			};

			PopupManager.Instance.ShowContents(
				title: LocalizationKey.max_character_notice_title,
				button: new PopupButtonInfo{ 
					ButtonBgType = PopupButtonBgType.BtnClose, 
					TitleKey = LocalizationKey.btn_close, 
					OnClick = () => PopupManager.Instance.Close(),
				},
				contents: popup.gameObject
			);
		}

		/// <summary>
		/// The mission response is captured before any view is pushed, so the view's data is set
		/// before the caller's callback runs. If the mission view is already active it is replaced
		/// with no fade; otherwise it is pushed.
		/// </summary>
		protected void ShowMissionSceneView(Action<MonsumSceneViewBase> beforeFadeIn)
		{
			App.Api.Missions.GetResponse userMissionInfoGetResponse = null;
			Action<MonsumSceneViewBase> beforeFadeInAction = (sceneView) => {
				var sv = (MissionSceneView)sceneView;
				sv.SetData(userMissionInfoGetResponse.user_mission_infos, MonsumCache.DynamicData.LastCacheTime);
				beforeFadeIn(sceneView);
			};
				
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			StartApiRequestAsync(new App.Api.Missions.GetParam(), (isSuccess, res) => 
			{
				if (isSuccess) {
					userMissionInfoGetResponse = (App.Api.Missions.GetResponse)res;
					var imageUrls = userMissionInfoGetResponse.user_mission_infos.Select(x => x.image);
					StartCacheImagesAsync(
						imageUrls, 
						CacheImageType.Mission, 
						completion: () =>
						{
							LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
							if (ActiveSceneView is MissionSceneView) {
								ReplaceSceneView(SceneViewTypes.MissionSceneView, false, beforeFadeIn: beforeFadeInAction);
							} else {
								var action = beforeFadeInAction;
								PushSceneView(SceneViewTypes.MissionSceneView, beforeFadeIn: action);
							}
						});
				} else {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				}
			});
		}

		/// <summary>
		/// On success the cached data is refreshed and the tutorial event is sent if it applies.
		/// After the character list is rebuilt, the view refreshes, the tutorial step is advanced
		/// if the tutorial is unfinished, and the rewards popup is shown. Rewards are marked
		/// received in the view only when that popup closes.
		/// </summary>
		protected void ReceiveMissionReward(ParamBase param, MissionSceneView missionSceneView, Action onPopupClose = null)
		{
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			StartApiRequestAsync(param, (isSuccess, res) => 
			{
				if (isSuccess) {
					var response = (RewardsResponse)res;
					RefreshDynamicData(response.item_amount_infos, response.user_character_infos);
					
					SendLtvTutorialComplete(param);

					ViewCacheController.Instance.InitCharacterScrollView(false, onComplete: () =>
					{
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
						missionSceneView.Refresh();
						if(!MonsumCache.IsTutorialCompleted) {
							MonsumCache.TutorialCurrentStep = TutorialSteps.TapReceiveTutorialMissionReward;
						}
						ShowGiftshipReceivePopup(
							response.collected_list.Select(x => x.giftship_info), 
							response.cannot_receive_chara_flag,
							GiftshipReceivePopupView.GiftshipTypes.MissionReward,
							() =>
							{
								missionSceneView.SetReceived(response.collected_list);
								if(onPopupClose != null){ onPopupClose(); }
							}
						);
					});
				} else {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				}
			});
		}

		/// <summary>
		/// Goes back to the title scene without its opening, and keeps the current loading type for
		/// the transition.
		/// </summary>
		internal void ShowReturnTitleApiErrorPopupView()
		{
			PopupManager.Instance.Show(
				title: LocalizationKey.api_failed_1,
				message: LocalizationKey.api_failed_2,
				button: new PopupButtonInfo {
					TitleKey = LocalizationKey.btn_ok,
					OnClick = () => PopupManager.Instance.Close(
						() => {
							var loadingType = LoadingView.Instance.LoadingType;
							PopToScene(SceneTypes.TitleScene, argument: new TitleSceneArgument { SkipOpening = true }, loadingType: loadingType);
						}
					)
				}
			);
		}

		/// <summary>
		/// Like the API error popup, but passes an explicit popup depth and uses the default
		/// loading type for the return to the title scene.
		/// </summary>
		protected void ShowResourceDownloadError()
		{
			PopupManager.Instance.Show(
				LocalizationKey.api_failed_1,
				LocalizationKey.api_failed_2,
				new PopupButtonInfo {
					TitleKey = LocalizationKey.btn_ok,
					OnClick = () => PopupManager.Instance.Close(
						() => {
							PopToScene(SceneTypes.TitleScene, argument: new TitleSceneArgument { SkipOpening = true });
						}
					)
				},
				false,
				true,
				UiDefine.APIErrorPopupDepth
			);
		}

        /// <summary>
        /// Replaces the whole scene chain with MainScene, skipping its notice and bonus popups and
        /// asking it to join the multiplayer room.
        /// </summary>
        internal void LineInviteForceLoadAsyncMainScene() 
        {
            LoadSceneAsync(SceneTypes.MainScene, LoadingView.LoadingTypes.Scene, false,
				new MainSceneArgument()
				{
					ShowOshirasePopup = false, 
					ShowContinousBonusPopup = false,
					joinMultiPlayRoom = true,
				});
        }

		/// <summary>
		/// Error popups appear only when handleError, showErrorDialogOnFailure and enablePopupError
		/// are all true, and the domain model is always updated when useCache is false. Maintenance
		/// loads DownloadScene in single mode, a required resource update offers the official site
		/// and then returns to the title scene, and a title-required response returns there
		/// directly.
		/// </summary>
		public void StartApiRequestAsync(ParamBase param, Action<bool, ResponseBase> completion = null, ScheduledNotifier<float> progress = null, bool updateDomainModel = true, bool retryOnly = false, bool handleError = true, bool showErrorDialogOnFailure = true, bool useCache = true, bool showLoadingView = true, bool enablePopupError = true)
		{
			LoadingView.Instance.IsConnecting = showLoadingView;

			ApiClient.StartAsync(param, handleError && showErrorDialogOnFailure && enablePopupError,
				retryOnly: retryOnly,
				updateDomainModel: updateDomainModel || !useCache,
				// サーバーメンテナンス
				onMaintanance: () =>
				{
					LoadSceneAsync(SceneTypes.DownloadScene, isAdditive: false);
				},
				// ダウンロードメンテ
				needResourceUpdate: () =>
				{
					PopupManager.Instance.Show(
						LocalizationKey.download_maintenance_1,
						LocalizationKey.download_maintenance_2,
						new PopupButtonInfo
						{
							TitleKey = LocalizationKey.official_site,
							OnClick = () =>
							{
								Application.OpenURL("http://www.official-site.example");
								PopupManager.Instance.Close(() => 
								{
									PopToScene(SceneTypes.TitleScene, 
											   argument: new TitleSceneArgument { SkipOpening = true }); 
								});
							}
						},
						false,
						true,
						UiDefine.APIErrorPopupDepth
					);
				},
				onRequireTitle: () =>
				{
					var loadingType = LoadingView.Instance.LoadingType;
					PopToScene(SceneTypes.TitleScene,
						loadingType: loadingType,
						argument: new TitleSceneArgument { SkipOpening = true });
				},
				completion: (isSuccess, response) =>
				{
					// A count of −1 means the response carries no mission count, so the badge is
					// left unchanged.
					if(isSuccess && response.MissionRewardRecievableCount != -1) {
						GlobalMenuController.Instance.MissionRewardRecievableCount = response.MissionRewardRecievableCount;
						GlobalMenuController.Instance.RefreshHeader();
					}
					LoadingView.Instance.IsConnecting = false;
					if(completion != null) { completion(isSuccess, response); }
				},
				progress: progress
			);
		}

		/// <summary>
		/// Runs completion immediately when there are no URLs. Otherwise cached images of this type
		/// that are not in the new list are deleted, then the new list is cached, and the
		/// connecting indicator stays up until caching finishes.
		/// </summary>
		protected void StartCacheImagesAsync(IEnumerable<string> urls, CacheImageType type, Action completion)
		{
			if(urls.IsEmpty()) { completion(); return; }

			LoadingView.Instance.IsConnecting = true;
			var cachedUrls = MonsumCache.GetCachedImageUrls(type);
			cachedUrls.Where(x => !urls.Any(y => y == x))
				.ForEach(x => MonsumCache.DeleteCachedImage(type, x));
			MonsumCache.CacheImagesAsync(type, urls, () =>
			{
				LoadingView.Instance.IsConnecting = false;
				completion();
			});
		}

		protected void DownloadAssetBundleDataJSON(Action<AssetBundleData> completion) {
			StartCoroutine(this.StartDownload(completion));
		}

		/// <summary>
		/// Waits one frame before requesting. The current time is added as a query value so the
		/// request URL differs between calls. The request times out after 60 seconds, and any error
		/// clears the loading view and shows the resource download error.
		/// </summary>
		private IEnumerator StartDownload(Action<AssetBundleData> completion) {
			yield return null;

			var request = ObservableWWW.GetWWW(AppDefine.AssetBundleUrlPrefix + "/AssetBundleData.json?n=" + DateTime.Now.ToString("yyyyMMddmmss")).Timeout(TimeSpan.FromSeconds(60));
			IDisposable requestSub = null;
			requestSub = request.Subscribe(www => {
				requestSub.Dispose();
				completion(JsonUtility.FromJson(www.text, typeof(AssetBundleData)) as AssetBundleData);
			}, error => {
				if(requestSub != null){ requestSub.Dispose(); }
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				ShowResourceDownloadError();
			});
		}
	}
}
