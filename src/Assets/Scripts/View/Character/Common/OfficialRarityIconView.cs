/*
 * Loads the OfficialRarityIconView prefab from Resources and adds it as an NGUI child of the given
 * parent, naming the new object after the class; the component has no other behaviour.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Define.Resource;

namespace App.View.Character.Common
{
    sealed class OfficialRarityIconView : MonoBehaviour
    {
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue() + typeof(OfficialRarityIconView).Name;
        
        public static OfficialRarityIconView CreateInstance( GameObject parent )
        {
            var prefab = Resources.Load <GameObject>(PrefabPath);
			var go = NGUITools.AddChild(parent, prefab);
			go.name = typeof(OfficialRarityIconView).Name;
			return go.GetComponent<OfficialRarityIconView>();
        }
    }
}
