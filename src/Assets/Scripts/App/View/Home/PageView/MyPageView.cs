/*
 * Shows the my page's looping banner carousel and the active quest boost icons with their
 * countdowns, rebuilding both whenever MyPageInfo is assigned. The carousel works like the gacha
 * page's: DisplayBannerContainerIndex wraps the index, updates the pager, plays the swipe sound
 * only for user-driven changes and restarts a three-second UniRx interval that advances it. For
 * boosts, the setter picks the entry with the longest remaining time for each boost type and adds
 * a fairy guerrilla entry while one is in session. Each icon gets a CountDownTimer that removes
 * the icon when the countdown ends. OnEnable starts the timer and the arrow buttons only when
 * banners exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Util;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Home.PageView
{
    internal sealed class MyPageView : PageViewBase
    {
        /// <summary>
        /// Each member's StringValue gives the child path under this view that the lookups below
        /// use.
        /// </summary>
        enum Controls
        {
            [StringValue("Banner")]BannerContainer,
            [StringValue("Banner/ScrollView/Container")]BannerContainerGrid,
            [StringValue("Banner/Control")]GachaBannerControl,
            [StringValue("Banner/Control/BtnLeft")]GachaBannerBtnLeft,
            [StringValue("Banner/Control/BtnRight")]GachaBannerBtnRight,
            [StringValue("Banner/Control/PagerContainer/Grid")]GachaBannerPagerGrid,
            [StringValue("Menu/BtnQuest")]GuerrillaContainer,
            [StringValue("Menu/BtnQuest/BuffIcon/Grid")]BuffIconGrid,
        }

        /// <summary>
        /// Sprite names for the buff icons, chosen by boost type in the MyPageInfo setter.
        /// </summary>
        enum BuffIcons
        {
            [StringValue("mypage_icon_questbuff_stamina")]Stamina,
            [StringValue("mypage_icon_questbuff_reward")]Reward,
            [StringValue("mypage_icon_questbuff_exp")]Exp,
            [StringValue("mypage_icon_questbuff_guerrilla")]FairyGuerrilla,
        }

        /// <summary>
        /// Starts at -1 so that the first assignment of 0 is not dropped by the setter's equality
        /// check.
        /// </summary>
        private int _displayBannerContainerIndex = -1;
        private List<BannerButton> bannerContainerList = new List<BannerButton>();
        private IDisposable bannerContainerAutoScrollDisposable;
        /// <summary>
        /// Timers for the icons currently shown. Each is removed from the list when its countdown
        /// ends, and all are stopped when MyPageInfo is reassigned.
        /// </summary>
        private List<CountDownTimer> buffCountDownTimerList = new List<CountDownTimer>();

        //バナー自動スクロールタイマー
        private static readonly TimeSpan BannerContainerAutoScrollTimeSpan = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Set before automatic moves so the setter skips the swipe sound; the setter clears it
        /// after each change.
        /// </summary>
        private bool isBannerContainerAutoScroll = true;

        internal MyPage MyPageInfo
        {
            get
            {
                return _myPageInfo;
            }
            // Each assignment rebuilds the banners and buff icons from scratch. The value and its
            // banner_infos must be non-null.
            set
            {
                _myPageInfo = value;

                // The arrow controls and drag scrolling are enabled only when there is more than
                // one banner.
                var scrollEnabled = MyPageInfo.banner_infos.Count() > 1;
                this.FindChildGO(Controls.GachaBannerControl).SetActive(scrollEnabled);

                var pagerGrid = this.GetChildComponent<PagerGrid>(Controls.GachaBannerPagerGrid);
                pagerGrid.PageCount = value.banner_infos.Count();
                this.GetChildComponent<UIGrid>(Controls.GachaBannerPagerGrid).Reposition();
                
                var bannerContainer = this.FindChildGO(Controls.BannerContainerGrid);
                // Old banners are destroyed and the list cleared first, so indices and child names
                // restart at 0.
                NGUITools.DestroyChildren(bannerContainer.transform);
                bannerContainerList.Clear();
                this.FindChildGO(Controls.BannerContainer).SetActive(value.banner_infos.Count() > 0);
                if (value.banner_infos.Count() > 0)
                {
                    value.banner_infos.ForEachWithIndex((x, index) =>{
                                                            var item = BannerButton.CreateInstance(bannerContainer);
                                                            // Naming by index lets the wrap content sort the
                                                            // children in index order and lets onCenter parse
                                                            // the centered object back into an index.
                                                            item.name = index.ToString();
                                                            item.BannerInfo = x;
                                                            item.GetComponent<UIDragScrollView>().enabled = scrollEnabled;
                                                            item.OnClick = () =>{
                                                                                    // The handler is read when the banner is clicked, so
                                                                                    // it may be assigned after MyPageInfo; while it is
                                                                                    // null, clicks are ignored.
                                                                                    if (OnBannerClick != null)
                                                                                    {
                                                                                        OnBannerClick(x);
                                                                                    }
                                                                                };
                                                            bannerContainerList.Add(item);
                                                        });
                    //ループ用の並び替え
                    var scrollView = this.GetChildComponent<UIWrapContent>(Controls.BannerContainerGrid);
                    scrollView.SortAlphabetically();

                    // The move to the first banner counts as automatic, so no sound plays; the
                    // setter also starts the interval.
                    isBannerContainerAutoScroll = true;
                    DisplayBannerContainerIndex = 0;
                    var centerOnChild = this.GetChildComponent<UICenterOnChild>(Controls.BannerContainerGrid);
                    // A drag that settles on a banner is reported here and updates the index and
                    // the pager, just as an arrow click does.
                    centerOnChild.onCenter = go => {
                                                       DisplayBannerContainerIndex = int.Parse(go.name);
                                                   };
                }
                else
                {
                    // スクロールビューのオートスクロールを止める
                    if(bannerContainerAutoScrollDisposable != null)
                    {
                        // With no banners the index setter is never reached, so the running timer
                        // is stopped directly.
                        bannerContainerAutoScrollDisposable.Dispose();
                    }
                }

                // Buff icons are rebuilt on each assignment, and the previous icons are destroyed
                // first.
                UIGrid buffIconGrid = this.GetChildComponent<UIGrid>(Controls.BuffIconGrid);
                NGUITools.DestroyChildren(buffIconGrid.transform);

                // カウントダウンストップ
                buffCountDownTimerList.ForEach(x => x.StopCountDown());
                // Timers from the previous icon set are stopped and dropped before new ones are
                // created.
                buffCountDownTimerList.Clear();

                // 表示するバフカウントダウンのデータ作成
                var displayIconList = new List<QuestBoostInfo>();
                // A null boost list means no boost icons, though a guerrilla icon can still be
                // added below.
                if (value.active_quest_boost_infos != null)
                {
                    // ActiveQuestBoostInfoの生情報からそれぞれの種類の残り時間を表示用データにして取り出す
                    Enum.GetValues(typeof(QuestBoostType)).Cast<QuestBoostType>().ForEach(x =>
                    {
                        // For each boost type, keeps the first entry whose time_left is positive
                        // and equals the largest time_left of that type. For example, stamina
                        // entries with 120 and 300 yield the 300 one; if the largest is 0 or
                        // negative, that type gets no icon.
                        var info = value.active_quest_boost_infos.FirstOrDefault(y =>
                        {
                            return (y.QuestBoostType == x) &&     // 種類が一致しているもの
                            (y.time_left > 0) &&                  // 残り時間がある
                            (y.time_left == value.active_quest_boost_infos.Where(z => z.QuestBoostType == x).Max(z => z.time_left)); // 同じ種類の中で一番残り時間が長いもの
                        });
                        if (info != null)
                        {
                            displayIconList.Add(info);
                        }
                    });
                }

                // 妖精推参
                if (value.GuerrillaInSession)
                {
                    // A guerrilla in session is shown as a synthetic fairyGuerrilla boost, so it
                    // gets the same icon and countdown handling.
                    var questBoostInfo = new QuestBoostInfo
                        {
                            boost_type = QuestBoostType.fairyGuerrilla.ToString(),
                            time_left = value.guerrilla_quest_time_left,
                        };
                    displayIconList.Add(questBoostInfo);
                }

                // アイコンの配置
                var iconPrefab = Resources.Load<GameObject>(Define.Resource.PrefabDirectoryPath.ViewHome.StringValue() + "BuffIcon");
                var baseView = this.FindChildGO(Controls.GuerrillaContainer);
                displayIconList.ForEach(x =>
                {
                    GameObject icon = NGUITools.AddChild(buffIconGrid.gameObject, iconPrefab);
                    // Exp is only the initial value. Every case below assigns the sprite, and any
                    // other boost type throws ArgumentOutOfRangeException.
                    var sprite = BuffIcons.Exp;
                    switch(x.QuestBoostType)
                    {
                        case QuestBoostType.stamina:
                            sprite = BuffIcons.Stamina;
                            break;
                        case QuestBoostType.reward:
                            sprite = BuffIcons.Reward;
                            break;
                        case QuestBoostType.exp:
                            sprite = BuffIcons.Exp;
                            break;
                        case QuestBoostType.fairyGuerrilla:
                            sprite = BuffIcons.FairyGuerrilla;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    icon.GetComponent<UISprite>().spriteName = sprite.StringValue();

                    // カウントダウン開始
                    var timer = new CountDownTimer();
                    buffCountDownTimerList.Add(timer);
                    // The end time is the data fetch time plus the remaining time. For example,
                    // fetch time T with time_left 600 ends at T + 600, in the units
                    // DateTimeUtil.CreateDateTime takes.
                    var untilTimestamp = value.DataGetTime + x.time_left;
                    // The tick callback does nothing; only the end callback changes the view.
                    timer.StartCountDown(this, DateTimeUtil.CreateDateTime(untilTimestamp),  
                        ticks =>
                        {},
                        () => {
                                  // カウントダウン終了終了処理
                                  buffCountDownTimerList.Remove(timer);
                                  // On expiry the icon and its timer are removed and the grid
                                  // repositioned, so the remaining icons close the gap.
                                  displayIconList.Remove(x);
                                  NGUITools.Destroy(icon);
                                  buffIconGrid.Reposition();
                              }
                        );
                });

                // Lays out all newly added icons once after creation.
                buffIconGrid.Reposition();

                // Passes the quest button container and the full page data to the boost view it
                // creates.
                QuestBoostBaseView.CreateInstance(baseView, value);
            }
        }

        internal Action<BannerInfo> OnBannerClick { get; set; } // バナータップ時の挙動設定デリゲート

        private MyPage _myPageInfo;

        /// <summary>
        /// Every caller reaches this setter only when at least one banner exists: the MyPageInfo
        /// setter checks the count, the timer and the arrows need more than one, and onCenter fires
        /// for existing banners.
        /// </summary>
        private int DisplayBannerContainerIndex
        {
            get { return _displayBannerContainerIndex; }
            set
            {
                if (value == _displayBannerContainerIndex)
                    return;

                // Wraps at both ends: with 4 banners, -1 becomes 3 and 4 becomes 0.
                if (value < 0)
                    _displayBannerContainerIndex = bannerContainerList.Count() - 1;
                else if (value >= bannerContainerList.Count())
                    _displayBannerContainerIndex = 0;
                else
                    _displayBannerContainerIndex = value;

                var pagerGrid = this.GetChildComponent<PagerGrid>(Controls.GachaBannerPagerGrid);
                pagerGrid.PageIndex = _displayBannerContainerIndex;

                // Only user-driven changes play the sound. Clearing the flag afterwards makes the
                // next change manual unless the timer sets it again.
                if (!isBannerContainerAutoScroll)
                {
                    App.Common.Singleton<Manager.SoundManager>.Instance.PlaySe(Define.SEType.S0000Swipe, 0);
                }
                isBannerContainerAutoScroll = false;

                //タイマーをリセットするため、一度解除し新しく設定する
                if (bannerContainerAutoScrollDisposable != null)
                {
                    bannerContainerAutoScrollDisposable.Dispose();
                }
                // Replacing the subscription restarts the three-second wait, so a manual change
                // delays the next automatic advance. TakeUntilDisable ends it when the view is
                // disabled.
                bannerContainerAutoScrollDisposable = Observable.TakeUntilDisable(Observable.Interval(BannerContainerAutoScrollTimeSpan), this)
                    .Subscribe(_ => {
                                   if (bannerContainerList.Count() > 1)
                                   {
                                       isBannerContainerAutoScroll = true;
                                       DisplayBannerContainerIndex += 1;
                                       this.GetChildComponent<UICenterOnChild>(Controls.BannerContainerGrid)
                                           .CenterOn(bannerContainerList[DisplayBannerContainerIndex].transform);
                                   }
                               }).AddTo(this);
            }
        }

        /// <summary>
        /// Subscriptions made here end on disable, so they are rebuilt on every enable. With no
        /// banners nothing is started, including the arrow buttons.
        /// </summary>
        void OnEnable()
        {
            //バナーが1件以上のとき、自動スクロールを開始する
            if (!bannerContainerList.IsEmpty())
            {
                isBannerContainerAutoScroll = true;

                if (bannerContainerAutoScrollDisposable != null)
                {
                    bannerContainerAutoScrollDisposable.Dispose();
                }
                bannerContainerAutoScrollDisposable = Observable.TakeUntilDisable(Observable.Interval(BannerContainerAutoScrollTimeSpan), this)
                    .Subscribe(_ => {
                                   if (bannerContainerList.Count() > 1)
                                   {
                                       isBannerContainerAutoScroll = true;
                                       DisplayBannerContainerIndex += 1;
                                       this.GetChildComponent<UICenterOnChild>(Controls.BannerContainerGrid)
                                           .CenterOn(bannerContainerList[DisplayBannerContainerIndex].transform);
                                   }
                               }).AddTo(this);

                // 手動でバナー画像の表示位置を変更できるようにした
                var buttonLeft = this.GetChildComponent<UIButton>(Controls.GachaBannerBtnLeft);
                // The arrows step one banner backward or forward and recenter. The step goes
                // through the index setter, so it wraps, plays the sound and restarts the timer.
                buttonLeft.OnClickAsObservable(0.05)
                    .TakeUntilDisable(this)
                    .Subscribe(_ => {
                                   if (bannerContainerList.Count() > 1)
                                   {
                                       DisplayBannerContainerIndex -= 1;
                                       this.GetChildComponent<UICenterOnChild>(Controls.BannerContainerGrid)
                                           .CenterOn(bannerContainerList[DisplayBannerContainerIndex].transform);
                                   }
                               }).AddTo(this);
                var buttonRight = this.GetChildComponent<UIButton>(Controls.GachaBannerBtnRight);
                buttonRight.OnClickAsObservable(0.05)
                    .TakeUntilDisable(this)
                    .Subscribe(_ => {
                                   if (bannerContainerList.Count() > 1)
                                   {
                                       DisplayBannerContainerIndex += 1;
                                       this.GetChildComponent<UICenterOnChild>(Controls.BannerContainerGrid)
                                           .CenterOn(bannerContainerList[DisplayBannerContainerIndex].transform);
                                   }
                               }).AddTo(this);
            }
        }
    }
}
