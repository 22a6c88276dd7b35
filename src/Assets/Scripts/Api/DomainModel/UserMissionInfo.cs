/*
 * Serializable mission entry with flags and reward; MissionType parses mission_type into the
 * MissionType enum by name.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class UserMissionInfo
    {
        public UserMissionInfo()
        {
        }

        public string mission_key;
        public string mission_type;
        public string name;
        public string description;
        public string image;
        public int position;
        public long time_left;
        public bool achieve_flag;
        public bool new_flag;
        public bool collected_flag;
        public GiftshipInfo reward;

        public MissionType MissionType
        {
            get { return (MissionType)Enum.Parse(typeof(MissionType), mission_type); }
        }

        public bool IsAlwaysPublishing
        {
            // Only a time_left of exactly -1 marks a mission as always published; 0 and other
            // values do not.
            get { return time_left == -1; }
        }
    }
}
