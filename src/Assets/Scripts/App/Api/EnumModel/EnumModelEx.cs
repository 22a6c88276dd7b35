/*
 * Extension methods that map game enums to display text or to related enum values. They cover stat
 * localization key names, a localized boost caption, which battle skills are grant skills, the
 * grant skill for an attribute, and the effect for a sub ability group. Unlisted values throw
 * ArgumentOutOfRangeException in the two text methods, and give false, null or EffectType.none in
 * the others.
 */
using System;
using App.Localize;

namespace App.Api.EnumModel
{
    public static class EnumModelEx
    {
        /// <summary>
        /// Returns the LocalizationKey member name as a string, not the localized text; callers
        /// pass it to the lookup themselves.
        /// </summary>
        public static string GetLocalizeKey(this StatusType type)
        {
            switch (type)
            {
                case StatusType.hit_point:
                    return LocalizationKey.character_status_hitpoint.ToString();
                case StatusType.physic_attack:
                    return LocalizationKey.character_status_physics_attack.ToString();
                case StatusType.magic_attack:
                    return LocalizationKey.character_status_magic_attack.ToString();
                case StatusType.physic_defense:
                    return LocalizationKey.character_status_physics_defence.ToString();
                case StatusType.magic_defense:
                    return LocalizationKey.character_status_magic_defence.ToString();
                case StatusType.locomotion:
                    return LocalizationKey.character_status_locomotion.ToString();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }



        /// <summary>
        /// The ratio text is built first. Above 1 it uses ToString, e.g. 2 gives "2" and 1.5 gives
        /// "1.5". Exactly 0.5 becomes "1/2". Any other value at or below 1, including 1.0, throws
        /// before the type is checked. The text is then placed into the caption chosen by type.
        /// </summary>
        public static string GetDisplayString(this QuestBoostType type, float ratio) {

            string displayRatio = ratio.ToString();
            if (ratio <= 1.0f)
            {
                // Exact float comparison; 0.5 is exactly representable, so a literal 0.5f matches.
                if (ratio == 0.5f)
                {
                    displayRatio = "1/2";
                }
                else
                {
                    throw new ArgumentOutOfRangeException("ratio");
                }
            }

                switch (type)
            {
                case QuestBoostType.exp:
                    return MonsumLocalization.GetWithFormat(LocalizationKey.quest_boost_catch_exp, displayRatio);
                case QuestBoostType.reward:
                    return MonsumLocalization.GetWithFormat(LocalizationKey.quest_boost_catch_reward, displayRatio);
                case QuestBoostType.stamina:
                    return MonsumLocalization.GetWithFormat(LocalizationKey.quest_boost_catch_stamina, displayRatio);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// True only for the six grant_* skills, one per attribute.
        /// </summary>
        public static bool IsGrant(this BattleSkillType battleSkillType)
        {
            switch (battleSkillType)
            {
                case BattleSkillType.grant_fire:
                case BattleSkillType.grant_water:
                case BattleSkillType.grant_tree:
                case BattleSkillType.grant_thunder:
                case BattleSkillType.grant_light:
                case BattleSkillType.grant_darkness:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps each of the six attributes to its grant skill, the reverse of IsGrant's set; any
        /// other attribute gives null.
        /// </summary>
        public static BattleSkillType? GetGrantType(this AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.darkness:
                    return BattleSkillType.grant_darkness;
                case AttributeType.fire:
                    return BattleSkillType.grant_fire;
                case AttributeType.light:
                    return BattleSkillType.grant_light;
                case AttributeType.thunder:
                    return BattleSkillType.grant_thunder;
                case AttributeType.tree:
                    return BattleSkillType.grant_tree;
                case AttributeType.water:
                    return BattleSkillType.grant_water;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The fixed-value and percentage variants share one guard effect per damage kind, physical
        /// or magical.
        /// </summary>
        public static EffectType GetEffectType(this SubAbilityGroupType subAbilityGroupType)
        {
            switch (subAbilityGroupType)
            {
                case SubAbilityGroupType.invalid_physical_fixed_value:
                case SubAbilityGroupType.invalid_physical_percentage:
                    return EffectType.eff_tunk_guard_physical;
                case SubAbilityGroupType.invalid_magical_fixed_value:
                case SubAbilityGroupType.invalid_magical_percentage:
                    return EffectType.eff_tunk_guard_magical;
                default:
                    return EffectType.none;
            }
        }
    }
}
