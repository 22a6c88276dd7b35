/*
 * Shows one deck for stage preparation: leader, two sub slots and a support slot, each filled with
 * a character icon. CreateInstance adds the prefab under a parent and stores the character list
 * and support. It then assigns DeckInfo, whose setter draws the icons. OnEnable wires clicks and
 * long presses to callback properties the owner sets after creation.
 */
using App.Api.DomainModel;
using App.Define.Resource;
using App.Localize;
using App.View.Character.Common;
using App.View.Common;
using System;
using System.Linq;
using UnityEngine;
using UniRx;

namespace App.View.StagePreparation
{
	internal sealed class StagePreparationDeckView : MonoBehaviour
    {
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewStagePreparation.StringValue() + typeof(StagePreparationDeckView).Name;

        private DeckInfo _deckInfo;
        private UserCharacterInfo[] userCharacterInfos;
        private SupportCharacterInfo supportCharacter;

        /// <summary>
        /// Assigning a deck redraws all icons at once through ShowDeck.
        /// </summary>
        internal DeckInfo DeckInfo
        {
            get { return _deckInfo; }
            set
            {
                _deckInfo = value;
                ShowDeck();
            }
        }

        internal int DeckNumber
        {
            set
            {
                // The localized deck word with the number appended directly, e.g. deck text
                // followed by 2.
                this.GetChildComponent<UILabel>(Controls.LabelDeckName).text = MonsumLocalization.Get(LocalizationKey.deck) + value;
            }
        }

        /// <summary>
        /// Skips slots holding -1 and adds the support's hit points when present. For example, ids
        /// [3, -1, 7] with 100 and 80 hit points plus a 50-point support gives 230. Each id other
        /// than -1 must exist in userCharacterInfos, since First throws when no match is found.
        /// </summary>
        internal int TotalHitPoint
        {
            get
            {
                return DeckInfo.user_character_info_ids.Where(y => y != -1)
                    .Sum(y => userCharacterInfos.First(z => z.id == y).hit_point)
                    + (supportCharacter != null ? supportCharacter.hit_point : 0);
            }
        }

        /// <summary>
        /// True grays both labels, shows the disabled title, and makes both the support icon and
        /// the select button non-interactive; false restores white text and the select title.
        /// </summary>
        internal bool IsSupportCharacterDisabled
        {
            set
            {
                var labelSupport = this.GetChildComponent<UILabel>(Controls.LabelSupport);
                var labelBtnSelect = this.GetChildComponent<UILabel>(Controls.LabelBtnSelect);
                var btnSupport = this.GetChildComponent<MonsumButton>(Controls.Support);
                var btnSelect = this.GetChildComponent<MonsumButton>(Controls.BtnSelect);

                if (value)
                {
                    labelSupport.color = Color.gray;
                    labelBtnSelect.color = Color.gray;
                    labelBtnSelect.text = MonsumLocalization.Get(LocalizationKey.support_user_disable_title);
                }
                else
                {
                    labelSupport.color = Color.white;
                    labelBtnSelect.color = Color.white;
                    labelBtnSelect.text = MonsumLocalization.Get(LocalizationKey.support_user_select_title);
                }

                btnSupport.InteractionEnabled = !value;
                btnSelect.InteractionEnabled = !value;
                btnSelect.SetGrayOut(value);
            }
        }

        internal Action OnPartyCharacterIconClick { get; set; }
        internal Action<UserCharacterInfo> OnPartyCharacterIconLongPress { get; set; }
        internal Action OnSupportCharacterIconClick { get; set; }
        internal Action OnSelectSupportClick { get; set; }

        /// <summary>
        /// Callbacks can be assigned after this returns, because the handlers read the callback
        /// properties only when an event fires.
        /// </summary>
        internal static StagePreparationDeckView CreateInstance(GameObject parent, DeckInfo deckInfo, UserCharacterInfo[] userCharacterInfos, SupportCharacterInfo supportCharacter)
        {
            var asset = Resources.Load<GameObject>(PrefabPath);
            var instance = NGUITools.AddChild(parent, asset);
            var view = instance.GetComponent<StagePreparationDeckView>();
            view.SetData(deckInfo, userCharacterInfos, supportCharacter);

            return view;
        }

