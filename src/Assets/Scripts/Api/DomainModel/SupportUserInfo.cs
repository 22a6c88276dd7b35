/*
 * Serializable support user profile: code, id, name, rank, last access time, comment, equipment
 * key, friend and favorite flags, friend points, and the attached support character.
 */
using System;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class SupportUserInfo
    {
        public SupportUserInfo()
        {
        }

        public string support_code;
        public int user_id;
        public string name;
        public int rank;
        public long last_accessed_at;
        public string comment;
        public string equipment_key;
        public bool friend_flag;
        public bool favorite_flag;
        public int friend_point;
        
        public SupportCharacterInfo support_character;
    }
}
