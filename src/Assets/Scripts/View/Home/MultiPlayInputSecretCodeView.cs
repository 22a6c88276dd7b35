/*
 * Popup for entering the multiplayer passphrase. CreateInstance adds it under a parent, stores the
 * callbacks, hooks input changes, sets the entry button text by host or guest, loads the saved
 * code from MultiPlayController into the field, and plays the window's slide animation. The entry
 * button trims the code, stores and saves it on the controller, and sets IsRestriction by whether
 * the code is non-empty. It then calls onClickEntry and closes. Both buttons close through
 * CloseMultiMenu, which hides the view, calls onClose and destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

using MonsumConsts = App.Consts.Constants;
using App.Define.Resource;
using App.Localize;
using App.View.Control;
using App.View.Common;
using App.Common;

namespace App.View.Home
{
    /// <summary>
    /// マルチプレイ中間画面
    /// </summary>
    internal sealed class MultiPlayInputSecretCodeView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("Panel/Window")]
            Window,

            /// <summary>
            /// 合言葉入力欄
            /// </summary>
            [StringValue("Panel/Window/InputField")]
            InputField,

            /// <summary>
            /// 閉じるボタン
            /// </summary>
            [StringValue("Panel/Window/BtnClose")]
            BtnClose,

            /// <summary>
            /// 入力ボタン
            /// </summary>
            [StringValue("Panel/Window/BtnEntry")]
            BtnEntry,
            /// <summary>
            /// 入力ボタンの文字列
            /// </summary>
            [StringValue("Panel/Window/BtnEntry/Label")]
            LabelBtnEntry,
        }

        /// <summary>
        /// UIに取り付けるプレハブのパス
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(MultiPlayInputSecretCodeView).Name;
        /// <summary>
        /// The prefab is loaded from Resources on first use and shared by all later instances.
        /// </summary>
        private static GameObject _prefab;
        /// <summary>
        /// UIに取り付けるプレハブ
        /// </summary>
        private static GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }
                return _prefab;
            }
        }
        /// <summary>
        /// 入力欄コントローラー
        /// </summary>
        private UIInput inputField;
        /// <summary>
        /// 決定ボタン押下処理
        /// </summary>
        private Action onClickEntry;
        /// <summary>
        /// 閉じるボタン押下処理
        /// </summary>
        private Action onClose;

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="onClickEntry">入力ボタン押下処理</param>
        /// <param name="onClose">閉じるボタン押下処理</param>
        /// <param name="isHost">HostButton表示フラグ</param>
        /// <param name="defaultValue">デフォルト値</param>
        internal static void CreateInstance(GameObject parent, Action onClickEntry, Action onClose = null, bool isHost = false, string defaultValue = null)
        {
            GameObject instance = (GameObject)NGUITools.AddChild(parent, Prefab);
            instance.name = typeof(MultiPlayInputSecretCodeView).Name;
            MultiPlayInputSecretCodeView view = instance.GetComponent<MultiPlayInputSecretCodeView>();
            view.onClickEntry = onClickEntry;
            view.onClose = onClose;

            //入力ボックス初期化
            view.inputField = instance.GetChildComponent<UIInput>(Controls.InputField);
            // A null default becomes an empty string, so the field never holds null.
            view.inputField.value = defaultValue ?? string.Empty;
            // The handler is bound by the method name "OnInputChange", so renaming that method
            // silently stops the entry button from updating.
            view.inputField.onChange = new List<EventDelegate>()
            {
                new EventDelegate(view, "OnInputChange"),
            };

            // 入力ボタンの文字列設定
            instance.GetChildComponent<UILabel>(Controls.LabelBtnEntry).text = !isHost ? MonsumLocalization.Get(LocalizationKey.MultiSecretCode_button_entry) : MonsumLocalization.Get(LocalizationKey.MultiSecretCodeInput_button_entry);
            // 合言葉入力やデータの読み込み処理
            MultiPlayController.Instance.LoadSecretCode();
            // 入力欄表示をMultiPlayControllerから持ってくる
            view.InputValue = MultiPlayController.Instance.SecretCode;

            //アニメーション
            var tween = instance.GetChildComponent<TweenPosition>(Controls.Window);
            // Plays the window's TweenPosition as the opening animation.
            iTweenWrapper.Play(tween, false);
        }

        /// <summary>
        /// Button subscriptions are added on each enable and tied to this component with AddTo.
        /// </summary>
        private void OnEnable()
        {
            InitButton();
        }

        private void InitButton()
        {
            // 閉じるボタンの処理
            this.GetChildComponent<UIButton>(Controls.BtnClose)
                .OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ => this.CloseMultiMenu())
                .AddTo(this);

            // 入力ボタンの処理
            this.GetChildComponent<UIButton>(Controls.BtnEntry)
                .OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ =>
                {
                    // Surrounding whitespace is dropped; for example, "  abc " becomes "abc", and
                    // an all-space entry becomes empty.
                    string secretCode = InputValue.Trim();

                    // 合言葉が空ならルーム検索できる
                    MultiPlayController.Instance.SecretCode = secretCode;
                    // Saved after the assignment above, so the persisted code is the trimmed one.
                    MultiPlayController.Instance.SaveSecretCode();
                    // An empty code means no restriction, which lets the player search rooms
                    // freely; any non-empty code restricts matching to that code.
                    MultiPlayController.Instance.IsRestriction = !string.IsNullOrEmpty(secretCode);

                    // ここでホストかゲストが入力し終わる
                    this.onClickEntry();
                    // The entry callback runs before the window closes, so it can still read the
                    // controller values written above.
                    this.CloseMultiMenu();
                })
                .AddTo(this);
        }

        /// <summary>
        /// 入力欄
        /// </summary>
        private string InputValue
        {
            get
            {
                return inputField.value;
            }
            set
            {
                inputField.value = value;
                // ボタン色彩関係
                MonsumButton btnEntry = this.GetChildComponent<MonsumButton>(Controls.BtnEntry);
                // The entry button is enabled only for a non-empty value. The value is not trimmed
                // here, so a value of spaces alone still enables the button.
                btnEntry.InteractionEnabled = !string.IsNullOrEmpty(value);
                btnEntry.SetGrayOut(!btnEntry.InteractionEnabled);
            }
        }

        /// <summary>
        /// 入力欄変更処理
        /// </summary>
        private void OnInputChange()
        {
            // UIInput.current is the input that raised the change, so every keystroke re-runs the
            // button enable logic in the setter.
            this.InputValue = UIInput.current.value;
        }

        /// <summary>
        /// マルチ中間画面を閉じる処理
        /// </summary>
        private void CloseMultiMenu()
        {
            // Hidden first, so the window disappears before onClose runs.
            base.gameObject.SetActive(false);
            if (this.onClose != null)
            {
                this.onClose();
            }
            // Unity's overloaded equality makes this false if the component was already destroyed,
            // for example by onClose, so Destroy is not called twice.
            if (this != null)
            {
                NGUITools.Destroy(base.gameObject);
            }
        }
    }
}
