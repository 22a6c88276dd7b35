using App.Api.EnumModel;
using App.Define.Battle;
using UnityEngine;

namespace App.Scene.Battle.Unit.Interfaces
{
    /// <summary>
    /// BattleUnitInfoの共通情報を外部から参照するためのインターフェース.
    /// </summary>
    public interface IBattleUnitInfo
    {
        /// <summary>
        /// The damage methods below take the concrete BattleUnitInfo as defender, not this
        /// interface. Every formulaType parameter defaults to none, except in
        /// CalculatePhyscicalDenfense, where callers must pass it. damage_value defaults to 0.0f
        /// and logCombat to true.
        /// </summary>
        DamageColor DamageColor { get; }

        /// <summary>
        /// Get-only, like DamageColor; damageType below is the only member settable through this
        /// interface.
        /// </summary>
        UnitType UnitType { get; }

        /// <summary>
        /// 与えるダメージの属性を取得します。
        /// </summary>
        DamageType damageType { get; set; }

        #region 攻撃値計算式
        /// <summary>
        /// ダメージ計算.
        /// </summary>
        /// <returns>計算されたダメージ値.</returns>
        /// <param name="defender">被攻撃者.</param>
        /// <param name="formulaType">式タイプ.</param>
        /// <param name="attributeType">攻撃属性.</param>
        /// <param name="damage_value">バトルスキルの攻撃力.</param>
        /// <param name="attackSourceType">attack source type.</param>
        int CalculateDamage(BattleUnitInfo defender, DamageFormulaType formulaType = DamageFormulaType.none, AttributeType attributeType = AttributeType.none, float damage_value = 0.0f, AttackSourceType attackSourceType = AttackSourceType.normal);
        
        /// <summary>
        /// 魔法攻撃力算出.
        /// </summary>
        /// <returns>魔法攻撃力.</returns>
        /// <param name="formulaType">攻撃式の種類.</param>
        /// <param name="damage_value">追加ダメージ値.</param>
        /// <param name="logCombat">戦闘ログ記録有無.</param>
        int CalculateMagicalAttack(DamageFormulaType formulaType = DamageFormulaType.none, float damage_value = 0.0f, bool logCombat = true);

        /// <summary>
        /// 物理攻撃力算出.
        /// </summary>
        /// <returns>攻撃力.</returns>
        /// <param name="formulaType">攻撃式の種類.</param>
        /// <param name="damage_value">スキル攻撃力.</param>
        /// <param name="logCombat">戦闘ログ記録有無.</param>
        int CalculatePhysicalAttack(DamageFormulaType formulaType = DamageFormulaType.none, float damage_value = 0.0f, bool logCombat = true);

        /// <summary>
        /// 魔法防御力算出.
        /// </summary>
        /// <returns>魔法防御力.</returns>
        /// <param name="formulaType">攻撃式の種類.</param>
        /// <param name="logCombat">戦闘ログ記録有無.</param>
        int CalculateMagicalDefense(DamageFormulaType formulaType = DamageFormulaType.none, bool logCombat = true);

        /// <summary>
        /// 物理防御力算出.
        /// </summary>
        /// <returns>防御力.</returns>
        /// <param name="formulaType">攻撃式の種類.</param>
        /// <param name="logCombat">戦闘ログ記録有無.</param>
        int CalculatePhyscicalDenfense(DamageFormulaType formulaType, bool logCombat = true);
        #endregion

        /// <summary>
        /// 被攻撃者のバトルスキル.
        /// </summary>
        void AddCollisionBattleSkills(BattleUnitInfo defender);

        /// <summary>
        /// The one member returning a Unity type; it lets callers reach the unit's Transform
        /// through this interface.
        /// </summary>
        Transform GetTransformBattleUnit();
    }
}
