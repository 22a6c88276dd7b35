/*
 * Small battle-skill icon sprite that can show a skill's icon, lay a provisional icon over it and
 * fall back to the stored one. Set stores the sprite name built from BS_SMALL_ICON plus the skill
 * type. SetProv shows a name without storing it, so DeleteProv can bring back the stored icon.
 * Delete clears the stored name and hides the sprite. InitData must run first to fetch the
 * UISprite.
 */
using App.Api.EnumModel;
using App.Common;
using App.Define.Battle;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class AttributeBattleSkillIcon : MonoBehaviour
    {
        private UISprite bs_icon_sprite;
        private string spriteName;

        public void InitData()
        {
            this.bs_icon_sprite = this.GetComponent<UISprite>();
            bs_icon_sprite.spriteName = string.Empty;
        }

        public void Set(BattleSkillType battleSkillType)
        {
            this.spriteName = BattleConstants.BS_SMALL_ICON + battleSkillType.ToString();
            this.Set(this.spriteName);
        }

        private void Set(string spriteName)
        {
            // Every string set turns the sprite on, even an empty name.
            this.bs_icon_sprite.gameObject.SetActive(true);
            bs_icon_sprite.spriteName = spriteName;
        }

        public void SetProv(BattleSkillType battleSkillType)
        {
            this.Set(BattleConstants.BS_SMALL_ICON + battleSkillType.ToString());
        }
        public void Delete()
        {
            this.spriteName = string.Empty;
            this.Set(this.spriteName);
            // Set turns the sprite on, so it is turned off again last.
            this.bs_icon_sprite.gameObject.SetActive(false);
        }

        public void DeleteProv()
        {
            // After Delete the stored name is empty, so this turns the sprite on with no sprite
            // name.
            this.Set(this.spriteName);
        }
    }
}
