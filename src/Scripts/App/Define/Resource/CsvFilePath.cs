using App.Util;

namespace App.Define.Resource
{
    /// <summary>
    /// Csvパス定義.
    /// </summary>
    /// <remarks>
    /// Resources直下からのパスを定義する.
    /// </remarks>
    public enum CsvFilePath
    {
        /// <summary>
        /// キャラクター.
        /// </summary>
        [StringValue("Csv/CharacterMaster")]
        Character = 0,

        /// <summary>
        /// キャラクターのグラフィック情報.
        /// </summary>
        [StringValue("Csv/CharacterGraphicInfo")]
        CharacterGraphic,

        /// <summary>
        /// バトルスキル情報.
        /// </summary>
        [StringValue("Csv/BattleSkillInfo")]
        BattleSkill,

        /// <summary>
        /// ステージの敵配置情報
        /// </summary>
        [StringValue("Csv/StageEnemies/")]
        StageEnemy,

        /// <summary>
        /// ステージのPlayer配置情報
        /// </summary>
        [StringValue("Csv/StagePlayers/")]
        StagePlayer,

        /// <summary>
        /// ステージの敵配置情報(完全パス).
        /// </summary>
        [StringValue("Assets/Resources/Csv/StageEnemies/")]
        CompletePathStageEnemy,

        /// <summary>
        /// ステージのPlayer配置情報(完全パス).
        /// </summary>
        [StringValue("Assets/Resources/Csv/StagePlayers/")]
        CompletePathStagePlayer,

        /// <summary>
        /// ステージの完全パス
        /// </summary>
        [StringValue("Assets/Resources/Json/Stages/")]
        CompletePathStages,

        /// <summary>
        /// ステージ小物.
        /// </summary>
        [StringValue("Assets/Resources/Prefab/Battle/Stage/Blocks/Around/")]
        CompletePathAroundPrefab,

        /// <summary>
        /// ジョブ情報.
        /// </summary>
        [StringValue("Csv/JobInfo")]
        Jobs,

        /// <summary>
        /// ローカライズ文字列.
        /// </summary>
        [StringValue("Localization")]
        Localization,

        /// <summary>
        /// ロール情報.
        /// </summary>
        [StringValue("Csv/RoleInfo")]
        Roles,

        /// <summary>
        /// 特殊能力情報.
        /// </summary>
        [StringValue("Csv/AbilityInfo")]
        Abilities,

        /// <summary>
        /// 攻撃情報.
        /// </summary>
        [StringValue("Csv/AttackInfo")]
        Attacks,

        /// <summary>
        /// モンスター攻撃情報.
        /// </summary>
        [StringValue("Csv/EnemyAttackInfo")]
        EnemyAttacks,
        /// <summary>
        /// Enemy attack list table, given relative to Resources with no trailing slash or
        /// extension, like the other Csv/ table entries. It differs from the Csv/StageEnemies/
        /// folder entries, which end in a slash, and from the Assets/Resources/ complete paths in
        /// this enum. The StringValue, not the member name, carries the path, so it must match the
        /// asset's location exactly. Every member after Character = 0 takes the next implicit
        /// value. Inserting or reordering entries shifts the number of each later member, so any
        /// integer stored for a member would then map to a different path.
        /// </summary>
        [StringValue("Csv/EnemyAttackListInfo")]
        EnemyAttacksList,

        /// <summary>
        /// 攻撃間隔情報.
        /// </summary>
        [StringValue("Csv/AttackSpeedInfo")]
        AttacksSpeed,

        /// <summary>
        /// バトル計算に使う定数情報.
        /// </summary>
        [StringValue("Csv/BattleDamageConstantInfo")]
        BattleDamageConstants,

        /// <summary>
        /// 連携スキル情報.
        /// </summary>
        [StringValue("Csv/ComboSkillInfo")]
        ComboSkills,

        /// <summary>
        /// バトルスキル.
        /// </summary>
        [StringValue("Csv/BattleSkillListInfo")]
        BattleSkillList,

        /// <summary>
        /// 必殺技情報.
        /// </summary>
        [StringValue("Csv/SpecialSkillInfo")]
        SpecialSkill,

        /// <summary>
        /// モンスター情報.
        /// </summary>
        [StringValue("Csv/EnemyInfo")]
        EnemyCSV,

        /// <summary>
        /// キャラクター情報.
        /// </summary>
        [StringValue("Csv/CharacterInfo")]
        CharacterCSV,

        /// <summary>
        /// レア度情報.
        /// </summary>
        [StringValue("Csv/OfficialRarityInfo")]
        Rarity,

        /// <summary>
        /// アイテム情報.
        /// </summary>
        [StringValue("Csv/ItemInfo")]
        Item,

        /// <summary>
        /// ステージのドロップを含んだ情報.
        /// </summary>
        [StringValue("Csv/StageDropInfo")]
        StageDrop,

        /// <summary>
        /// アイテムドロップ情報.
        /// </summary>
        [StringValue("Csv/DropInfo")]
        Drop,

        /// <summary>
        /// ヘイト.
        /// </summary>
        [StringValue("Csv/HateInfo")]
        Hate,

        /// <summary>
        /// モード情報.
        /// </summary>
        [StringValue("Csv/ModeInfo")]
        Mode,

        /// <summary>
        /// ポイントパターン情報.
        /// </summary>
        [StringValue("Csv/PointPatternInfo")]
        PointPattern,

        /// <summary>
        /// ポテンシャル情報.
        /// </summary>
        [StringValue("Csv/PotentialInfo")]
        Potential,

        /// <summary>
        /// ステージ情報.
        /// </summary>
        [StringValue("Csv/StageInfo")]
        Stage,

        /// <summary>
        /// クエスト情報.
        /// </summary>
        [StringValue("Csv/QuestInfo")]
        Quest,
    }
}
