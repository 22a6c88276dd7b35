/*
 * Runs the synthesis confirm screen: it shows the base character, up to five material icons, the
 * level the base would reach with the materials' experience, and a submit button that is enabled
 * only when materials are set. OnPreload creates baseView, and SetInitData then stores the base
 * character and the callbacks and clears the materials. Each assignment to
 * MaterialUserCharacterInfos rebuilds the labels, the gauge, the icons and the submit state.
 * AfterFadeIn subscribes the add-material controls once per fade cycle and resubscribes submit,
 * which asks for confirmation in a popup before the submit callback runs if any material has a
 * star level of 3 or higher.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using App;
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Localize;
using App.Manager;
using App.View.Character.Common;
using App.View.Common;
using App.View.Window;

namespace App.View.Character.Synthesis
{
    /// <summary>
    /// 合成確認画面
    /// </summary>
    sealed class SynthesisConfirmSceneView : MonsumSceneViewBase
    {
        /// <summary>
        /// 素材アイコン表示の深度
        /// </summary>
        const int MaterialIconDepth = 10;

        /// <summary>
        /// 素材アイコンのデフォルトスケール
        /// </summary>
        static readonly Vector3 DefaultMaterialIconScale = new Vector3(0.8f, 0.8f);

        /// <summary>
        /// 長押し判定時間(秒)
        /// </summary>
        const double LongPressSeconds = 0.7;

        /// <summary>
        /// 子要素
        /// </summary>
        enum Controls
        {
            /// <summary>
            /// Each StringValue holds the child path that GetChildComponent and FindChildGO look up
            /// for that enum member.
            /// </summary>
            [StringValue("Container/BaseCharacterContainer")]
            BaseCharacterContainer,

            [StringValue("Container/Material")]
            Material,

            [StringValue("Container/Material/PlusLevel/LevelValueFrom")]
            ObtainLevelValueFrom,

            [StringValue("Container/Material/PlusLevel/LevelValueTo")]
            ObtainLevelValueTo,

            [StringValue("Container/Material/Container/Grid")]
            MaterialGrid,

            [StringValue("Container/Material/BtnMaterialArea")]
            BtnMaterialArea,

            [StringValue("Container/BtnAddMaterial")]
            BtnAddMaterial,

            [StringValue("Container/BtnSubmit")]
            BtnSubmit,

            [StringValue("Container/LabelMaxLevelNotice")]
            LabelLevelMaxNotice,

            [StringValue("Container/ExpLeverageEventInfo")]
            ExpLeverageEventInfo,
        }


        /// <summary>
        /// 対象キャラクター選択画面共通
        /// </summary>
        SynthesisBaseCharacterView baseView;

        /// <summary>
        /// 合成実行ボタンの処理
        /// </summary>
        IDisposable btnSubmitIDisposable;

        /// <summary>
        /// ボタン押下有効かどうか
        /// </summary>
        bool isInitButton;

        /// <summary>
        /// ヘッダータイトル
        /// </summary>
        public override string HeaderTitle
        {
            get
            {
                return MonsumLocalization.Get(LocalizationKey.synthesis_title);
            }
        }


        /// <summary>
        /// 合成対象
        /// </summary>
        UserCharacterInfo BaseUserCharacterInfo {get; set;}

        /// <summary>
        /// 素材となるキャラクター一覧
        /// </summary>
        UserCharacterInfo[] _materialUserCharacterInfos = new UserCharacterInfo[0];

        /// <summary>
        /// 素材となるキャラクター一覧(設定時に表示を更新)
        /// </summary>
        public UserCharacterInfo[] MaterialUserCharacterInfos
        {
            // Only this class reads the list; outside code can only replace it through the setter.
            private get
            {
                return _materialUserCharacterInfos;
            }
            set
            {
                _materialUserCharacterInfos = value;
                // Adds up the experience each material gives; an empty selection gives 0.
                var obtainExpSum = value.Sum(x => x.obtain_exp);
                var grid = GetChildComponent<UIGrid>(Controls.MaterialGrid);
                // A base already at max level gains nothing, so the sum is forced to 0 and the
                // gauge effect is skipped; the target level then equals the current level.
                if (BaseUserCharacterInfo.IsMaxLevel)
                {
                    obtainExpSum = 0;
                }
                else
                {
                    // 経験値ゲージの演出処理
                    baseView.SetObtainGaugeValue(BaseUserCharacterInfo, obtainExpSum);
                }

                // Target level comes from the base's current exp plus the material total, so the
                // preview matches what the gauge shows.
                var levelTo = CharacterLevelInfo.ExpToLevel(BaseUserCharacterInfo.exp + obtainExpSum);
                GetChildComponent<UILabel>(Controls.ObtainLevelValueFrom).text = string.Format("{0}", BaseUserCharacterInfo.IsMaxLevel ? "MAX" : BaseUserCharacterInfo.level.ToString());
                // The [00ff00]…[-] markup colours the target green, and any level at or above
                // MaxLevel is shown as MAX.
                GetChildComponent<UILabel>(Controls.ObtainLevelValueTo).text = string.Format("→  [00ff00]{0}[-]", levelTo < BaseUserCharacterInfo.MaxLevel ? levelTo.ToString() : "MAX");

                // レベル上限キャラクターの場合は、上限説明文を表示
                FindChildGO(Controls.LabelLevelMaxNotice).SetActive(BaseUserCharacterInfo.IsMaxLevel);

                // 実行ボタンのグレーアウト制御
                var btnSubmit = GetChildComponent<MonsumButton>(Controls.BtnSubmit);
                // With no materials the button is disabled and greyed; only the setter
                // BtnSubmitInteractionEnabled attaches a click handler.
                btnSubmit.InteractionEnabled = !value.IsEmpty();
                btnSubmit.SetGrayOut(value.IsEmpty());

                //今回の使う素材を表示
                NGUITools.DestroyChildren(grid.transform);
                // Always builds five slots; ElementAtOrDefault gives null past the end, so with
                // two materials slots 0 and 1 show characters and slots 2 to 4 stay empty;
                // materials beyond five are not shown.
                5.Times((i) =>
                {
                    var userCharacterInfo = value.ElementAtOrDefault(i);
                    var iconView = CharacterIconView.CreateInstance(grid.gameObject, false);
                    iconView.transform.localScale = DefaultMaterialIconScale;
                    iconView.UserCharacterInfo = userCharacterInfo;

                    // Empty slots get no effect and no tap or long-press handlers.
                    if (userCharacterInfo != null)
                    {
                        Action<CharacterListIconSpriteEffectTypes> createSpriteEffect = (effectType) =>
                        {
                            var spriteEffect = CharacterListIconSpriteEffectView.CreateInstance(iconView.gameObject);
                            spriteEffect.EffectType = effectType;
                        };
                        // A certain potential-up wins; the uncertain check runs only when the
                        // certain one fails, so an icon gets at most one effect.
                        if (BaseUserCharacterInfo.IsPotentialUpCertain(userCharacterInfo))
                        {
                            createSpriteEffect(CharacterListIconSpriteEffectTypes.PotentialReleasingFixed);
                        }
                        else if (BaseUserCharacterInfo.IsPotentialUpUncertain(userCharacterInfo))
                        {
                            createSpriteEffect(CharacterListIconSpriteEffectTypes.PotentialReleasingTarget);
                        }

                        // アイコンクリック処理
                        InitMaterialIconViewEvent(iconView);
                    }
                });
                // Lays out the icons just created, since the old children were destroyed first.
                grid.Reposition();
            }
        }

        /// <summary>
        /// 合成するキャラ選択
        /// </summary>
        System.Action<UserCharacterInfo> OnClickMaterialCharacterIcon {
            get {
                // The tapped character is ignored; any material tap reopens selection with the
                // whole current list.
                return (_) =>
                {
                    this.OnClickBtnAddMaterialAction(this.MaterialUserCharacterInfos);
                };
            }
        }

        /// <summary>
        /// 長押し時の処理
        /// </summary>
        Action<UserCharacterInfo> OnLongPressCharacterIconAction { get; set; }

        /// <summary>
        /// 素材を追加するボタン
        /// </summary>
        Action<UserCharacterInfo[]> OnClickBtnAddMaterialAction { get; set; }

        /// <summary>
        /// 実行処理
        /// </summary>
        Action<UserCharacterInfo, UserCharacterInfo[]> OnClickSubmitAction { get; set; }


        /// <summary>
        /// 初期化処理
        /// </summary>
        public void SetInitData(
            UserCharacterInfo userCharacterInfo,
            Action<UserCharacterInfo> onClickBaseCharacterIconAction,
            Action<UserCharacterInfo> onLongPressCharacterIconAction,
            Action<UserCharacterInfo[]> onClickBtnAddMaterialAction,
            Action<UserCharacterInfo, UserCharacterInfo[]> onClickSubmitAction)
        {
            // The base must be stored before materials are assigned below, because the setter
            // reads BaseUserCharacterInfo; baseView must already exist from OnPreload.
            this.BaseUserCharacterInfo = userCharacterInfo;
            this.OnLongPressCharacterIconAction = onLongPressCharacterIconAction;
            this.OnClickBtnAddMaterialAction = onClickBtnAddMaterialAction;
            this.OnClickSubmitAction = onClickSubmitAction;

            this.baseView.Init(userCharacterInfo, onClickBaseCharacterIconAction, onLongPressCharacterIconAction);
            this.MaterialUserCharacterInfos = new UserCharacterInfo[0];
            var btnSubmit = GetChildComponent<MonsumButton>(Controls.BtnSubmit);
            btnSubmit.InteractionEnabled = false;
            btnSubmit.SetGrayOut(true);
        }

        /// <summary>
        /// 素材追加ボタンの初期化処理
        /// </summary>
        void InitButton()
        {
            // Without an add callback nothing is subscribed and isInitButton stays false, so
            // AfterFadeIn tries again on the next fade-in.
            if (this.OnClickBtnAddMaterialAction != null)
            {
                // The add button and the material area both open the same selection with the
                // current materials.
                GetChildComponent<UIButton>(Controls.BtnAddMaterial)
                   .OnClickAsObservableWithJustOnceCommonChain(this)
                   .Subscribe(x =>
                   {
                       SoundManager.Instance.PlaySe(SEType.S0002Button);
                       this.OnClickBtnAddMaterialAction(this.MaterialUserCharacterInfos);
                   })
                   .AddTo(this);
                GetChildComponent<UIWidget>(Controls.BtnMaterialArea)
                   .OnClickAsObservableWithJustOnceCommonChain(this)
                   .Subscribe(x =>
                   {
                       SoundManager.Instance.PlaySe(SEType.S0002Button);
                       this.OnClickBtnAddMaterialAction(this.MaterialUserCharacterInfos);
                   })
                   .AddTo(this);
                // Stops repeated fade-ins from stacking handlers; AfterFadeOut clears it so the
                // next cycle subscribes again.
                isInitButton = true;
            }
        }

        /// <summary>
        /// 素材アイコンがタップ時の処理
        /// </summary>
        private void InitMaterialIconViewEvent(CharacterIconView iconView)
        {
            UIWidget widget = iconView.GetComponent<UIWidget>();
            // Puts the icon at a fixed depth and fits a 2D collider to the widget so the icon can
            // receive taps and long presses.
            widget.depth = SynthesisConfirmSceneView.MaterialIconDepth;
            widget.GetOrAddComponent<BoxCollider2D>();
            widget.ResizeCollider();

            //キャラクタアイコンがタップ時の処理
            widget.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(1.0))
                .TakeUntilDisable(this)
                .Subscribe(_ =>
            {
                this.OnClickMaterialCharacterIcon(iconView.UserCharacterInfo);
            })
                .AddTo(this);

            //キャラクタアイコンを長押し時の処理
            widget.OnLongPressAsObservable(LongPressSeconds).Repeat().TakeUntilDisable(this).Subscribe(_ =>
            {
                this.OnLongPressCharacterIconAction(iconView.UserCharacterInfo);
            })
                .AddTo(this);
        }

        /// <summary>
        /// 事前ロード処理
        /// </summary>
        public override void OnPreload()
        {
            // Must run before SetInitData, which calls baseView.Init.
            baseView = SynthesisBaseCharacterView.CreateInstance(FindChildGO(Controls.BaseCharacterContainer));
        }

        /// <summary>
        /// 有効状態が変わった時の処理
        /// </summary>
        public override void OnEnableChanged(bool enable)
        {
            // On disable nothing is needed, since the icon subscriptions end through
            // TakeUntilDisable.
            if (!enable)
            {
                return;
            }

            //有効に戻った時に素材アイコンのイベントを再登録
            FindChildGO(Controls.MaterialGrid).GetComponentsInChildren<CharacterIconView>()
                .Where(x => x.UserCharacterInfo != null)
                .ForEach(InitMaterialIconViewEvent);
        }

        /// <summary>
        /// フェードイン開始前の処理
        /// </summary>
        public override void BeforeFadeIn ()
        {
            ExpLeverageEventInfoView.Show(FindChildGO(Controls.ExpLeverageEventInfo), true, true);
        }

        /// <summary>
        /// フェードイン完了時の処理
        /// </summary>
        public override void AfterFadeIn()
        {
            // 初回はこのタイミングでボタン制御する
            if (!isInitButton) InitButton();
            // Rebuilds the submit subscription from the current selection each time the screen
            // fades in.
            this.BtnSubmitInteractionEnabled = !this.MaterialUserCharacterInfos.IsEmpty();
        }

        /// <summary>
        /// フェードアウト完了時の処理
        /// </summary>
        public override void AfterFadeOut()
        {
            // Lets the next AfterFadeIn subscribe the add-material controls again.
            isInitButton = false;
        }

        /// <summary>
        /// 実行ボタンのイベント登録
        /// </summary>
        bool BtnSubmitInteractionEnabled
        {
            set
            {
                var btnSubmit = GetChildComponent<MonsumButton>(Controls.BtnSubmit);
                
                // Removes the previous submit handler so repeated sets never leave two handlers on
                // the button.
                if (btnSubmitIDisposable != null)
                {
                    btnSubmitIDisposable.Dispose();
                }

                btnSubmit.InteractionEnabled = value;
                btnSubmit.SetGrayOut(!value);
                // When false, no handler remains, so the button stays inert until set to true.
                if (value)
                {
                    // Materials with stars 2 and 4 open the warning popup, because one is at least
                    // 3; materials all at star 2 submit at once.
                    btnSubmitIDisposable = GetChildComponent<UIButton>(Controls.BtnSubmit)
                        .OnClickAsObservableWithJustOnceCommonChain(this)
                        .Subscribe(_ =>
                        {
                            //高レアリティの素材がいるかどうか
                            if (MaterialUserCharacterInfos.Any(x => 3 <= x.OfficialRarityInfo.star_level))
                            {
                                ShowWarningPopup();
                            }
                            else
                            {
                                this.OnClickSubmitAction(this.BaseUserCharacterInfo, this.MaterialUserCharacterInfos);
                            }
                        })
                        .AddTo(this);
                }
            }
        }

        /// <summary>
        /// 警告ポップアップ表示
        /// </summary>
        void ShowWarningPopup()
        {
            // The popup body lists the current materials, and it is passed as the final argument
            // to ShowContents.
            var popupContent = CharacterWarningPopupView
                .CreateInstance(MaterialUserCharacterInfos, CharacterWarningPopupView.PopupType.SynthesisConfirm)
                .gameObject;
            PopupManager.Instance.ShowContents(LocalizationKey.confirm_episode_unlock,
                                               new PopupButtonInfo[]
                                               {
                                                    new PopupButtonInfo()
                                                    {
                                                        ButtonBgType = PopupButtonBgType.BtnNegative,
                                                        TitleKey = LocalizationKey.btn_no,
                                                        OnClick = () =>
                                                        {
                                                            // "No" closes the popup and then sets the submit
                                                            // button enabled again, which disposes the old
                                                            // handler and subscribes a new one.
                                                            PopupManager.Instance.Close(()=>this.BtnSubmitInteractionEnabled = true);
                                                        },
                                                    },
                                                    new PopupButtonInfo()
                                                    {
                                                        ButtonBgType = PopupButtonBgType.BtnPositive,
                                                        TitleKey = LocalizationKey.btn_yes,
                                                        OnClick = () =>
                                                        {
                                                            // "Yes" submits only after the popup has closed,
                                                            // using the base and materials current at that
                                                            // moment.
                                                            PopupManager.Instance.Close(()=>this.OnClickSubmitAction(this.BaseUserCharacterInfo, this.MaterialUserCharacterInfos));
                                                        },
                                                    }
                                               },
                                               null,          // 三択目ボタン
                                               false,         // どこかタップで閉じる
                                               true,          // フレーム表示
                                               popupContent); // 中身
        }
    }
}
