/*
 * Holds the key and display name of one potential kind, filled from serialized data.
 */
using System;

namespace App.Api.DomainModel
{
    /// <summary>
    /// ポテンシャル種別情報
    /// </summary>
    [Serializable]
    public sealed class PotentialKindInfo
    {
        public string key;
        public string name;

        public PotentialKindInfo()
        {
        }
    }
}
