using System;
using UnityEngine;

namespace App.Define.Battle
{
    /// <summary>
    /// 背景属性タイプ定義クラス.
    /// </summary>
    [Serializable]
    public enum BackgroundAttributeType
    {
        /// <summary>
        /// なし.
        /// </summary>
        none,

        /// <summary>
        /// 火.
        /// </summary>
        fire,

        /// <summary>
        /// 水.
        /// </summary>
        water,

        /// <summary>
        /// 雷.
        /// </summary>
        thunder
    }
}
