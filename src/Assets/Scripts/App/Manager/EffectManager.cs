/*
 * Spawns and despawns effect prefabs from named PathologicalGames pools (pool_effects by default,
 * pool_effects_UI for UI). Every Spawn overload goes through the position-only Spawn. That Spawn
 * may recolor particle systems by attribute and scale them, and the other overloads then set
 * rotation or parent. Scaling multiplies particle settings, so Despawn undoes it through
 * EffectSize before the instance goes back to the pool.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using App.Common;
using App.Define;
using App.Util;
using App.Define.Battle;
using App.Api.EnumModel;
using App.Scene.Battle.Controller;

namespace App.Manager
{
    /// <summary>
    /// Effect manager use PoolName = pool_effects.
    /// </summary>
    public class EffectManager : Singleton<EffectManager>
    {
        /// <summary>
        /// Indices into the lightning color list: Root 0, Light4 1, Random 2, Shock 3.
        /// </summary>
        private enum LightningColor
        {
            Root,
            Light4,
            Random,
            Shock
        }

        /// <summary>
        /// Indices into the explosion color list, in the same scheme.
        /// </summary>
        private enum ExplosionColor
        {
            Root,
            Tsubu,
            Bom,
            Circle,
        }

        public EffectManager()
        {

        }	

        /// <summary>
        /// The pool and the prefab must exist in PoolManager. The instance spawns at pos plus the
        /// prefab's local offset, so pos (2,0,0) with offset (0,1,0) gives (2,1,0). Prefab names
        /// containing lightning or explosion get per-part palettes, and others get one attribute
        /// color. AttributeType.none skips recoloring, and size 1 skips scaling.
        /// </summary>
        public Transform Spawn(string prefabName, Vector3 pos, float sizeEffect = 1, AttributeType attributeType = AttributeType.none, string poolName = "pool_effects")
        {
            var pointN = PoolManager.Pools[poolName].prefabs[prefabName];
            Transform spawnedTransform = PoolManager.Pools[poolName].Spawn(pointN, pos+pointN.transform.localPosition, pointN.rotation);
            if (attributeType != AttributeType.none)
            {
                if (prefabName.Contains("lightning"))
                {
                    ApplyColorLightning(spawnedTransform, ColorUtil.GetAttributeEffectLightning(attributeType));
                }
                else if (prefabName.Contains("explosion"))
                {
                    ApplyColorExplosion(spawnedTransform, ColorUtil.GetAttributeEffectExplosion(attributeType));
                }
                else
                {
                    SetAttributeAspect(spawnedTransform, attributeType);
                }
            }
            if (sizeEffect != 1)
            {
                SetSizeEffect(spawnedTransform, sizeEffect);
            }
            return spawnedTransform;
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rotation, float sizeEffect = 1f, AttributeType attributeType = AttributeType.none, string poolName = "pool_effects")
        {
            var result = Spawn(prefabName, pos, sizeEffect, attributeType, poolName);
            result.transform.localRotation = rotation;
            return result;
        }

        public Transform Spawn(string prefabName, Vector3 pos, Transform parent, float sizeEffect = 1, AttributeType attributeType = AttributeType.none, string poolName = "pool_effects")
        {
            Transform spawnedTransform = Spawn(prefabName, pos, sizeEffect, attributeType, poolName);
            // Setting parent keeps the world position from Spawn, so pos is not treated as local
            // here.
            spawnedTransform.parent = parent;
            return spawnedTransform;
        }

        public Transform SpawnUI(string prefabName, Vector3 pos, Transform parent)
        {
            Transform spawnedTransform = Spawn(prefabName, pos, parent, 1, AttributeType.none, "pool_effects_UI");
            // Scale is reset and pos is reapplied as a local position, so for UI effects pos is in
            // the parent's space and the prefab offset is dropped.
            spawnedTransform.localScale = Vector3.one;
            spawnedTransform.localPosition = pos;
            return spawnedTransform;
        }

        public void Despawn(Transform effectTransform, string poolName = "pool_effects")
        {
            // A null transform, or one not spawned from this pool, is ignored, so despawning the
            // same instance twice does nothing.
            if (effectTransform == null || !this.IsSpawn(effectTransform, poolName)) 
            {
                return;
            }
            // InitSize is 1/currentSize, so an effect spawned at size 2 is multiplied by 0.5,
            // which restores startSize and radius. If the root has no EffectSize, the scaling is
            // not undone.
            if (effectTransform.GetComponent<EffectSize>() != null)
            {
                float sizeDefault = effectTransform.GetComponent<EffectSize>().InitSize;
                SetSizeEffect(effectTransform, sizeDefault);
                // SetSizeEffect just stored the reciprocal here; setting 1 marks the instance as
                // unscaled again.
                effectTransform.GetComponent<EffectSize>().currentSize = 1f;
            }

            PoolManager.Pools[poolName].Despawn(effectTransform);
        }

        public bool IsSpawn(Transform effect, string poolName = "pool_effects")
        {
            return PoolManager.Pools[poolName].IsSpawned(effect);
        }

        private void SetAttributeAspect(Transform target, AttributeType attributeType)
        {
            ApplyColor(target, ColorUtil.GetAttributeEffect(attributeType));
        }

        /// <summary>
        /// Walks depth-first, children before the node itself. Every ParticleSystem gets the one
        /// color unless its object name contains ignore.
        /// </summary>
        private void ApplyColor(Transform target, Color color)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                ApplyColor(target.GetChild(i), color);
            }
            if (target.GetComponent<ParticleSystem>() != null && !target.name.Contains("ignore"))
            {
                target.GetComponent<ParticleSystem>().startColor = color;
            }
        }

        /// <summary>
        /// Only the root call has childFlg false, so the top object takes the Root color whatever
        /// its name. Descendants are matched by name, taking the first of light4, random and shock,
        /// and unmatched ones keep their color.
        /// </summary>
        private void ApplyColorLightning(Transform target, List<Color> colors, bool childFlg = false)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                ApplyColorLightning(target.GetChild(i), colors, true);
            }
            if (target.GetComponent<ParticleSystem>() != null && !target.name.Contains("ignore"))
            {
                if (!childFlg)
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)LightningColor.Root];
                }
                else if (target.name.Contains("light4"))
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)LightningColor.Light4];
                }
                else if (target.name.Contains("random"))
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)LightningColor.Random];
                }
                else if (target.name.Contains("shock"))
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)LightningColor.Shock];
                }
            }
        }

        /// <summary>
        /// Same pattern with tsubu, bom and circle, but without the ignore exclusion.
        /// </summary>
        private void ApplyColorExplosion(Transform target, List<Color> colors, bool childFlg = false)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                ApplyColorExplosion(target.GetChild(i), colors, true);
            }
            if (target.GetComponent<ParticleSystem>() != null)
            {
                if (!childFlg)
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)ExplosionColor.Root];
                }
                else if (target.name.Contains("tsubu"))
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)ExplosionColor.Tsubu];
                }
                else if (target.name.Contains("bom"))
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)ExplosionColor.Bom];
                }
                else if (target.name.Contains("circle"))
                {
                    target.GetComponent<ParticleSystem>().startColor = colors[(int)ExplosionColor.Circle];
                }
            }
        }

        /// <summary>
        /// Multiplies rather than sets each start size, and for cone, hemisphere and sphere shapes
        /// the radius too, so repeated calls compound: 1.5 turns startSize 2 into 3. Every
        /// EffectSize below has its currentSize overwritten with size.
        /// </summary>
        public void SetSizeEffect(Transform target, float size)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                SetSizeEffect(target.GetChild(i), size);
            }
            if (target.GetComponent<EffectSize>() != null)
            {
                target.GetComponent<EffectSize>().currentSize = size;
            }
            if (target.GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem particle = target.GetComponent<ParticleSystem>();
                particle.startSize *= size;
                if (particle.shape.shapeType == ParticleSystemShapeType.Cone 
                    || particle.shape.shapeType == ParticleSystemShapeType.Hemisphere 
                    || particle.shape.shapeType == ParticleSystemShapeType.Sphere)
                {
                    // ShapeModule is a handle, so setting radius on this copy changes the emitter.
                    ParticleSystem.ShapeModule shape = particle.shape;
                    shape.radius *= size;
                }
            }
        }
    }
}
