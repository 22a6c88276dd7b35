/*
 * Holds the chosen character sort type in a lazily created shared instance and turns a character's
 * stats into the label matching that sort. Callers set SortType through Instance, then call
 * GetStatusLabel per character, and IsLevelStatusLabel tells whether that label is the level.
 */
using App.Api.DomainModelDecorator;
using App.Define.Character;
using System;

namespace App.Manager
{
    internal sealed class CharacterSortManager
    {
        private SortType _sortType;
        private static CharacterSortManager _instance = null;

        public SortType SortType
        {
            get { return _sortType; }
            set { _sortType = value; }
        }

        public static CharacterSortManager Instance
        {
            get
            {
                // オブジェクトがなければ生成する
                if (_instance == null)
                {
                    // Created on first access and shared by every later caller, so the chosen
                    // SortType persists between uses.
                    _instance = new CharacterSortManager();
                }

                return _instance;
            }
        }

        public Boolean IsLevelStatusLabel
        {
            get
            {
                // These four types have no case in GetStatusLabel and fall to its default branch,
                // which shows the level.
                return SortType == SortType.Level || SortType == SortType.Job || SortType == SortType.Created || SortType == SortType.Default;
            }
        }

        public string GetStatusLabel(App.Api.DomainModel.UserCharacterInfo userCharacterInfo)
        {
            string result = userCharacterInfo.hit_point.ToString();
            // Numeric stats are printed with ToString; rarity and every unlisted sort type use the
            // decorated wrapper's string fields instead.
            switch (SortType)
            {
                case SortType.HitPoint:
                    result = userCharacterInfo.hit_point.ToString();
                    break;
                case SortType.PhysicAttack:
                    result = userCharacterInfo.physical_attack.ToString();
                    break;
                case SortType.PhysicDefense:
                    result = userCharacterInfo.physical_defense.ToString();
                    break;
                case SortType.MagicAttack:
                    result = userCharacterInfo.magic_attack.ToString();
                    break;
                case SortType.MagicDefense:
                    result = userCharacterInfo.magic_defense.ToString();
                    break;
                case SortType.Locomotion:
                    result = userCharacterInfo.Locomotion.ToString();
                    break;
                case SortType.Rarity:
                    result = UserCharacterInfoEx.Decorate(userCharacterInfo).OfficialRarity;
                    break;
                default:
                    result = UserCharacterInfoEx.Decorate(userCharacterInfo).Level;
                    break;

            }
            return result;
        }
    }
}
