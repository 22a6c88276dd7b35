/*
 * Owns a single header-and-footer menu object and is the entry point other scenes use to drive it.
 * When the object is first requested, it is taken from the scene, or created from a prefab if none
 * exists. Almost every member passes straight through to the GlobalHeader or GlobalFooter child
 * found in Awake. The header's click callbacks are relayed back through this controller's own
 * handler properties, so callers only ever assign handlers here. On the first Update the header is
 * re-anchored once against the container's height.
 */
using System;
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Define.Resource;
using App.View.Window;

namespace App.Scene.Common
{
    internal sealed class GlobalMenuController : Singleton<GlobalMenuController>
    {
        private enum Controls
        {
            [StringValue("Container")]
            Container,
            [StringValue("Container/GlobalHeader")]
            GlobalHeader,
            [StringValue("Container/GlobalFooter")]
            GlobalFooter
        }

        /// <summary>
        /// Resource path of the prefab, formed from the common prefab directory and this type's
        /// name.
        /// </summary>
        private static readonly string PrefabPath =
            PrefabDirectoryPath.Common.StringValue() + typeof(GlobalMenuController).Name;

        /// <summary>
        /// Returns the cached instance, or one already in the scene, and otherwise instantiates the
        /// prefab and names the new object after this type.
        /// </summary>
        internal static GlobalMenuController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(GlobalMenuController)) as GlobalMenuController;

                    if (_instance == null)
                    {
                        var prefab = Resources.Load<GameObject>(PrefabPath);
                        var go = Instantiate(prefab) as GameObject;
                        go.name = typeof(GlobalMenuController).Name;

                        _instance = go.GetComponent<GlobalMenuController>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set in Awake; every forwarding property below needs it, so none of them works before
        /// Awake has run.
        /// </summary>
        private GlobalHeader header;
        private GlobalFooter footer;

        /// <summary>
        /// Upper bound for how far the header may be pushed up; the computed top margin is never
        /// allowed below this value.
        /// </summary>
        private const int MaxContainerTopMargin = -35;

        /// <summary>
        /// Makes the anchor adjustment in Update run only on the first frame.
        /// </summary>
        private bool relayouted;
        internal string HeaderTitle
        {
            set { this.header.HeaderTitle = value; }
        }

        internal int ChargeStone
        {
            set { this.header.ChargeStone = value; }
        }

        internal int FreeStone
        {
            set { this.header.FreeStone = value; }
        }

        internal long OshiraseLastUpdateTimes
        {
            set { this.header.OshiraseLastUpdateTimes = value; }
        }

        internal int GiftNum
        {
            set { this.header.GiftNum = value; }
        }

        internal int MissionRewardRecievableCount
        {
            set { this.header.MissionRewardRecievableCount = value; }
        }

        internal int FriendRequestOshiraseNum
        {
            get { return this.header.FriendRequestOshiraseNum; }
            set { this.header.FriendRequestOshiraseNum = value; }
        }

        internal int FriendApproveOshiraseNum
        {
            get { return this.header.FriendApproveOshiraseNum; }
            set { this.header.FriendApproveOshiraseNum = value; }
        }

        internal bool HeaderNewsButtonEnabled
        {
            set { this.header.NewsButtonEnabled = value; }
        }

        internal bool IsBeginnerBoost
        {
            set { this.header.IsBeginnerBoost = value; }
        }

        internal bool CanGoBack
        {
            set { this.footer.CanGoBack = value; }
        }

        internal bool FooterBackButtonEnabled
        {
            set { this.footer.BackButtonEnabled = value; }
        }

        internal bool FooterPageButtonEnabled
        {
            set { this.footer.PageButtonEnabled = value; }
        }

        internal bool FooterPageButtonInteractionEnabled
        {
            set { this.footer.PageButtonInteractionEnabled = value; }
        }

        internal FooterMenuPages SelectedPage
        {
            get { return this.footer.SelectedPage; }
            set { this.footer.SelectedPage = value; }
        }

        internal bool CanClickSelectedPageButton
        {
            set { this.footer.CanClickSelectedPageButton = value; }
        }

        /// <summary>
        /// Gives the header's top offset after the first Update has re-anchored it.
        /// </summary>
        internal int HeaderTopAnchorAbsolute
        {
            get { return this.GetChildComponent<UIWidget>(Controls.GlobalHeader).topAnchor.absolute; }
        }

        internal int HeaderHeight
        {
            get { return this.GetChildComponent<UIWidget>(Controls.GlobalHeader).height; }
        }

        internal Action OnBackClick
        {
            get { return this.footer.OnBackClick; }
            set { this.footer.OnBackClick = value; }
        }

        internal Action<FooterMenuPages> OnPageSelected
        {
            get { return this.footer.OnPageSelected; }
            set { this.footer.OnPageSelected = value; }
        }

        internal Action OnClickChargeStone { get; set; }

        internal Action OnClickGift { get; set; }

        internal Action OnClickMission { get; set; }

        internal Action OnClickFriend { get; set; }

        internal Action<string> NewsWebViewCall { get; set; }

        internal Action OnClickIconBeginner { get; set; }

        internal bool IsDisableBtnChargeStone
        {
            set { this.header.IsDisableBtnChargeStone = value; }
        }

        /// <summary>
        /// Wires each header callback to read this controller's property when clicked, so handlers
        /// assigned here at any later time still take effect.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            this.header = this.GetChildComponent<GlobalHeader>(Controls.GlobalHeader);
            this.header.OnClickChargeStone = () => { this.OnClickChargeStone(); };
            this.header.OnClickGift = () => { this.OnClickGift(); };
            this.header.OnClickMission = () => { this.OnClickMission(); };
            this.header.OnClickFriend = () => { this.OnClickFriend(); };
            this.header.NewsWebViewCall = (message) => { this.NewsWebViewCall(message); };
            this.header.OnClickIconBeginner = () => { this.OnClickIconBeginner(); };
            this.footer = this.GetChildComponent<GlobalFooter>(Controls.GlobalFooter);
        }

