/*
 * Builds localized display labels for a master character record. Each property fetches a label
 * through MonsumLocalization and formats it with one model value as "label: value"; DisplayNumber
 * joins the two with a dot instead. The model is held by reference and read on every access, so
 * later changes to it show up. LocomotionEmpty is static and needs no model.
 */
using App.Api.DomainModel;
using App.Localize;

namespace App.Api.DomainModelDecorator
{
    public sealed class CharacterInfoDecorator
    {
        private CharacterInfo model;

        public CharacterInfoDecorator(CharacterInfo characterInfo)
        {
            this.model = characterInfo;
        }

        public string DisplayNumber
        {
            // For a label L and display_number 12, this gives "L.12".
            get { return string.Format("{0}.{1}", MonsumLocalization.Get(LocalizationKey.character_status_display_number), model.display_number); }
        }

        public string Locomotion
        {
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_locomotion), model.locomotion); }
        }

        public string LocomotionWithShortLabel
        {
            // Same as Locomotion, but uses the short label key.
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_locomotion_short), model.locomotion); }
        }

        /// <summary>
        /// Placeholder used when no character is present: the label, then ": -".
        /// </summary>
        public static string LocomotionEmpty
        {
            get { return string.Format("{0}: -", MonsumLocalization.Get(LocalizationKey.character_status_locomotion)); }
        }
        public string LevelMin
        {
            // The minimum level is fixed at 1 and not read from the model.
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_level), 1); }
        }

        public string LevelMax
        {
            // The maximum level comes from the record's official rarity info, not from the
            // character itself.
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_level), model.OfficialRarityInfo.level_max); }
        }

        public string HitPointMin
        {
            // The *Min properties show each stat's minimum value from the master record.
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_hitpoint), model.hit_point_min); }
        }
        public string PhysicsAttackMin
        {
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_physics_attack), model.physical_attack_min); }
        }
        public string PhysicsDefenseMin
        {
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_physics_defence), model.physical_defense_min); }
        }
        public string MagicAttackMin
        {
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_magic_attack), model.magic_attack_min); }
        }
        public string MagicDefenseMin
        {
            get { return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.character_status_magic_defence), model.magic_defense_min); }
        }
    }
}
