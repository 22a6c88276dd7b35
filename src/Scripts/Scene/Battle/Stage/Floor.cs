/*
 * Plain data holder for a floor's friction, move effect key and a hidden lands flag.
 */
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    public sealed class Floor : MonoBehaviour
    {
        [Header("設定")]
        public float friction = 1.0f;
        public Api.EnumModel.EffectType moveEffectKey;
        #region Hide Properties
        [HideInInspector]
        public bool lands;
        #endregion
    }
}
