/*
 * Shows an enemy attack name on a tinted label that appears at once and then fades out. InitData
 * must run first: it finds the BackGround child and the Label and DamageTypeIcon under it, then
 * activates the background. setSkill fills in the name and icon, tints the background by damage
 * type and fades the whole object away.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Util;

namespace App.Scene.Battle.UI
{
    /// <summary>
    /// Enemy Skill Label表示制御用
    /// </summary>
    public class EnemySkillLabelController : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// ラベル
        /// </summary>
        private UILabel Label;
        /// <summary>
        /// 背景
        /// </summary>
        private UISprite BackGround;
        /// <summary>
        /// ダメージタイプアイコン
        /// </summary>
        private UISprite DamageTypeIcon;

        /// <summary>
        /// 事前初期化
        /// </summary>
        public void InitData ()
        {
            this.BackGround = this.transform.FindChild ("BackGround").GetComponent<UISprite>();
            this.Label = this.BackGround.transform.FindChild ("Label").GetComponent<UILabel>();
            this.DamageTypeIcon = this.BackGround.transform.FindChild ("DamageTypeIcon").GetComponent<UISprite>();
            this.BackGround.gameObject.SetActive(true);
        }

        /// <summary>
        /// 敵攻撃時Label
        /// </summary>
        public void setSkill(EnemyAttackInfo enemyAttackInfo)
        {
            // A zero-duration TweenAlpha to 1 makes the label fully opaque at once, before the new
            // text is shown.
            TweenAlpha.Begin(this.gameObject, 0f, 1.0f);
            Label.text = enemyAttackInfo.name;
            DamageTypeIcon.spriteName = enemyAttackInfo.IconEnemyBattleSkill;
            // Physical and magical attacks each get a fixed tint, and every other damage type
            // shares a third one.
            if (enemyAttackInfo.AttackInfo.DamageType == DamageType.physical)
            {
                BackGround.color = new Color32(246, 144, 52, 255);
            } else if (enemyAttackInfo.AttackInfo.DamageType == DamageType.magical)
            {
                BackGround.color = new Color32(243, 109, 251, 255);
            } else
            {
                BackGround.color = new Color32(235, 238, 105, 255);
            }

            // Fades to transparent over 0.2 seconds after a one-second delay, so the label stays
            // readable for about a second.
            TweenAlpha.Begin(this.gameObject, 0.2f, 0f).delay = 1f;
        }
    }
}
