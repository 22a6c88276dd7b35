/*
 * Builds one row of the battle result screen from a TokkouInfo. CreateInstance loads the prefab,
 * adds a copy under the parent, renames it and assigns the info. The write-only Tokkou setter then
 * fills the role frame sprite, starts loading the card texture and writes the label.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.Define.Resource;

namespace App.View.BattleResult
{
    /// <summary>
    /// バトル結果画面に表示される特攻挺のセル
    /// </summary>
    internal sealed class TokkouCharacterRowView : MonoBehaviour
    {
        /// <summary>
        /// Each StringValue is the child path that GetChildComponent looks up under this object.
        /// </summary>
        enum Controls
        {
            [StringValue("SpriteRole")]
            SpriteRole,

            [StringValue("Texture")]
            Texture,

            [StringValue("Label")]
            Label
        }

        static readonly string PrefabPath = PrefabDirectoryPath.ViewBattleResult.StringValue()
                                    + typeof(TokkouCharacterRowView).Name;

        public static TokkouCharacterRowView CreateInstance(GameObject parent, TokkouInfo tokkouInfo)
        {
            // The prefab is loaded through Resources.Load on every call; this view does not cache
            // it in a static field.
            var go = NGUITools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
            go.name = typeof(TokkouCharacterRowView).Name;
            var instance = go.GetComponent<TokkouCharacterRowView>();
            instance.Tokkou = tokkouInfo;
            return instance;
        }

        TokkouInfo Tokkou
        {
            set
            {
                this.GetChildComponent<UISprite>(Controls.SpriteRole).spriteName = value.CharacterInfo.RoleFrameSpriteName;
                // The texture is assigned only when the load callback runs, so the label and frame
                // can appear before the card image.
                value.CharacterInfo.LoadCardTextureAsync(x =>
                    this.GetChildComponent<UITexture>(Controls.Texture).mainTexture = x);
                // The leverage number is followed directly by the localized unit text with no
                // separator; for example, leverage 3 gives "3" and then the unit.
                this.GetChildComponent<UILabel>(Controls.Label).text = string.Format("{0}{1}", value.leverage, Localize.MonsumLocalization.Get(Localize.LocalizationKey.leverage_unit));
            }
        }
    }
}
