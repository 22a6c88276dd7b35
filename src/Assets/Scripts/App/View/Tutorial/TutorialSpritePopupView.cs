/*
 * Shows a tutorial popup: it loads a prefab from Resources, instantiates it, sets its child sprite
 * from the popup type, and passes the instance to PopupManager as content. The popup gets one OK
 * button, and the caller's onClose is handed to PopupManager.Close when that button is clicked.
 */
using System;
using UnityEngine;

namespace App.View.Tutorial
{
    internal sealed class TutorialSpritePopupView : MonoBehaviour
    {
        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewTutorial.StringValue() + typeof(TutorialSpritePopupView).Name;

        private TutorialPopupType _popupType;

        /// <summary>
        /// GemGet has its own title; GachaPlay and any other enum value fall through to the gacha
        /// play title.
        /// </summary>
        private Localize.LocalizationKey PopupTitleKey
        {
            get
            {
                switch (PopupType)
                {
                    case TutorialPopupType.GemGet:
                        return Localize.LocalizationKey.tutorial_popup_gem_get_title;
                    case TutorialPopupType.GachaPlay:
                    default:
                        return Localize.LocalizationKey.tutorial_popup_gacha_play_title;
                }
            }
        }

        private TutorialPopupType PopupType
        {
            get { return _popupType; }
            // The setter stores the type and also updates the child sprite at once, so it can only
            // be used on an instance whose "Sprite" child exists. The sprite name is the enum
            // value's StringValue text.
            set
            {
                _popupType = value;
                UISprite sprite = this.GetChildComponent<UISprite>(Controls.Sprite);
                sprite.spriteName = value.StringValue();
            }
        }

        public static void ShowPopup(TutorialPopupType popupType, Action onClose)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>(PrefabPath));
            go.name = typeof(TutorialSpritePopupView).Name;
            TutorialSpritePopupView view = go.GetComponent<TutorialSpritePopupView>();
            // The type must be set before _ShowPopup, because PopupTitleKey reads PopupType to
            // pick the title.
            view.PopupType = popupType;
            view._ShowPopup(onClose);
        }

        private void _ShowPopup(Action onClose)
        {
            // onClose is not called here. The OK button passes it to PopupManager.Close, so it
            // runs through the manager's close path.
            Manager.PopupManager.Instance.ShowContents(PopupTitleKey, new View.Window.PopupButtonInfo
            {
                ButtonBgType = View.Window.PopupButtonBgType.BtnPositive,
                TitleKey = Localize.LocalizationKey.btn_ok,
                OnClick = () => { Manager.PopupManager.Instance.Close(onClose); }
            }, true, gameObject);
        }

        private enum Controls
        {
            [StringValue("Sprite")]
            Sprite,
        }
    }
}
