/*
 * Base for screens stacked inside a scene. Virtual properties let a screen hide the header or
 * footer, lock the footer buttons or ask for a relayout. Empty virtual hooks receive preload,
 * init, enable changes, fades and destroy. IsInitialized and FadeOutRunning are set only from
 * inside the assembly, and Unity's enable and disable callbacks reach OnEnableChanged only once
 * IsInitialized is true. Each assignment to TouchEnabled is pushed to OnTouchEnabledChanged.
 */
using System;
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// シーンの中に積まれる画面(SceneView)の基底クラス.
    /// MonsumSceneBaseが Init → 表示 → フェード の順に呼び出す.
    /// </summary>
    public abstract class MonsumSceneViewBase : MonoBehaviour
    {
        private bool _touchEnabled = true;

        /// <summary>ヘッダーのタイトル</summary>
        public virtual string HeaderTitle { get { return string.Empty; } }

        /// <summary>ヘッダーを表示するか</summary>
        public virtual bool ShowHeader { get { return true; } }

        /// <summary>フッターを表示するか</summary>
        public virtual bool ShowFooter { get { return true; } }

        /// <summary>フッターのページボタンを押せるか</summary>
        public virtual bool FooterEnabled { get { return true; } }

        /// <summary>表示のたびにアンカーを計算し直すか</summary>
        public virtual bool NeedRelayout { get { return false; } }

        /// <summary>Init済みか(MonsumSceneBaseが設定する)</summary>
        public bool IsInitialized { get; internal set; }

        /// <summary>シーンのフェードアウト中か</summary>
        public bool FadeOutRunning { get; internal set; }

        /// <summary>戻る操作をこの画面で処理する場合の処理</summary>
        public Action SpecifiedBackAction { get; set; }

        /// <summary>タッチ可否が変わった時の通知先(シーンのカメラに反映される)</summary>
        internal Action<bool> OnTouchEnabledChanged { get; set; }

        /// <summary>画面のタッチ可否</summary>
        protected bool TouchEnabled
        {
            get { return this._touchEnabled; }
            set
            {
                this._touchEnabled = value;
                // Every assignment is forwarded, even one that leaves the value unchanged; with no
                // listener the value is only stored.
                if (this.OnTouchEnabledChanged != null) { this.OnTouchEnabledChanged(value); }
            }
        }

        /// <summary>シーンの起動時に非表示のまま読み込まれた時</summary>
        public virtual void OnPreload() { }

        /// <summary>画面が積まれる直前(非表示のまま)</summary>
        public virtual void Init() { }

        /// <summary>有効状態が変わった時(Init後のみ)</summary>
        public virtual void OnEnableChanged(bool enable) { }

        public virtual void BeforeFadeIn() { }

        public virtual void AfterFadeIn() { }

        public virtual void BeforeFadeOut() { }

        public virtual void AfterFadeOut() { }

        /// <summary>画面が破棄される直前</summary>
        public virtual void BeforeDestroy() { }

        /// <summary>
        /// Both helpers forward to ALBELORUnityEx with this screen as the root.
        /// </summary>
        protected GameObject FindChildGO(Enum control)
        {
            return ALBELORUnityEx.FindChildGO(this, control);
        }

        protected T GetChildComponent<T>(Enum control)
        {
            return ALBELORUnityEx.GetChildComponent<T>(this, control);
        }

        protected void OnEnable()
        {
            // Unity calls OnEnable as soon as the object becomes active, which can be before Init,
            // so the hook is skipped until the screen is marked initialized.
            if (!this.IsInitialized) { return; }
            this.OnEnableChanged(true);
            if (this.NeedRelayout)
            {
                // GetComponentsInChildren skips inactive objects by default, so only active
                // widgets under the screen recompute their anchors.
                foreach (var widget in this.GetComponentsInChildren<UIWidget>()) { widget.ResetAndUpdateAnchors(); }
            }
        }

        protected void OnDisable()
        {
            if (this.IsInitialized) { this.OnEnableChanged(false); }
        }
    }
}
