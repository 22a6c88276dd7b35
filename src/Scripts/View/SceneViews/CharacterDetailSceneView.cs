/*
 * Builds a character detail screen from one of four sources: an owned character, a support
 * character, a job-change preview or a gacha medal. SetInit turns the chosen source into one
 * displayed stats record in DataUserCharacterInfo. It then hands that record to the character and
 * skill rows and assigns the UserCharacterInfo and CharacterInfo properties. Those setters fill
 * the lock button, card texture, header labels, description icons and rarity star grid.
 * OnEnableChanged wires the lock and card taps each time the view is enabled, and job-change
 * results also play a jump animation over the rarity stars.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Api.EnumModel;
using App.Util;
using App.View.Common;
using App.View.Character.Common;

namespace App.View.Character.Detail {
    /// <summary>
    /// Chooses how SetInit fills the stats record and whether the lock button is shown; only Box
    /// shows it.
    /// </summary>
    enum CharacterDetailSceneViewType {
        Box,
        SupportCharacter,
        JobChange,
        GachaMedal,
    }

    sealed class CharacterDetailSceneView : MonsumSceneViewBase { 
        /// <summary>
        /// The scene hides the shared header, disables the footer and asks for relayout.
        /// </summary>
        public override bool ShowHeader {
            get {
                return false;
            }
        }
		
        public override bool FooterEnabled {
            get {
                return false;
            }
        }
		
        public override bool NeedRelayout {
            get {
                return true;
            }
        }

        /// <summary>
        /// Child lookups in this class are keyed by these members; their strings are
        /// slash-separated paths that start at Container.
        /// </summary>
        private enum Controls {
            [StringValue("Container/BtnLock")] BtnLock,
            [StringValue("Container/BtnLock/Sprite")] BtnLockSprite,
            [StringValue("Container/TouchScreen")] TouchScreen,
            [StringValue("Container/Texture")] Texture,
            [StringValue("Container/Header")] HeaderContainer,
            [StringValue("Container/Description")] DescriptionContainer,
            [StringValue("Container/ContainerScroll")] ScrollViewContainer,
            [StringValue("Container/ContainerScroll/Scroll/UIWrap/0")] CharacterUIWrapRow,
            [StringValue("Container/ContainerScroll/Scroll/UIWrap/1")] SkillUIWrapRow,
        }
		
        private enum HeaderControls {
            [StringValue("No")] No,
            [StringValue("JobName")] JobName,
            [StringValue("RaceName")] RaceName,
            [StringValue("Name")] Name,
            [StringValue("Grid")] OfficialRarityGrid,
        }

        private enum DescriptionControls {
            [StringValue("IconCollisionType")] CollisionTypeIcon,
            [StringValue("DamageType/Icon")] IconDamageType,
            [StringValue("RoleType/LabelRoleType")] LabelRole,
        }

        /// <summary>
        /// The strings of these members are used directly as sprite names for the lock button.
        /// </summary>
        private enum LockStatusType {
            [StringValue("ico_lock")] Lock,
            [StringValue("ico_unlock")] Unlock,
        }

        internal static readonly Color SkillRowColor = ColorUtil.HexToColor("8D8A9B");

        /// <summary>
        /// Set by the owner before the view is enabled; both are invoked without a null check when
        /// their buttons are tapped.
        /// </summary>
        public Action<UserCharacterInfo, Action<bool>> OnClickBtnLockAction { private get; set; }
        public Action<CharacterInfo> OnClickDetailCardAction { private get; set; }

        internal CharacterDetailSceneViewType ViewType { get; set; }

        /// <summary>
        /// Starts as a fresh object, so the non-Box cases in SetInit have something to write into;
        /// Box replaces it with the caller's object.
        /// </summary>
        private UserCharacterInfo _dataUserCharacterInfo = new UserCharacterInfo();
		
        public UserCharacterInfo DataUserCharacterInfo {
            private get { return _dataUserCharacterInfo; }
            set { _dataUserCharacterInfo = value; }
        }
		
        /// <summary>
        /// supportCharacterInfo is only read in the SupportCharacter case and userCharacterInfo
        /// only in Box and JobChange, so the unused ones may be null in the other cases.
        /// </summary>
        internal void SetInit(
	        CharacterDetailSceneViewType viewType, 
	        UserCharacterInfo userCharacterInfo, 
	        CharacterInfo characterInfo,
            SupportCharacterInfo supportCharacterInfo = null
        ) {
            // This must be set before UserCharacterInfo is assigned below, because that setter
            // reads ViewType to decide whether the lock button is shown.
            ViewType = viewType;
			
            var isPerfection = false;
            var isMaxLevel = false;
	        switch (viewType) {
		        case CharacterDetailSceneViewType.Box:
		            DataUserCharacterInfo = userCharacterInfo;
		            isPerfection = userCharacterInfo.IsPerfection;
		            isMaxLevel = userCharacterInfo.IsMaxLevel;
		            break;
		        // This case, JobChange and GachaMedal overwrite fields on the object
		        // DataUserCharacterInfo already holds instead of creating a new one; fields a case
		        // does not set keep their earlier values.
		        case CharacterDetailSceneViewType.SupportCharacter:
		            DataUserCharacterInfo.hit_point = supportCharacterInfo.hit_point;
		            DataUserCharacterInfo.physical_attack = supportCharacterInfo.physical_attack;
		            DataUserCharacterInfo.physical_defense = supportCharacterInfo.physical_defense;
		            DataUserCharacterInfo.magic_attack = supportCharacterInfo.magic_attack;
		            DataUserCharacterInfo.magic_defense = supportCharacterInfo.magic_defense;
		            DataUserCharacterInfo.locomotion = supportCharacterInfo.Locomotion;
		            DataUserCharacterInfo.level = supportCharacterInfo.level;
		            DataUserCharacterInfo.potential_level = supportCharacterInfo.potential_level;
		            isPerfection = supportCharacterInfo.IsPerfection;
		            isMaxLevel = supportCharacterInfo.IsMaxLevel;

                    DataUserCharacterInfo.battle_skill_count_up = supportCharacterInfo.battle_skill_count_up;
                    DataUserCharacterInfo.special_skill_turn_down = supportCharacterInfo.special_skill_turn_down;
                    break;
		        case CharacterDetailSceneViewType.JobChange:
		            // A target job that is a sibling of the current job is previewed at its
		            // rarity's maximum level with maximum stats. Any other job keeps the held
		            // level and shows minimum stats. Both branches carry over potential level and
		            // skill modifiers from the owned character.
		            if (userCharacterInfo.JobInfo.Siblings.Any(x => x.key == characterInfo.JobInfo.key)) {
		                DataUserCharacterInfo.level = characterInfo.OfficialRarityInfo.level_max;
		                DataUserCharacterInfo.potential_level = userCharacterInfo.potential_level;

		                DataUserCharacterInfo.battle_skill_count_up = userCharacterInfo.battle_skill_count_up;
		                DataUserCharacterInfo.special_skill_turn_down = userCharacterInfo.special_skill_turn_down;

		                DataUserCharacterInfo.hit_point = characterInfo.hit_point_max;
		                DataUserCharacterInfo.physical_attack = characterInfo.physical_attack_max;
		                DataUserCharacterInfo.physical_defense = characterInfo.physical_defense_max;
		                DataUserCharacterInfo.magic_attack = characterInfo.magic_attack_max;
		                DataUserCharacterInfo.magic_defense = characterInfo.magic_defense_max;
		                DataUserCharacterInfo.locomotion = characterInfo.locomotion;
		            } else {
		                DataUserCharacterInfo.potential_level = userCharacterInfo.potential_level;

		                DataUserCharacterInfo.battle_skill_count_up = userCharacterInfo.battle_skill_count_up;
		                DataUserCharacterInfo.special_skill_turn_down = userCharacterInfo.special_skill_turn_down;

		                DataUserCharacterInfo.hit_point = characterInfo.hit_point_min;
		                DataUserCharacterInfo.physical_attack = characterInfo.physical_attack_min;
		                DataUserCharacterInfo.physical_defense = characterInfo.physical_defense_min;
		                DataUserCharacterInfo.magic_attack = characterInfo.magic_attack_min;
		                DataUserCharacterInfo.magic_defense = characterInfo.magic_defense_min;
		                DataUserCharacterInfo.locomotion = characterInfo.locomotion;
		            }
		            break;
		        // Only the six base stats are set, from the minimum values; level, potential level
		        // and skill modifiers stay as they were.
		        case CharacterDetailSceneViewType.GachaMedal:
		            DataUserCharacterInfo.hit_point = characterInfo.hit_point_min;
		            DataUserCharacterInfo.physical_attack = characterInfo.physical_attack_min;
		            DataUserCharacterInfo.physical_defense = characterInfo.physical_defense_min;
		            DataUserCharacterInfo.magic_attack = characterInfo.magic_attack_min;
		            DataUserCharacterInfo.magic_defense = characterInfo.magic_defense_min;
		            DataUserCharacterInfo.locomotion = characterInfo.locomotion;
		            break;
	        }
            
            // These two assignments run the property setters that update the lock button, texture,
            // header and description widgets.
            UserCharacterInfo = DataUserCharacterInfo;
            CharacterInfo = characterInfo;
            
            // Contents
            var characterUIWrapRow = this.GetChildComponent<CharacterUIWrapRowView>(Controls.CharacterUIWrapRow);
            characterUIWrapRow.ViewType = viewType;
            characterUIWrapRow.IsPerfection = isPerfection;
            characterUIWrapRow.IsMaxLevel = isMaxLevel;
            characterUIWrapRow.UserCharacterInfo = DataUserCharacterInfo;
            characterUIWrapRow.CharacterInfo = characterInfo;
            
			var skillUIWrapRow = this.GetChildComponent<SkillUIWrapRowView>(Controls.SkillUIWrapRow);
            // Slot i receives battle skill i's base use count plus battle_skill_count_up. For
            // example, a skill with use_times 3 and a count-up of 1 shows 4.
            var skillUseTimes = new int[2];
			characterInfo.BattleSkillInfos.ForEachWithIndex((x, i) => {
                skillUseTimes[i] = characterInfo.BattleSkillInfos.First(y => x.key == y.key).use_times + DataUserCharacterInfo.battle_skill_count_up;
			});
            skillUIWrapRow.SkillUseTimes = skillUseTimes;
            // Reduces the special skill's wait by the character's turn-down. For example, a
            // wait_turn of 5 with a turn-down of 2 shows 3.
            skillUIWrapRow.SpecialSkillWaitTurn = characterInfo.SpecialSkillInfo.wait_turn - DataUserCharacterInfo.special_skill_turn_down;
            skillUIWrapRow.PotencialLevel = DataUserCharacterInfo.potential_level;
            skillUIWrapRow.CharacterInfo = characterInfo;
            
            // Scroll ViewのContents情報を設定（渡してそのままの情報である）
            var scrollViewContainer = this.GetChildComponent<ScrollViewContainer>(Controls.ScrollViewContainer);
            scrollViewContainer.CharacterInfo = characterInfo;
        }

        bool _isJobChangeResult;
		
        /// <summary>
        /// Setting true plays the job-change effect and rarity animation at once; OnEnableChanged
        /// plays the rarity animation again when the view is enabled with this flag set.
        /// </summary>
        public bool IsJobChangeResult {
            private get {
                return this._isJobChangeResult;
            }
            set {
                this._isJobChangeResult = value;
                if (value) {
                    var characterUIWrapRow = this.GetChildComponent<CharacterUIWrapRowView>(Controls.CharacterUIWrapRow);
                    characterUIWrapRow.ShowJobChangeEffect();
                    this.PlayOfficialRarityStartAnimation();
                }
            }
        }
		
        public UserCharacterInfo _userCharacterInfo;
		
        /// <summary>
        /// In Box mode the lock button is shown and its sprite matches lock_flag; in every other
        /// mode the button is hidden and the sprite is left alone.
        /// </summary>
        public UserCharacterInfo UserCharacterInfo {
            private get {
                return this._userCharacterInfo;
            }
            set {
                _userCharacterInfo = value;
                if (ViewType == CharacterDetailSceneViewType.Box) {
                    BtnLockEnabled = true;
                    LockFlag = value.lock_flag;
                } else {
                    BtnLockEnabled = false;
                }
            }
        }

        CharacterInfo _characterInfo;

        public CharacterInfo CharacterInfo {
            private get {
                return this._characterInfo;
            }
            set {
                _characterInfo = value;

                // The card texture arrives through a callback, so the texture widget may be
                // updated after this setter returns.
                value.LoadDetailCardTexture(texture => {
                    this.GetChildComponent<UITexture>(Controls.Texture).mainTexture = texture;
                });
                ReduceModel = 0.75f;
                var header = this.FindChildGO(Controls.HeaderContainer);
                header.GetChildComponent<UILabel>(HeaderControls.No).text = value.Decorate().DisplayNumber;
                header.GetChildComponent<UILabel>(HeaderControls.JobName).text = value.JobInfo.name;
                header.GetChildComponent<UILabel>(HeaderControls.RaceName).text = value.RaceInfo.name;
                header.GetChildComponent<UILabel>(HeaderControls.Name).text = value.name;

                var descriptionContainer = this.FindChildGO(Controls.DescriptionContainer);
                // Penetration and reflection choose a sprite, while no_back and any unlisted value
                // hide the icon.
                switch (value.CollisionType) {
                case CollisionType.penetration:
                    descriptionContainer.GetChildComponent<UISprite>(DescriptionControls.CollisionTypeIcon)
                        .spriteName = "ico_pierce";
                    break;
                case CollisionType.reflection:
                    descriptionContainer.GetChildComponent<UISprite>(DescriptionControls.CollisionTypeIcon)
                        .spriteName = "ico_reflect";
                    break;
                case CollisionType.no_back:
                default:
                    descriptionContainer.FindChildGO(DescriptionControls.CollisionTypeIcon).SetActive(false);
                    break;
                }
                descriptionContainer.GetChildComponent<UISprite>(DescriptionControls.IconDamageType)
                        .spriteName = value.DamageTypeSpriteName;
                
                // Enum.Parse throws if role_key is not the name of a RoleType member.
                var localizeKey = JobInfo.GetLocalizeKey((RoleType)Enum.Parse(typeof(RoleType), value.JobInfo.role_key)).ToString();
                descriptionContainer.GetChildComponent<UILocalize>(DescriptionControls.LabelRole)
                        .key = localizeKey;

                var grid = header.GetChildComponent<UIGrid>(HeaderControls.OfficialRarityGrid);
                // Clears earlier stars so that assigning CharacterInfo again does not stack icons.
                // One icon is then created per star_level, for example 4 icons for star_level 4,
                // and Reposition lays them out.
                NGUITools.DestroyChildren(grid.transform);
                value.OfficialRarityInfo.star_level.Times(_ => {
                    OfficialRarityIconView.CreateInstance(grid.gameObject);
                });
                grid.Reposition();
            }
        }
		
        /// <summary>
        /// Always uses Box mode. The lock button's visibility is then overridden after SetInit,
        /// because the UserCharacterInfo setter inside SetInit has just activated it.
        /// </summary>
        internal void SetUserCharacterInfo(
	        UserCharacterInfo userCharacterInfo, 
	        bool disableLock
        ) {
            SetInit(CharacterDetailSceneViewType.Box, userCharacterInfo, userCharacterInfo.CharacterInfo);
			
			this.FindChildGO(Controls.BtnLock).SetActive(!disableLock);
        }
		
        /// <summary>
        /// Write-only; it toggles the lock button's GameObject.
        /// </summary>
        public bool BtnLockEnabled {
            set {
                this.FindChildGO(Controls.BtnLock).SetActive(value);
            }
        }
		
        private bool LockFlag {
            set {
                this.GetChildComponent<UISprite>(Controls.BtnLockSprite).spriteName = ALBELOREnumEx.StringValue(value ? 
                        LockStatusType.Lock : LockStatusType.Unlock);
            }
        }
	   
        /// <summary>
        /// Applies the same factor on all three axes of the card texture's transform; the
        /// CharacterInfo setter uses 0.75.
        /// </summary>
        private float ReduceModel {
            set {
                var scaleScale = new Vector3(value, value, value);
                var textureSprite = this.GetChildComponent<UIRect>(Controls.Texture);
                textureSprite.transform.localScale = scaleScale;
            }
        }

        #region true lifecycle
        
        /// <summary>
        /// Runs only when the view becomes enabled, and the subscriptions are tied to this
        /// component's lifetime through AddTo.
        /// </summary>
        public override void OnEnableChanged(bool enable) {
            if (!enable) { return; }

            this.GetChildComponent<UIButton>(Controls.BtnLock).OnClickAsObservableWithRepeatCommonChain(this).Subscribe(
                _ => OnClickBtnLockAction(UserCharacterInfo, beforeIsLocked => {
                    UserCharacterInfo.lock_flag = !beforeIsLocked;
                    UserCharacterInfo.UpdateDynamicCache();
                    LockFlag = UserCharacterInfo.IsLocked;
                    LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                })).AddTo(this);

            this.GetChildComponent<UIButton>(Controls.TouchScreen).OnClickAsObservableWithRepeatCommonChain(this).Subscribe(
                _ => OnClickDetailCardAction(CharacterInfo)).AddTo(this);

            if (IsJobChangeResult) {
                PlayOfficialRarityStartAnimation();
            }
        }
        
        #endregion

        /// <summary>
        /// The grid's active children and their local positions are captured only while the
        /// animation has no children. Later calls reuse that captured set and replay it.
        /// </summary>
        void PlayOfficialRarityStartAnimation() {
            var headerContainer = this.FindChildGO(Controls.HeaderContainer);
            var grid = headerContainer.GetChildComponent<UIGrid>(HeaderControls.OfficialRarityGrid);
            var waveJumpAnimation = grid.GetComponent<WaveJumpAnimation>();
            if (waveJumpAnimation.Children.Count() == 0) {
                waveJumpAnimation.Children = grid.GetChilds().Where(x => x.activeSelf);
                waveJumpAnimation.ChildPositions = waveJumpAnimation.Children.Select(x => x.transform.localPosition);
            }
            waveJumpAnimation.Play();
        }
    }
}
