/*
 * Carries the stat values for one level, and can also stand for just a level number when only the
 * experience needed to reach it is wanted.
 */
using System;
using App.Data.Cache;
using App.Data.Master;

namespace App.Api.DomainModel
{
    /// <summary>
    /// レベルアップあたりのステータス情報
    /// DomainModelのキャラクター情報とは少し独立している
    /// </summary>
    [Serializable]
    public sealed class LevelUpStatusInfo
    {
        public int level;
        public int hit_point;
        public int physical_attack;
        public int magic_attack;
        public int physical_defense;
        public int magic_defense;

        private bool _isExpUpOnly; // Expしか必要なデータがない場所でも使うため使用.

        /// <summary>
        /// レベルＵＰするために必要なExpしか使わない場合のインスタンスの作り方.
        /// </summary>
        /// <param name="level">レベル数</param>
        /// <returns>インスタンス</returns>
        internal static LevelUpStatusInfo CreateExpUpInstance(int level)
        {
            // Only level and the flag are set and every stat field stays 0, so callers can check
            // IsExpUpOnly before relying on those stats.
            LevelUpStatusInfo info = new LevelUpStatusInfo { level = level, _isExpUpOnly = true };
            return info;
        }

        internal bool IsExpUpOnly
        {
            get { return _isExpUpOnly; }
        }

        public LevelUpStatusInfo()
        {
        }
    }
}
