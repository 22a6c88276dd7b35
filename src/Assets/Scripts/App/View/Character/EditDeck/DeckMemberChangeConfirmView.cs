/*
 * Loads the deck-change confirmation prefab and fills its two ChangeCharacterStatusView children,
 * one with the character before the change and one with the character after it. CreateInstance
 * instantiates the prefab with no parent. SetData passes each argument straight to its status
 * view, so a null side shows dashes.
 */
using UnityEngine;
using App.Api.DomainModel;
using System;
using App.Define.Resource;
using App.Util;

namespace App.View.Character.EditDeck
{
    /// <summary>
    /// デッキメンバー変更確認ビュー
    /// </summary>
    internal sealed class DeckMemberChangeConfirmView : MonoBehaviour
    {
        /// <summary>
        /// 子要素のパスのEnum
        /// </summary>
        private enum Controls
        {
            [StringValue("BeforeCharacterStatus")]
            Before,
            [StringValue("AfterCharacterStatus")]
            After,
        }

        /// <summary>
        /// The path is the deck-edit prefab directory plus the class name, so the prefab asset must
        /// carry the class's name.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterEditDeck.StringValue() + typeof(DeckMemberChangeConfirmView).Name;

        internal static DeckMemberChangeConfirmView CreateInstance()
        {
            var prefab = Resources.Load<GameObject> (PrefabPath);
            var instance = UnityEngine.Object.Instantiate (prefab) as GameObject;

            // Replaces the "(Clone)" suffix that Unity adds to instantiated objects.
            instance.name = typeof(DeckMemberChangeConfirmView).Name;

            // Unity returns null here if the prefab root lacks this component.
            return instance.GetComponent<DeckMemberChangeConfirmView>();
        }

        internal void SetData(UserCharacterInfo before, UserCharacterInfo after)
        {
            this.GetChildComponent<ChangeCharacterStatusView>(Controls.Before).UserCharacterInfo = before;
            this.GetChildComponent<ChangeCharacterStatusView>(Controls.After).UserCharacterInfo = after;
        }
    }
}
