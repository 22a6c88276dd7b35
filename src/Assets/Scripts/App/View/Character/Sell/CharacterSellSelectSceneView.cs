/*
 * Scene view where the player picks characters to sell. The selection lives in
 * selectUserCharacterInfoList. ToggleSelect edits it, and the same list is handed to the cached
 * scroll view so its icons reflect it. UpdateInfoPanel then refreshes the count and medal totals,
 * and it enables Clear and Submit only while something is selected. SetInitData must run before
 * fade-in, because InitScrollAsync wires its stored callbacks into the scroll once the view cache
 * is ready. Submit leads to a warning popup when any star level is 3 or more, then to the
 * confirmation popup, whose Yes passes a copy of the selection to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using App.Api;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.View.Character.Common;
using App.View.Common;
using App.Manager;
using App.Scene.Common;
using App.View.Window;

namespace App.View.Character.Sell
{
    internal sealed class CharacterSellSelectSceneView : MonsumSceneViewBase
    {
        /// <summary>
        /// Keeps selection order, and this same instance is assigned to the scroll view, so edits
        /// here are what the scroll sees after UpdateViews.
        /// </summary>
        private List<UserCharacterInfo> selectUserCharacterInfoList = new List<UserCharacterInfo>();
        private CharacterSelectScrollView characterSelectScroll;
        private Action<UserCharacterInfo[]> onClickConfirmPopupSubmitAction;
        private Action<UserCharacterInfo> onClickCharacterIconAction;
        private Action<UserCharacterInfo> onLongPressCharacterIconAction;
        /// <summary>
        /// Each button setter disposes the stored subscription before possibly subscribing again,
        /// so at most one click handler per button is live.
        /// </summary>
        private IDisposable btnClearIDisposable;
        private IDisposable btnSubmitIDisposable;

        private enum Controls
        {
            [StringValue("Container")]
            Container,
            [StringValue("Container/OperationPanel/SelectCountBackground/Label")]
            SelectCountLabel,
            [StringValue("Container/OperationPanel/Possession/Value")]
            PossessionValue,
            [StringValue("Container/OperationPanel/MedalConversionView")]
            MedalConversionView,
            [StringValue("Container/OperationPanel/BtnClear")]
            BtnClear,
            [StringValue("Container/OperationPanel/BtnSubmit")]
            BtnSubmit
        }

        public override string HeaderTitle
        {
            get { return MonsumLocalization.Get(LocalizationKey.character_sell_title); }
        }

        /// <summary>
        /// Setting true arms a handler for a single click (FirstOrDefault) that also ends when the
        /// view is disabled. Setting false only disposes the old handler and grays the button out.
        /// </summary>
        private bool BtnClearInteractionEnabled
        {
            set
            {
                var btnClear = this.GetChildComponent<MonsumButton>(Controls.BtnClear);

                if (btnClearIDisposable != null)
                    btnClearIDisposable.Dispose();

                btnClear.InteractionEnabled = value;
                btnClear.SetGrayOut(!value);
                if (value)
                {
                    btnClearIDisposable = btnClear.OnClickAsObservable(0.05)
                        .FirstOrDefault()
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            // Clearing leaves the count at zero, so UpdateInfoPanel disables both
                            // buttons again.
                            selectUserCharacterInfoList.Clear();
                            characterSelectScroll.ClearSelect();
                            UpdateInfoPanel();
                        })
                        .AddTo(this);
                }
            }
        }

        private bool BtnSubmitInteractionEnabled
        {
            set
            {
                var btnSubmit = this.GetChildComponent<MonsumButton>(Controls.BtnSubmit);

                if (btnSubmitIDisposable != null)
                    btnSubmitIDisposable.Dispose();

                btnSubmit.InteractionEnabled = value;
                btnSubmit.SetGrayOut(!value);
                if (value)
                {
                    // The handler completes after one click, so each popup's No button sets this
                    // property to true to re-arm Submit.
                    btnSubmitIDisposable = this.GetChildComponent<UIButton>(Controls.BtnSubmit).OnClickAsObservable(0.05)
                        .FirstOrDefault()
                        .TakeUntilDisable(this)
                        .Subscribe(_ =>
                        {
                            // Star level 3 or more triggers the extra warning step before the
                            // normal confirmation.
                            if (selectUserCharacterInfoList.Any(x => 3 <= x.OfficialRarityInfo.star_level))
                                ShowWarningPopup();
                            else
                                ShowConfirmPopup();
                        })
                        .AddTo(this);
                }
            }
        }

        /// <summary>
        /// One-shot hook: InitScrollAsync invokes it after the scroll reload and then sets it to
        /// null, so it runs at most once per assignment.
        /// </summary>
        internal Action OnCharacterReload { get; set; }

        private UILabel PossessionLabel
        {
            get { return this.GetChildComponent<UILabel>(Controls.PossessionValue); }
        }

        /// <summary>
        /// Both buttons start disabled and the selection starts empty until UpdateInfoPanel runs at
        /// the end of InitScrollAsync.
        /// </summary>
        internal void SetInitData(Action<UserCharacterInfo> onClickCharacterIconAction, Action<UserCharacterInfo> onLongPressCharacterIconAction, Action<UserCharacterInfo[]> onClickConfirmPopupSubmitAction)
        {
            this.onClickConfirmPopupSubmitAction = onClickConfirmPopupSubmitAction;
            this.onClickCharacterIconAction = onClickCharacterIconAction;
            this.onLongPressCharacterIconAction = onLongPressCharacterIconAction;
            BtnClearInteractionEnabled = false;
            BtnSubmitInteractionEnabled = false;
            selectUserCharacterInfoList.Clear();
        }

        /// <summary>
        /// Touch stays off while the list and scroll update. Example: tapping A then B gives [A,
        /// B]; tapping A again removes it, leaving [B]. Matching uses IndexOf, so it relies on the
        /// type's equality.
        /// </summary>
        internal void ToggleSelect(UserCharacterInfo userCharacterInfo)
        {
            TouchEnabled = false;
            var index = selectUserCharacterInfoList.IndexOf(userCharacterInfo);
            if (index == -1)
                selectUserCharacterInfoList.Add(userCharacterInfo);
            else
                selectUserCharacterInfoList.RemoveAt(index);

            // Reassigning the shared list and calling UpdateViews redraws which icons are marked
            // selected.
            characterSelectScroll.SelectedUserCharacterInfos = selectUserCharacterInfoList;
            characterSelectScroll.UpdateViews();
            UpdateInfoPanel();
            TouchEnabled = true;
        }

        private void UpdateInfoPanel()
        {
            var selectCount = this.GetChildComponent<UILabel>(Controls.SelectCountLabel);
            // Count and limit are right-aligned to width 2, so 3 selected shows the label followed
            // by " 3/10".
            selectCount.text = string.Format("{0} {1,2}/{2,2}", 
                MonsumLocalization.Get(LocalizationKey.character_select_count),
                selectUserCharacterInfoList.Count,
                10);

            var medalConversionView = this.GetChildComponent<MedalConversionView>(Controls.MedalConversionView);
            medalConversionView.SetMedalCount(selectUserCharacterInfoList.ToArray());

            // Each assignment re-subscribes the button's click handler, which re-arms it after a
            // one-shot click has completed.
            var any = !selectUserCharacterInfoList.IsEmpty();
            BtnClearInteractionEnabled = any;
            BtnSubmitInteractionEnabled = any;
        }

        #region MonsumSceneViewBase

        public override void BeforeDestroy()
        {
            // The scroll view and textures come from this shared cache, which is reset when the
            // scene is destroyed.
            ViewCacheController.Instance.Reset();
        }

        public override void BeforeFadeIn()
        {
            // Touch stays off from here until InitScrollAsync finishes setting up the scroll.
            TouchEnabled = false;
        }

        public override void AfterFadeIn()
        {
            StartCoroutine(InitScrollAsync());
        }

        private IEnumerator InitScrollAsync()
        {
            // キャッシュ処理中の場合はローディングを表示して待機
            if (ViewCacheController.Instance.IsCaching)
                LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;

            // Waits one frame at a time until caching ends; the loading indicator set above is
            // cleared at the end of the coroutine.
            while (ViewCacheController.Instance.IsCaching)
                yield return new WaitForEndOfFrame();

            // The scroll view is taken from the cache rather than created, then re-parented and
            // re-configured for sell mode.
            characterSelectScroll = ViewCacheController.Instance.CharacterScrollView;
            characterSelectScroll.SetInit(this.FindChildGO(Controls.Container), 100, 10);
            characterSelectScroll.OnClickCharacterIconAction = onClickCharacterIconAction;
            characterSelectScroll.OnLongPressCharacterIconAction = onLongPressCharacterIconAction;
            characterSelectScroll.ViewType = CharacterListViewType.Sell;
            // Assigning the list before Reload lets the reloaded icons show any selection that
            // already exists.
            characterSelectScroll.SelectedUserCharacterInfos = selectUserCharacterInfoList;
            characterSelectScroll.Reload(true);
            
            // キャッシュデータ再使用後にキャラクターを追加された為初期ソート
            if (OnCharacterReload != null)
            {
                OnCharacterReload();
                OnCharacterReload = null;
            }

            // Runs after the scroll is ready, so the panel shows the current count and the buttons
            // match it.
            UpdateInfoPanel();
            TouchEnabled = true;
            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
        }

        public override void BeforeFadeOut()
        {
            // The cached scroll view is only deactivated here; the cache itself is reset in
            // BeforeDestroy.
            ViewCacheController.Instance.SetActiveCharacterScrollView(false);
        }

        #endregion

        /// <summary>
        /// No closes the popup and re-arms Submit. Yes closes it and opens the confirmation popup,
        /// so a high-rarity sale needs two confirmations.
        /// </summary>
        private void ShowWarningPopup()
        {
            var popup = PopupManager.Instance;
            var contentsObject = CharacterWarningPopupView.CreateInstance(selectUserCharacterInfoList.ToArray(), CharacterWarningPopupView.PopupType.Sell).gameObject;
            popup.ShowContents(
                LocalizationKey.title_notice,
                new[]
                {
                    new PopupButtonInfo {
                        ButtonBgType = PopupButtonBgType.BtnNegative,
                        TitleKey = LocalizationKey.btn_no,
                        OnClick = 
                            () =>  PopupManager.Instance.Close(() => BtnSubmitInteractionEnabled = true)
                    },
                    new PopupButtonInfo {
                        ButtonBgType = PopupButtonBgType.BtnPositive,
                        TitleKey = LocalizationKey.btn_yes,
                        OnClick = 
                            () =>  PopupManager.Instance.Close(ShowConfirmPopup)
                    }
                },
                null, contents: contentsObject
                );
        }

        /// <summary>
        /// The popup contents get their own array copy of the selection, so later edits to the list
        /// do not change what the popup shows.
        /// </summary>
        private void ShowConfirmPopup()
        {
            var popup = PopupManager.Instance;
            var contentsObject = CharacterSellConfirmView.CreateInstance(selectUserCharacterInfoList.ToArray()).gameObject;
            popup.ShowContents(
                LocalizationKey.title_confirmation,
                new[]
                {
                    new PopupButtonInfo {
                        ButtonBgType = PopupButtonBgType.BtnNegative,
                        TitleKey = LocalizationKey.btn_no,
                        OnClick = 
                            () =>  PopupManager.Instance.Close(() =>
                            {
                                BtnSubmitInteractionEnabled = true;
                            })
                    },
                    new PopupButtonInfo {
                        ButtonBgType = PopupButtonBgType.BtnPositive,
                        TitleKey = LocalizationKey.btn_yes,
                        OnClick = 
                            () =>  PopupManager.Instance.Close(() =>
                            {
                                // Submit is not re-armed on this path; the callback gets a
                                // snapshot array rather than the live list.
                                onClickConfirmPopupSubmitAction(selectUserCharacterInfoList.ToArray());
                            })
                    }
                },
                null, contents: contentsObject
                );
        }

        /// <summary>
        /// Both numbers are right-aligned to width 4. Example: count 45 with a limit of 200 shows
        /// the label followed by "  45/ 200".
        /// </summary>
        public void UpdatePossessionLabel(int count)
        {
            PossessionLabel.text = string.Format("{0} {1,4}/{2,4}",
                MonsumLocalization.Get(LocalizationKey.character_possession),
                count,
                MonsumCache.DynamicData.max_character);
        }
    }
}
