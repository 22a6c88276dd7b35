/*
 * Runs the multiplayer room waiting screen, where host and guest get different layouts. SetData
 * must run first: it caches child controls and builds the player rows. The host gets the
 * secret-code panel and the GO button, while a guest gets the party-select panel with a deck
 * scroller. AfterFadeIn wires the buttons, then either refreshes the player rows or waits in a
 * coroutine until the Photon room is joined so it can fill the quest and stage labels. SetRows
 * updates the rows and decides whether GO is usable. Drags and arrow clicks on the deck scroller
 * all go through AdjustScroll, which tweens the panel and then sets DisplayDeckIndex; that setter
 * updates the pager, the cached deck id and the swipe sound.
 */
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Localize;
using App.Manager;
using App.Scene.Battle.UI.Button;
using App.Scene.Battle.UI.Menu;
using App.Scene.Common;
using App.Scene.Main;
using App.View.Common;
using App.View.Control;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using App.Data.Cache;
namespace App.View.StagePreparation
{
    /// <summary>
    /// マルチ部屋画面ビュー
    /// </summary>
    internal sealed class StagePreparationMultiRoomSceneView : MonsumSceneViewBase
    {
        /// <summary>
        /// 戻るボタン押下時イベント
        /// </summary>
        internal Action OnClickCancel
        {
            private get { return _onClickCancel; }
            // The same delegate is also stored in SpecifiedBackAction, so the back action and the
            // cancel buttons wired in InitButton call one callback.
            set { _onClickCancel = value; SpecifiedBackAction = value; }
        }

        /// <summary>
        /// 各コントロール
        /// </summary>
        private enum Controls
        {
            /// <summary>
            /// Each StringValue is a child path relative to this view, passed to GetChildComponent
            /// or FindChildGO to find the control.
            /// </summary>
            [StringValue("Restriction")]
            Restriction,
            [StringValue("Restriction/Title")]
            RestrictionTitle,
            [StringValue("Restriction/InputField")]
            RestrictionInputField,
            [StringValue("Restriction/InputField/Label")]
            LabelSecretCode,
            [StringValue("QuestNameTitle/Name")]
            LabelQuestName,
            [StringValue("StageNameTitle/Name")]
            LabelStageName,
            [StringValue("Grid")]
            Grid,
            [StringValue("BtnGrid")]
            BtnGrid,
            [StringValue("BtnGrid/BtnGo")]
            BtnGO,
            [StringValue("BtnGrid/BtnCancel")]
            BtnCancel,
            [StringValue("PanelPartySelect")]
            PanelPartySelect,
            [StringValue("PanelPartySelect/Container")]
            PartySelectContainer,
            [StringValue("PanelPartySelect/Container/Deck")]
            Deck,
            [StringValue("PanelPartySelect/Container/Deck/ScrollView")]
            DeckScrollView,
            [StringValue("PanelPartySelect/Container/Deck/ScrollView/Container")]
            DeckContainer,
            [StringValue("PanelPartySelect/Container/Deck/Control")]
            DeckControl,
            [StringValue("PanelPartySelect/Container/Deck/Control/BtnLeft")]
            DeckBtnLeft,
            [StringValue("PanelPartySelect/Container/Deck/Control/BtnRight")]
            DeckBtnRight,
            [StringValue("PanelPartySelect/Container/Deck/Control/PagerContainer/Grid")]
            DeckPagerGrid,
            [StringValue("PanelPartySelect/Container/BtnSelect")]
            BtnDeckSelect,
            [StringValue("PanelPartySelect/Container/BtnCancel")]
            BtnDeckCancel,

            [StringValue("StampMenu")]
            StampMenu,

            [StringValue("StampOpenButton")]
            StampOpenButton
        }

        /// <summary>
        /// 1求人最大プレイヤー数
        /// </summary>
        private const int MaxPlayer = 4;

        /// <summary>
        /// ドラッグ発生しきい値
        /// </summary>
        private const float DragThrethold = 20;

        /// <summary>
        /// スクロール調整時間
        /// </summary>
        private const float AdjustScrollTime = 0.2f;

