/*
 * Adds a band sprite to a character icon. The prefab is loaded once and cached. Each
 * CreateInstance adds a copy under the parent, renames it and anchors its UISprite to the parent.
 * ResetAndUpdateAnchors then applies the layout at once rather than waiting for a later update.
 */
using UnityEngine;
using App.Define.Resource;

namespace App.View.Character.Common
{
    internal sealed class CharacterIconBandView : MonoBehaviour
    {
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue()
                                    + typeof(CharacterIconBandView).Name;

        static GameObject _prefab = null;
        static GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }

                return _prefab;
            }
        }

        internal static CharacterIconBandView CreateInstance(GameObject parent)
        {
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(CharacterIconBandView).Name;
            var widget = go.GetComponent<UISprite>();
            // Offsets from the parent's left, bottom, right and top edges.
            widget.SetAnchor(parent, 50, 48, 0, 0);
            widget.ResetAndUpdateAnchors();
            return go.GetComponent<CharacterIconBandView>();
        }
    }
}
