/*
 * Shows the multiplayer battle result as one row per reward entry, with every row adding its
 * treasure boxes to a single list. After the fade the boxes open one after another. A tap during
 * that skips every box, and a tap after they have finished calls OnClickNext. Character icon
 * clicks in the rows are passed to OnClickCharacterIcon.
 */
namespace App.View.BattleResult
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Api.DomainModel;
    using App.Api.EnumModel;
    using App.Common;
    using App.Define;
    using App.Manager;
    using App.View.Common;
    using UniRx;
    using UnityEngine;

    public sealed class BattleResultMultiPlaySceneView : MonsumSceneViewBase
    {
        // ========================================
        //		Constant
        // ========================================
        private enum Controls
        {
            [StringValue("Container/Reward/Grid")]
            Grid,
        }

        // ========================================
        //		Private Property
        // ========================================
        private List<TreasureBoxView> animateBoxList = new List<TreasureBoxView>();
        /// <summary>
        /// Set when the box chain emits or when a tap skips it; from then on a tap leaves the
        /// screen.
        /// </summary>
        private bool isEndAnimate;
        /// <summary>
        /// Non-null once the boxes have started opening, so that a tap can dispose it.
        /// </summary>
        private IDisposable openAnimation;

        public override bool ShowHeader
        {
            get { return false; }
        }

        public override bool ShowFooter
        {
            get { return false; }
        }

        public override bool NeedRelayout
        {
            get { return true; }
        }

        public MultiPlayRewardInfo[] MultiPlayRewards
        {
            set
            {
                var grid = this.GetChildComponent<UIGrid>(Controls.Grid);
                grid.transform.DestroyChildren();

                // Each row takes the OnClickCharacterIcon value current at creation, so that
                // callback must be set before this property.
                value.ForEach(x => {
                    var view = MultiPlayRewardRowView.CreateInstance(grid.gameObject, x);
                    view.OnClickCharacterIcon = OnClickCharacterIcon;
                    // Boxes from all rows go into one list and open in row order.
                    this.animateBoxList.AddRange(view.TreasureBoxViews);
                });

                grid.Reposition();
            }
        }

        public Action OnClickNext { get; set; }

        public Action<SupportCharacterInfo> OnClickCharacterIcon { get; set; }

        // ========================================
        //		Event Method
        // ========================================
        public override void OnEnableChanged(bool enable)
        {
            if (enable)
            {
                // TakeUntilDisable ends the click subscription when the view is disabled, so
                // re-enabling adds only one handler again.
                base.GetComponent<UIWidget>().OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ => OnTap())
                    .AddTo(this);
            }
        }

        private void OnTap()
        {
            SoundManager.Instance.PlaySe(SEType.S0002Button);

            // Before the boxes start, neither branch applies and a tap only plays the sound.
            if (this.isEndAnimate)
            {
                OnClickNext();
            }
            else if (this.openAnimation != null)
            {
                this.openAnimation.Dispose();
                this.animateBoxList.ForEach(x => x.SkipAnimation());
                this.isEndAnimate = true;
            }
        }

        public override void AfterFadeIn()
        {
            RunOpenAnimation();
        }

        // ========================================
        //		Private Method
        // ========================================
        private void RunOpenAnimation()
        {
            // Builds one coroutine observable per box, with the second argument true only for the
            // final box; Concat plays them one after another.
            var operations = this.animateBoxList.Select(x => Observable.FromCoroutine<Unit>(y => x.AsyncOperationAnimate(y, animateBoxList.Last() == x)));

            this.openAnimation = operations
                .Concat()
                .TakeUntilDisable(this)
                .Subscribe(_ => this.isEndAnimate = true)
                .AddTo(this);
        }
    }
}
