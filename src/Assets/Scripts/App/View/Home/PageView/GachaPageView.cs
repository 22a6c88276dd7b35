/*
 * Shows the gacha page's looping banner carousel and the friend-gacha badges, which SetData builds
 * from a GachaPage. The banner position lives in DisplayBannerIndex. Every change wraps the index,
 * moves the pager dot and restarts a five-second UniRx interval that advances the carousel, so
 * manual navigation delays the next automatic step. The isAutoScroll flag is set just before
 * programmatic moves, so only user-driven changes play the swipe sound. OnEnable restarts the
 * timer and re-subscribes the arrow buttons each time the view is enabled, because those
 * subscriptions end on disable, and OnDisable drops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Util;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Home.PageView
{
    internal sealed class GachaPageView : PageViewBase
    {
        enum Controls
        {
            [StringValue("Menu/Banner")] Banner,
            [StringValue("Menu/Banner/ScrollView/Container")] BannerContainer,
            [StringValue("Menu/Banner/Control")] BannerControl,
            [StringValue("Menu/Banner/Control/BtnLeft")] BannerBtnLeft,
            [StringValue("Menu/Banner/Control/BtnRight")] BannerBtnRight,
            [StringValue("Menu/Banner/Control/PagerContainer/Grid")] BannerPagerGrid,
            [StringValue("Menu/BtnFriend/_Badge")] BadgeFriendGacha,
            [StringValue("Menu/BtnFriend/_Badge/Label")] LabelFriendGachaBadge,
            [StringValue("Menu/BtnFriend/_BoostBadge")] BoostBadgeFriendGacha,
            [StringValue("Menu/BtnFriend/_BoostBadge/Label")] LabelFriendGachaBoostBadge,
            [StringValue("Menu/BtnFriend/_FriendPoint/Label")] LabelFriendPoint,
        }

        //バナー自動スクロールタイマー
        private static readonly TimeSpan BannerAutoScrollTimeSpan = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Starts at -1 so that the first assignment of 0 in SetData differs from the stored value
        /// and is not skipped by the setter's equality check.
        /// </summary>
        private int _displayBannerIndex = -1;
        /// <summary>
        /// Current auto-scroll subscription. It is replaced on every index change and on enable,
        /// and disposed on disable or when the page has no banners.
        /// </summary>
        private IDisposable bannerAutoScroll;
        private List<GachaBannerButton> bannerList = new List<GachaBannerButton>();
        /// <summary>
        /// True while a change comes from the timer or from SetData. The setter reads it to decide
        /// whether to play the swipe sound and then clears it.
        /// </summary>
        private bool isAutoScroll = true;
        private GachaPage gachaPage;

        //バナータップ時の挙動設定デリゲート
        internal Action<GachaBannerInfo, bool> OnBannerClick { get; set; }

        private int DisplayBannerIndex
        {
            get { return _displayBannerIndex; }
            set
            {
                // Unity's overloaded equality reports a destroyed component as null, so late calls
                // after destruction do nothing.
                if (this == null)
                    return;
                // Setting the current index again is ignored, so onCenter reports for the banner
                // already shown neither restart the timer nor play the sound.
                if (value == _displayBannerIndex)
                    return;
                if (bannerList.Count() == 0)
                    return;
                // Wraps around at both ends: with 3 banners, -1 becomes 2 and 3 becomes 0, so the
                // arrows and the timer cycle endlessly.
                if (value < 0)
                    _displayBannerIndex = bannerList.Count() - 1;
                else if (value >= bannerList.Count())
                    _displayBannerIndex = 0;
                else
                    _displayBannerIndex = value;

                var pagerGrid = this.GetChildComponent<PagerGrid>(Controls.BannerPagerGrid);
                pagerGrid.PageIndex = _displayBannerIndex;

                // Only a user-driven change (an arrow click, or a drag reported by onCenter) plays
                // the swipe sound. The flag is cleared afterwards, so the next change counts as
                // manual unless the caller sets it again.
                if (!isAutoScroll)
                {
                    App.Common.Singleton<Manager.SoundManager>.Instance.PlaySe(Define.SEType.S0000Swipe, 0);
                }
                isAutoScroll = false;

                //タイマーをリセットするため、一度解除し新しく設定する
                if (bannerAutoScroll != null)
                {
                    bannerAutoScroll.Dispose();
                }
                // TakeUntilDisable ends the interval when this view is disabled and AddTo ties it
                // to the GameObject, so a fresh interval is needed after each re-enable.
                bannerAutoScroll = Observable.TakeUntilDisable(Observable.Interval(BannerAutoScrollTimeSpan), this)
                    .Subscribe(_ =>
                    {
                        if (this == null)
                            return;

                        // Each tick advances one banner and centers the wrap content on it; with a
                        // single banner nothing moves.
                        if (bannerList.Count() > 1)
                        {
                            isAutoScroll = true;
                            DisplayBannerIndex += 1;
                            this.GetChildComponent<UICenterOnChild>(Controls.BannerContainer)
                                .CenterOn(bannerList[DisplayBannerIndex].transform);
                        }
                    }).AddTo(this);
            }
        }

        /// <summary>
        /// dataGetTime is the fetch time of the page data, and banner end times are computed
        /// relative to it, so it must come from the same response as gachaPage.
        /// </summary>
        internal void SetData(GachaPage gachaPage, long dataGetTime)
        {
            this.gachaPage = gachaPage;

            // The arrow controls and dragging are enabled only when there is more than one banner.
            var scrollEnabled = (gachaPage.DisplayBannerList.Count() > 1);
            this.FindChildGO(Controls.BannerControl).SetActive(scrollEnabled);
            var pagerGrid = this.GetChildComponent<PagerGrid>(Controls.BannerPagerGrid);
            pagerGrid.PageCount = gachaPage.DisplayBannerList.Count();
            this.GetChildComponent<UIGrid>(Controls.BannerPagerGrid).Reposition();
            var bannerContainer = this.FindChildGO(Controls.BannerContainer);
            // Old banner objects are destroyed and the list emptied before rebuilding, so calling
            // SetData again replaces the banners rather than appending to them.
            NGUITools.DestroyChildren(bannerContainer.transform);
            bannerList.Clear();
            this.FindChildGO(Controls.Banner).SetActive(gachaPage.DisplayBannerList.Count() > 0);
            if (gachaPage.DisplayBannerList.Count() > 0)
            {
                gachaPage.DisplayBannerList.ForEachWithIndex((x, index) =>
                                                                    {
                                                                        var item = GachaBannerButton.CreateInstance(bannerContainer);
                                                                        // Every displayed banner needs an entry with a
                                                                        // matching gacha_key in gacha_base_infos; otherwise
                                                                        // First throws InvalidOperationException.
                                                                        var baseinfo = gachaPage.gacha_base_infos.First(y => y.gacha_key == x.gacha_key);
                                                                        // Naming the child by its list index lets the wrap
                                                                        // content order it and lets onCenter turn the
                                                                        // centered object back into an index.
                                                                        item.name = index.ToString();
                                                                        item.GetComponent<UIDragScrollView>().enabled = scrollEnabled;
                                                                        item.SetData(x, baseinfo, dataGetTime);
                                                                        item.OnClick = () =>
                                                            {
                                                                // The end time is recomputed at click time as fetch
                                                                // time plus the remaining time reported at fetch,
                                                                // then compared with the current UTC time. The
                                                                // callback receives whether the gacha has already
                                                                // ended.
                                                                var gacha_end_time = DateTimeUtil.CreateDateTime(baseinfo.time_left + dataGetTime);
                                                                var is_over_time_gacha = (gacha_end_time < DateTime.Now.ToUniversalTime());
                                                                OnBannerClick(
                                                                                x, 
                                                                                is_over_time_gacha
                                                                            );
                                                            };
                                                                        bannerList.Add(item);
                                                                    });
                //ループ用の並び替え
                var scrollView = this.GetChildComponent<UIWrapContent>(Controls.BannerContainer);
                // Reorders the children by their index names so the loop follows list order.
                scrollView.SortAlphabetically();
                
                // Marks the initial move to the first banner as automatic, so opening the page
                // plays no swipe sound; the setter also starts the timer here.
                isAutoScroll = true;
                DisplayBannerIndex = 0;
                var centerOnChild = this.GetChildComponent<UICenterOnChild>(Controls.BannerContainer);
                // A drag that settles on a banner is reported here and feeds into the index
                // setter, just like the arrow buttons.
                centerOnChild.onCenter = go => {
                                                   DisplayBannerIndex = int.Parse(go.name);
                                               };
            }
            else
            {
                // With no banners the index setter never runs, so only the existing timer needs
                // stopping.
                if(bannerAutoScroll != null)
                {
                    bannerAutoScroll.Dispose();
                }
            }

            //フレンドガチャバッジ
            var friendGachaInfo = gachaPage.gacha_base_infos.First(x => x.gacha_key == "friend").friend_gacha_info;
            // Requires a gacha_base_infos entry with key "friend". The boost badge is shown only
            // while boost time remains.
            this.FindChildGO(Controls.BoostBadgeFriendGacha).SetActive(0 < friendGachaInfo.boost_time_left);
            this.GetChildComponent<UILabel>(Controls.LabelFriendGachaBoostBadge).text = friendGachaInfo.boost_message;

            // Fills the friend point label and the available-count badge, which can also be
            // updated later on their own without rebuilding the banners.
            Refresh();
        }

        /// <summary>
        /// 必要な情報だけを更新する
        /// </summary>
        public void Refresh()
        {
            // Returns early until SetData has supplied the page data.
            if(gachaPage == null)
                return;

            this.GetChildComponent<UILabel>(Controls.LabelFriendPoint).text
                = Api.DomainModelDecorator.ItemInfoEx.Decorate(GameConfig.Cache.FriendPoint).AmountWithUnit;

            var friendGachaInfo = gachaPage.gacha_base_infos.First(x => x.gacha_key == "friend").friend_gacha_info;
            this.FindChildGO(Controls.BadgeFriendGacha).SetActive(friendGachaInfo.CanGachaCount > 0);
            this.GetChildComponent<UILabel>(Controls.LabelFriendGachaBadge).text = friendGachaInfo.DisplayCanGachaCount;
        }

        /// <summary>
        /// Runs on every enable and starts the timer even when the list is empty; its ticks do
        /// nothing until more than one banner exists.
        /// </summary>
        void OnEnable()
        {
            isAutoScroll = true;
            if (bannerAutoScroll != null)
            {
                bannerAutoScroll.Dispose();
            }
            bannerAutoScroll = Observable.TakeUntilDisable(Observable.Interval(BannerAutoScrollTimeSpan), this)
            .Subscribe(_ =>
                       {
                           if (bannerList.Count() > 1)
                           {
                               isAutoScroll = true;
                               DisplayBannerIndex += 1;
                               this.GetChildComponent<UICenterOnChild>(Controls.BannerContainer)
                                   .CenterOn(bannerList[DisplayBannerIndex].transform);
                           }
                       }).AddTo(this);

            // The arrow subscriptions end on disable, so they are rebuilt here each time. Both do
            // nothing when there is at most one banner.
            var buttonLeft = this.GetChildComponent<UIButton>(Controls.BannerBtnLeft);
            buttonLeft.OnClickAsObservable(0.05)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                           {
                               if (bannerList.Count() > 1)
                               {
                                   DisplayBannerIndex -= 1;
                                   this.GetChildComponent<UICenterOnChild>(Controls.BannerContainer)
                                       .CenterOn(bannerList[DisplayBannerIndex].transform);
                               }
                           }).AddTo(this);
            var buttonRight = this.GetChildComponent<UIButton>(Controls.BannerBtnRight);
            buttonRight.OnClickAsObservable(0.05)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                           {
                               if (bannerList.Count() > 1)
                               {
                                   DisplayBannerIndex += 1;
                                   this.GetChildComponent<UICenterOnChild>(Controls.BannerContainer)
                                       .CenterOn(bannerList[DisplayBannerIndex].transform);
                               }
                           }).AddTo(this);
        }

        /// <summary>
        /// Stops auto-scroll and clears the flag, so the next change is treated as manual unless it
        /// is set again.
        /// </summary>
        void OnDisable()
        {
            if (bannerAutoScroll != null)
            {
                bannerAutoScroll.Dispose();
            }
            isAutoScroll = false;
        }
    }
}