        /// <summary>
        /// 戻るボタン押下時アクション
        /// </summary>
        private Action _onClickCancel;

        /// <summary>
        /// デッキの位置表示
        /// </summary>
        private PagerGrid _pagerGrid = null;

        /// <summary>
        /// デッキの位置表示
        /// </summary>
        private PagerGrid PagerGrid
        {
            get
            {
                if (_pagerGrid == null)
                {
                    // The pager is looked up on first access and cached after that.
                    _pagerGrid = this.GetChildComponent<PagerGrid>(Controls.DeckPagerGrid);
                }
                return _pagerGrid;
            }
        }

        /// <summary>
        /// 表示中のデッキの表示位置
        /// </summary>
        private int _displayDeckIndex = -1;

        /// <summary>
        /// 表示中のデッキの表示位置
        /// </summary>
        private int DisplayDeckIndex
        {
            get { return _displayDeckIndex; }
            set
            {
                // An unchanged index returns here, so no sound plays, the cache is not written and
                // isAutoScroll keeps its value. Because the field starts at -1, the first real
                // index from AdjustScroll always passes.
                if (value == _displayDeckIndex)
                {
                    return;
                }
                _displayDeckIndex = value;
                PagerGrid.PageIndex = _displayDeckIndex;

                // The shown deck's id is written to MonsumCache.CurrentDeckId every time the
                // displayed deck changes, not only when a deck is confirmed.
                MonsumCache.CurrentDeckId = deckViewList[_displayDeckIndex].DeckInfo.id;

                // The swipe sound plays only for user-driven changes. SetDeckInfo sets
                // isAutoScroll before its initial jump, and the flag is cleared here so later
                // changes are heard.
                if (!this.isAutoScroll)
                {
                    SoundManager.Instance.PlaySe(SEType.S0000Swipe);
                }
                this.isAutoScroll = false;
            }
        }

        /// <summary>
        /// 現在のデッキの表示位置
        /// </summary>
        private int CurrentDeckIndex
        {
            get
            {
                // Derives the deck under the view centre from the clip offset. Half the view width
                // is added, the result is divided by one deck's width, and it is reduced modulo 5.
                // Example: width 600, view width 600, clip offset 1000 gives (1000 + 300) / 600 =
                // 2.16, so index 2.
                var width = deckViewList[0].GetComponent<UIWidget>().width;
                int index;
                if (scrollViewPanel.clipOffset.x >= 0)
                {
                    float adjustedClipOffset = scrollViewPanel.clipOffset.x + scrollViewPanel.GetViewSize().x / 2;
                    index = (int)(adjustedClipOffset / width) % 5;
                }
                else
                {
                    // Negative offsets are mirrored and return zero or a negative index. Example:
                    // offset -1000 with the same sizes gives -2. AdjustScroll turns a negative
                    // index into a count-relative one.
                    float adjustedClipOffset = -scrollViewPanel.clipOffset.x + scrollViewPanel.GetViewSize().x / 2;
                    index = -((int)(adjustedClipOffset / width) % 5);
                }
                return index;
            }
        }

        /// <summary>
        /// 表示中のデッキ情報
        /// </summary>
        internal DeckInfo DisplayDeckInfo { get { return deckViewList[this.DisplayDeckIndex].DeckInfo; } }

        /// <summary>
        /// ルームに接続中か否か
        /// </summary>
        internal bool IsRoomConnect { private get; set; }

