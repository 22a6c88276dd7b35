/*
 * Builds and drives one row of a medal exchange list: an icon for the reward, its name, the medal
 * cost, the remaining limit, an optional end time and a counter with previous and next buttons.
 * CreateInstance loads the row prefab, fills it from a MedalShopSchedule, stores the caller's
 * callbacks and then zeroes the counter, which reports the amount back through
 * onChangeExchangeAmount. The counter value, its minimum and maximum flags, the external
 * next-button lock and the selection flag all feed the same two buttons. Each of those setters
 * recomputes button state from the others and then refreshes the arrow alpha.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.Scene.Common;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.MedalExchange
{
    sealed class MedalExchangeRowView : MonoBehaviour 
    {
        /// <summary>
        /// Resource path of the row prefab: the medal exchange view directory followed by this
        /// class's name.
        /// </summary>
        static readonly string PrefabPath = PrefabDirectoryPath.ViewMedalExchange.StringValue() + typeof(MedalExchangeRowView).Name;
        
        /// <summary>
        /// Child paths inside the prefab, read through StringValue when finding child objects and
        /// components.
        /// </summary>
        enum Controls
        {
            [StringValue("Background")]Background,
            [StringValue("Icon/Character")]IconCharacter,
            [StringValue("Icon/Character/Texture")]IconCharacterTexture,
            [StringValue("Icon/Item")]IconItem,
            [StringValue("Icon/Item/Texture")]IconItemTexture,
            [StringValue("Icon")]BtnIcon,
            [StringValue("New")]IconNew,
            [StringValue("Name")]LabelName,
            [StringValue("Need/MedalIcon")]NeedMedalIcon,
            [StringValue("Need/Amount")]NeedAmount,
            [StringValue("Limit/Amount")]LimitAmount,
            [StringValue("Input/Label")]InputLabel,
            [StringValue("Input/LabelBackground")]InputLabelBackground,
            [StringValue("Input/Prev")]BtnInputPrev,
            [StringValue("Input/Prev/Sprite")]SpriteBtnPrev,
            [StringValue("Input/Next")]BtnInputNext,
            [StringValue("Input/Next/Sprite")]SpriteBtnNext,
            [StringValue("EndTime")]EndTime,
            [StringValue("EndTime/Label")]EndTimeLabel
        }

        int _exchangeAmount;
        /// <summary>
        /// Setting the value refreshes the input label, the min and max flags (and with them both
        /// buttons), plays the button sound only while a tap is being handled, and then notifies
        /// the listener. For example, with OnceMaxExchange 5, setting 5 marks the counter as at its
        /// maximum and disables next.
        /// </summary>
        internal int ExchangeAmount
        {
            get
            {
                return _exchangeAmount;
            }
            private set
            {
                _exchangeAmount = value;
                this.GetChildComponent<UILabel>(Controls.InputLabel).text = value.ToString();

                // With OnceMaxExchange 0, a value of 0 sets both flags, so both buttons end up
                // disabled.
                IsCounterMin = value <= 0;
                IsCounterMax = Model.OnceMaxExchange <= value;

                if (didTap)
                {
                    SoundManager.Instance.PlaySe(SEType.S0002Button);
                }

                // Also runs for ResetInput, so the listener hears about resets as well as taps.
                onChangeExchangeAmount(this, value);
            }
        }

        /// <summary>
        /// Only the medal type that matches target_item_key gets the full cost; the other two
        /// report 0. For example, cost 100 and amount 3 give 300 gold and 0 silver and bronze when
        /// the key is gold.
        /// </summary>
        internal int NeedTotalGoldMedal
        {
            get
            {
                return Model.target_item_key == GameConfig.Cache.medal_gold_item_key ? NeedTotalCost : 0;
            }
        }
        internal int NeedTotalSilverMedal
        {
            get
            {
                return Model.target_item_key == GameConfig.Cache.medal_silver_item_key ? NeedTotalCost : 0;
            }
        }
        internal int NeedTotalBronzeMedal
        {
            get
            {
                return Model.target_item_key == GameConfig.Cache.medal_bronze_item_key ? NeedTotalCost : 0;
            }
        }
        internal int NeedTotalCost
        {
            get
            {
                return Model.cost * ExchangeAmount;
            }
        }
        /// <summary>
        /// When active, next is enabled only if the counter is below its maximum and not locked by
        /// IsBtnNextDisable, and prev only if the counter is above its minimum; when inactive, both
        /// are disabled.
        /// </summary>
        internal bool IsSelectionActive
        {
            get
            {
                return _isSelectionActive;
            }
            set
            {
                _isSelectionActive = value;

                if (value)
                {
                    // 最大値チェック
                    btnNext.InteractionEnabled = !IsCounterMax && !IsBtnNextDisable;

                    // 最小値チェック
                    btnPrev.InteractionEnabled = !IsCounterMin;
                }
                else
                {
                    btnNext.InteractionEnabled = false;
                    btnPrev.InteractionEnabled = false;
                }

                SetArrowAlpha(btnNext);
                SetArrowAlpha(btnPrev);
            }
        }

        bool _isBtnNextDisable;
        /// <summary>
        /// External lock on the next button; clearing it re-enables next only if the counter is not
        /// at its maximum and the row is selectable.
        /// </summary>
        internal bool IsBtnNextDisable
        {
            get
            {
                return _isBtnNextDisable;
            }
            set
            {
                _isBtnNextDisable = value;

                if (value)
                {
                    btnNext.InteractionEnabled = false;
                }
                else
                {
                    btnNext.InteractionEnabled = !IsCounterMax && IsSelectionActive;
                }

                SetArrowAlpha(btnNext);
            }
        }

        MedalShopSchedule _model;
        /// <summary>
        /// Assigning a schedule fills the reward icon, the cost icon and the labels; it reads
        /// isEvent, so CreateInstance sets isEvent first.
        /// </summary>
        internal MedalShopSchedule Model
        {
            get
            {
                return _model;
            }
            private set
            {
                _model = value;
                GiftshipInfo = value.giftship_info;
                NeedItemInfo = value.NeedMedal;

                this.GetChildComponent<UILabel>(Controls.NeedAmount).text = value.MedalAmountWithUnit;

                // Limited rows show the remaining count; all other rows show the localized
                // unlimited text.
                if (value.IsCountLimited) 
                {
                    this.GetChildComponent<UILabel>(Controls.LimitAmount).text = value.RemainingMaxExchangeWithUnit;
                }
                else
                {
                    this.GetChildComponent<UILabel>(Controls.LimitAmount).text = MonsumLocalization.Get(LocalizationKey.unlimited);
                }

                // When ShowEndTime is false the end time object is not touched here and keeps its
                // prefab state.
                if (value.ShowEndTime)
                {
                    EndTime = value.end_time_value;
                }
            }
        }
        internal bool IsActive
        {
            get
            {
                return gameObject.activeSelf;
            }
            set
            {
                gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// A row counts as selected once its amount is above zero.
        /// </summary>
        internal bool IsSelected
        {
            get
            {
                return !IsCounterMin;
            }
        }

        bool _isNew;
        internal bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
                this.FindChildGO(Controls.IconNew).SetActive(value);
            }
        }

        string EndTime
        {
            set
            {
                var endTime = this.FindChildGO(Controls.EndTime);
                // Event rows always hide the end time, even when the schedule asks to show it.
                if (isEvent)
                {
                    endTime.SetActive(false);
                }
                else
                {
                    this.GetChildComponent<UILabel>(Controls.EndTimeLabel).text = value;
                    endTime.SetActive(true);
                }
            }
        }

        GiftshipInfo _giftshipInfo;
        GiftshipInfo GiftshipInfo
        {
            get
            {
                return _giftshipInfo;
            }
            set
            {
                _giftshipInfo = value;

                var characterIconGO = this.FindChildGO(Controls.IconCharacter);
                var itemIconGO = this.FindChildGO(Controls.IconItem);

                // Both icons start hidden, so a gift type other than card or item leaves the row
                // with no icon but still sets the name.
                characterIconGO.SetActive(false);
                itemIconGO.SetActive(false);

                switch (value.GiftObjectType)
                {
                    case GiftObjectType.acard:
                        characterIconGO.SetActive(true);

                        var roleFrame = this.GetChildComponent<UISprite>(Controls.IconCharacter);
                        var chara = (CharacterInfo)value.Content;
                        roleFrame.spriteName = chara.RoleFrameSpriteName;
                        // The texture arrives later, and Unity's overloaded null check skips the
                        // assignment if the row has been destroyed by then.
                        value.LoadTexture(texture =>
                        {
                            if (this != null)
                            {
                                this.GetChildComponent<UITexture>(Controls.IconCharacterTexture).mainTexture = texture;
                            }
                        });
                        break;
                    case GiftObjectType.item:
                        itemIconGO.SetActive(true);

                        value.LoadTexture(texture =>
                        {
                            if (this != null)
                            {
                                this.GetChildComponent<UITexture>(Controls.IconItemTexture).mainTexture = texture;
                            }
                        });
                        break;
                }

                this.GetChildComponent<UILabel>(Controls.LabelName).text = value.NameWithAmount;
            }
        }

        ItemInfo _needItemInfo;
        internal ItemInfo NeedItemInfo
        {
            get
            {
                return _needItemInfo;
            }
            private set
            {
                _needItemInfo = value;
                var uiTexture = this.GetChildComponent<UITexture>(Controls.NeedMedalIcon);
                // Event rows hide the cost icon; the three medal keys use cached textures, and any
                // other item loads its texture asynchronously.
                if (isEvent)
                {
                    uiTexture.gameObject.SetActive(false);
                }
                else if (value.key == GameConfig.Cache.medal_gold_item_key)
                {
                    uiTexture.mainTexture = ViewCacheController.Instance.GoldMedalTexture;
                }
                else if (value.key == GameConfig.Cache.medal_silver_item_key)
                {
                    uiTexture.mainTexture = ViewCacheController.Instance.SilverMedalTexture;
                }
                else if (value.key == GameConfig.Cache.medal_bronze_item_key)
                {
                    uiTexture.mainTexture = ViewCacheController.Instance.BronzeMedalTexture;
                }
                else
                {
                    value.LoadTextureAsync(texture =>
                    {
                        // Guards against the texture object being destroyed before the load
                        // finishes.
                        if (uiTexture != null)
                        {
                            uiTexture.mainTexture = texture;
                        }
                    });
                }
            }
        }

        bool _isCounterMin;
        bool IsCounterMin
        {
            get
            {
                return _isCounterMin;
            }
            // Setting this can only disable prev or restore it to the selection state; the alpha
            // follows either way.
            set
            {
                _isCounterMin = value;
                // 最小値の場合、ボタンを無効化する
                if (value)
                {
                    btnPrev.InteractionEnabled = false;
                }
                else
                {
                    btnPrev.InteractionEnabled = IsSelectionActive;
                }

                SetArrowAlpha(btnPrev);
            }
        }

        bool _isCounterMax;
        bool IsCounterMax
        {
            get
            {
                return _isCounterMax;
            }
            // Next is re-enabled only when the external lock is clear and the row is selectable.
            set
            {
                _isCounterMax = value;
                // 最大値の場合、ボタンを無効化する
                if (value)
                {
                    btnNext.InteractionEnabled = false;
                }
                else
                {
                    btnNext.InteractionEnabled = !IsBtnNextDisable && IsSelectionActive;
                }

                SetArrowAlpha(btnNext);
            }
        }

        /// <summary>
        /// The same colour tints both the row background and the counter label background.
        /// </summary>
        Color BackgroundColor
        {
            set
            {
                this.GetChildComponent<UISprite>(Controls.Background).color = value;
                this.GetChildComponent<UISprite>(Controls.InputLabelBackground).color = value;
            }
        }
        Color ArrowColor
        {
            set
            {
                this.GetChildComponent<UISprite>(Controls.SpriteBtnPrev).color = value;
                this.GetChildComponent<UISprite>(Controls.SpriteBtnNext).color = value;
            }
        }

        /// <summary>
        /// Order matters here: the buttons and isEvent are set before Model and ResetInput use
        /// them, and onChangeExchangeAmount is set before ResetInput invokes it. The returned row
        /// starts at amount 0 with its handlers wired.
        /// </summary>
        internal static MedalExchangeRowView CreateInstance(GameObject parent, MedalShopSchedule medalShopSchedule,
            Action<CharacterInfo> onClickCharacterIcon, Action<ItemInfo> onClickItemIcon, Action<MedalExchangeRowView, int> onChangeExchangeAmount,
            Color backgroundColor, Color arrowColor)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var instance = NGUITools.AddChild(parent, prefab);
            instance.name = typeof(MedalExchangeRowView).Name;

            var component = instance.GetComponent<MedalExchangeRowView>();
            component.btnNext = instance.GetChildComponent<MonsumButton>(Controls.BtnInputNext);
            component.btnPrev = instance.GetChildComponent<MonsumButton>(Controls.BtnInputPrev);
            component.isEvent = medalShopSchedule.MedalShopTabType == MedalShopTabType.sp_event;
            component.BackgroundColor = backgroundColor;
            component.ArrowColor = arrowColor;
            component.Model = medalShopSchedule;
            component.onClickCharacterIcon = onClickCharacterIcon;
            component.onClickItemIcon = onClickItemIcon;
            component.onChangeExchangeAmount = onChangeExchangeAmount;

            // Zeroing the counter also sets both min and max flags, so button state and alpha are
            // correct before the first tap.
            component.ResetInput();
            component.InitButton();
            return component;
        }

        internal void ResetInput()
        {
            ExchangeAmount = 0;
        }

        /// <summary>
        /// Each time the row is enabled it rewires its handlers; OnDisable clears the guard so this
        /// can run again.
        /// </summary>
        void OnEnable()
        {
            InitButton();
        }

        void OnDisable()
        {
            isInitButton = false;
        }

        bool isInitButton;
        bool isEvent;

        /// <summary>
        /// The flag keeps subscriptions from being added twice while the row stays enabled. The
        /// prev and next streams stop on disable, which is why the guard is reset there.
        /// </summary>
        void InitButton()
        {
            if (isInitButton)
            {
                return;
            }
            isInitButton = true;
            this.GetChildComponent<UIWidget>(Controls.BtnIcon)
                .OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(x =>
                {
                    // Forwards the reward content to the matching caller callback; other gift
                    // types do nothing.
                    switch (GiftshipInfo.GiftObjectType)
                    {
                        case GiftObjectType.acard:
                            onClickCharacterIcon((CharacterInfo)GiftshipInfo.Content);
                            break;
                        case GiftObjectType.item:
                            onClickItemIcon((ItemInfo)GiftshipInfo.Content);
                            break;
                    }
                   
                })
                .AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnInputPrev).OnContinuedLongPressAsObservable(30, 5)
                .FirstOrDefault()
                .RepeatUntilDisable(this)
                .TakeUntilDisable(this)
                .Subscribe(x =>
                {
                    // Taps are ignored while the row is not selectable or already at zero, and the
                    // result is clamped so it never goes below 0.
                    if (IsSelectionActive && ! IsCounterMin)
                    {
                        // didTap brackets the assignment so that only user input plays the sound,
                        // not resets.
                        didTap = true;
                        ExchangeAmount = Math.Max(ExchangeAmount.Prev(), 0);
                        didTap = false;
                    }
                }).AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnInputNext).OnContinuedLongPressAsObservable(30, 5)
                .FirstOrDefault()
                .RepeatUntilDisable(this)
                .TakeUntilDisable(this)
                .Subscribe(x =>
                {
                    // Taps are ignored when the row is not selectable, next is locked, or the
                    // counter is at its maximum; the result is capped at OnceMaxExchange.
                    if (IsSelectionActive && !IsBtnNextDisable && !IsCounterMax)
                    {
                        didTap = true;
                        ExchangeAmount = Math.Min(ExchangeAmount.Next(), Model.OnceMaxExchange);
                        didTap = false;
                    }
                }).AddTo(this);
        }

        /// <summary>
        /// Enabled buttons show a fully opaque arrow and disabled ones a half-transparent arrow, so
        /// every state change must call this afterwards.
        /// </summary>
        void SetArrowAlpha(MonsumButton btn)
        {
            if (btn.InteractionEnabled)
            {
                btn.GetComponentInChildren<UISprite>().alpha = 1;
            }
            else
            {
                btn.GetComponentInChildren<UISprite>().alpha = 0.5f;
            }
        }

        /// <summary>
        /// Callbacks supplied by CreateInstance; onChangeExchangeAmount gets this row and its new
        /// amount.
        /// </summary>
        Action<CharacterInfo> onClickCharacterIcon;
        Action<ItemInfo> onClickItemIcon;
        Action<MedalExchangeRowView, int> onChangeExchangeAmount;

        /// <summary>
        /// Assigned in CreateInstance before any setter that touches button state runs.
        /// </summary>
        MonsumButton btnNext;
        MonsumButton btnPrev;
        /// <summary>
        /// True only for the duration of a tap handler's assignment to ExchangeAmount.
        /// </summary>
        bool didTap;
        bool _isSelectionActive;
    }
}
