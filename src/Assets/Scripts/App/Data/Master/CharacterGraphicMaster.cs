/*
 * Reads one character graphics row and loads the assets it names. The animator controller is
 * loaded at once from Resources. The prefab, the full texture and, if one is listed, the weapon
 * texture are then requested from the character asset bundle one after another, each request
 * starting inside the previous callback. onLoaded is called from the last callback in that chain,
 * so the asset properties should be read only after it.
 */
using UnityEngine;
using App.Define.Resource;
using App.Manager;
using App.Util;
using System;

namespace App.Data.Master
{
    /// <summary>
    /// キャラグラフィックマスタ。生成時にアセットバンドルからモデルとテクスチャを読み込む
    /// </summary>
    public class CharacterGraphicMaster : Base.MasterBase
    {
        public string key;
        public string prefab;
        public string all;
        public string weapon;
        public string animation;

        public GameObject Prefab { get; private set; }

        public Texture AllTexture { get; private set; }

        public Texture WeaponTexture { get; private set; }

        public RuntimeAnimatorController Animation { get; private set; }

        public CharacterGraphicMaster() {
            key = String.Empty;
            prefab = String.Empty;
            all = String.Empty;
            weapon = String.Empty;
            animation = String.Empty;
        }

        /// <summary>
        /// csvの行から読み込み、読み込みが終わったらonLoadedを呼ぶ
        /// </summary>
        public CharacterGraphicMaster(string[] csv, Action<CharacterGraphicMaster> onLoaded) : base(csv)
        {
            this.csvFiles = CsvFilePath.CharacterGraphic.StringValue();

            key = csv[0];
            prefab = csv[1];
            all = csv[2];
            weapon = CastToString(csv[3]);
            animation = csv[4];

            // All bundle requests share the family key derived from the row key.
            var familyKey = MonsumUtil.GetFamilyKey(key);
            // The animator comes from Resources, not the bundle, and is set before any bundle
            // request returns.
            Animation = Resources.Load<RuntimeAnimatorController>(DirectoryPath.CharacterAnimator.StringValue() + animation);
            AssetBundleManager.GetItemAsync<GameObject>(AssetBundleTypes.Character, familyKey, prefab, go => {
                Prefab = go;
                AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Character, familyKey, all, allTexture => {
                    AllTexture = allTexture;
                    // If column 3 is empty, the chain ends after the full texture and
                    // WeaponTexture stays unset.
                    if (string.IsNullOrEmpty(weapon)) {
                        onLoaded(this);
                        return;
                    }
                    AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Character, familyKey, weapon, weaponTexture => {
                        WeaponTexture = weaponTexture;
                        onLoaded(this);
                    });
                });
            });
        }

        /// <summary>
        /// Writes back only the five source columns. The loaded assets are not part of the row.
        /// </summary>
        public override string[] GenerateCsvData() {
            return new string[]{
                key,
                prefab,
                all,
                weapon,
                animation
            };
        }
    }
}
