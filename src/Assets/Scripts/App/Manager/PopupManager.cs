/*
 * Creates, tracks and closes stacked popup windows built from prefabs under the window prefab
 * directory. The Show, ShowConfirm and ShowSelect overloads turn localization keys into strings
 * and lead into ShowContents or ShowWeb. Those instantiate a PopupView, append it to popupViews
 * and hand the view a close callback. popupViews is the shared stack: IsOpened reads it, and Close
 * takes its first or last entry, removing it at once while the view animates out and is destroyed
 * afterwards. Most close callbacks built here close the newest popup without animation, so they
 * act on whichever popup is last in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.View.Window;
using UnityEngine;
using PrefabDirectoryPath = App.Define.Resource.PrefabDirectoryPath;

namespace App.Manager
{

    public class PopupManager
    {
        public enum CloseType
        {
            FIFO,
            LIFO
        }
        /// <summary>
        /// Both prefabs are loaded once, in the private constructor, and reused for every popup.
        /// </summary>
        private UnityEngine.GameObject viewPrefab;
        private UnityEngine.GameObject webViewPrefab;

        static readonly string PrefabRootPath = PrefabDirectoryPath.ViewWindow.StringValue();
        static PopupManager _instance = null;
        /// <summary>
        /// Open popups in the order they were shown. An entry leaves the list before its close
        /// animation ends.
        /// </summary>
        List<PopupView> popupViews = new List<PopupView>();

        public static PopupManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PopupManager();
                }
                return _instance;
            }
        }

        public bool IsOpened
        {
            get { return 0 < popupViews.Count; }
        }

        private PopupManager()
        {
            // Resource path is the directory string followed by the type name "PopupView".
            viewPrefab = Resources.Load<GameObject>(PrefabRootPath + typeof(PopupView).Name);
            webViewPrefab = Resources.Load<GameObject>(PrefabRootPath + "PopupWebView");
        }

        /// <summary>
        /// Builds a new button on each read. Clicking it closes the newest popup; title and
        /// background stay at their defaults.
        /// </summary>
        private PopupButtonInfo CloseButtonInfo
        {
            get
            {
                return new PopupButtonInfo()
                {
                    OnClick = () => Instance.Close()
                };
            }
        }

        public void Close(Action onCloseComplete = null)
        {
            Close(CloseType.LIFO, onCloseComplete);
        }

        public void Close(CloseType closeType, Action onCloseComplete = null)
        {
            Close(true, closeType, onCloseComplete);
        }

        public void Close(bool animate, CloseType closeType = CloseType.LIFO, Action onCloseComplete = null)
        {
            // With nothing open, the callback still runs at once, so callers can chain on it.
            if (popupViews.IsEmpty())
            {
                if (onCloseComplete != null) onCloseComplete();
                return;
            }

            PopupView popupView = null;

            switch (closeType)
            {
                case CloseType.FIFO:
                    // FIFO closes the oldest open popup, LIFO the newest.
                    popupView = popupViews.First();
                    break;
                case CloseType.LIFO:
                    popupView = popupViews.Last();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // When the view finishes closing, the caller's callback runs first and then the
            // GameObject is destroyed.
            popupView.Close(animate, () =>
            {
                if (onCloseComplete != null) onCloseComplete();
                NGUITools.Destroy(popupView.gameObject);
            });

            // Removal happens before the animation ends, so IsOpened and any following Close
            // already see the next popup.
            popupViews.Remove(popupView);
        }

        public void CloseAll(Action onCloseComplete = null)
        {
            // Each view closes with animation and the list is emptied at once. onCloseComplete
            // runs right away, without waiting for the animations.
            popupViews.ForEach((dv) => dv.Close(true));
            popupViews.Clear();
            if (onCloseComplete != null) onCloseComplete();
        }

        public void Show(LocalizationKey title, LocalizationKey message, PopupButtonInfo button,
            bool closeButton = false, bool animate = true, int depth = 0, bool isBackTextColor = true)
        {
            // A single button is passed as the button list, and no separate singleButton is given.
            ShowSelect(title, message, new[] { button }, null, closeButton, animate, depth, isBackTextColor);
        }

        public void Show(string title, string message, PopupButtonInfo button,
            bool closeButton = false, bool animate = true, int depth = 0, bool isBackTextColor = true)
        {
            ShowSelect(title, message, new[] { button }, null, closeButton, animate, depth, isBackTextColor);
        }

        public void ShowConfirm(LocalizationKey title, LocalizationKey message, PopupButtonInfo positiveButton, PopupButtonInfo negativeButton, bool closeButton = false, bool animate = true, int depth = 0, bool isBackTextColor = true)
        {
            ShowConfirm(MonsumLocalization.Get(title), MonsumLocalization.Get(message), positiveButton, negativeButton, closeButton, animate, depth, isBackTextColor);
        }

        public void ShowConfirm(string title, string message, PopupButtonInfo positiveButton, PopupButtonInfo negativeButton, bool closeButton = false, bool animate = true, int depth = 0, bool isBackTextColor = true)
        {
            // The background types are written onto the caller's PopupButtonInfo objects. The
            // array lists the negative button before the positive one.
            negativeButton.ButtonBgType = PopupButtonBgType.BtnNegative;
            positiveButton.ButtonBgType = PopupButtonBgType.BtnPositive;
            ShowSelect(title, message, new[] { negativeButton, positiveButton }, null, closeButton, animate, depth, isBackTextColor);
        }

        public void ShowSelect(LocalizationKey title, LocalizationKey message, IEnumerable<PopupButtonInfo> buttons,
            PopupButtonInfo singleButton, bool closeButton = false, bool animate = true, int depth = 0, bool isBackTextColor = true)
        {
            ShowSelect(MonsumLocalization.Get(title), MonsumLocalization.Get(message), buttons, singleButton, closeButton, animate, depth, isBackTextColor);
        }

        public void ShowSelect(string title, string message, IEnumerable<PopupButtonInfo> buttons,
            PopupButtonInfo singleButton, bool closeButton = false, bool animate = true, int depth = 0, bool isBackTextColor = true, Action onOpenComplete = null)
        {
            // The message is wrapped in a PopupContentsMessageView, whose GameObject becomes the
            // popup's contents.
            var contents = PopupContentsMessageView.CreateInstance(message, isBackTextColor);

            ShowContents(title, buttons, singleButton, closeButton, animate, contents.gameObject, depth, onOpenComplete);
        }

        public void ShowContents(LocalizationKey title, bool closeButton = true,
                    bool animate = true,
                    GameObject contents = null, int depth = 0, Action onOpenComplete = null)
        {
            // No buttons are passed, and the close button is shown unless the caller turns it off.
            ShowContents(MonsumLocalization.Get(title), new PopupButtonInfo[] { }, null, closeButton, animate, contents, depth, onOpenComplete);
        }

        public void ShowContents(string title,
                    bool animate = true,
                    GameObject contents = null, int depth = 0, Action onOpenComplete = null)
        {
            // This overload always shows the close button.
            ShowContents(title, new PopupButtonInfo[] { }, null, true, animate, contents, depth, onOpenComplete);
        }

        public void ShowContents(LocalizationKey title, PopupButtonInfo button,
                                 bool animate = true, UnityEngine.GameObject contents = null, int depth = 0, Action onOpenComplete = null, Action onClose = null)
        {
            // The close button is hidden and onClose is forwarded to run after the popup closes.
            ShowContents(MonsumLocalization.Get(title), new[] { button }, null, false, animate, contents, depth, onOpenComplete, onClose);
        }

        public void ShowContents(string title, PopupButtonInfo button,
                                 bool animate = true, UnityEngine.GameObject contents = null, int depth = 0, Action onOpenComplete = null)
        {
            ShowContents(title, new[] { button }, null, false, animate, contents, depth, onOpenComplete);
        }


        public void ShowContents(LocalizationKey title, PopupButtonInfo positiveButton, PopupButtonInfo negativeButton, bool closeButton, bool animate, UnityEngine.GameObject contents, Action onOpenComplete = null)
        {
            // Same button styling and order as ShowConfirm. depth is left at its default of 0.
            negativeButton.ButtonBgType = PopupButtonBgType.BtnNegative;
            positiveButton.ButtonBgType = PopupButtonBgType.BtnPositive;
            ShowContents(MonsumLocalization.Get(title), new[] { negativeButton, positiveButton }, null, false, animate, contents, onOpenComplete: onOpenComplete);
        }

        public void ShowContents(LocalizationKey title, IEnumerable<PopupButtonInfo> buttons, PopupButtonInfo singleButton, bool closeButton = false, bool animate = true, UnityEngine.GameObject contents = null, int depth = 0)
        {
            // In this overload the view's close callback only removes it from popupViews and does
            // not go through Close.
            var dialogObj = GameObject.Instantiate(viewPrefab);
            dialogObj.name = typeof(PopupView).Name;
            var popupView = dialogObj.GetComponent<PopupView>();

            popupViews.Add(popupView);

            popupView.Show(MonsumLocalization.Get(title), buttons, singleButton, closeButton, () =>
            {
                popupViews.Remove(popupView);

            }, animate, contents, depth);
        }

        /// <summary>
        /// コンテンツを載せたポップアップの表示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="animate"></param>
        /// <param name="onClose"></param>
        public void ShowContents(string title, IEnumerable<PopupButtonInfo> buttons, PopupButtonInfo singleButton, bool closeButton = false,
                                  bool animate = true, UnityEngine.GameObject contents = null, int depth = 0, Action onOpenComplete = null, Action onClose = null)
        {
            // Main path for content popups. The view is added to the stack before it is shown, so
            // IsOpened is true during its open animation.
            var dialogObj = GameObject.Instantiate(viewPrefab);
            dialogObj.name = typeof(PopupView).Name;
            var popupView = dialogObj.GetComponent<PopupView>();

            popupViews.Add(popupView);

            // The view's close callback closes the last popup in the list without animation, then
            // calls onClose.
            popupView.Show(title, buttons, singleButton, closeButton,
                () => Instance.Close(false, CloseType.LIFO, () =>
                {
                    if (onClose != null)
                        onClose();

                }), animate, contents, depth, onOpenComplete);
        }

        /// <summary>
        /// Help pages open animated and transparent, with no JavaScript or close callbacks.
        /// </summary>
        public void ShowHelpWeb(ExternalUrlDefine.HelpUrls help)
        {
            ShowWeb(LocalizationKey.help, help.StringValue(), true, null, null, true);
        }

        public void ShowWeb(LocalizationKey title, string url, bool animate = true, Action<string> jsCallback = null, Action onClose = null, bool transparent = false, Action<bool> onClickOpenControl = null, bool isSearchNumber = false)
        {
            ShowWeb(MonsumLocalization.Get(title), url, animate, jsCallback, onClose, transparent, onClickOpenControl, isSearchNumber);
        }
        public void ShowWeb(string title, string url, bool animate = true, Action<string> jsCallback = null, Action onClose = null, bool transparent = false, Action<bool> onClickOpenControl = null, bool isSearchNumber = false)
        {
            // Built from the web-view prefab but named like the other popups. It is tracked in the
            // same list, so Close and IsOpened treat it the same way.
            var dialogObj = GameObject.Instantiate(webViewPrefab);
            dialogObj.name = typeof(PopupView).Name;
            var popupView = dialogObj.GetComponent<PopupView>();


            // When isSearchNumber is set, the URL is passed through GetSearchNumberGrantedURL
            // before loading.
            var openUrl=isSearchNumber? Util.MonsumUtil.GetSearchNumberGrantedURL(url):url;

            popupViews.Add(popupView);
            // As with content popups, closing removes the newest entry without animation and then
            // calls onClose.
            popupView.ShowWeb(title, openUrl, animate, () =>
                Instance.Close(false, CloseType.LIFO, () =>
                {
                    if (onClose != null)
                        onClose();

                }), jsCallback, transparent, onClickOpenControl:onClickOpenControl);
        }
        /// <summary>
        /// サーバーから配信された html の表示
        /// </summary>
        /// <param name="jsCallAction"></param>
        /// <param name="onClose"></param>
        public void ShowNewsWebView(Action<string> jsCallAction = null, Action onClose = null)
        {
            // The open time is stored in the cache before the view is shown.
            MonsumCache.OshiraseLastOpenTime = Util.DateTimeUtil.UnixNow;
            // News opens transparent, and its URL goes through the search-number step.
            ShowWeb(LocalizationKey.news, ExternalUrlDefine.OshiraseUrl, true, jsCallAction, onClose, true,isSearchNumber:true);
        }

        public void ShowContinousLoginBonusWebView(string url, Action<string> jsCallAction = null, Action onClose = null)
        {
            // The caller's URL is shown as is, with a transparent background.
            ShowWeb(LocalizationKey.continous_login_bonus, url, true, jsCallAction, onClose, true);
        }

        public void ShowSimple(LocalizationKey title, LocalizationKey message, Action callback = null)
        {
            ShowSimple(MonsumLocalization.Get(title), MonsumLocalization.Get(message), callback);
        }

        /// <summary>
        /// Title and message default to empty strings, giving a popup with only a close button.
        /// </summary>
        public void ShowSimple(string title = "", string message = "", Action callback = null)
        {
            // The close button closes the newest popup without animation, then runs callback if
            // one was given.
            Show(title, message,
                  new PopupButtonInfo
                  {
                      ButtonBgType = PopupButtonBgType.BtnClose,
                      TitleKey = LocalizationKey.btn_close,
                      OnClick = () => Instance.Close(false, CloseType.LIFO, () =>
                      {
                            if (callback != null)
                              callback();
                      })
                  });
        }
    }
}
