/*
 * Provides a single text-entry screen used for three jobs: first-time name entry, name change and
 * comment change. UpdateType chooses the job. It decides whether the header and footer show, the
 * header and input titles, and the length limit printed in the notice. Text flows through Value,
 * which empties the field when its current contents pass the IsEmoji test. OnInputChange routes
 * live edits through that setter. On submit, the text is checked in a fixed order: an unaccepted
 * character class silently clears the field, then an empty or over-length entry shows an OK
 * dialog. Only text that passes every check reaches OnClickBtnSubmit. Init must run before the
 * first enable, because it caches the submit button that OnEnableChanged subscribes to.
 */
using System;
using UnityEngine;
using App.View.Common;
using App.Localize;
using App.Manager;
using App.Define;
using UniRx;

namespace App.View.Setting
{
    #region Prefab Component

    internal sealed class UserInfoUpdateSceneView : MonsumSceneViewBase
    {
        #region enum

        /// <summary>
        /// UserNameInput hides the header and footer. The other two types show them.
        /// </summary>
        internal enum LabelUpdateType
        {
            UserNameInput,
            UserNameUpdate,
            CommentUpdate,
        }
        #endregion

        enum Controls
        {
            [StringValue("Container/Window")]
            Window,

            [StringValue("Container/Window/InputTitle")]
            InputTitle,

            [StringValue("Container/Window/InputField")]
            InputField,

            [StringValue("Container/Window/Notice")]
            Notice,

            [StringValue("Container/Window/BtnSubmit")]
            BtnSubmit,
        }

        #region property
        public override bool ShowHeader { get { return UpdateType != LabelUpdateType.UserNameInput; } }
        public override bool ShowFooter { get { return UpdateType != LabelUpdateType.UserNameInput; } }
        /// <summary>
        /// Both name types share the name-update title. Only CommentUpdate gets its own.
        /// </summary>
        public override string HeaderTitle
        {
            get
            {
                switch (UpdateType)
                {
                    case LabelUpdateType.CommentUpdate:
                        return MonsumLocalization.Get(LocalizationKey.user_comment_update_title);
                    default:
                        return MonsumLocalization.Get(LocalizationKey.user_name_update_title);
                }
            }
        }
        internal bool ShowWindow
        {
            set
            {
                gameObject.FindChildGO(Controls.Window).SetActive(value);
            }
        }
        /// <summary>
        /// Looked up on first use and cached in _inputField afterwards.
        /// </summary>
        internal UIInput InputField
        {
            get
            {
                if (_inputField == null)
                {
                    _inputField = gameObject.GetChildComponent<UIInput>(Controls.InputField);
                }
                return _inputField;
            }
        }

        internal LabelUpdateType UpdateType
        {
            get { return _updateType; }
            set
            {
                // Stored before the notice is built, because MaxLength reads UpdateType. For
                // example, CommentUpdate makes the notice show 20, and either name type shows 9.
                _updateType = value;
                gameObject.GetChildComponent<UILabel>(Controls.Notice).text = MonsumLocalization.GetWithFormat(LocalizationKey.user_info_input_field_notice, MaxLength);

                var label = gameObject.GetChildComponent<UILabel>(Controls.InputTitle);
                switch (UpdateType)
                {
                    case LabelUpdateType.UserNameInput:
                        label.text = MonsumLocalization.Get(LocalizationKey.title_user_name_input_message);
                        break;

                    case LabelUpdateType.CommentUpdate:
                        label.text = MonsumLocalization.Get(LocalizationKey.user_comment);
                        break;

                    default:
                        label.text = MonsumLocalization.Get(LocalizationKey.user_name);
                        break;
                }
            }
        }

        // call back
        internal Action<string> OnClickBtnSubmit { get; set; }

        #endregion
        #region field
        private UIInput _inputField;
        private LabelUpdateType _updateType;
        private MonsumButton btnSubmit;

        #endregion

        internal string Value
        {
            get { return InputField.value; }
            set
            {
                // When the field currently holds text that IsEmoji accepts, the assigned value is
                // discarded and the field is emptied instead.
                if (InputField.value.IsEmoji())
                {
                    value = string.Empty;
                }
                InputField.value = value;
            }
        }
        /// <summary>
        /// Whitespace-only input counts as empty.
        /// </summary>
        private bool IsEmptyValue { get { return string.IsNullOrEmpty(Value.Trim()); } }

        /// <summary>
        /// True only when the value passes none of the five character-class tests.
        /// </summary>
        private bool IsNonUsed
        {
            get
            {
                if (Value.IsHalfAlphabetNumberSymbol()
                    || Value.IsKanji()
                    || Value.IsKatakana()
                    || Value.IsHiragana()
                    || Value.IsSymbol())
                {
                    return false;
                }

                return true;
            }
        }
        private int MaxLength
        {
            get
            {
                // CommentUpdate allows 20 characters. Both name types allow 9.
                return UpdateType == LabelUpdateType.CommentUpdate ? 20 : 9;
            }
        }

        #region implements abstract method
        /// <summary>
        /// Init this instance.
        /// </summary>
        public override void Init()
        {
            btnSubmit = gameObject.GetChildComponent<MonsumButton>(Controls.BtnSubmit);
        }

        /// <summary>
        /// Raises the enable changed event.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public override void OnEnableChanged(bool enable)
        {
            if (!enable)
            {
                return;
            }

            btnSubmit.OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(x =>
                {
                    // The order matters. A value failing every character-class test is cleared
                    // with no dialog, emptiness is checked next, and length is checked last. For
                    // example, a 10-character name fails against the limit of 9 and shows the
                    // warning formatted with 9.
                    if (IsNonUsed)
                    {
                        Value = string.Empty;
                    }
                    else if (IsEmptyValue)
                    {
                        DialogManager.Instance.ShowOK(
                            UpdateType == LabelUpdateType.CommentUpdate
                                ? LocalizationKey.dialog_message_comment_no_inputed
                                : LocalizationKey.dialog_message_user_name_no_inputed);
                    }
                    else if (Value.Length > MaxLength)
                    {
                        DialogManager.Instance.ShowOK(
                            MonsumLocalization.GetWithFormat(LocalizationKey.dialog_message_warning_length_limit_over, MaxLength));
                    }
                    else
                    {
                        // The untrimmed text is passed on, so the callback receives any
                        // surrounding spaces.
                        OnClickBtnSubmit(Value);
                    }
                }).AddTo(this);
        }


        internal void OnInputChange()
        {
            // UIInput.current is set by NGUI only while it dispatches an input event, so this is
            // meant to be called from the field's change callback.
            Value = UIInput.current.value;
        }
        #endregion
    }
    #endregion
}
