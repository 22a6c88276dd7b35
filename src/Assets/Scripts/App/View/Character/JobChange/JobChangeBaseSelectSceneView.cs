/*
 * Drives the screen where the player picks the base monster for a job change, showing a shared
 * character scroll list and a possession count. The owner calls SetInitData first to supply the
 * tap and long-press handlers and to resolve the count label. Touch is disabled before the
 * fade-in. After the fade-in, a coroutine waits until ViewCacheController finishes caching, then
 * borrows its cached CharacterScrollView, configures it for this screen and re-enables touch.
 * Before the fade-out the shared scroll view is hidden, and on destroy the cache is reset.
 */
namespace App.View.Character.JobChange
{
    using System;
    using System.Collections;
    using App.Api.DomainModel;
    using App.Api.EnumModel;
    using App.Data.Cache;
    using App.Define.Resource;
    using App.Localize;
    using App.Scene.Common;
    using App.View.Character.Common;
    using App.View.Common;
    using UnityEngine;

    /// <summary>
    /// 育成ベースモンスター選択画面
    /// </summary>
    internal sealed class JobChangeBaseSelectSceneView : MonsumSceneViewBase
    {
        private enum Controls
        {
            [StringValue("Container")]
            Container,
            [StringValue("Container/FooterPanel/Possession/Value")]
            PossessionValue,
        }

        /// <summary>
        /// The header text is looked up through localization each time the property is read.
        /// </summary>
        public override string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.job_change_title_base_select); } }

        /// <summary>
        /// This is not created here. It holds the cached scroll view from ViewCacheController once
        /// InitScrollAsync has finished waiting, so it is null until then.
        /// </summary>
        private CharacterSelectScrollView characterSelectScroll;

        /// <summary>
        /// This handler is stored here and only handed to the scroll view inside InitScrollAsync.
        /// SetInitData must therefore run before AfterFadeIn, or the list gets null handlers.
        /// </summary>
        private Action<UserCharacterInfo> onClickCharacterIconAction;

        /// <summary>
        /// キャラクター長押し時のアクションイベント (キャラクター詳細モーダルを開く場合に使用する)
        /// </summary>
        private Action<UserCharacterInfo> onLongPressCharacterIconAction;

        private UILabel possessionLabel;

        /// <summary>
        /// 初期化を行う
        /// </summary>
        /// <param name="onClickCharacterIconAction">キャラクタークリック時の処理</param>
        /// <param name="onLongPressCharacterIconAction">キャラクター長押し時の処理</param>
        public void SetInitData(Action<UserCharacterInfo> onClickCharacterIconAction, Action<UserCharacterInfo> onLongPressCharacterIconAction)
        {
            this.onClickCharacterIconAction = onClickCharacterIconAction;
            this.onLongPressCharacterIconAction = onLongPressCharacterIconAction;
            // The label is resolved here, so UpdatePossessionLabel only works after SetInitData
            // has run.
            this.possessionLabel = this.GetChildComponent<UILabel>(Controls.PossessionValue);
        }

        public override void BeforeDestroy()
        {
            // This clears the shared view cache when the screen is torn down, including the scroll
            // view this screen borrowed.
            ViewCacheController.Instance.Reset();
        }

        public override void BeforeFadeIn()
        {
            // Touch stays off until InitScrollAsync has finished wiring the list, so taps during
            // the fade or while caching are ignored.
            this.TouchEnabled = false;
        }

        public override void AfterFadeIn()
        {
            // The setup runs as a coroutine so the wait below can span several frames without
            // blocking.
            this.StartCoroutine(this.InitScrollAsync());
        }

        private IEnumerator InitScrollAsync()
        {
            // 画面生成中は長時間処理になる場合があるのでLoadingViewを表示する
            if (ViewCacheController.Instance.IsCaching)
            {
                // The short loading indicator is shown only when there is actually a wait.
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
            }

            // This polls once per frame until caching ends. If caching is already done, the loop
            // is skipped and the list is set up in the same frame.
            while (ViewCacheController.Instance.IsCaching)
            {
                // キャッシュ中は待つ
                yield return new WaitForEndOfFrame();
            }

            this.characterSelectScroll = ViewCacheController.Instance.CharacterScrollView;
            // The cached scroll view is attached under this screen's Container. The two numbers
            // are passed through as they stand.
            this.characterSelectScroll.SetInit(this.FindChildGO(Controls.Container), 100, 10);
            this.characterSelectScroll.OnClickCharacterIconAction = this.onClickCharacterIconAction;
            this.characterSelectScroll.OnLongPressCharacterIconAction = this.onLongPressCharacterIconAction;
            this.characterSelectScroll.ViewType = CharacterListViewType.JobChangeBase;
            // Reload runs last so the items are built with this screen's handlers and view type
            // already in place.
            this.characterSelectScroll.Reload(true);

            this.TouchEnabled = true;

            // The indicator is cleared whether or not it was shown above.
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
        }

        public override void BeforeFadeOut()
        {
            // This hides the shared scroll view before the screen fades out, so the cached
            // instance does not stay visible for the next screen.
            ViewCacheController.Instance.SetActiveCharacterScrollView(false);
        }

        public void UpdatePossessionLabel(int count)
        {
            // Each number is right-aligned to a width of four. For example, 25 owned with a
            // maximum of 300 gives "  25/ 300".
            this.possessionLabel.text = string.Format("{0,4}/{1,4}", count, MonsumCache.DynamicData.max_character);
        }
    }
}
