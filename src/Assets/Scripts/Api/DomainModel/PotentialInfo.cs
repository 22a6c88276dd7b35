/*
 * Describes one awakening bonus: a role, a potential kind key and a value string. The kind key is
 * used three ways. It is looked up in the cached kind list, used directly as an icon sprite name,
 * and parsed into PotentialKindTypes to choose the localized result text, which is then formatted
 * with value_str.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Localize;

namespace App.Api.DomainModel
{
    /// <summary>
    /// 覚醒素材情報
    /// </summary>
    [Serializable]
    public sealed class PotentialInfo
    {
        /// <summary>
        /// Appended to the kind key to name the greyed icon variant.
        /// </summary>
        private const string DisableIconSpriteNameSuffix = "_g";

        public string role_key;
        public string potential_kind_key;
        public string value_str;

        public PotentialInfo()
        {
        }

        /// <summary>
        /// ロール情報
        /// </summary>
        public RoleInfo RoleInfo
        {
            // Null when no cached role matches role_key.
            get { return MonsumCache.StaticData.role_infos.FirstOrDefault(x => x.key == role_key); }
        }

        /// <summary>
        /// 種別情報
        /// </summary>
        public PotentialKindInfo PotentialKindInfo
        {
            // Null when no cached kind has potential_kind_key as its key.
            get { return MonsumCache.StaticData.potential_kind_infos.FirstOrDefault(x => x.key == potential_kind_key); }
        }

        /// <summary>
        /// 全件情報を取得
        /// </summary>
        public static PotentialInfo[] All
        {
            get { return MonsumCache.StaticData.potential_infos; }
        }

        /// <summary>
        /// スプライト名取得
        /// </summary>
        /// <param name="isOpened">開覚醒素材を持っているかどうか</param>
        /// <returns>スプライト名</returns>
        public string GetSpriteName(bool isOpened = true)
        {
            // Example: kind key hit_point_up gives hit_point_up when opened and hit_point_up_g
            // when not.
            if (isOpened)
            {
                return potential_kind_key;
            }

            return potential_kind_key + DisableIconSpriteNameSuffix;
        }

        /// <summary>
        /// ポテンシャルの種類取得
        /// </summary>
        public PotentialKindTypes PotentialKindType
        {
            get
            {
                // Throws ArgumentException when the key is not a PotentialKindTypes name, so
                // SynthesisResultStr throws for such keys before its switch runs.
                return (PotentialKindTypes)Enum.Parse(typeof(PotentialKindTypes), potential_kind_key);
            }
        }

        /// <summary>
        /// 合成バルーンに表示する結果文章
        /// </summary>
        public string SynthesisResultStr
        {
            get
            {
                // Starts as LocalizationKey.empty, which stays in use for any kind not listed in
                // the switch.
                var string_key = LocalizationKey.empty;
                switch (PotentialKindType)
                {
                    case PotentialKindTypes.hit_point_up:
                        string_key = LocalizationKey.synthesis_hp_up;
                        break;
                    case PotentialKindTypes.physical_attack_up:
                        string_key = LocalizationKey.synthesis_physics_attack_up;
                        break;
                    case PotentialKindTypes.physical_defense_up:
                        string_key = LocalizationKey.synthesis_physics_defence_up;
                        break;
                    case PotentialKindTypes.magic_attack_up:
                        string_key = LocalizationKey.synthesis_magic_attack_up;
                        break;
                    case PotentialKindTypes.magic_defense_up:
                        string_key = LocalizationKey.synthesis_magic_defence_up;
                        break;
                    case PotentialKindTypes.battle_skill_count_up:
                        string_key = LocalizationKey.synthesis_skill_count_up;
                        break;
                    case PotentialKindTypes.special_skill_turn_down:
                        string_key = LocalizationKey.synthesis_special_skill_up;
                        break;
                    case PotentialKindTypes.locomotion_up:
                        string_key = LocalizationKey.synthesis_locomotion_up;
                        break;
                }

                // Passes value_str as the format argument to the chosen localized text.
                return MonsumLocalization.GetWithFormat(string_key, value_str);
            }
        }
    }
}
