/*
 * Formats a player's character stats for display. Extension methods wrap a UserCharacterInfo or a
 * SupportCharacterInfo in UserCharacterInfoDecorator. GetDecorateValue and GetNonDecorateValue
 * pick one stat by StatusType and return labelled or bare text, with an empty string for types
 * they do not list. Labels here are followed directly by the value with no separator, and the
 * static *Empty forms put "-" after the label. Display number and locomotion are delegated to the
 * master record's CharacterInfoDecorator.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Localize;

namespace App.Api.DomainModelDecorator
{
    public static class UserCharacterInfoEx
    {
        public static UserCharacterInfoDecorator Decorate(this UserCharacterInfo userCharacterInfo)
        {
            return new UserCharacterInfoDecorator(userCharacterInfo);
        }

        /// <summary>
        /// Returns the bare number via ToString. Locomotion is read through the model's Locomotion
        /// property rather than a field, and any unlisted StatusType gives an empty string.
        /// </summary>
        public static string GetNonDecorateValue(this UserCharacterInfo userCharacterInfo, StatusType statusType)
        {
            switch (statusType)
            {
                case StatusType.hit_point:
                    return userCharacterInfo.hit_point.ToString();
                case StatusType.physic_attack:
                    return userCharacterInfo.physical_attack.ToString();
                case StatusType.magic_attack:
                    return userCharacterInfo.magic_attack.ToString();
                case StatusType.physic_defense:
                    return userCharacterInfo.physical_defense.ToString();
                case StatusType.magic_defense:
                    return userCharacterInfo.magic_defense.ToString();
                case StatusType.locomotion:
                    return userCharacterInfo.Locomotion.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each case builds a fresh decorator and returns the labelled text, e.g. label L and
        /// hit_point 500 give "L500".
        /// </summary>
        public static string GetDecorateValue(this UserCharacterInfo userCharacterInfo, StatusType statusType)
        {
            switch (statusType)
            {
                case StatusType.hit_point:
                    return userCharacterInfo.Decorate().HitPoint;
                case StatusType.physic_attack:
                    return userCharacterInfo.Decorate().PhysicsAttack;
                case StatusType.magic_attack:
                    return userCharacterInfo.Decorate().MagicAttack;
                case StatusType.physic_defense:
                    return userCharacterInfo.Decorate().PhysicsDefense;
                case StatusType.magic_defense:
                    return userCharacterInfo.Decorate().MagicDefense;
                case StatusType.locomotion:
                    return userCharacterInfo.Decorate().Locomotion;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Support characters get the same decorator type by way of the copying constructor.
        /// </summary>
        public static UserCharacterInfoDecorator Decorate(this SupportCharacterInfo supportCharacterInfo)
        {
            return new UserCharacterInfoDecorator(supportCharacterInfo);
        }

        public static string GetDecorateValue(this SupportCharacterInfo supportCharacterInfo, StatusType statusType)
        {
            switch (statusType)
            {
                case StatusType.hit_point:
                    return supportCharacterInfo.Decorate().HitPoint;
                case StatusType.physic_attack:
                    return supportCharacterInfo.Decorate().PhysicsAttack;
                case StatusType.magic_attack:
                    return supportCharacterInfo.Decorate().MagicAttack;
                case StatusType.physic_defense:
                    return supportCharacterInfo.Decorate().PhysicsDefense;
                case StatusType.magic_defense:
                    return supportCharacterInfo.Decorate().MagicDefense;
                case StatusType.locomotion:
                    return supportCharacterInfo.Decorate().Locomotion;
                default:
                    return string.Empty;
            }
        }
    }

    public sealed class UserCharacterInfoDecorator
    {
        private UserCharacterInfo model;

        public UserCharacterInfoDecorator(UserCharacterInfo userCharacterInfo)
        {
            this.model = userCharacterInfo;
        }

        /// <summary>
        /// Copies character_key, level, exp and the five stats into a new UserCharacterInfo. Every
        /// other field keeps its default. The copy is separate, so later changes to the support
        /// record are not seen by this decorator.
        /// </summary>
        public UserCharacterInfoDecorator(SupportCharacterInfo supportCharacterInfo)
        {
            this.model = new UserCharacterInfo
            {
                character_key = supportCharacterInfo.character_key,
                level = supportCharacterInfo.level,
                exp = supportCharacterInfo.exp,
                hit_point = supportCharacterInfo.hit_point,
                physical_attack = supportCharacterInfo.physical_attack,
                magic_attack = supportCharacterInfo.magic_attack,
                physical_defense = supportCharacterInfo.physical_defense,
                magic_defense = supportCharacterInfo.magic_defense
            };
        }

        public string DisplayNumber
        {
            // Reaches the master record through model.CharacterInfo and keeps that decorator's
            // "label.value" form.
            get { return model.CharacterInfo.Decorate().DisplayNumber; }
        }

        public string Locomotion
        {
            // Locomotion comes from the master record in its "label: value" form, not from a
            // per-user value.
            get { return model.CharacterInfo.Decorate().Locomotion; }
        }

        public string LocomotionWithShortLabel
        {
            get { return model.CharacterInfo.Decorate().LocomotionWithShortLabel; }
        }

        public static string LocomotionEmpty
        {
            get { return CharacterInfoDecorator.LocomotionEmpty; }
        }

        public string Level
        {
            // No separator is used: label L and level 30 give "L30".
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_level), model.level); }
        }

        public static string LevelEmpty
        {
            // Placeholder with no character, e.g. "L-".
            get { return MonsumLocalization.Get(LocalizationKey.character_status_level) + "-"; }
        }

        public string HitPoint
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_hitpoint), model.hit_point); }
        }

        public static string HitPointEmpty
        {
            get { return MonsumLocalization.Get(LocalizationKey.character_status_hitpoint) + "-"; }
        }

        public string PhysicsAttack
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_physics_attack), model.physical_attack); }
        }

        public string PhysicsAttackWithShortLabel
        {
            // The *WithShortLabel variants use the *_short localization keys with the same value.
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_physics_attack_short), model.physical_attack); }
        }

        public static string PhysicsAttackEmpty
        {
            get { return MonsumLocalization.Get(LocalizationKey.character_status_physics_attack) + "-"; }
        }

        public string PhysicsDefense
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_physics_defence), model.physical_defense); }
        }

        public string PhysicsDefenseWithShortLabel
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_physics_defence_short), model.physical_defense); }
        }

        public static string PhysicsDefenseEmpty
        {
            get { return MonsumLocalization.Get(LocalizationKey.character_status_physics_defence) + "-"; }
        }

        public string MagicAttack
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_magic_attack), model.magic_attack); }
        }

        public string MagicAttackWithShortLabel
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_magic_attack_short), model.magic_attack); }
        }

        public static string MagicAttackEmpty
        {
            get { return MonsumLocalization.Get(LocalizationKey.character_status_magic_attack) + "-"; }
        }

        public string MagicDefense
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_magic_defence), model.magic_defense); }
        }

        public string MagicDefenseWithShortLabel
        {
            get { return string.Format("{0}{1}", MonsumLocalization.Get(LocalizationKey.character_status_magic_defence_short), model.magic_defense); }
        }

        public static string MagicDefenseEmpty
        {
            get { return MonsumLocalization.Get(LocalizationKey.character_status_magic_defence) + "-"; }
        }

        public string OfficialRarity
        {
            // For example, star_level 4 gives "★4".
            get { return string.Format("★{0}", model.OfficialRarityInfo.star_level); }
        }
    }
}
