/*
 * Block that hurts the player on trigger contact. A contact counts only when damage is positive,
 * the collider is tagged Player and the player's action has started. The amount then comes from
 * the block's BattleBlockInfo, not from the damage field, and is applied to the player with the
 * block damage colour. Subclasses reuse OnTriggerEnterCall and AllowCollision from their own
 * trigger handlers.
 */
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    using Common = App.Common;
    public class BlockDamage : Block
    {
        [Header("ダメージ")]
        public int damage;
        public Unit.BattleBlockInfo battleUnitInfo;
        public Api.EnumModel.AttributeType attributeType;
        public Api.EnumModel.DamageType damageType;

        #region プロパティ

        public bool IsDealDamage
        {
            get { return this.damage > 0; }
        }

        #endregion

        #region 初期化
        public void InitData()
        {
            base.InitData();
            // Battle info is built with 0 hit points; BlockDestructible replaces it with one
            // seeded from its own HP.
            this.battleUnitInfo = new Unit.BattleBlockInfo(this, 0);
        }

        #endregion
        #region 衝突処理

        void OnTriggerEnter(Collider other)
        {
            OnTriggerEnterCall(other);
        }

        protected void OnTriggerEnterCall(Collider other)
        {
            if (this.IsDealDamage && other.tag == Define.Tags.Player.StringValue())
            {
                if (Common.Singleton<MasterController>.Instance.turnsController.StartActionPlayer)
                {
                    this.DealDamage(other);
                }
            }
        }

        public void DealDamage(Collider other)
        {
            var targetPlayer = other.transform.GetComponent<Unit.UnitPlayer>();

            int damage = this.battleUnitInfo.CalculateDamage(targetPlayer.battleUnitInfo, Api.EnumModel.DamageFormulaType.none, this.attributeType, 0, Define.Battle.AttackSourceType.normal);

            targetPlayer.Damage(damage, Define.Battle.DamageColor.Block);
        }

        #endregion
        #region Private Variables
        /// <summary>
        /// Stricter than the damage gate: it also requires the player to still be moving, and it
        /// expects the collider to carry a UnitPlayer.
        /// </summary>
        protected bool AllowCollision(Collider other)
        {
            return other.tag == Define.Tags.Player.StringValue() &&
                    Common.Singleton<MasterController>.Instance.turnsController.StartActionPlayer &&
                    !other.GetComponent<Unit.UnitPlayer>().movementUnit.isMovementComplete;
        }
        #endregion
    }
}
