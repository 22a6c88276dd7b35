/*
 * Drives the shared footer: one back button and five page buttons. The back button is interactive
 * only while both BackButtonEnabled and CanGoBack are true. Page buttons are interactive only
 * while both PageButtonEnabled and PageButtonInteractionEnabled are true, and the selected page's
 * button additionally follows CanClickSelectedPageButton. Every page-related setter funnels into
 * ChangeButtonInteractionEnabled, so the latest combination of flags always wins. Awake resolves
 * the child controls, so setters called before it would find them unset. OnEnable subscribes the
 * clicks until the component is disabled.
 */
using System;
using System.Collections.Generic;
using App.Define;
using App.Localize;
using UniRx;
using UnityEngine;

namespace App.Scene.Common
{
    /// <summary>
    /// 共通メニューのフッターです
    /// </summary>
    internal sealed class GlobalFooter : MonoBehaviour
    {
        /// <summary>
        /// Each member's StringValue is the child path passed to GetChildComponent in Awake.
        /// </summary>
        private enum Controls
        {
            [StringValue("SpriteBackground")]
            BackgroundSprite,
            [StringValue("BtnBack")]
            BackBtn,
            [StringValue("BtnBack/SpriteForeground")]
            BackBtnForegroundSprite,
            [StringValue("BtnMyPage")]
            MyPageBtn,
            [StringValue("BtnCharacter")]
            CharacterBtn,
            [StringValue("BtnShop")]
            ShopBtn,
            [StringValue("BtnGacha")]
            GachaBtn,
            [StringValue("BtnSetting")]
            SettingBtn,

        }

        /// <summary>
        /// Starts true and has no getter; the back button's setters read the field directly.
        /// </summary>
        private bool _canGoBack = true;
        internal bool CanGoBack
        {
            set
            {
                this._canGoBack = value;
                var backBtnSpriteKey = value ? LocalizationKey.menu_back_enabled : LocalizationKey.menu_back_disabled;
                // The sprite name comes from the localization table, so the enabled and disabled
                // looks can differ per language.
                this.backButtonForegroundSprite.spriteName = MonsumLocalization.Get(backBtnSpriteKey);
                // Both flags must be true; for example, CanGoBack = true while BackButtonEnabled
                // is false keeps the button non-interactive.
                this.backButton.InteractionEnabled = this.BackButtonEnabled && value;
            }
        }

        private bool _backButtonEnabled;
        internal bool BackButtonEnabled
        {
            get { return _backButtonEnabled; }

            set
            {
                this._backButtonEnabled = value;
                this.backButton.InteractionEnabled = value && this._canGoBack;
                // The gray-out follows only this flag; CanGoBack changes the foreground sprite
                // instead of graying the button.
                this.backButton.SetGrayOut(!value);
            }
        }

        internal bool BackButtonGrayout
        {
            // Sets the gray-out directly without touching any flag, so the next BackButtonEnabled
            // assignment overrides it.
            set { this.backButton.SetGrayOut(value); }
        }

        private bool _pageButtonEnabled;
        internal bool PageButtonEnabled
        {
            private get { return _pageButtonEnabled; }

            set
            {
                this._pageButtonEnabled = value;

                // Every page button, including the selected one, is grayed out when this flag is
                // false.
                pageButtons.ForEach(x => x.Value.SetGrayOut(!value));

                this.ChangeButtonInteractionEnabled();
            }
        }

        private bool _pageButtonInteractionEnabled;
        internal bool PageButtonInteractionEnabled
        {
            private get { return _pageButtonInteractionEnabled; }

            set
            {
                this._pageButtonInteractionEnabled = value;
                this.ChangeButtonInteractionEnabled();
            }
        }


        private FooterMenuPages _selectedPage;
        internal FooterMenuPages SelectedPage
        {
            get { return _selectedPage; }

            set
            {
                this._selectedPage = value;

                // Marks only the button whose key matches; a value absent from the dictionary
                // leaves no button selected.
                pageButtons.ForEach(x => x.Value.IsSelected = x.Key == value);

                this.ChangeButtonInteractionEnabled();
            }
        }

        private bool _canClickSelectedPageButton;
        internal bool CanClickSelectedPageButton
        {
            private get { return _canClickSelectedPageButton; }

            set
            {
                this._canClickSelectedPageButton = value;
                this.ChangeButtonInteractionEnabled();
            }
        }

        private GlobalFooterButton backButton;
        private UISprite backButtonForegroundSprite;
        private Dictionary<FooterMenuPages, GlobalFooterButton> pageButtons;

        internal Action OnBackClick
        {
            get;
            set;
        }

        internal Action<FooterMenuPages> OnPageSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Example: with both page flags true, MyPage selected and CanClickSelectedPageButton
        /// false, MyPage becomes non-interactive while the other four stay interactive. If either
        /// page flag is false, all five are disabled.
        /// </summary>
        private void ChangeButtonInteractionEnabled()
        {
            pageButtons.ForEach(x =>
            {
                if (this.PageButtonEnabled && this.PageButtonInteractionEnabled)
                {
                    if (x.Key == this.SelectedPage)
                    {
                        x.Value.InteractionEnabled = this.CanClickSelectedPageButton;
                    }
                    else
                    {
                        x.Value.InteractionEnabled = true;
                    }
                }
                else
                {
                    x.Value.InteractionEnabled = false;
                }
            });

        }

        private void Awake()
        {
            this.backButton = this.GetChildComponent<GlobalFooterButton>(Controls.BackBtn);
            this.backButtonForegroundSprite = this.GetChildComponent<UISprite>(Controls.BackBtnForegroundSprite);

            // Each page button is keyed by its page, so SelectedPage and OnPageSelected map clicks
            // to pages.
            this.pageButtons = new Dictionary<FooterMenuPages, GlobalFooterButton>
                                   {
                                       { FooterMenuPages.MyPage, this.GetChildComponent<GlobalFooterButton>(Controls.MyPageBtn) },
                                       { FooterMenuPages.Character, this.GetChildComponent<GlobalFooterButton>(Controls.CharacterBtn) },
                                       { FooterMenuPages.Shop, this.GetChildComponent<GlobalFooterButton>(Controls.ShopBtn) },
                                       { FooterMenuPages.Gacha, this.GetChildComponent<GlobalFooterButton>(Controls.GachaBtn) },
                                       { FooterMenuPages.Setting, this.GetChildComponent<GlobalFooterButton>(Controls.SettingBtn) },
                                   };
        }

        private void OnEnable()
        {
            this.backButton.OnClickAsObservable()
                .TakeUntilDisable(this).Subscribe(_ =>
                {
                    if (this.OnBackClick != null)
                    {
                        this.OnBackClick();
                    }
                }).AddTo(this);

            this.pageButtons.ForEach(item =>
            {
                item.Value.GetComponent<UIButton>().OnClickAsObservable()
                    .TakeUntilDisable(this).Subscribe(_ =>
                    {
                        // Selection and interaction state update before OnPageSelected runs, so
                        // the handler already sees the new page.
                        this.SelectedPage = item.Key;

                        if (this.OnPageSelected != null)
                        {
                            this.OnPageSelected(item.Key);
                        }

                    });

            });
        }
    }
}
