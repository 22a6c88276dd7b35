/*
 * Draws one character icon: the card texture, role frame, job label and a status area. The status
 * area shows either level text or a max-level or perfection badge. Callers create it with
 * CreateInstance and then assign UserCharacterInfo, SupportCharacterInfo or CharacterInfo. The
 * first two fill levelValue, isMaxLevel and isPerfection and then set ShowLevel, which reads those
 * fields to choose between the label and the badge. Assigning CharacterInfo hides the status area,
 * Level replaces the level text, and StatusValue writes any text into the status label and stops
 * the badge animation.
 */
using App.Api;
using App.Api.DomainModel;
using App.Define.Resource;
using App.Localize;
using App.View.Common;
using UnityEngine;
using App.Api.DomainModelDecorator;

namespace App.View.Character.Common
{
    public sealed class CharacterIconView : MonoBehaviour
    {
        enum Controls
        {
            [StringValue("Job")]
            Job,

            [StringValue("Job/Label")]
            JobLabel,

            [StringValue("RoleFrame")]
            RoleFrame,

            [StringValue("Icon")]
            Icon,

            [StringValue("Equipment")]
            EquipmentIcon,

            [StringValue("Status")]
            Status,

            [StringValue("Status/Sprite")]
            StatusSprite,

            [StringValue("Status/Label")]
            StatusLabel
        }

        enum LevelSpriteType
        {
            [StringValue("lv_max")]
            LevelMax,

            [StringValue("lv_max_s")]
            Perfection
        }

        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue()
                                    + typeof(CharacterIconView).Name;

        /// <summary>
        /// Shows the label instead of the badge sprite and stops its scale animation, so it can
        /// replace a badge that is already showing.
        /// </summary>
        public string StatusValue
        {
            set
            {
                this.GetChildComponent<UILabel>(Controls.StatusLabel).text = value;
                this.gameObject.FindChildGO(Controls.Status).SetActive(true);
                this.gameObject.FindChildGO(Controls.StatusLabel).SetActive(true);
                this.gameObject.FindChildGO(Controls.StatusSprite).SetActive(false);
                this.GetChildComponent<ScaleWithAlphaAnimation>(Controls.StatusSprite).Stop();
            }
        }

        private UserCharacterInfo _userCharacterInfo;
        private CharacterInfo _characterInfo;

        /// <summary>
        /// These three fields are written by the info setters and by Level and read only by
        /// ShowLevel.
        /// </summary>
        private string levelValue;
        private bool isMaxLevel;
        private bool isPerfection;
        private TwinkleEffectView twinkleEffectView;

        /// <summary>
        /// The assigned value is ignored; any assignment redraws the status area from the stored
        /// fields.
        /// </summary>
        public bool ShowLevel
        {
            set
            {
                var status = this.gameObject.FindChildGO(Controls.Status);
                var statusLabel = this.gameObject.FindChildGO(Controls.StatusLabel);
                var statusSprite = this.GetChildComponent<UISprite>(Controls.StatusSprite);
                var statusAnim = this.GetChildComponent<ScaleWithAlphaAnimation>(Controls.StatusSprite);

                status.SetActive(true);
                // The badge sprite is shown when either flag is set, and the label takes the
                // opposite state.
                statusSprite.gameObject.SetActive(isPerfection || isMaxLevel);
                statusLabel.SetActive(!statusSprite.gameObject.activeSelf);

                // Perfection takes priority over max level when both are set.
                if (isPerfection)
                {
                    statusSprite.spriteName = LevelSpriteType.Perfection.StringValue();
                }
                else if (isMaxLevel)
                {
                    statusSprite.spriteName = LevelSpriteType.LevelMax.StringValue();
                }
                else
                {
                    // Plain levels go through StatusValue, which also shows the label and stops
                    // the badge animation.
                    StatusValue = levelValue;
                }
                if (isPerfection || isMaxLevel)
                {
                    statusAnim.Play();
                }
            }
        }