        /// <summary>
        /// ヘッダータイトル
        /// </summary>
        public override string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.multi_play_title_room); } }

        /// <summary>
        /// 共通フッター表示有無
        /// </summary>
        public override bool ShowFooter { get { return false; } }

        /// <summary>
        /// デッキ決定時イベント
        /// </summary>
        internal Action<DeckInfo> OnClickDeckSelect { private get; set; }

        /// <summary>
        /// GO時イベント
        /// </summary>
        internal Action OnClickGo { private get; set; }

        /// <summary>
        /// キャラクター押下時イベント
        /// </summary>
        internal Action<UserCharacterInfo, bool> OnClickCharacter { private get; set; }

        /// <summary>
        /// プレイヤー欄更新
        /// </summary>
        internal Action RefreshPlayerRows { private get; set; }

        /// <summary>
        /// 画面有効状態変更イベント
        /// </summary>
        public override void OnEnableChanged(bool enable)
        {
            // Only enabling does work. TakeUntilDisable ends each subscription on disable, so
            // re-enabling subscribes again without doubling handlers.
            if (!enable)
            {
                return;
            }
            // Arrow buttons are wired only for guests, since the host's party-select panel is
            // hidden in SetData.
            if (!MultiPlayController.Instance.IsHost)
            {
                var leftButton = this.GetChildComponent<UIButton>(Controls.DeckBtnLeft);
                var rightButton = this.GetChildComponent<UIButton>(Controls.DeckBtnRight);

                // Left asks for the previous index; at deck 0 that is -1, which AdjustScroll wraps
                // to the last deck. Right past the last deck wraps to 0.
                leftButton.OnClickAsObservable(0.05)
                    .TakeUntilDisable(this)
                    .Subscribe(_ => this.AdjustScroll(this.DisplayDeckIndex - 1))
                    .AddTo(this);
                rightButton.OnClickAsObservable(0.05)
                    .TakeUntilDisable(this)
                    .Subscribe(_ => this.AdjustScroll(this.DisplayDeckIndex + 1))
                    .AddTo(this);
            }
        }


        /// <summary>
        /// フェードイン前処理
        /// </summary>
        public override void BeforeFadeIn()
        {
            // If a room is already joined, touch stays off until SetRows turns it back on;
            // otherwise touch is on.
            TouchEnabled = !PhotonNetwork.inRoom;

            // The header news and charge-stone buttons are disabled while this screen shows;
            // AfterFadeOut turns them back on.
            GlobalMenuController.Instance.HeaderNewsButtonEnabled = false;
            GlobalMenuController.Instance.IsDisableBtnChargeStone = true;
        }

        /// <summary>
        /// フェードイン後の処理
        /// </summary>
        public override void AfterFadeIn()
        {
            // While not yet in a room, the short loading type is chosen for the wait that follows.
            if (!PhotonNetwork.inRoom)
            {
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
            }

            // InitButton uses the buttons cached by SetData, so SetData has to have run before
            // fade-in ends.
            InitButton();

            // The first fade-in starts the coroutine that fills the labels. Once it has finished,
            // later fade-ins only refresh the player rows.
            if (this.roomInfoLoaded)
            {
                this.RefreshPlayerRows();
            }
            else
            {
                StartCoroutine(SetRoomInfos());
            }
        }

        /// <summary>
        /// フェードアウト後の処理
        /// </summary>
        public override void AfterFadeOut()
        {
            GlobalMenuController.Instance.HeaderNewsButtonEnabled = true;
            GlobalMenuController.Instance.IsDisableBtnChargeStone = false;
        }

        /// <summary>
        /// データをセットします
        /// </summary>
        internal void SetData(StagePreparationScenePhoton photon)
        {
            // Controls are looked up once here and kept in fields for the rest of the screen's
            // life.
            this.grid = this.GetChildComponent<UIGrid>(Controls.Grid);
            this.btnGrid = this.GetChildComponent<UIGrid>(Controls.BtnGrid);
            this.btnCancel = this.GetChildComponent<MonsumButton>(Controls.BtnCancel);
            this.inputFieldView = this.GetChildComponent<MultiPlaySecretCodeInputFieldView>(Controls.RestrictionInputField);
            this.btnGo = this.GetChildComponent<MonsumButton>(Controls.BtnGO);
            this.panelPartySelectGO = this.FindChildGO(Controls.PanelPartySelect);
            this.restrictionGO = this.FindChildGO(Controls.Restriction);
            this.restrictionTitleGO = this.FindChildGO(Controls.RestrictionTitle);

            this.stampMenu = this.GetChildComponent<StampMenu>(Controls.StampMenu);
            this.stampWindowOpenButton = this.GetChildComponent<StampWindowOpenButton>(Controls.StampOpenButton);

            // Host layout: the secret-code panel shows only if the room is restricted, and GO
            // starts disabled and grayed until SetRows enables it.
            if (MultiPlayController.Instance.IsHost)
            {
                this.restrictionGO.SetActive(MultiPlayController.Instance.IsRestriction);

                // The restriction title is tinted white only when the panel is visible.
                if (this.restrictionGO.activeSelf)
                {
                    this.restrictionTitleGO.SetColorTint(Color.white, true);
                }

                // The input field is switched on to match the panel but set to not accept input,
                // so it only displays the code.
                this.inputFieldView.On = this.restrictionGO.activeSelf;
                this.inputFieldView.IsInput = false;
                this.btnGo.SetGrayOut(true);
                this.btnGo.InteractionEnabled = false;
                this.btnGo.gameObject.SetActive(true);
                this.panelPartySelectGO.SetActive(false);

                // The label shows the room's secret code held by MultiPlayController.
                this.inputFieldView.Label = MultiPlayController.Instance.SecretCode;
            }
            else
            {
                // The tween and deck buttons are fetched only on the guest path, so they stay null
                // for a host. InitButton reads them only behind the same IsHost check.
                this.partySelectContainerTweenPos = this.GetChildComponent<TweenPosition>(Controls.PartySelectContainer);
                this.btnDeckSelect = this.GetChildComponent<MonsumButton>(Controls.BtnDeckSelect);
                this.btnDeckCancel = this.GetChildComponent<MonsumButton>(Controls.BtnDeckCancel);

                // Hiding GO for guests also makes InitButton skip wiring it, because InitButton
                // checks activeSelf.
                this.restrictionGO.SetActive(false);
                this.btnGo.gameObject.SetActive(false);
                this.panelPartySelectGO.SetActive(true);
            }

            // Old rows are destroyed before four new ones are built, so repeated calls do not pile
            // up rows. Each row starts masked as Wanted with no player number. OnClickCharacter is
            // copied as it is now, so it must be assigned before SetData.
            this.rowList = new List<StagePreparationMultiPlayerRowView>();
            grid.transform.DestroyChildren();
            MaxPlayer.Times(i =>
            {
                var row = StagePreparationMultiPlayerRowView.CreateInstance(grid.gameObject);
                row.MaskType = MultiPlayerRowMaskType.Wanted;
                row.OnClickCharacter = this.OnClickCharacter;
                row.UnsetPlayerNum();
                this.rowList.Add(row);
            });
            // Repositions the button grid after GO's visibility was set above.
            this.btnGrid.Reposition();

            // The stamp menu gets the photon object and the open button it works with.
            this.stampMenu.InitData(photon, this.stampWindowOpenButton);
            this.stampWindowOpenButton.Init(true);
        }

        /// <summary>
        /// ルーム情報を取得して、設定します
        /// </summary>
        private IEnumerator SetRoomInfos()
        {
            // Polls once per frame until the room is joined, then reads the quest and stage names
            // from the room's custom properties.
            while (!PhotonNetwork.inRoom)
            {
                yield return null;
            }
            var roomInfo = MultiRoomInfo.ToObject(PhotonNetwork.room.customProperties);

            this.GetChildComponent<UILabel>(Controls.LabelQuestName).text = roomInfo.QuestName;
            this.GetChildComponent<UILabel>(Controls.LabelStageName).text = roomInfo.StageName;

            // This flag switches later AfterFadeIn calls to refreshing rows instead of rerunning
            // this coroutine.
            this.roomInfoLoaded = true;
        }

        /// <summary>
        /// プレイヤーリストをセットします
        /// </summary>
        internal void SetRows(PlayerInfo[] playerInfos)
        {
            // Touch is turned back on even when the player list is empty.
            TouchEnabled = true;

            if (playerInfos.IsEmpty())
            {
                return;
            }

            // Row i takes player i and a number from i.Next(). Confirmed players are unmasked and
            // unconfirmed ones get the Hide mask; rows past the array are cleared.
            this.rowList.ForEachWithIndex((x, i) =>
            {
                var playerInfo = playerInfos.ElementAtOrDefault(i);
                if (playerInfo != null)
                {
                    playerInfos[i].PlayerNum = i.Next();
                    x.Set(playerInfo, 0, playerInfo.IsConfirm ? MultiPlayerRowMaskType.None : MultiPlayerRowMaskType.Hide);
                }
                else
                {
                    x.UnSet();
                }
            });

            // With more than one player, the rows left after the players are refilled with the
            // Wanted mask, overwriting the UnSet above. Each takes the player at the same offset,
            // or the first player. Example: 2 players fill rows 2 and 3 from players 0 and 1, both
            // with 1 as the second argument.
            if (playerInfos.Length > 1)
            {
                this.rowList.Skip(playerInfos.Length).ForEachWithIndex((x, i) =>
                {
                    var playerInfo = playerInfos.ElementAtOrDefault(i) ?? playerInfos.First();
                    x.Set(playerInfo, i <= 1 ? 1 : 2, MultiPlayerRowMaskType.Wanted);
                });
            }

            // GO is usable only when more than one player is confirmed and every entry is non-null
            // and confirmed. Example: 3 players with 2 confirmed gives false, 2 of 2 confirmed
            // gives true, and a lone confirmed player gives false.
            var isActiveButtonGo = (playerInfos.Where(x => x != null && x.IsConfirm).Count() > 1)
                && playerInfos.All(x => x != null && x.IsConfirm);

            this.btnGo.InteractionEnabled = isActiveButtonGo;
            this.btnGo.SetGrayOut(!isActiveButtonGo);
        }

        /// <summary>
        /// デッキ情報をセットします
        /// </summary>
        internal void SetDeckInfo(DeckInfo[] deckInfos, UserCharacterInfo[] userCharaterInfos, int? deckId)
        {
            // The pager gets one page per deck and its grid is laid out again.
            this.GetChildComponent<PagerGrid>(Controls.DeckPagerGrid).PageCount = deckInfos.Count();
            this.GetChildComponent<UIGrid>(Controls.DeckPagerGrid).Reposition();

            var deckContainer = this.FindChildGO(Controls.DeckContainer);
            // Old deck views are destroyed and the list is cleared, so calling this again rebuilds
            // the scroller from scratch.
            deckContainer.transform.DestroyChildren();

            this.deckViewList.Clear();
            // Decks are ordered by position. Each view is named by its index, and those names are
            // what SortAlphabetically orders the wrap content by.
            deckInfos.OrderBy(x => x.position).ForEachWithIndex((x, i) =>
            {
                var deckView = StagePreparationMultiPlayerDeckView.CreateInstance(deckContainer, x, userCharaterInfos);
                deckView.name = i.ToString();
                deckView.DeckNumber = i + 1;
                // Character icons in a deck pass false as the second argument of OnClickCharacter.
                deckView.OnPartyCharacterIconClick = y => OnClickCharacter(y, false);
                this.deckViewList.Add(deckView);
            });
            UIWrapContent wrapContent = deckContainer.GetComponent<UIWrapContent>();

            wrapContent.SortAlphabetically();

            this.scrollViewPanel = this.GetChildComponent<UIPanel>(Controls.DeckScrollView);

            // The original clip region and panel position are kept because every AdjustScroll step
            // restores the region and offsets the panel from that position.
            this.baseClipRegion = this.scrollViewPanel.baseClipRegion;
            this.localPosition = this.scrollViewPanel.transform.localPosition;

            var scrollView = this.scrollViewPanel.GetComponent<UIScrollView>();

            float dragStartOffsetX = 0;
            int dragStartDeckIndex = 0;

            // A drag records where it began, both as a clip offset and as a deck index.
            scrollView.onDragStarted = () =>
            {
                dragStartOffsetX = scrollViewPanel.clipOffset.x;
                dragStartDeckIndex = this.CurrentDeckIndex;
            };

            // At drag end the scroller snaps to the deck under the centre. If that is still the
            // starting deck but the drag moved more than DragThrethold, it steps one deck in the
            // drag's direction. Example: from offset 600 to 630 (+30) it moves to the next deck,
            // while 600 to 610 snaps back.
            scrollView.onDragFinished = () =>
            {
                int dragCrossBorderDeckIndex = this.CurrentDeckIndex;
                var dragXLength = this.scrollViewPanel.clipOffset.x - dragStartOffsetX;

                if (dragStartDeckIndex == dragCrossBorderDeckIndex && Math.Abs(dragXLength) > DragThrethold)
                {
                    // ドラッグしていてデッキが変わっていないとき、ドラッグ距離がしきい値を超えたら強制的にデッキを変える
                    if (dragXLength >= 0)
                    {
                        dragCrossBorderDeckIndex += 1;
                    }
                    else
                    {
                        dragCrossBorderDeckIndex -= 1;
                    }
                }
                this.AdjustScroll(dragCrossBorderDeckIndex);
            };

            // The first positioning counts as automatic so it plays no swipe sound. It targets
            // deckId, or the cached current deck when deckId is null, and jumps with no animation.
            // If no deck matches, FindIndex gives -1, which AdjustScroll wraps to the last deck.
            this.isAutoScroll = true;
            var index = this.deckViewList.FindIndex(x => x.DeckInfo.id == (deckId ?? MonsumCache.CurrentDeck.id));

            this.AdjustScroll(index, false);
        }

        /// <summary>
        /// パーティセレクトを表示します
        /// </summary>
        internal void ShowPartySelect(Action onComplete)
        {
            // Plays the container tween and calls onComplete when it ends. The deck-select button
            // plays the same tween with the flag set the other way.
            iTweenWrapper.Play(this.partySelectContainerTweenPos, false, onComplete);
        }

        /// <summary>
        /// 自分以外の動的なスタンプを表示
        /// </summary>
        internal void ShowStamp(string Uid, string stampName)
        {
            // A Uid with no matching row is ignored; otherwise the stamp goes to the first row
            // with that Uid.
            if(!this.rowList.Any(x => x.Player.Uid == Uid))
            {
                return;
            }

            var displayRow = this.rowList.First(x => x.Player.Uid == Uid);
            displayRow.ShowStamp(stampName);
        }

        /// <summary>
        /// ボタンを初期化します
        /// </summary>
        private void InitButton()
        {
            // GO is wired only when it is active, which only the host layout leaves it.
            if (this.btnGo.gameObject.activeSelf)
            {
                this.btnGo.OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                    .Subscribe(_ =>
                    {
                        // The start is refused with a dialog while any row reports party selection
                        // in progress.
                        if (this.rowList.Exists(x => x.IsPartySelecting))
                        {
                            DialogManager.Instance.ShowOK(LocalizationKey.multi_play_dialog_message_other_player_party_selecting);
                        }
                        else
                        {
                            this.OnClickGo();
                        }
                    })
                    .AddTo(this);
            }

            // The room's cancel button and the deck cancel button both call OnClickCancel.
            this.btnCancel.OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                .Subscribe(_ => this.OnClickCancel())
                .AddTo(this);

            if (!MultiPlayController.Instance.IsHost)
            {
                this.btnDeckSelect.OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                    .Subscribe(_ =>
                    {
                        // Only a complete deck is accepted. The container tween plays first, and
                        // OnClickDeckSelect then gets the deck that is shown at that moment.
                        if (this.DisplayDeckInfo.IsCompletion)
                        {
                            iTweenWrapper.Play(this.partySelectContainerTweenPos, true, () => this.OnClickDeckSelect(this.DisplayDeckInfo));
                        }
                        else
                        {
                            DialogManager.Instance.ShowOK(LocalizationKey.popup_message_deck_member_count_not_enough);
                        }
                    })
                    .AddTo(this);

                this.btnDeckCancel.OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                    .Subscribe(_ => this.OnClickCancel())
                    .AddTo(this);
            }
        }

        /// <summary>
        /// 指定されたデッキ番号にスクロールを調整します
        /// </summary>
        private void AdjustScroll(int index, bool animation = true)
        {

            // Wraps one step past either end. Example: with 5 decks, -1 becomes 4 and 5 becomes 0.
            if (index < 0)
            {
                index = this.deckViewList.Count() + index;
            }
            else if (index >= this.deckViewList.Count())
            {
                index = 0;
            }
            // The target clip offset is the chosen deck view's local x position.
            var dragMoveTargetOffset = deckViewList[index].transform.localPosition.x;

            // Tweens from the current clip offset to the target; when animation is false the
            // duration is 0.
            iTweenWrapper.iTweenValueTo(
                this.scrollViewPanel.gameObject,
                this.scrollViewPanel.clipOffset.x, dragMoveTargetOffset,
                animation ? AdjustScrollTime : 0,
                v =>
                {
                    // Each step sets the clip offset, restores the saved clip region and moves the
                    // panel the opposite way. Example: with a saved x of 0 and offset 600, the
                    // panel sits at -600, so the content appears to scroll.
                    this.scrollViewPanel.clipOffset = new Vector2((float)v, this.scrollViewPanel.clipOffset.y);
                    this.scrollViewPanel.baseClipRegion = this.baseClipRegion;
                    this.scrollViewPanel.transform.localPosition = new Vector3(-(scrollViewPanel.clipOffset.x - this.localPosition.x), this.localPosition.y);
                },
                o => this.TouchEnabled = false,
                o =>
                {
                    // When the tween ends, touch comes back on and DisplayDeckIndex is set. The
                    // pager, the cached deck id and the sound update only at that point, never
                    // mid-scroll.
                    this.TouchEnabled = true;
                    this.DisplayDeckIndex = index;
                }
            );

        }

        /// <summary>
        /// 毎回ゲームオブジェクト取得するのは重いのでキャッシュします
        /// </summary>
        private UIGrid grid;

        /// <summary>
        /// ボタンを格納するGrid
        /// </summary>
        private UIGrid btnGrid;

        /// <summary>
        /// 出発ボタン
        /// </summary>
        private MonsumButton btnGo;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private MonsumButton btnCancel;

        /// <summary>
        /// パーティ選択決定ボタン
        /// </summary>
        private MonsumButton btnDeckSelect;

        /// <summary>
        /// パーティ選択キャンセルボタン
        /// </summary>
        private MonsumButton btnDeckCancel;

        /// <summary>
        /// パーティ選択用パネル
        /// </summary>
        private GameObject panelPartySelectGO;

        /// <summary>
        /// 秘密の求人用パネル
        /// </summary>
        private GameObject restrictionGO;

        /// <summary>
        /// 秘密の求人タイトル
        /// </summary>
        private GameObject restrictionTitleGO;

        /// <summary>
        /// 秘密の求人タイトル入力用
        /// </summary>
        private MultiPlaySecretCodeInputFieldView inputFieldView;

        /// <summary>
        /// デッキフレームコントロール
        /// </summary>
        private TweenPosition partySelectContainerTweenPos;

        /// <summary>
        /// スタンプメニュー
        /// </summary>
        private StampMenu stampMenu;

        /// <summary>
        /// スタンプメニュー表示ボタン
        /// </summary>
        private StampWindowOpenButton stampWindowOpenButton;

        /// <summary>
        /// デッキのビューリスト
        /// </summary>
        private List<StagePreparationMultiPlayerDeckView> deckViewList = new List<StagePreparationMultiPlayerDeckView>();

        /// <summary>
        /// 自動スクロールならtrue
        /// </summary>
        private bool isAutoScroll;

        /// <summary>
        /// ルームの情報が取得完了しているならtrue
        /// </summary>
        private bool roomInfoLoaded;

        /// <summary>
        /// プレイヤー欄のリスト
        /// </summary>
        private List<StagePreparationMultiPlayerRowView> rowList;

        /// <summary>
        /// デッキスクロール用のパネル
        /// </summary>
        private UIPanel scrollViewPanel;

        /// <summary>
        /// 元々のパネルのclipregion状態
        /// </summary>
        private Vector4 baseClipRegion;

        /// <summary>
        /// 元々のパネルのposition
        /// </summary>
        private Vector3 localPosition;
    }
}
