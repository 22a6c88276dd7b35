/*
 * Adds the RoleIconView prefab under the given parent, names it after the class and sets its
 * UISprite to roleInfo.IconName; roleInfo is read directly, so it must not be null.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Define.Resource;

namespace App.View.Character.Common
{
    sealed class RoleIconView : MonoBehaviour
    {
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue() + typeof(RoleIconView).Name;

        internal static RoleIconView CreateInstance( GameObject parent, RoleInfo roleInfo )
        {
            var prefab = Resources.Load <GameObject>(PrefabPath);
			var go = NGUITools.AddChild(parent, prefab);
			go.name = typeof(RoleIconView).Name;
            var textureSet = go.GetComponent<UISprite>();
            textureSet.spriteName = roleInfo.IconName;
			return go.GetComponent<RoleIconView>();
        }
    }
}
