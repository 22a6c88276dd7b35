/*
 * Cycles a UISprite through a list of battle skill types, showing one small icon per type and
 * advancing on every 60th frame once master data has loaded. InitData creates the list, so it must
 * run before Add, Remove or Update touch it. Add and Remove also show or hide the sprite.
 */
using System.Collections.Generic;
using App.Api.EnumModel;
using App.Common;
using App.Define.Battle;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class BattleSkillIcon : MonoBehaviour
    {
        [SerializeField]
        private UISprite bs_icon_sprite;

        private List<BattleSkillType> list_icons;
        private int index;

        private void Update()
        {
            if (App.Common.Singleton<MasterController>.Instance.dataInitComplete && Time.frameCount % 60 == 0)
            {
                if (list_icons.Count > 0)
                {
                    // Wraps the index after a Remove shrinks the list or after the last icon was
                    // shown; for example, three icons show 0, 1, 2 and then 0 again.
                    if (index >= list_icons.Count)
                    {
                        index = 0;
                    }

                    bs_icon_sprite.spriteName = BattleConstants.BS_SMALL_ICON + list_icons[index].ToString();
                    index++;
                }
            }
        }

        public void InitData()
        {
            index = 0;
            list_icons = new List<BattleSkillType>();
            bs_icon_sprite.spriteName = string.Empty;
            bs_icon_sprite.gameObject.SetActive(true);
        }

        public void Add(BattleSkillType battleSkillType)
        {
            list_icons.Add(battleSkillType);

            if (list_icons.Count > 0)
            {
                bs_icon_sprite.gameObject.SetActive(true);
            }
        }

        public void Remove(BattleSkillType battleSkillType)
        {
            list_icons.Remove(battleSkillType);

            if (list_icons.Count == 0)
            {
                bs_icon_sprite.gameObject.SetActive(false);
            }
        }
    }
}
