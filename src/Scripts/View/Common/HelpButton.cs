/*
 * Opens the help web page for the help type configured on this component whenever its UIButton is
 * clicked. The click subscription is created on each enable and ends on disable, and HelpType can
 * be changed at runtime.
 */
using System;

using UniRx;
using UniRx.Triggers;

using App.Define;
using App.Manager;
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// ヘルプボタン.
    /// </summary>
    public class HelpButton : MonoBehaviour
    {
        #region SerializeField

        /// <summary>
        /// ヘルプページのタイプ
        /// </summary>
        [SerializeField]
        private ExternalUrlDefine.HelpUrls _helpType;

        #endregion

        /// <summary>
        /// ヘルプページのタイプを取得します.
        /// </summary>
        public ExternalUrlDefine.HelpUrls HelpType
        {
            get { return _helpType; }
            set { _helpType = value; }
        }

        /// <summary>
        /// イベントが有効になった時に呼ばれます.
        /// </summary>
        public void OnEnable()
        {
            // TakeUntilDisable and AddTo end the subscription when the component is disabled or
            // destroyed, so re-enabling does not add a second handler.
            this.GetComponent<UIButton>().OnClickAsObservableWithRepeatCommonChain(this)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // HelpType is read at click time, so a value assigned after enabling is used by
                // the next click.
                PopupManager.Instance.ShowHelpWeb(this.HelpType);
            })
            .AddTo(this);
        }

    }		// public class HelpButton : MonoBehaviour {}

}		// namespace App.View.Common {}
