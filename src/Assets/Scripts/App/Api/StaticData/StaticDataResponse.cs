/*
 * Bundles the whole static game data set into one response object that has no behaviour of its
 * own. Most fields are arrays with one entry per record of a kind, while battle_damage_constants,
 * game_config and hate_info are single objects. mode_info and break_info share the ModeInfo
 * element type, so only the field tells those two lists apart. Code elsewhere reads fields with
 * these same names from MonsumCache.StaticData, as PotentialInfoStab does with role_infos and
 * potential_info_stabs.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.StaticData
{
	/// <summary>
	/// Static情報のAPIレスポンス
	/// </summary>
	[System.Serializable]
	public sealed class StaticDataResponse : ResponseBase
	{
		/// <summary>能力情報リスト</summary>
		public AbilityInfo[] ability_infos;
		/// <summary>力の配分情報リスト</summary>
		public AttackInfo[] attack_infos;
		/// <summary>攻撃速度情報リスト</summary>
		public AttackSpeedInfo[] attack_speed_infos;
		/// <summary>戦闘スキル情報リスト</summary>
		public BattleSkillInfo[] battle_skill_infos;
		/// <summary>戦闘スキル群情報リスト</summary>
		public BattleSkillListInfo[] battle_skill_list_infos;
		/// <summary>戦闘ダメージ定数設定情報</summary>
		public BattleDamageConstants battle_damage_constants;
        /// <summary>キャラグラ情報リスト</summary>
        public CharacterGraphicInfo[] character_graphic_infos;
		/// <summary>キャラ情報リスト</summary>
		public CharacterInfo[] character_infos;
		/// <summary>キャラランク情報リスト</summary>
		public CharacterLevelInfo[] character_level_infos;
		/// <summary>連鎖スキル情報リスト</summary>
		public ComboSkillInfo[] combo_skill_infos;
        /// <summary>エクスターエフェクト情報リスト</summary>
        public ExtraEffectInfo[] extra_effect_infos;
        /// <summary>敵攻撃情報リスト</summary>
        public EnemyAttackInfo[] enemy_attack_infos;
        /// <summary>敵攻撃群情報リスト</summary>
        public EnemyAttackListInfo[] enemy_attack_list_infos;
		/// <summary>敵情報リスト</summary>
		public EnemyInfo[] enemy_infos;
        /// <summary>各種ゲーム設定情報</summary>
        public GameConfig game_config;
		/// <summary>ヘイト情報</summary>
		public HateInfo hate_info;
        /// <summary>ホーム背景情報リスト</summary>
        public HomeBackgroundInfo[] home_background_infos;
        /// <summary>各キャラクターのホーム画面メッセージ情報リスト</summary>
        public HomeCharacterMessage[] home_character_messages;
        /// <summary>ホーム画面のお知らせ情報リスト</summary>
        public HomeInformationMessage[] home_information_messages;
		/// <summary>アイテム情報リスト</summary>
		public ItemInfo[] item_infos;
        /// <summary>転職に必要な素材情報リスト</summary>
        public JobChangeMaterialInfo[] job_change_material_infos;
		/// <summary>職業情報リスト</summary>
		public JobInfo[] job_infos;
		/// <summary>ステージ種別情報リスト</summary>
		public ModeInfo[] mode_info;
		/// <summary>ブレイク情報リスト</summary>
		public  ModeInfo[] break_info;
		/// <summary>レアリティ情報リスト</summary>
		public OfficialRarityInfo[] official_rarity_infos;
		/// <summary>性格情報リスト</summary>
		public PersonalityInfo[] personality_infos;
		/// <summary>スタンド位置情報リスト</summary>
		public PointPatternInfo[] point_pattern_infos;
		/// <summary>潜在情報リスト</summary>
		public PotentialInfo[] potential_infos;
        /// <summary>
        /// Holds PotentialInfoStab rows. PotentialInfoStab.GetByRole filters a field of this name
        /// on MonsumCache.StaticData by role key. Each row resolves its role against role_infos by
        /// key, so a row whose role_key matches no role_infos entry gets a null RoleInfo.
        /// </summary>
        public PotentialInfoStab[] potential_info_stabs;
		/// <summary>潜在種類情報リスト</summary>
		public PotentialKindInfo[] potential_kind_infos;
		/// <summary>商品情報リスト</summary>
		public ProductInfo[] product_infos;
		/// <summary>種族情報リスト</summary>
		public RaceInfo[] race_infos;
		/// <summary>役職情報リスト</summary>
		public RoleInfo[] role_infos;
        /// <summary>効果音情報リスト</summary>
        public SoundEffectInfo[] sound_effect_infos;
        ///<summary>必殺技情報リスト</summary>
        public SpecialSkillInfo[] special_skill_infos; 
		/// <summary>ヒント情報リスト</summary>
		public TipsInfo[] tips_infos;
		/// <summary>ランク情報リスト</summary>
		public UserRankInfo[] user_rank_infos;
		/// <summary>武器情報リスト</summary>
		public WeaponInfo[] weapon_infos;
	}
}
