/*
 * Scene view for the character box, reused in three modes chosen through SelectType: deck editing,
 * synthesis base selection and plain browsing. The mode picks the header title, whether the footer
 * and help button show, whether the experience-leverage event panel appears, and which list type
 * the scroll view uses. The caller sets SelectType, the deck properties and the callbacks before
 * the scene fades in. AfterFadeIn then waits for ViewCacheController to finish caching, takes the
 * shared character scroll view from it, configures and reloads it, and only then turns touch back
 * on. BeforeFadeOut hides the shared scroll view and BeforeDestroy resets the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Localize;
using App.Scene.Common;
using App.View.Character.Common;
using App.View.Common;
using App.Api.DomainModel;
using App.Data.Cache;

namespace App.View.Character.Box
{
    /// <summary>
    /// キャラボックスのビュー
    /// </summary>
    internal sealed class CharacterBoxSceneView : MonsumSceneViewBase
    {
        internal enum CharacterSelectType
        {
            EditDeck,
            Synthesis,
            Other
        }

        /// <summary>
        /// Defaults to plain browsing when no caller sets a mode.
        /// </summary>
        CharacterSelectType _selectType = CharacterSelectType.Other;

        enum Controls
        {
            [StringValue("HelpBtn")]
            HelpBtn,

            [StringValue("Container")]
            Container,

            [StringValue("Container/FooterPanel/Possession/Value")]
            PossessionValue,

            [StringValue("ExpLeverageEventInfo")]
            ExpLeverageEventInfo
        }
        CharacterSelectScrollView characterSelectScroll;

        public override string HeaderTitle
        {
            get
            {
                // Other and any value not listed both fall back to the character box title.
                switch (SelectType)
                {
                    case CharacterSelectType.EditDeck: return MonsumLocalization.Get(LocalizationKey.edit_deck_title);
                    case CharacterSelectType.Synthesis: return MonsumLocalization.Get(LocalizationKey.synthesis_title);
                    case CharacterSelectType.Other:
                    default: return MonsumLocalization.Get(LocalizationKey.character_box_title);
                }
            }
        }

        public override bool FooterEnabled
        {
            get
            {
                switch (SelectType)
                {
                    // The footer is hidden only while editing a deck.
                    case CharacterSelectType.EditDeck: return false;
                    case CharacterSelectType.Synthesis:
                    case CharacterSelectType.Other:
                    default: return true;
                }
            }
        }

        internal CharacterSelectType SelectType
        {
            get
            {
                return _selectType;
            }
            set
            {
                // The help button is visible only in synthesis mode, and it is updated on every
                // assignment before the field is stored.
                this.gameObject.FindChildGO(Controls.HelpBtn).SetActive(value == CharacterSelectType.Synthesis);
                _selectType = value;
            }
        }

        /// <summary>
        /// Both deck values are passed to the scroll view only in EditDeck mode and are ignored
        /// otherwise.
        /// </summary>
        internal int[] InDeckUserCharacterIds { private get; set; }
        internal int EditSelectedCharacterId { private get; set; }
        /// <summary>
        /// Both callbacks are copied to the scroll view once in InitScrollAsync, so later changes
        /// do not reach it.
        /// </summary>
        internal Action<UserCharacterInfo> OnClickCharacterIconAction { get; set; }
        internal Action<UserCharacterInfo> OnLongPressCharacterIconAction { get; set; }

        UILabel PossessionLabel
        {
            get { return this.GetChildComponent<UILabel>(Controls.PossessionValue); }
        }

        public override void BeforeDestroy()
        {
            ViewCacheController.Instance.Reset();
        }

        //-----------------------------------------------------------------
        // <functions> 
        //-----------------------------------------------------------------
        public override void BeforeFadeIn()
        {
            // Touch stays off until InitScrollAsync has finished configuring the list.
            TouchEnabled = false;
            var exl = this.gameObject.FindChildGO(Controls.ExpLeverageEventInfo);
            // Clearing old children stops repeated fade-ins from stacking event panels.
            exl.transform.DestroyChildren();
            if (SelectType == CharacterSelectType.Synthesis)
            {
                ExpLeverageEventInfoView.Show(exl, false, false);
            }
        }

        public override void AfterFadeIn()
        {
            StartCoroutine(InitScrollAsync());
        }

        private IEnumerator InitScrollAsync()
        {
            // The short loading indicator is shown only if caching is still running when this
            // starts; it is cleared again at the end.
            if (ViewCacheController.Instance.IsCaching)
            {
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
            }
            while (ViewCacheController.Instance.IsCaching)
            {
                // Polls once per frame until the shared scroll view is ready.
                yield return new WaitForEndOfFrame();
            }
            // The scroll view is owned by ViewCacheController and shared, not created by this
            // scene.
            characterSelectScroll = ViewCacheController.Instance.CharacterScrollView;

            characterSelectScroll.SetInit(this.gameObject.FindChildGO(Controls.Container),
                                    100, 10);

            characterSelectScroll.OnClickCharacterIconAction = OnClickCharacterIconAction;
            characterSelectScroll.OnLongPressCharacterIconAction = OnLongPressCharacterIconAction;
            switch (SelectType)
            {
                case CharacterSelectType.EditDeck:
                    characterSelectScroll.InDeckUserCharacterIds = InDeckUserCharacterIds;
                    characterSelectScroll.EditSelectedCharacterId = EditSelectedCharacterId;
                    characterSelectScroll.ViewType = CharacterListViewType.DeckEdit;
                    break;
                case CharacterSelectType.Synthesis:
                    characterSelectScroll.ViewType = CharacterListViewType.SynthesisBase;
                    break;
                case CharacterSelectType.Other:
                default:
                    characterSelectScroll.ViewType = CharacterListViewType.Box;
                    break;
            }
            // Reload runs after ViewType and the deck data are set, so the list is built for the
            // current mode.
            characterSelectScroll.Reload(true);
            TouchEnabled = true;
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
        }
        public override void BeforeFadeOut()
        {
            // Hides the shared scroll view rather than destroying it, because the cache owns it.
            ViewCacheController.Instance.SetActiveCharacterScrollView(false);
        }

        //-----------------------------------------------------------------
        // <public> 
        //-----------------------------------------------------------------
        internal void UpdatePossessionLabel(int count)
        {
            // Each number is right-aligned to width 4; for example, 37 of 200 gives "  37/ 200".
            PossessionLabel.text = string.Format("{0,4}/{1,4}",
                                                count,
                                                MonsumCache.DynamicData.max_character);

        }
    }
}
