/*
 * Adds a selection marker with a number to a character icon. The prefab is cached after its first
 * load, and CreateInstance anchors the sprite to the parent's edges. Number writes the value into
 * the child label.
 */
using App.Define.Resource;
using UnityEngine;

namespace App.View.Character.Common
{
    internal sealed class CharacterIconSelectView : MonoBehaviour
    {
        enum Controls
        {
            [StringValue("Label")]
            Label
        }

        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue()
                                    + typeof(CharacterIconSelectView).Name;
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

        internal static CharacterIconSelectView CreateInstance(GameObject parent)
        {
            var go = NGUITools.AddChild(parent, Prefab);
            go.name = typeof(CharacterIconSelectView).Name;
            var widget = go.GetComponent<UISprite>();
            // Offsets from the parent's left, bottom, right and top edges; the negative values
            // keep the marker within a corner of the parent.
            widget.SetAnchor(parent, -15, -12, -83, -80);
            widget.ResetAndUpdateAnchors();
            return go.GetComponent<CharacterIconSelectView>();
        }

        /// <summary>
        /// Write-only property; for example, assigning 3 shows "3".
        /// </summary>
        internal int Number
        {
            set
            {
                this.GetChildComponent<UILabel>(Controls.Label).text = value.ToString();
            }
        }
    }
}
