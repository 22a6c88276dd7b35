/*
 * Holds the key and display name of one roulette kind, filled from serialized data.
 */
using System;

namespace App.Api.DomainModel
{
    /// <summary>
    /// ルーレット種別
    /// </summary>
    [Serializable]
    public sealed class ModeChangeInfo
    {
        public string key; // 種別キー
        public string name;

        public ModeChangeInfo()
        {

        }
    }
}
