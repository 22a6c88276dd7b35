/*
 * Caches textures by string id in a singleton dictionary so that callers can fetch them
 * synchronously once an asynchronous load has finished. The home background's three layers are
 * requested one at a time from the "home" asset bundle, and each is stored as it arrives. The
 * caller's callback fires after the third layer is cached, or at once if all three are already
 * present. Unloading removes those three entries, and ClearAllTextures empties the whole cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Common;
using App.Data;

namespace App.Manager
{
    public class TextureMemoryManager : Singleton<TextureMemoryManager>
    {
        /// <summary>
        /// Keyed by asset name. The first texture added under an id is kept, and later adds with
        /// the same id are ignored.
        /// </summary>
        private Dictionary<string, Texture> texturesDic = new Dictionary<string, Texture>();

        /// <summary>
        /// Shared out-slot for GetTexture. It holds the last texture found, or null after a miss.
        /// </summary>
        private Texture tempTexture = null;


        private void AddTexture(string id, Texture texture)
        {
            if(!this.texturesDic.ContainsKey(id))
            {
                this.texturesDic.Add(id, texture);
            }
            return;
        }

        private void DeleteTexture(string id)
        {
            if(this.texturesDic.ContainsKey(id))
            {
                this.texturesDic.Remove(id);
            }
            return;
        }

        /// <summary>
        /// Returns true for an empty array.
        /// </summary>
        private bool HasAllKeys(string[] keys)
        {
            for(int i=0; i<keys.Length; ++i)
            {
                if(!this.texturesDic.ContainsKey(keys[i]))
                {
                    return false;
                }
            }
            return true;
        }


        public void ClearAllTextures()
        {
            this.texturesDic.Clear();
            return;
        }

        public Texture GetTexture(string id)
        {
            if (this.texturesDic.TryGetValue(id, out tempTexture))
            {
                return (tempTexture);
            }
            else
            {
                return (null);
            }
        }

        public void LoadHomeBackgroundTexture(Action onComplete)
        {
            string[] keys = new string[]
            {
                "bg_home_morning_back",
                "bg_home_morning_middle",
                "bg_home_morning_front"
            };
            // If any layer is missing, all three are requested again. AddTexture skips ids that
            // are already cached.
            if(!Singleton<TextureMemoryManager>.Instance.HasAllKeys(keys))
            {
                AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Other, "home", keys[0], delegate (Texture texture1)
                {
                    this.AddTexture(keys[0], texture1);
                    // Each request starts inside the previous callback, so the loads run one after
                    // another in back, middle, front order.
                    AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Other, "home", keys[1], delegate (Texture texture2)
                    {
                        this.AddTexture(keys[1], texture2);
                        AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Other, "home", keys[2], delegate (Texture texture3)
                        {
                            this.AddTexture(keys[2], texture3);
                            onComplete();
                        });
                    });
                });;
            }
            else
            {
                onComplete();
            }
            return;
        }

        /// <summary>
        /// Only drops the dictionary references. No texture object is destroyed here.
        /// </summary>
        public void UnLoadHomeBackgroundTexture()
        {
            this.DeleteTexture("bg_home_morning_back");
            this.DeleteTexture("bg_home_morning_middle");
            this.DeleteTexture("bg_home_morning_front");
            return;
        }
    }
}