        /// <summary>
        /// The character list and support must be stored before DeckInfo, whose setter calls
        /// ShowDeck, which returns early while the list is null.
        /// </summary>
        private void SetData(DeckInfo deckInfo, UserCharacterInfo[] userCharacterInfos, SupportCharacterInfo supportCharacter)
        {
            this.userCharacterInfos = userCharacterInfos;
            this.supportCharacter = supportCharacter;
            DeckInfo = deckInfo;
        }

        private void ShowDeck()
        {
            if (DeckInfo == null || userCharacterInfos == null) return;
            // Index 0 fills the leader slot, 1 fills Sub1, and every later index fills Sub2.
            DeckInfo.user_character_info_ids.ForEachWithIndex((x, i) =>
            {
                GameObject iconContainer;
                if (i == 0)
                {
                    iconContainer = this.FindChildGO(Controls.Leader);
                }
                else if (i == 1)
                {
                    iconContainer = this.FindChildGO(Controls.Sub1);
                }
                else
                {
                    iconContainer = this.FindChildGO(Controls.Sub2);
                }

                var view = iconContainer.GetChildComponent<CharacterIconView>(typeof(CharacterIconView).Name);
                // An existing icon is reused; a new one is scaled to the container's width. For
                // example, a 120-wide container and a 160-wide icon give a scale of 0.75.
                if (view == null)
                {
                    view = CharacterIconView.CreateInstance(iconContainer, false);
                    float scale = (float)iconContainer.GetComponent<UIWidget>().width / view.GetComponent<UIWidget>().width;
                    view.transform.localScale = new Vector3(scale, scale, 1);
                }

                // A -1 or unknown id yields null, leaving that slot without a character.
                view.UserCharacterInfo = userCharacterInfos.FirstOrDefault(y => y.id == x);
            });

            var supportContainer = this.FindChildGO(Controls.Support);
            var supportView = supportContainer.GetChildComponent<CharacterIconView>(typeof(CharacterIconView).Name);
            if (supportView == null)
            {
                supportView = CharacterIconView.CreateInstance(supportContainer, false);
                float scale = (float)supportContainer.GetComponent<UIWidget>().width / supportView.GetComponent<UIWidget>().width;
                supportView.transform.localScale = new Vector3(scale, scale, 1);
            }
            supportView.SupportCharacterInfo = supportCharacter;
        }

        /// <summary>
        /// This runs on every enable, so the party icon subscriptions end through TakeUntilDisable
        /// and are rebuilt on the next enable.
        /// </summary>
        private void OnEnable()
        {
            InitIconObservable(this.FindChildGO(Controls.Leader));
            InitIconObservable(this.FindChildGO(Controls.Sub1));
            InitIconObservable(this.FindChildGO(Controls.Sub2));

            this.GetChildComponent<UIButton>(Controls.Support)
                .OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ => OnSupportCharacterIconClick())
                .AddTo(this);

            this.GetChildComponent<UIButton>(Controls.BtnSelect)
                .OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ => OnSelectSupportClick())
                .AddTo(this);
        }

        /// <summary>
        /// The container itself is the button; clicks are forwarded only when a callback is set.
        /// </summary>
        private void InitIconObservable(GameObject iconContainer)
        {
            var iconSummary = iconContainer.GetComponent<UIButton>();

            iconSummary.OnClickAsObservable(0.05)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    if (OnPartyCharacterIconClick != null) OnPartyCharacterIconClick();
                })
                .AddTo(this);

            iconSummary.OnLongPressAsObservable(0.7)
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    // The icon is looked up at press time, so the long press sees the character
                    // currently shown and is ignored for empty slots.
                    var userCharacterInfo = iconContainer.GetChildComponent<CharacterIconView>(typeof(CharacterIconView).Name).UserCharacterInfo;
                    if (userCharacterInfo != null && OnPartyCharacterIconLongPress != null) OnPartyCharacterIconLongPress(userCharacterInfo);
                })
                .AddTo(this);
        }

        private enum Controls
        {
            [StringValue("Panel/Container/DeckName/Label")] LabelDeckName,
            [StringValue("Panel/Container/Leader")] Leader,
            [StringValue("Panel/Container/Sub1")] Sub1,
            [StringValue("Panel/Container/Sub2")] Sub2,
            [StringValue("Panel/Container/Label")] LabelSupport,
            [StringValue("Panel/Container/Support")] Support,
            [StringValue("Panel/Container/BtnSelect")] BtnSelect,
            [StringValue("Panel/Container/BtnSelect/Label")] LabelBtnSelect
        }
    }
}
