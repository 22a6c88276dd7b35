using System;
using UnityEngine;

namespace App.Define.Battle
{
    /// <summary>
    /// 背景タイプ定義クラス.
    /// </summary>
    [Serializable]
    public enum BackgroundType
    {
        /// <summary>
        /// 昼.
        /// </summary>
        day,

        /// <summary>
        /// 夕.
        /// </summary>
        evening,

        /// <summary>
        /// 夜.
        /// </summary>
        night
    }
}
