/*
 * Serializable weapon record with key, name and combo distance; All exposes the cached static
 * weapon list, and Texture returns a new empty Texture on every access.
 */
using System;
using App.Api.StaticData;
using App.Data.Cache;
using UnityEngine;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class WeaponInfo
    {
        public WeaponInfo()
        {
        }

        public string key;
        public string name;
        public double combo_distance;

        public static WeaponInfo[] All
        {
            get { return MonsumCache.StaticData.weapon_infos; }
        }


        public Texture Texture
        {
            get
            {
                var texture = new Texture();
                return texture;
            }
        }
    }
}
