/*
 * Holds the key and display name of one personality, filled from serialized data.
 */
using System;

namespace App.Api.DomainModel
{
    /// <summary>
    /// 性格情報
    /// </summary>
    [Serializable]
    public sealed class PersonalityInfo
    {
        public string key;
        public string name;

        public PersonalityInfo()
        {
        }
    }
}
