/*
 * Adds a lock sprite to a character icon. The prefab is cached after its first load.
 * CreateInstance anchors the UISprite to the parent with fixed edge offsets and refreshes the
 * anchors at once.
 */
using App.Define.Resource;
using UnityEngine;

namespace App.View.Character.Common
{
    internal sealed class CharacterIconLockView : MonoBehaviour
    {
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue()
                                    + typeof(CharacterIconLockView).Name;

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

        internal static CharacterIconLockView CreateInstance(GameObject parent)
        {
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(CharacterIconLockView).Name;
            var widget = go.GetComponent<UISprite>();
            // Offsets from the parent's left, bottom, right and top edges; the top offset places
            // the sprite below the parent's top edge.
            widget.SetAnchor(parent, 75, 14, 0, -61);
            widget.ResetAndUpdateAnchors();
            return go.GetComponent<CharacterIconLockView>();
        }
    }
}
