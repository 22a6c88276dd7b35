/*
 * Runs a home screen of five side-by-side pages (MyPage, Character, Shop, Gacha, Setting) drawn
 * over three background panels that scroll in parallax. A drag on the front panel, or a call to
 * SetPage, goes through AdjustScroll. AdjustScroll tweens the front clip offset to the page's
 * slice, replays the home characters' run animation, and then turns touch and the footer buttons
 * back on. A per-frame subscription started in OnEnableChanged copies the front offset onto the
 * middle and back panels, scaled by ratios from InitScrollViews. That step and InitCharacters use
 * fields that Init fills, so Init has to run first. The fade hooks and popup callbacks show or
 * hide the characters and the event shop.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using App.Define;
using App.View.Common;
using App.View.Window;
using App.View.Home.PageView;
using App.Api.Home;
using App.Manager;
using App.Common;
using App.Api.DomainModel;
using App.Scene.Common;
using App.Data.Cache;
using UniRx;

namespace App.View.Home
{
	public sealed class HomeSceneView : MonsumSceneViewBase
	{
		/// <summary>
		/// Child paths under this view, read from each member's StringValue by FindChild,
		/// FindChildGO and GetChildComponent. ScrollView1 holds the front texture and the character
		/// containers, and it is the panel the user drags.
		/// </summary>
		private enum Controls
		{
			[StringValue("Background/ScrollView3")]
			ScrollView3,
			[StringValue("Background/ScrollView2")]
			ScrollView2,
			[StringValue("Background/ScrollView1")]
			ScrollView1,
			[StringValue("Background/ScrollView3/Texture")]
			ScrollViewTexture3,
			[StringValue("Background/ScrollView2/Texture")]
			ScrollViewTexture2,
			[StringValue("Background/ScrollView1/Texture")]
			ScrollViewTexture1,
			[StringValue("Background/ScrollView1/Panel/Character1")]
			Character1,
			[StringValue("Background/ScrollView1/Panel/Character2")]
			Character2,
			[StringValue("Background/ScrollView1/Panel/Character3")]
			Character3,
			[StringValue("Container/MyPage")]
			MyPage,
			[StringValue("Container/Character")]
			Character,
			[StringValue("Container/Shop")]
			Shop,
			[StringValue("Container/Gacha")]
			Gacha,
			[StringValue("Container/Setting")]
			Setting,
			[StringValue("EventShop")]
			EventShop,
		}

		/// <summary>
		/// Public because OnMenuBtnClick reports it. Each value is stored in its button's BtnTag as
		/// an int and cast back on click, so each path must match the scene hierarchy.
		/// </summary>
		public enum Buttons
		{
			[StringValue("Container/MyPage/Menu/BtnQuest")]
			Quest,
			[StringValue("Container/MyPage/Menu/BtnMulti")]
			Multi,
			[StringValue("Container/Character/Menu/Grid/BtnEditDeck")]
			EditDeck,
			[StringValue("Container/Character/Menu/Grid/BtnSynthesis")]
			Synthesis,
			[StringValue("Container/Character/Menu/Grid/BtnJobChange")]
			JobChange,
			[StringValue("Container/Character/Menu/Grid/BtnCharaBox")]
			CharaBox,
			[StringValue("Container/Character/Menu/Grid/BtnSellChara")]
			SellChara,
			[StringValue("Container/Character/Menu/Grid/BtnJobChangeItem")]
			JobChangeItem,
			[StringValue("Container/Shop/Menu/Grid/BtnBuyStone")]
			BuyStone,
			[StringValue("Container/Shop/Menu/Grid/BtnRecoveryStamina")]
			RecoveryStamina,
			[StringValue("Container/Shop/Menu/Grid/BtnExpandCharaBox")]
			ExpandCharaBox,
			[StringValue("Container/Shop/Menu/Grid/BtnChangeMedal")]
			ChangeMedal,
			[StringValue("Container/Shop/Menu/Grid/BtnExpandFriendBox")]
			ExpandFriendBox,
			[StringValue("Container/Gacha/Menu/BtnPremium")]
			PremiumGacha,
			[StringValue("Container/Gacha/Menu/BtnFriend")]
			FriendGacha,
			[StringValue("Container/Setting/Menu/Grid/BtnImportantMatter")]
			ImportantMatter,
			[StringValue("Container/Setting/Menu/Grid/BtnSetting")]
			Setting,
			[StringValue("Container/Setting/Menu/Grid/BtnUserInfo")]
			UserInfo,
			[StringValue("Container/Setting/Menu/Grid/BtnHelp")]
			Help,
			[StringValue("Container/Setting/Menu/Grid/BtnOther")]
			Other,
		}

		/// <summary>
		/// Minimum change in clip offset that moves to a neighbouring page when a drag ends on the
		/// page already selected.
		/// </summary>
		private const float DragThrethold = 100f;
		/// <summary>
		/// Wait after the front panel stops moving before the page under the centre is shown.
		/// </summary>
		private readonly static TimeSpan ShowMenuDelay = TimeSpan.FromSeconds(0.2f);
		/// <summary>
		/// Duration of the snap tween, also used as the delay before the run sound.
		/// </summary>
		private const float AdjustScrollTime = 0.2f;
		private HomeResponse _homeInfo;

		private Action<BannerInfo> _onBannerClick;

		private Action<GachaBannerInfo, bool> _onGachaBannerClick;
		
		private UIPanel scrollViewPanel1;
		private UIPanel scrollViewPanel2;
		private UIPanel scrollViewPanel3;
		
		/// <summary>
		/// Captured once in InitScrollViews and written back after every offset change, so each
		/// panel keeps its original clip rectangle.
		/// </summary>
		private Vector4 baseClipRegion1;
		private Vector4 baseClipRegion2;
		private Vector4 baseClipRegion3;

		/// <summary>
		/// Distance the middle and back panels scroll for each unit the front panel scrolls, set in
		/// InitScrollViews.
		/// </summary>
		private float offsetRatio2;
		private float offsetRatio3;

		/// <summary>
		/// Starting local x of each panel. Each panel is moved to postionX minus its clip offset,
		/// so position plus offset stays constant: the visible window stays fixed on screen while
		/// the content slides.
		/// </summary>
		private float postionX1;
		private float postionX2;
		private float postionX3;

		/// <summary>
		/// Three containers on the front panel, indexed by deck slot.
		/// </summary>
		private UIWidget[] characterContainers;

		/// <summary>
		/// Holds only the slots that have a character, so it can have fewer than three entries. It
		/// is null until the first InitCharacters.
		/// </summary>
		private HomeCharacter[] characters;
		/// <summary>
		/// Filled on the first completed AdjustScroll, before the container anchors are cleared.
		/// </summary>
		private Vector3[] characterDefaultPositions;
		private List<MonsumButton> _characterButtons = new List<MonsumButton>();
		private MyPageView myPageView;
		private CharacterPageView characterPageView;
		private ShopPageView shopPageView;
		private GachaPageView gachaPageView;
		private SettingPageView settingPageView;
		private PageViewBase[] pageViews;

		/// <summary>
		/// Deck key the current characters were built from. InitCharacters skips the rebuild while
		/// it still matches.
		/// </summary>
		private string arrangementIdentificationKey;

		/// <summary>
		/// True between the Before and After fade hooks. CharacterVisibility ignores writes while
		/// it is set.
		/// </summary>
		private bool duringFade;
		private MedalShopEventInfo[] medalShopEventInfos;

		public override bool NeedRelayout
		{
			get
			{
				return true;
			}	
		}

		public HomeResponse HomeInfo
		{
			get
			{
				return _homeInfo;
			}
			set
			{
				_homeInfo = value;
				// The gacha page takes the fetch time from the my-page data, so both pages measure
				// from the same moment. Before this runs, Init must have set the page views and
				// InitCharacters must have set characters.
				value.gachapage.DataGetTime = value.mypage.DataGetTime;
				myPageView.MyPageInfo = value.mypage;
				// ObserveEveryValueChanged checks FadeOutRunning every frame and emits when it
				// changes.
				characterPageView.SetData(MonsumCache.BeginnerBoost, MonsumCache.ExpLeverageEventInfo, this.ObserveEveryValueChanged(x => x.FadeOutRunning));
				gachaPageView.SetData(value.gachapage, value.mypage.DataGetTime);
				// Updates only the characters that already exist. Characters built later read
				// HomeInfo in InitCharacters.
				characters.ForEach(x => { 
					x.MyPage = value.mypage;
					x.OshiraseLastUpdateTimes = value.oshirase_last_update_times;
				});
			}
		}

		public FooterMenuPages SelectedPage { get; private set; }

		/// <summary>
		/// Showing restarts random motion and reattaches each character's observers. Hiding stops
		/// motion before deactivating.
		/// </summary>
		public bool CharacterVisibility {
			set {
				if (duringFade) {
					return;
				}
				characters.ForEach(x => {
					if (value) {
						x.gameObject.SetActive(true);
						x.StartRandomMotion();
						x.InitObservable();
					} else {
						x.StopMotion();
						x.gameObject.SetActive(false);
					}
				});
			}
		}

		public bool EventShopVisibility
		{
			set { this.FindChildGO(Controls.EventShop).SetActive (value); }
		}

		public Transform BtnQust { get { return this.FindChild(Buttons.Quest); } }

		public Action OnSelectedPageChanged { get; set; }
		public Action<Buttons> OnMenuBtnClick { get; set; }
		/// <summary>
		/// The value is stored so Init and OnEnableChanged can forward it once the page view is
		/// found. It is also forwarded at once if the view already exists.
		/// </summary>
		public Action<BannerInfo> OnBannerClick { 
			get {
				return _onBannerClick;
			}
			set {
				_onBannerClick = value;
				if (myPageView != null) {
					myPageView.OnBannerClick = value;
				}
			}
	  	}
		public Action<GachaBannerInfo, bool> OnGachaBannerClick {
			get {
				return _onGachaBannerClick;
			}
			set {
				_onGachaBannerClick = value;
				if (gachaPageView != null) {
					gachaPageView.OnBannerClick = value;
				}
			}
		}
		public Action OnCharacterLongPress { private get; set; }

		public Action<FooterMenuPages, bool> OnMenuVisibilityChanged { get; set; }

		/// <summary>
		/// The six Character-page buttons are looked up on the first write and cached. Every write
		/// then sets their interactivity.
		/// </summary>
		public bool CharacterButtonsEnabled {
			set {
				if (_characterButtons.Count == 0) {
					_characterButtons.Add(this.GetChildComponent<MonsumButton>(Buttons.EditDeck));
					_characterButtons.Add(this.GetChildComponent<MonsumButton>(Buttons.Synthesis));
					_characterButtons.Add(this.GetChildComponent<MonsumButton>(Buttons.JobChange));
					_characterButtons.Add(this.GetChildComponent<MonsumButton>(Buttons.CharaBox));
					_characterButtons.Add(this.GetChildComponent<MonsumButton>(Buttons.SellChara));
					_characterButtons.Add(this.GetChildComponent<MonsumButton>(Buttons.JobChangeItem));
				}
				_characterButtons.ForEach(x => { x.InteractionEnabled = value; });
			}
		}

		/// <summary>
		/// Page under the centre of the front view, found by splitting the texture width into five
		/// slices. Example: texture 5000 wide gives slices of 1000; with a view of 1000 and an
		/// offset of 2000, the centre is 2500 and the page is 2.
		/// </summary>
		private int CurrentPageIndex {
			get {
				var texBg = this.GetChildComponent<UITexture>(Controls.ScrollViewTexture1);
				int categoryCount = 5;
				float photoSliceWidth = texBg.localSize.x / (float)categoryCount;
				return (int)((scrollViewPanel1.clipOffset.x + (scrollViewPanel1.GetViewSize().x) / 2) / photoSliceWidth);
			}
		}

		public override void Init()
		{
			// Touch is off while children and scroll views are wired, and back on at the end.
			TouchEnabled = false;
			myPageView = this.GetChildComponent<MyPageView>(Controls.MyPage);
			if (OnBannerClick != null) {
				myPageView.OnBannerClick = OnBannerClick;
			}
			characterPageView = this.GetChildComponent<CharacterPageView>(Controls.Character);
			shopPageView = this.GetChildComponent<ShopPageView>(Controls.Shop);
			gachaPageView = this.GetChildComponent<GachaPageView>(Controls.Gacha);
			if (OnGachaBannerClick != null) {
				gachaPageView.OnBannerClick = OnGachaBannerClick;
			}
			settingPageView = this.GetChildComponent<SettingPageView>(Controls.Setting);
			pageViews = new PageViewBase[] { myPageView, characterPageView, shopPageView,
				gachaPageView, settingPageView
			};

			this.GetChildComponent<UITexture>(Controls.ScrollViewTexture1).mainTexture = TextureMemoryManager.Instance.GetTexture("bg_home_morning_front");
			this.GetChildComponent<UITexture>(Controls.ScrollViewTexture2).mainTexture = TextureMemoryManager.Instance.GetTexture("bg_home_morning_middle");
			this.GetChildComponent<UITexture>(Controls.ScrollViewTexture3).mainTexture = TextureMemoryManager.Instance.GetTexture("bg_home_morning_back");
			characterContainers = new UIWidget[]{this.GetChildComponent<UIWidget>(Controls.Character1), this.GetChildComponent<UIWidget>(Controls.Character2), this.GetChildComponent<UIWidget>(Controls.Character3)};
			InitScrollViews();
			HandleScrollViewDelegates();
			TouchEnabled = true;

			// Any popup, dialog or news popup hides the characters and event shop while open and
			// restores them on close. The event shop comes back only once the tutorial is
			// completed. The this != null test uses Unity's destroyed-object comparison, so a
			// callback after destruction does nothing.
			Action<bool> callBackAction = (isShow) => {
				if (this != null) {
					CharacterVisibility = !isShow;
					EventShopVisibility = MonsumCache.IsTutorialCompleted && !isShow;
				}
			};

			// Plain assignment replaces any handlers set on these before.
			PopupView.OnShow = () => {
				callBackAction(true);
			};
			PopupView.OnClose = () => {
				callBackAction(false);
			};
			DialogManager.Instance.OnShow = () => {
				callBackAction(true);
			};
			DialogManager.Instance.OnClose = () => {
				callBackAction(false);
			};
			NewsPopupView.Instance.OnShow = () => {
				callBackAction(true);
			};
			NewsPopupView.Instance.OnClose = () => {
				callBackAction(false);
			};
		}

		/// <summary>
		/// Caches the panels and their baselines. Both the parallax step and AdjustScroll depend on
		/// these values.
		/// </summary>
		private void InitScrollViews() {
			scrollViewPanel1 = this.GetChildComponent<UIPanel>(Controls.ScrollView1);
			scrollViewPanel2 = this.GetChildComponent<UIPanel>(Controls.ScrollView2);
			scrollViewPanel3 = this.GetChildComponent<UIPanel>(Controls.ScrollView3);
			var texture1 = this.GetChildComponent<UITexture>(Controls.ScrollViewTexture1);
			var texture2 = this.GetChildComponent<UITexture>(Controls.ScrollViewTexture2);
			var texture3 = this.GetChildComponent<UITexture>(Controls.ScrollViewTexture3);

			baseClipRegion1 = scrollViewPanel1.baseClipRegion;
			baseClipRegion2 = scrollViewPanel2.baseClipRegion;
			baseClipRegion3 = scrollViewPanel3.baseClipRegion;
			postionX1 = scrollViewPanel1.transform.localPosition.x;
			postionX2 = scrollViewPanel2.transform.localPosition.x;
			postionX3 = scrollViewPanel3.transform.localPosition.x;
			// Ratio of scrollable widths. Example: front texture 5000 with a view of 1000 gives
			// 4000; middle texture 3000 with a view of 1000 gives 2000; ratio 0.5, so the middle
			// moves half as far.
			offsetRatio2 = (texture2.localSize.x - scrollViewPanel2.GetViewSize().x) / (texture1.localSize.x - scrollViewPanel1.GetViewSize().x);
			offsetRatio3 = (texture3.localSize.x - scrollViewPanel3.GetViewSize().x) / (texture1.localSize.x - scrollViewPanel1.GetViewSize().x);
		}

		private void HandleScrollViewDelegates() {
			var scrollViewPanel1 = this.GetChildComponent<UIPanel>(Controls.ScrollView1);
			var scrollView = this.GetChildComponent<UIScrollView>(Controls.ScrollView1);
			// Shared by the drag-start and drag-finish closures below.
			float dragStartOffsetX = 0f;
			scrollView.onDragStarted = () => {
				dragStartOffsetX = scrollViewPanel1.clipOffset.x;
			};
			// Takes the page under the centre. If that is still the selected page, a drag longer
			// than the threshold picks the neighbour, clamped to 0..4. Example: start offset 2000,
			// end 1880, difference 120 > 100, so the previous page.
			scrollView.onDragFinished = () => {
				var page = CurrentPageIndex;
				if ((int)SelectedPage == CurrentPageIndex) {
					if (dragStartOffsetX - scrollViewPanel1.clipOffset.x > DragThrethold) {
						page = Mathf.Max(page - 1, 0);
					} else if (dragStartOffsetX - scrollViewPanel1.clipOffset.x < -DragThrethold) {
						page = Mathf.Min(page + 1, pageViews.Length - 1);
					}
				}
				var newPage = (FooterMenuPages)Enum.ToObject(typeof(FooterMenuPages), page);
				// Only a real page change hides all pages, reports them hidden and plays the swipe
				// sound. The run sound follows after the snap time if any characters exist.
				if (SelectedPage != newPage) {
					if (OnMenuVisibilityChanged != null) {
						OnMenuVisibilityChanged (newPage, false);
					}
					pageViews.ForEach(x => {
						x.Hide();
					});

					SoundManager.Instance.PlaySe(SEType.S0000Swipe);
					this.RunAfterDelay(() => {
						if(characters.Count() != 0)
						{
							SoundManager.Instance.PlaySe(SEType.S0001Run);
						}
					}, AdjustScrollTime);
				}
				// Called on every drag end, even when the page does not change.
				OnSelectedPageChanged();
				// The page is shown and SelectedPage is stored only after the snap tween
				// completes.
				AdjustScroll(newPage, () => {
					pageViews[(int)newPage].Show();
					if (OnMenuVisibilityChanged != null) {
						OnMenuVisibilityChanged (newPage, true);
					}
					SelectedPage = newPage;
					GlobalMenuController.Instance.SelectedPage = SelectedPage;
				});
			};
			// After the delay, the page under the centre is shown. The subscription disposes
			// itself on its one value.
			scrollView.onStoppedMoving = () => {
				IDisposable dis = null;
				dis = Observable.Return(Unit.Default).Delay(ShowMenuDelay).Subscribe(_ => {
					dis.Dispose();
					pageViews [CurrentPageIndex].Show ();
				});
			};
		}

		/// <summary>
		/// Page of the previous AdjustScroll, used to choose the side the characters run in from.
		/// </summary>
		private FooterMenuPages lastPage = FooterMenuPages.HOME;
		/// <summary>
		/// Snaps the front panel to a page slice. Five pages of view width are spread over the
		/// texture with equal gaps. Example: texture 5000, view 900 gives a gap of (5000-4500)/4 =
		/// 125, so page 2 targets 2*1025 = 2050. A zero duration jumps without animation.
		/// </summary>
		private void AdjustScroll(FooterMenuPages page, Action completion = null, bool animation = true, Action runCompletion = null)
		{
			GlobalMenuController.Instance.FooterPageButtonInteractionEnabled = false;
			var scrollViewPanel1 = this.GetChildComponent<UIPanel>(Controls.ScrollView1);
			var texture1 = this.GetChildComponent<UITexture>(Controls.ScrollViewTexture1);

			int categoryCount = 5;
			float pageMargin = (texture1.localSize.x - scrollViewPanel1.GetViewSize().x * categoryCount) / (categoryCount - 1);

			float toX = (int)page * (scrollViewPanel1.GetViewSize().x + pageMargin);
			iTweenWrapper.iTweenValueTo(
				scrollViewPanel1.gameObject, 
				scrollViewPanel1.clipOffset.x,
				toX,
				animation ? AdjustScrollTime : 0,
				v => {
					// Offset, clip region and position are written together so the window stays
					// fixed while the content moves.
					scrollViewPanel1.clipOffset = new Vector2((float)v, scrollViewPanel1.clipOffset.y);
					scrollViewPanel1.baseClipRegion = baseClipRegion1;
					scrollViewPanel1.transform.localPosition = new Vector3(-(scrollViewPanel1.clipOffset.x - postionX1), 0);
				},
				o => {
					TouchEnabled = false;
				},
				o => {
					// Only on the first completion: record where the anchors placed the
					// containers, then clear the anchors so the manual positions below are not
					// overridden.
					if (characterDefaultPositions == null) {
						characterDefaultPositions = characterContainers.Select(x => x.transform.localPosition).ToArray();
						characterContainers.ForEach(x => { x.ClearAnchors(); });
					}
					// Characters start one page away, on the side the scroll came from, and not on
					// the old page. Example: going from page 0 to page 3 starts them at page 2's
					// x.
					if (page != lastPage) {
						float beforeCenterX = 0f;
						if (page < lastPage) {
							beforeCenterX = ((int)page + 1) * (scrollViewPanel1.GetViewSize().x + pageMargin);
						} else {
							beforeCenterX = ((int)page - 1) * (scrollViewPanel1.GetViewSize().x + pageMargin);
						}
						// With no characters, nothing runs, so touch and the footer come back at
						// once.
						if(characters.Count() == 0)
						{
							TouchEnabled = true;
							GlobalMenuController.Instance.FooterPageButtonInteractionEnabled = true;
						}
						else
						{
							int endRunCount = 0;
							GlobalMenuController.Instance.FooterPageButtonInteractionEnabled = false;

							// An empty container is moved straight to the current page, keeping
							// its default offset.
							characterContainers.ForEachWithIndex((x, i) => {
								var character = x.GetChilds(false).FirstOrDefault();
								if (character == null) {
									x.transform.localPosition = characterDefaultPositions [i] + new Vector3 (scrollViewPanel1.clipOffset.x, 0);
									return;
								}
								var c = character.GetComponent<HomeCharacter>();
								c.StopMotion();
								// A zero DefaultPos counts as unset and takes the recorded
								// container position.
								if (c.DefaultPos == Vector3.zero) {
									c.DefaultPos = characterDefaultPositions[i];
								}
								// Each run starts 0.1 s later. Touch, the footer and runCompletion
								// wait until the finished count equals the number of characters.
								this.RunAfterDelay( () =>
								{
									c.Run(c.DefaultPos + new Vector3(beforeCenterX, 0), c.DefaultPos + new Vector3(scrollViewPanel1.clipOffset.x, 0), () => {
										endRunCount++;
										if (endRunCount == characters.Count()) {
											if(runCompletion != null)
											{
												runCompletion.Invoke();
											}	
											TouchEnabled = true;
											GlobalMenuController.Instance.FooterPageButtonInteractionEnabled = true;
										}
									}, animation);
								}, 0.1f);
							});
						}
					} else {
						TouchEnabled = true;
						GlobalMenuController.Instance.FooterPageButtonInteractionEnabled = true;
					}
					lastPage = page;
					// completion runs at the end of the tween, before any character runs finish.
					if (completion != null) {
						completion();
					}
				}
			);
		}
		
		/// <summary>
		/// On enable: rebuilds or reuses the characters, wires the buttons and starts the parallax
		/// until disable. It then looks up the page views again, hides them all without animation,
		/// and jumps to the page stored in GlobalMenuController.
		/// </summary>
		public override void OnEnableChanged(bool enable)
		{
			if(enable)
			{
				InitCharacters();
				InitButtons();
				Observable.EveryUpdate().TakeUntilDisable(this).Subscribe(_ => {
					// Middle and back panels copy the front offset times their ratio, kept fixed
					// on screen in the same way as the front.
					scrollViewPanel2.clipOffset = new Vector2(scrollViewPanel1.clipOffset.x * offsetRatio2, scrollViewPanel2.clipOffset.y);
					scrollViewPanel2.baseClipRegion = baseClipRegion2;
					scrollViewPanel2.transform.localPosition = new Vector3(-(scrollViewPanel2.clipOffset.x - postionX2), 0);
					scrollViewPanel3.clipOffset = new Vector2(scrollViewPanel1.clipOffset.x * offsetRatio3, scrollViewPanel3.clipOffset.y);
					scrollViewPanel3.baseClipRegion = baseClipRegion3;
					scrollViewPanel3.transform.localPosition = new Vector3(-(scrollViewPanel3.clipOffset.x - postionX3), 0);
				}).AddTo(this);
				myPageView = this.GetChildComponent<MyPageView>(Controls.MyPage);
				if (OnBannerClick != null) {
					myPageView.OnBannerClick = OnBannerClick;
				}
				characterPageView = this.GetChildComponent<CharacterPageView>(Controls.Character);
				shopPageView = this.GetChildComponent<ShopPageView>(Controls.Shop);
				gachaPageView = this.GetChildComponent<GachaPageView>(Controls.Gacha);
				if (OnGachaBannerClick != null) {
					gachaPageView.OnBannerClick = OnGachaBannerClick;
				}
				settingPageView = this.GetChildComponent<SettingPageView>(Controls.Setting);
				pageViews = new PageViewBase[] { myPageView, characterPageView, shopPageView,
					gachaPageView, settingPageView
				};
				gachaPageView.Refresh();
				pageViews.ForEach(x => { x.Hide(false); });
				SelectedPage = GlobalMenuController.Instance.SelectedPage;
				AdjustScroll (SelectedPage, null, false);
				pageViews [(int)SelectedPage].Show (false);
			}
		}

		private void InitCharacters() {
			var characterList = new List<HomeCharacter>();
			// With the same deck key, the existing characters only reattach their observers.
			if (arrangementIdentificationKey == MonsumCache.CurrentDeck.ArrangementIdentificationKey) {
				characters.ForEach(x => {
					x.InitObservable();
				});
			} else {
				// For slot i, container i is emptied first. An id of -1 leaves that slot empty.
				// First throws if the id is not in user_character_infos.
				MonsumCache.CurrentDeck.user_character_info_ids.ForEachWithIndex((x, i) => {
					var parent = characterContainers[i].gameObject;
					NGUITools.DestroyChildren(parent.transform);
					if (x == -1){
						return;
					}
					var character = HomeCharacter.CreateInstance(parent);
					character.CharacterKey = MonsumCache.DynamicData.user_character_infos.First(y => y.id == x).character_key;
					if (HomeInfo != null) {
						character.MyPage = HomeInfo.mypage;
						character.OshiraseLastUpdateTimes = HomeInfo.oshirase_last_update_times;
					}
					characterList.Add(character);
					// Clicking one character hides the messages of the others. A long press hides
					// all of them and calls OnCharacterLongPress.
					character.OnClick = () => {
						characters.Where(y => y != character).ForEach(y => {
							y.HideMessage();
						});
					};
					character.OnLongPress = () => {
						characters.ForEach(y => {
							y.HideMessage();
						});
						OnCharacterLongPress();
					};
					character.InitObservable();
				});
				// The old characters are destroyed after the new ones are built. Their containers
				// were already emptied above.
				if (characters != null) {
					characters.ForEach(y => NGUITools.Destroy(y));
					characters = null;	
				}
				characters = characterList.ToArray();
				arrangementIdentificationKey = MonsumCache.CurrentDeck.ArrangementIdentificationKey;
			}
		}

		private void InitButtons() {
			InitButton(Buttons.Quest);
			InitButton(Buttons.Multi);
			InitButton(Buttons.EditDeck);
			InitButton(Buttons.Synthesis);
			InitButton(Buttons.JobChange);
			InitButton(Buttons.CharaBox);
			InitButton(Buttons.SellChara);
			InitButton(Buttons.JobChangeItem);
			InitButton(Buttons.BuyStone);
			InitButton(Buttons.RecoveryStamina);
			InitButton(Buttons.ExpandCharaBox);
			InitButton(Buttons.ChangeMedal);
			InitButton(Buttons.ExpandFriendBox);
			InitButton(Buttons.PremiumGacha);
			InitButton(Buttons.FriendGacha);
			InitButton(Buttons.ImportantMatter);
			InitButton(Buttons.Setting);
			InitButton(Buttons.UserInfo);
			InitButton(Buttons.Help);
			InitButton(Buttons.Other);
		}

		/// <summary>
		/// The enum value is stored in BtnTag and converted back on click for OnMenuBtnClick.
		/// </summary>
		private void InitButton(Buttons btnType)
		{
			var btn = this.GetChildComponent<MonsumButton>(btnType);
			btn.BtnTag = (int)btnType;
			btn.OnClickAsObservableWithRepeatCommonChain(this).Subscribe(cnt => {
				OnMenuBtnClick((Buttons)Enum.ToObject(typeof(Buttons), btn.BtnTag));
			}).AddTo(this);
		}

		/// <summary>
		/// Visibility is set before duringFade is raised, so this write takes effect. Writes during
		/// the fade are then ignored.
		/// </summary>
		public override void BeforeFadeIn()
		{
			CharacterVisibility = true;
			duringFade = true;
			EventShopVisibility = MonsumCache.IsTutorialCompleted;
			RefreshEventMedalShopInfo();
		}

		public override void AfterFadeIn()
		{
			duringFade = false;
		}
		
		/// <summary>
		/// Hides the event shop and characters before raising duringFade, for the same reason as
		/// BeforeFadeIn.
		/// </summary>
		public override void BeforeFadeOut()
		{
			EventShopVisibility = false;
			CharacterVisibility = false;
			duringFade = true;
		}
		
		public override void AfterFadeOut()
		{
			duringFade = false;
		}

		/// <summary>
		/// Moves to a page from code. The swipe sound plays after 0.1 s if asked, and the run sound
		/// follows after the snap time. The old page is reported hidden at once. The new page is
		/// stored, reported and shown when the tween completes.
		/// </summary>
		public void SetPage(FooterMenuPages page, bool needSwipeSe, bool animation = true, Action completion = null, Action runCompletion = null) {
			if (animation) {
				this.RunAfterDelay(delegate () {
					if(needSwipeSe) {
						SoundManager.Instance.PlaySe(SEType.S0000Swipe);
					}
					this.RunAfterDelay(() => {
						if(characters.Count() != 0)
						{
							SoundManager.Instance.PlaySe(SEType.S0001Run, 1);
						}
					}, AdjustScrollTime);
				}, 0.1f);
			}
			if (OnMenuVisibilityChanged != null) {
				OnMenuVisibilityChanged (SelectedPage, false);
			}
			pageViews.ForEach(x => {
				x.Hide(animation);
			});
			AdjustScroll(
				page,
				() => {
					SelectedPage = page;
					TouchEnabled = true;
					if (OnMenuVisibilityChanged != null) {
						OnMenuVisibilityChanged (page, true);
					}
					pageViews[(int)page].Show(animation);
					
					if (completion != null) {
						completion();
					}
				},
				animation,
				runCompletion
			);
		}

		#region イベント用交換所

		/// <summary>
		/// Runs only when event infos exist and the event is publishing. It rebuilds one icon per
		/// info in the grid, lays them out, moves the whole event-shop object to the UITop layer,
		/// and updates the shop page's medal panel.
		/// </summary>
		public void SetEventMedalShopInfo(Action<MedalShopEventInfo> onClickEventMedalIcon) 
		{
			medalShopEventInfos = MonsumCache.MedalShopEventInfosNow;
			if(medalShopEventInfos != null && MonsumCache.MedalShopEventInPublishing)
			{
				var grid = this.GetChildComponent<UIGrid>(Controls.EventShop);
				NGUITools.DestroyChildren(grid.transform);
				medalShopEventInfos.ForEach(x=>{
					MedalShopEventIconView.CreateInstance(grid.gameObject, x, onClickEventMedalIcon);	
				});
				grid.Reposition();
				
				var notTouchableGo = this.FindChildGO(Controls.EventShop);
				notTouchableGo.SetLayerRecursive(LayerMask.NameToLayer(Layers.UITop.StringValue()));
				shopPageView.SetEventMedalPossesionPanel();
			}
		}

		#endregion

		/// <summary>
		/// Refreshes the gacha page and the shop page's event medal info.
		/// </summary>
		public void Refresh () {
			gachaPageView.Refresh ();
			RefreshEventMedalShopInfo();
		}

		public void RefreshEventMedalShopInfo()
		{
			shopPageView.RefreshEventMedalShopInfo();
		}
	}
}
