/*
 * Locates a target's top, center and bottom child anchors and pins them at fixed local offsets for
 * placing effects.
 */
using App.Manager;
using App.Data;

using UnityEngine;
using App.Api.EnumModel;

namespace App.Scene.Battle.Unit
{
    public sealed class UnitEffects : MonoBehaviour
    {
        #region member
        [HideInInspector]
        public Transform top, center, bottom;
        #endregion
        #region mathod

        /// <summary>
        /// Places top 0.5 units up, center at zero and bottom 0.5 units down, each in its own local
        /// space.
        /// </summary>
        public void InitEffectPositions(Transform target)
        {
            top = ALBELORUnityEx.GetChildTransformRecursive(target, "top", true);
            top.localPosition = new Vector3(0f, 0.5f, 0f);

            center = ALBELORUnityEx.GetChildTransformRecursive(target, "center", true);
            center.localPosition = Vector3.zero;

            bottom = ALBELORUnityEx.GetChildTransformRecursive(target, "bottom", true);
            bottom.localPosition = new Vector3(0, -0.5f, 0);

        }

        #endregion

    }
}
