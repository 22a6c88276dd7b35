/*
 * Builds character models under a child object named "model". If that child exists it is emptied;
 * otherwise a new one is created. A prefab is instantiated into it and gets an Animator controller
 * and a UnitAnimationController. Its skinned mesh materials are switched to the
 * Custom/BattleCharacter shader, and textures are set on the direct children of its "root"
 * transform. InitCharacterModel reads graphic data from the cached character_graphic_infos row for
 * the key and does the setup inside the CharacterGraphicMaster callback. InitCharacterModelStage
 * takes prefab, animation and textures from UnitReferencesManager and runs straight through.
 */
using System.Linq;
using App.Common;
using App.Data;
using App.Data.Cache;
using App.Data.Master;
using App.Manager;
using App.Scene.Battle;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Util
{
    public static class ModelUtil
    {
        /// <summary>
        /// Child meshes whose names contain this suffix get the weapon texture instead of the
        /// shared texture, when a weapon texture is set.
        /// </summary>
        public static string WEAPON_SUFIX = "_weapon";
        public static string ROOT = "root";
        public static string MODEL = "model";
        /// <summary>
        /// is3D picks between a plain 3D holder and an NGUI holder on the UI layer turned 180
        /// degrees about Y; scale goes on the character itself, not the holder.
        /// </summary>
        public static void InitCharacterModel(GameObject go, string key, Vector3 scale,
            bool is3D = true, System.Action<GameObject> onComplete = null)
        {
            var csvData = GetModelCsvData(key);
            // Unknown key: returns without touching go and without calling onComplete.
            if (csvData == null)
            {
                return;
            }

            var modelGO = go.FindChildGO ("model");
            if (modelGO == null)
            {
                if(is3D){
                    modelGO = new GameObject ();
                    modelGO.transform.SetParent(go.transform, false);
                }else{
                    modelGO = NGUITools.AddChild(go);
                    modelGO.transform.localEulerAngles = new Vector3(0, 180);
                    modelGO.layer = UnityEngine.LayerMask.NameToLayer(App.Define.Layers.UI.StringValue());
                }
                modelGO.name = MODEL;
            }
            else
            {
                // When the holder is reused, the previous character is destroyed so only the new
                // one remains under it.
                modelGO.DestroyAllChildren ();
            }

            new CharacterGraphicMaster(csvData , (CharacterGraphicMaster master) =>
            {
                GameObject character;
                if(is3D)
                {
                    character = GameObject.Instantiate(master.Prefab) as GameObject;
                    character.transform.parent = modelGO.transform;
                    character.transform.localPosition = Vector3.zero;
                }
                else
                {
                    character = NGUITools.AddChild(modelGO , master.Prefab);
                    // In 2D the character is lowered by half its Y scale, e.g. scale.y of 2 places
                    // it at y = -1.
                    character.transform.localPosition = new Vector3(0, -0.5f * scale.y, 0);
                }
                character.transform.localScale = scale;
                character.transform.name = key;
                character.transform.localEulerAngles = Vector3.zero;
                // GetOrAddComponent keeps an Animator already on the prefab and only swaps its
                // controller, while UnitAnimationController is added every time.
                character.GetOrAddComponent<Animator>().runtimeAnimatorController = master.Animation;
                character.AddComponent<UnitAnimationController>();
                character.GetComponentsInChildren(typeof(SkinnedMeshRenderer))
                    .ToList().ForEach(x => {
                        var renderer = (SkinnedMeshRenderer)x;
                        renderer.sharedMaterials.ForEach(y => {
                            // sharedMaterials are the material assets themselves, so this shader
                            // change reaches every object that uses those materials.
                            y.shader = Shader.Find("Custom/BattleCharacter");
                        });
                });
                // The direct children of the transform named root are the textured meshes; each is
                // expected to carry a SkinnedMeshRenderer.
                var rootTransform = character.transform.GetChildTransformRecursive("root", true);

                for (int i = 0; i < rootTransform.childCount; i++)
                {
                    if (rootTransform.GetChild(i).name.Contains(WEAPON_SUFIX) && master.WeaponTexture != null)
                    {
                        // Reading materials rather than sharedMaterials gives this renderer its
                        // own material instance, so the texture applies to this character only.
                        rootTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = master.WeaponTexture;
                    }
                    else
                    {
                        rootTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = master.AllTexture;
                    }
                }

                // onComplete receives the instantiated character, not the "model" holder.
                if (onComplete != null)
                {
                    onComplete(character);
                }
            });
        }
        /// <summary>
        /// Stage variant: it always builds a plain 3D holder, places the character 0.45 below it,
        /// and has no completion callback.
        /// </summary>
        public static void InitCharacterModelStage(GameObject go, string key, Vector3 scale)
        {
            var modelGO = go.FindChildGO("model");
            if (modelGO == null)
            {
                modelGO = new GameObject();
                modelGO.transform.SetParent(go.transform, false);
                modelGO.name = MODEL;
            }
            else
            {
                modelGO.DestroyAllChildren();
            }

            var unitReferences = Singleton<UnitReferencesManager>.Instance.GetUnit(key);
            
            var character = GameObject.Instantiate(unitReferences.prefab) as GameObject;
            character.transform.parent = modelGO.transform;
            character.transform.localPosition = new Vector3 (0, -0.45f, 0);
            character.transform.localScale = scale;
            character.transform.name = key;
            character.transform.localEulerAngles = Vector3.zero;
            character.GetOrAddComponent<Animator>().runtimeAnimatorController = unitReferences.animation;
            character.AddComponent<UnitAnimationController>();
            character.GetComponentsInChildren(typeof(SkinnedMeshRenderer))
                .ToList().ForEach(x => {
                    var renderer = (SkinnedMeshRenderer)x;
                    renderer.sharedMaterials.ForEach(y => {
                        y.shader = Shader.Find("Custom/BattleCharacter");
                    });
                    var rootTransform = character.transform.GetChildTransformRecursive(ROOT, true);

                    for (int i = 0; i < rootTransform.childCount; i++)
                    {
                        if (rootTransform.GetChild(i).name.Contains(WEAPON_SUFIX) && unitReferences.weaponTexture != null)
                        {
                            rootTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = unitReferences.weaponTexture;
                        }
                        else
                        {
                            rootTransform.GetChild(i).GetComponent<SkinnedMeshRenderer>().materials[0].mainTexture = unitReferences.allTexture;
                        }
                    }
            });
        }

        /// <summary>
        /// Returns the StringArray of the first cached graphic info whose key matches exactly, or
        /// null when no row matches.
        /// </summary>
        public static string[] GetModelCsvData(string key)
        {
            var info = MonsumCache.StaticData.character_graphic_infos.FirstOrDefault(x => x.key == key);
            return info == null ? null : info.StringArray;
        }
    }
}
