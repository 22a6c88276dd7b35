/*
 * Reply to the combine request. CombineResultType parses combine_result_type on every read, and
 * Enum.Parse throws if the string matches no member name.
 */
using System;
using App.Api.Base;
using App.Api.DomainModel;
using App.Api.EnumModel;

namespace App.Api.Fireball
{
    public sealed class CombineResponse : ResponseBase
    {
        public string combine_result_type;
        public float magnification;
        public int exp_end;
        public int potential_level_end;
        public LevelUpStatusInfo[] level_up_status_infos;
        public UserCharacterInfo[] user_character_infos;

        public CombineResultType CombineResultType { get { return (CombineResultType)Enum.Parse(typeof(CombineResultType), combine_result_type); } }
    }
}
