/*
 * Serializable support log entry with a user's name, comment, rank, last access text, id and one
 * character.
 */
using System;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class SupportUserLogInfo
    {
        public SupportUserLogInfo()
        {
        }

        public string name;
        public string comment;
        public int rank;
        public string last_accessed_at;
        public int user_id;
        public UserCharacterInfo character;
    }
}
