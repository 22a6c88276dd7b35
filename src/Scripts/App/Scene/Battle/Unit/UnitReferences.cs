/*
 * Loads one character's graphics from a downloaded asset bundle on disk. InitData is a coroutine
 * that waits for Unity's cache, reads the bundle through WWW and pulls the prefab and textures
 * from it. It loads the animator controller from Resources, then unloads the bundle while keeping
 * the loaded assets. ClearMemory drops all the references.
 */
using UnityEngine;
using System.Collections;
using App.Api.DomainModel;
using App.Define.Resource;
using App.Util;
using App.Data;

namespace App.Scene.Battle.Unit
{
    public class UnitReferences
    {
        public string key { get; set; }

        public GameObject prefab { get; set; }

        public Texture allTexture { get; set; }

        public Texture weaponTexture { get; set; }

        public RuntimeAnimatorController animation { get; set; }

        public Texture detailTexture { get; set; }

        public Texture cardTexture { get; set; }

        public Texture specialSkillTexture { get; set; }

        public IEnumerator InitData(CharacterGraphicInfo characterGraphicInfo)
        {
            var familyKey = MonsumUtil.GetFamilyKey(characterGraphicInfo.key);
            // The path uses the family key, not the graphic key, so every key with the same family
            // key reads the same bundle. The card, detail and special skill textures are named
            // after that family key too.
            var url = "file://" + Application.persistentDataPath + "/downloaded/" + AssetBundleTypes.Character.StringValue() + "/" + familyKey;

            while (!Caching.ready)
            {
                yield return null;
            }

            var www = new WWW(url);
            yield return www;
            // On a load error the error is logged, all properties are left as they were, and the
            // coroutine ends.
            var bundle = string.IsNullOrEmpty(www.error) ? www.assetBundle : null;
            if (bundle == null)
            {
                Debug.LogError("Failed to load asset bundle: " + url + " " + www.error);
                www.Dispose();
                yield break;
            }
            //Init Data
            key = characterGraphicInfo.key;
            prefab = bundle.LoadAsset<GameObject>(characterGraphicInfo.prefab);
            allTexture = bundle.LoadAsset<Texture>(characterGraphicInfo.all);
            // The weapon texture is optional. Without a name, it keeps its previous value.
            if (!string.IsNullOrEmpty(characterGraphicInfo.weapon))
            {
                weaponTexture = bundle.LoadAsset<Texture>(characterGraphicInfo.weapon);
            }
            animation = Resources.Load<RuntimeAnimatorController>(DirectoryPath.CharacterAnimator.StringValue() + characterGraphicInfo.animation);
            cardTexture = bundle.LoadAsset<Texture>(familyKey + "_card");
            detailTexture = bundle.LoadAsset<Texture>(familyKey + "_detail");
            specialSkillTexture = bundle.LoadAsset<Texture>(familyKey + "_special_skill");
            // Unload(false) frees the bundle but keeps the assets already loaded from it.
            bundle.Unload(false);
            www.Dispose();
        }

        public void ClearMemory()
        {
            key = string.Empty;
            prefab = null;
            allTexture = null;
            weaponTexture = null;
            cardTexture = null;
            detailTexture = null;
            specialSkillTexture = null;
            animation = null;
        }
    }
}
