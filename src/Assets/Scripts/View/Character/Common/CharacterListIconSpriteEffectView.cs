/*
 * Adds an effect sprite to a character list icon. The prefab is cached after its first load.
 * CreateInstance anchors the sprite to the parent with fixed edge offsets and refreshes the
 * anchors at once. EffectType picks the sprite from the enum's StringValue.
 */
using App.Define.Resource;
using UnityEngine;

namespace App.View.Character.Common
{
    internal sealed class CharacterListIconSpriteEffectView : MonoBehaviour
    {
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue()
                                    + typeof(CharacterListIconSpriteEffectView).Name;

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
        
        /// <summary>
        /// Write-only property; the sprite name is the StringValue of the chosen effect type.
        /// </summary>
        internal CharacterListIconSpriteEffectTypes EffectType
        {
            set
            {
                GetComponent<UISprite>().spriteName = value.StringValue();
            }
        }

        internal static CharacterListIconSpriteEffectView CreateInstance(GameObject parent)
        {
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(CharacterListIconSpriteEffectView).Name;
            var widget = go.GetComponent<UISprite>();
            // Offsets from the parent's left, bottom, right and top edges, which inset the sprite
            // by 20 vertically.
            widget.SetAnchor(parent, 0, 20, 0, -20);
            widget.ResetAndUpdateAnchors();
            return go.GetComponent<CharacterListIconSpriteEffectView>();
        }
    }
}
