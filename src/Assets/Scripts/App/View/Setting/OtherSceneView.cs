/*
 * Drives the "other" settings screen, a grid of buttons. Init lays out the grid once. Each time
 * the view is enabled, OnEnableChanged subscribes to every button's clicks. The top button raises
 * OnClickBtnTop at most once per enable. The two link buttons open their URL, and the stone-detail
 * button opens StoneDetailPopupView. These three take one click, handle it and re-subscribe until
 * the component is disabled. Every subscription ends on disable and is tied to this component's
 * lifetime through AddTo.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using App.Localize;
using App.View.Common;

namespace App.View.Setting
{
    #region Prefab Component

    internal sealed class OtherSceneView : MonsumSceneViewBase
    {
        #region property
        public override string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.other_title); } }

        // callback
        public Action OnClickBtnTop { get; set; }

        #endregion

        /// <summary>
        /// Each StringValue is a child path relative to this view's root, used as the lookup key
        /// for GetChildComponent.
        /// </summary>
        enum Controls
        {
            [StringValue("Container/Grid")]
            Grid,

            [StringValue("Container/Grid/BtnTop")]
            BtnTop,

            [StringValue("Container/Grid/BtnOfficialSite")]
            BtnOfficialSite,

            [StringValue("Container/Grid/BtnOfficialTwitter")]
            BtnOfficialTwitter,

            [StringValue("Container/Grid/BtnStoneDetail")]
            BtnStoneDetail,

            [StringValue("Container/Grid/BtnStoneDetail/Label")]
            BtnStoneLabel,
        }

        #region implements abstract method
        public override void Init()
        {
            var grid = gameObject.GetChildComponent<UIGrid>(Controls.Grid);
            // UIGrid.Reposition re-lays out the grid's children.
            grid.Reposition();
        }

        #endregion
        #region implements virtual method

        public override void OnEnableChanged(bool enable)
        {
            // Nothing is torn down here, because TakeUntilDisable already ends the subscriptions
            // made on the previous enable.
            if (!enable)
            {
                return;
            }

            // top
            gameObject.GetChildComponent<MonsumButton>(Controls.BtnTop)
                .OnClickAsObservable()
                .FirstOrDefault()
                .TakeUntilDisable(this)
                .Subscribe(_ => OnClickBtnTop())
                .AddTo(this);

            // official site
            InitOpenUrlButton(Controls.BtnOfficialSite, "http://official-site.example");

            // official twitter
            InitOpenUrlButton(Controls.BtnOfficialTwitter, "https://twitter.com/official_account");

            // ストーン詳細
            gameObject.GetChildComponent<MonsumButton>(Controls.BtnStoneDetail)
                .OnClickAsObservable()
                .FirstOrDefault()
                .RepeatUntilDisable(this)
                .TakeUntilDisable(this)
                .Subscribe(_ => StoneDetailPopupView.ShowPopup())
                .AddTo(this);
        }

        #endregion

        /// <summary>
        /// FirstOrDefault takes one click, and RepeatUntilDisable re-subscribes after it, so every
        /// click opens the URL until the component is disabled.
        /// </summary>
        private void InitOpenUrlButton(Controls control, string url)
        {
            gameObject.GetChildComponent<MonsumButton>(control)
                .OnClickAsObservable()
                .FirstOrDefault()
                .RepeatUntilDisable(this)
                .TakeUntilDisable(this)
                .Subscribe(_ => Application.OpenURL(url))
                .AddTo(this);
        }
    }
    #endregion
}
