/*
 * Column indices into a character CSV row for stat ranges. Each stat takes a min column then a max
 * column, running contiguously from 12 to 21.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// キャラクターCSVの列番号.
    /// </summary>
    public enum CharacterInfoDataKeys
    {
        hit_point_min = 12,
        hit_point_max = 13,
        physical_attack_min = 14,
        physical_attack_max = 15,
        physical_defense_min = 16,
        physical_defense_max = 17,
        magic_attack_min = 18,
        magic_attack_max = 19,
        magic_defense_min = 20,
        magic_defense_max = 21,
    }
}
