/*
 * Spawns the named effect at the position of every direct child of a marker transform, so one call
 * can show a collision effect at several points.
 */
using App.Common;
using App.Manager;

namespace App.Scene.Battle.Stage
{
    using UnityEngine;
    using App.Api.EnumModel;

    public sealed class MapUtils : Singleton<MapUtils>
    {
        public static void ShowCollisionEffect(Transform pos_effect, string effect)
        {
            for (int i = 0; i < pos_effect.childCount; i++)
            {
                // The string "none" means no effect: the loop still runs but spawns nothing, and a
                // transform with zero children also spawns nothing.
                if (effect != "none")
                {
                    Singleton<EffectManager>.Instance.Spawn(effect, pos_effect.GetChild(i).position, 1);
                }
            }
        }
    }
}
