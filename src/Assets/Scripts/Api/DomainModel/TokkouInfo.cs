/*
 * Serializable pairing of a character key with a float leverage multiplier, resolved against
 * cached static data.
 */
using System;
using System.Linq;
using App.Data.Cache;

namespace App.Api.DomainModel
{
    /// <summary>
    /// 特攻情報.
    /// </summary>
    [Serializable]
    public sealed class TokkouInfo
    {
        public TokkouInfo()
        {
        }

        /// <summary>
        /// キャラクター情報のKEY
        /// </summary>
        public string character_key;
        /// <summary>
        /// 特攻倍率
        /// </summary>
        public float leverage;

        /// <summary>
        /// キャラクター情報.
        /// </summary>
        /// <value>キャラクター情報</value>
        public CharacterInfo CharacterInfo
        {
            // Scans the cached character list on every access; returns null when no entry's key
            // matches character_key.
            get { return MonsumCache.StaticData.character_infos.FirstOrDefault(x => x.key == character_key); }
        }
    }
}