        /// <summary>
        /// Runs the layout only on its first call; on later frames it does nothing.
        /// </summary>
        public void Update()
        {
            if (!this.relayouted)
            {
                // For example, a container height of 1000 gives -40, which the clamp below raises
                // to -35; a height of 900 gives 60.
                var containerTopMargin = 960 - this.GetChildComponent<UIWidget>(Controls.Container).height;
                var header = this.GetChildComponent<UIWidget>(Controls.GlobalHeader);
                var headerHeight = header.height;
                header.topAnchor.absolute = Math.Max(GlobalMenuController.MaxContainerTopMargin, containerTopMargin);
                // Keeps the header's original height by placing the bottom anchor exactly
                // headerHeight below the new top.
                header.bottomAnchor.absolute = header.topAnchor.absolute - headerHeight;
                header.ResetAndUpdateAnchors();
                this.relayouted = true;
            }
        }

        /// <summary>
        /// Shows or hides each bar independently by toggling its game object.
        /// </summary>
        internal void SetVisibility(bool showHeader, bool showFooter)
        {
            this.header.gameObject.SetActive(showHeader);
            this.footer.gameObject.SetActive(showFooter);
        }

        /// <summary>
        /// Passes the data straight to the header, whose SetData ignores a null headerInfo.
        /// </summary>
        internal void SetHeaderData(DateTime lastCacheTime, HeaderInfo headerInfo, GameConfig gameConfig)
        {
            this.header.SetData(lastCacheTime, headerInfo, gameConfig);
        }

        internal void RefreshHeader()
        {
            this.header.Refresh();
        }

        internal void ShowNewsPopup(Action<NewsPopupView> onComplete = null)
        {
            this.header.ShowNewsPopup(onComplete);
        }

        internal void HideNewsPopup(Action onComplete)
        {
            this.header.HideNewsPopup(onComplete);
        }

        internal void ShowMaxStaminaEffectIfNeed()
        {
            this.header.ShowMaxStaminaEffectIfNeed();
        }

        internal void ShowNewsWebView(Action onClose = null)
        {
            this.header.ShowNewsWebView(onClose);
        }
    }
}