        public UserCharacterInfo UserCharacterInfo
        {
            get
            {
                return _userCharacterInfo;
            }
            set
            {
                _userCharacterInfo = value;
                // The equipment icon is hidden in every case.
                this.gameObject.FindChildGO(Controls.EquipmentIcon).SetActive(false);
                if (value == null)
                {
                    // A null value shows the empty frame and hides the job and status areas; the
                    // texture already loaded is left as it is.
                    this.GetChildComponent<UISprite>(Controls.RoleFrame).spriteName = "frame_empty";
                    this.gameObject.FindChildGO(Controls.Job).SetActive(false);
                    this.gameObject.FindChildGO(Controls.Status).SetActive(false);
                }
                else
                {
                    this.gameObject.FindChildGO(Controls.Job).SetActive(true);
                    this.gameObject.FindChildGO(Controls.Status).SetActive(true);
                    value.CharacterInfo.LoadCardTextureAsync(texture => this.GetChildComponent<UITexture>(Controls.Icon).mainTexture = texture);
                    JobInfo = value.CharacterInfo.JobInfo;
                    RarityInfo = value.OfficialRarityInfo;
                    SetRoleFrame(value.CharacterInfo);
                    // The level text comes from the UserCharacterInfoEx decorator.
                    levelValue = UserCharacterInfoEx.Decorate(value).Level;
                    isMaxLevel = value.IsMaxLevel;
                    isPerfection = value.IsPerfection;
                    ShowLevel = true;
                }
            }
        }

        public SupportCharacterInfo SupportCharacterInfo
        {
            set
            {
                // Null is handled by the UserCharacterInfo setter, which also sets
                // _userCharacterInfo to null.
                if (value == null)
                {
                    UserCharacterInfo = null;
                    return;
                }

                this.gameObject.FindChildGO(Controls.Job).SetActive(true);
                this.gameObject.FindChildGO(Controls.Status).SetActive(true);
                value.CharacterInfo.LoadCardTextureAsync(texture => this.GetChildComponent<UITexture>(Controls.Icon).mainTexture = texture);
                JobInfo = value.CharacterInfo.JobInfo;
                // Here the rarity is taken from the CharacterInfo, whereas the UserCharacterInfo
                // setter reads it from the user character itself.
                RarityInfo = value.CharacterInfo.OfficialRarityInfo;
                SetRoleFrame(value.CharacterInfo);
                this.gameObject.FindChildGO(Controls.EquipmentIcon).SetActive(false);
                levelValue = UserCharacterInfoEx.Decorate(value).Level;
                isMaxLevel = value.IsMaxLevel;
                isPerfection = value.IsPerfection;
                ShowLevel = true;
            }
        }

        public CharacterInfo CharacterInfo
        {
            get
            {
                return _characterInfo;
            }
            set
            {
                _characterInfo = value;
                this.gameObject.FindChildGO(Controls.Job).SetActive(true);
                this.gameObject.FindChildGO(Controls.EquipmentIcon).SetActive(false);
                // The status area is hidden because no level data comes with a bare CharacterInfo.
                this.gameObject.FindChildGO(Controls.Status).SetActive(false);
                value.LoadCardTextureAsync(texture => this.GetChildComponent<UITexture>(Controls.Icon).mainTexture = texture);
                JobInfo = value.JobInfo;
                RarityInfo = value.OfficialRarityInfo;
                SetRoleFrame(value);
            }
        }

        private JobInfo JobInfo
        {
            set
            {
                this.GetChildComponent<UILabel>(Controls.JobLabel).text = value.short_name;
            }
        }

        private OfficialRarityInfo RarityInfo
        {
            set
            {
                // The rarity decides the sprite behind the job label.
                this.GetChildComponent<UISprite>(Controls.Job).spriteName = value.JobWinSpriteName;
            }
        }

        internal int Level
        {
            set
            {
                // For example, 25 gives the localized level prefix followed by "25". If the last
                // info set isMaxLevel or isPerfection, ShowLevel still shows the badge and this
                // text stays hidden.
                levelValue = string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_level), value);
                ShowLevel = true;
            }
        }

        private static GameObject _prefab = null;
        static GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }

                return _prefab;
            }
        }

        public static CharacterIconView CreateInstance(GameObject parent, bool isRareStartLevel = false)
        {
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(CharacterIconView).Name;
            // For a rare starting level, a twinkle effect is added and anchored to the role frame.
            if (isRareStartLevel)
            {
                var twinkleEffectView = TwinkleEffectView.CreateInstance(go, true);
                var anchor = go.GetChildComponent<UISprite>(Controls.RoleFrame);
                twinkleEffectView.GetComponent<UIRect>().SetAnchor(anchor.gameObject);
            }
            return go.GetComponent<CharacterIconView>();
        }

        void SetRoleFrame(CharacterInfo characterInfo)
        {
            this.GetChildComponent<UISprite>(Controls.RoleFrame).spriteName = characterInfo.RoleFrameSpriteName;
        }
    }
}
