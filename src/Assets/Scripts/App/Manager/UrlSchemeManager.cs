using App.Common;
using App.Data.Cache;
using App.Define;
using App.Scene;
using App.Scene.Common;
using App.Util;
using App.View;
using App.View.Control;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace App.Manager
{
    /// <summary>
    /// URLスキーム管理クラス
    /// </summary>
    sealed class UrlSchemeManager : Singleton<UrlSchemeManager>
    {
        #region Constant Numbers
        private const float CoroutineWaitSeconds = 0.5f;
        #endregion

        #region Internal Variables

        private CustomSchemeType _schemeType;
        
        private Coroutine lineMultiPlayCoroutine;
       
        #endregion

        #region Accessor

        internal CustomSchemeType SchemeType
        {
            get
            {
                return this._schemeType;
            }
            set
            {
                this._schemeType = value;
            }
        }

        internal bool IsLineInvite { get { return this.SchemeType == CustomSchemeType.LineMultiPlayInvite; } }

        internal bool IsRunning { get; set; }

        internal Dictionary<string, string> Params { get; set; }

        internal MonsumSceneBase ActiveScene { get; set; }

        /// <summary>
        /// URLスキーム機能を無効にするかどうか
        /// </summary>
        internal bool Disable { get; set; }

        #endregion

        #region Unity-specific Methods

        private void OnApplicationFocus(bool hasFocus)
        {
            if (this.Disable)
            {
                return;
            }

            if (hasFocus)
            {
                CheckTriggerOpenURL();
            }
        }

        #endregion

        #region Internal Methods

        internal void TriggerOpenURL(string customScheme)
        {
            if (this.Disable)
            {
                return;
            }

#if UNITY_IOS && !UNITY_EDITOR

            ParseCustomScheme(customScheme);

#elif UNITY_ANDROID && !UNITY_EDITOR

            // Androidでは特に処理はなし

#endif
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Androidでの、トリガー処理
        /// </summary>
        private void CheckTriggerOpenURL()
        {
#if UNITY_ANDROID && !UNITY_EDITOR

            var customScheme = AndroidUtil.GetCustomScheme(true);

            ParseCustomScheme(customScheme);

#endif
        }

        /// <summary>
        /// カスタムスキーム解析
        /// </summary>
        /// <param name="customScheme">モンスムカスタムスキーム</param>
        private void ParseCustomScheme(string customScheme)
        {
            // モンスムに起動指示が来ていないなら、処理終了
            if (string.IsNullOrEmpty(customScheme))
            {
                return;
            }

            var uriParsedScheme = new Uri(customScheme);

            // URLスキーム(Query)の解析一部
            var dic = new Dictionary<string, string>();
            var regex = new Regex("(?<key>[a-zA-Z_]*)=(?<value>[a-zA-Z0-9]*)");
            var mc = regex.Matches(uriParsedScheme.Query);
            mc.Cast<Match>().ForEach(x => dic.Add(x.Groups["key"].Value, x.Groups["value"].Value));
            this.Params = dic;

            // URLスキーム(Path)の解析
            if (uriParsedScheme.AbsolutePath.IsMatch("multi"))
            {
                // ラインの招待の場合
                this.SchemeType = CustomSchemeType.LineMultiPlayInvite;
                MultiPlayController.Instance.SetLineMultiPlayParams(this);

                StopLineInviteMultiPlayCoroutine();
                if (MultiPlayController.Instance.IsHost && string.IsNullOrEmpty(MonsumCache.MultiPlayStageKey))
                {
                    return;
                }

                //LinkAPIアクセスとシーンを起動する処理を、まとめて行うコルーチンを起動
                this.lineMultiPlayCoroutine = StartCoroutine(LineInviteMultiPlayCoroutine());
            }
        }

        /// <summary>
        /// ラインの招待で、マルチプレイを行う処理のコルーチン
        /// </summary>
        /// <returns>コルーチンインターフェース</returns>
        private IEnumerator LineInviteMultiPlayCoroutine()
        {
            while (MonsumCache.DynamicData == null)
            {
                yield return new WaitForSeconds(CoroutineWaitSeconds);
            }

            while (this.ActiveScene == null)
            {
                yield return new WaitForSeconds(CoroutineWaitSeconds);
            }

            if (this.ActiveScene is Scene.Battle.BattleScene ||
                this.ActiveScene is Scene.BattleResult.BattleResultScene)
            {
                yield break;
            }

            if (LoadingView.Instance.LoadingType != LoadingView.LoadingTypes.None)
            {
                if (this.ActiveScene is Scene.Main.StagePreparationScene)
                {
                    yield break;
                }
            }

            while (this.ActiveScene is Scene.Title.TitleScene ||
                this.ActiveScene is Scene.Download.DownloadScene)
            {
                yield return new WaitForSeconds(CoroutineWaitSeconds);
            }

            while (LoadingView.Instance.LoadingType != LoadingView.LoadingTypes.None ||
                PopupManager.Instance.IsOpened ||
                DialogManager.Instance.IsOpened)
            {
                yield return new WaitForSeconds(CoroutineWaitSeconds);
            }

            // チュートリアルの完了はホーム取得後に分かるので、ここで確認する
            if (!MonsumCache.IsTutorialCompleted)
            {
                yield break;
            }

            // マルチプレイルームに入室する
            MultiPlayController.Instance.BattlePlayMode = BattlePlayMode.Multi;

            this.IsRunning = true;

            // 画面遷移開始する
            this.ActiveScene.LineInviteForceLoadAsyncMainScene();

            this.lineMultiPlayCoroutine = null;
        }

        /// <summary>
        /// ラインの招待で、マルチプレイを行う処理のコルーチンを停止する
        /// </summary>
        private void StopLineInviteMultiPlayCoroutine()
        {
            if (this.lineMultiPlayCoroutine != null)
            {
                StopCoroutine(this.lineMultiPlayCoroutine);
                this.lineMultiPlayCoroutine = null;
            }
        }

        internal void Reset()
        {
            StopLineInviteMultiPlayCoroutine();

            this.IsRunning = false;

            this.SchemeType = CustomSchemeType.None;

            this.Params = new Dictionary<string, string>();

            MultiPlayController.Instance.LineKey = string.Empty;
        }

        #endregion
    }
}
