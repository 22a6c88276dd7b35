/*
 * Holds one character's master data row and resolves its keys against the static tables in
 * MonsumCache.StaticData each time a property is read. Only the card texture is cached on the
 * instance. The string[] constructor fills fields from fixed CSV column positions. Lookups that
 * use FirstOrDefault return null for unknown keys, while the Enum.Parse properties throw. The
 * sprite-name, job-change and potential properties chain several lookups, so JobInfo,
 * OfficialRarityInfo and the job's RoleInfo must all resolve for them to work. Textures are loaded
 * through AssetBundleManager with family_key as the bundle name.
 */
using App.Util;
using App.Api.EnumModel;
using System;
using System.Linq;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class CharacterInfo
	{
		/// <summary>
		/// Star level at which IsRareStartLevel becomes true: with 4, star levels 4 and up count as
		/// rare and levels 1 to 3 do not.
		/// </summary>
		private const int MinRareStarLevel = 4;
		
		public string key;
		public string family_key;
		public int display_number;
		public string name;
		public string official_rarity_key;
		public string job_key;
		public string race_key;
		public string gender_key;
		public string[] battle_skill_keys;	// from csv "|"split
		public string special_skill_key;	// from csv
		public string combo_skill_key;	// from csv
		public string[] ability_keys;		// from csv "|"split
		public int hit_point_min;
		public int hit_point_max;
		public int physical_attack_min;
		public int physical_attack_max;
		public int physical_defense_min;
		public int physical_defense_max;
		public int magic_attack_min;
		public int magic_attack_max;
		public int magic_defense_min;
		public int magic_defense_max;
		public int locomotion;
		public string overwrite_weapon_key;
		public float body_size;
		public string personality_key;
		public int obtain_exp_bonus;
		public string collision_key;
		public float hate_rise_rate;
		public string damage_key;
		public int material_medal_gold;
		public int material_medal_silver;
		public int material_medal_bronze;

		/// <summary>
		/// Excluded from serialization. It is filled by the callback of the first successful
		/// LoadCardTextureAsync request.
		/// </summary>
		[NonSerialized]
		private UnityEngine.Texture cardTexture;
		
		public CharacterInfo ()
		{
		}
		
		/// <summary>
		/// Reads only columns 0 to 11, 22, 24, 26, 27 and 30, so fields for other columns, such as
		/// the stat ranges and personality_key, keep their defaults. An array with fewer than 31
		/// entries throws IndexOutOfRangeException.
		/// </summary>
		public CharacterInfo (string[] csv)
		{
			key = csv [0];
			family_key = csv [1];
			// display_number, locomotion and the float columns are converted through
			// DomainModelUtils casts rather than parsed directly.
			display_number = DomainModelUtils.CastToInt (csv [2]);
			name = csv [3];
			official_rarity_key = csv [4];
			job_key = csv [5];
			race_key = csv [6];
			gender_key = csv [7];
			battle_skill_keys = DomainModelUtils.SplitKeys (csv [8]);
			special_skill_key = csv [9];
			combo_skill_key = csv [10];
			ability_keys = DomainModelUtils.SplitKeys (csv [11]);
			locomotion = DomainModelUtils.CastToInt (csv [22]);
			body_size = DomainModelUtils.CastToFloat (csv [24]);
			collision_key = csv [26];
			hate_rise_rate = DomainModelUtils.CastToFloat (csv [27]);
			damage_key = csv [30];
		}
	
		public OfficialRarityInfo OfficialRarityInfo {
			get { 
				return MonsumCache.StaticData.official_rarity_infos.FirstOrDefault (x => x.key == official_rarity_key);
			}
		}
	
		public JobInfo JobInfo {
			get { 
				return MonsumCache.StaticData.job_infos.FirstOrDefault (x => x.key == job_key);
			}
		}
	
		public RaceInfo RaceInfo {
			get { 
				return MonsumCache.StaticData.race_infos.FirstOrDefault (x => x.key == race_key);
			}
		}
	
		/// <summary>
		/// Enum.Parse throws ArgumentException when gender_key names no GenderType member and
		/// ArgumentNullException when it is null. CollisionType and DamageType below behave the
		/// same way.
		/// </summary>
		public GenderType GenderType {
			get { 
				return (GenderType)Enum.Parse (typeof(GenderType), gender_key);
			}	
		}
	
		/// <summary>
		/// Keys are looked up in order, and keys with no matching BattleSkillInfo are dropped, so
		/// the result can be shorter than battle_skill_keys. ToArray builds a fresh snapshot on
		/// every read.
		/// </summary>
		public System.Collections.Generic.IEnumerable<BattleSkillInfo> BattleSkillInfos {
			get { 
				return battle_skill_keys.Select (x => MonsumCache.StaticData.battle_skill_infos.FirstOrDefault (y => y.key == x)).Where (x => x != null).ToArray ();
			}
		}
	
		public SpecialSkillInfo SpecialSkillInfo {
			get { 
				return MonsumCache.StaticData.special_skill_infos.FirstOrDefault (x => x.key == special_skill_key);
			}
		}
	
		public ComboSkillInfo ComboSkillInfo {
			get { 
				return MonsumCache.StaticData.combo_skill_infos.FirstOrDefault (x => x.key == combo_skill_key);
			}
		}
	
		public System.Collections.Generic.IEnumerable<AbilityInfo> AbilityInfos {
			get { 
				return ability_keys.Select (x => MonsumCache.StaticData.ability_infos.FirstOrDefault (y => y.key == x)).Where (x => x != null).ToArray ();
			}
		}
	
		public PersonalityInfo PersonalityInfo {
			get { 			
				return MonsumCache.StaticData.personality_infos.FirstOrDefault (x => x.key == personality_key);
			}		
		}
	
		public CollisionType CollisionType {
			get { 
				return (CollisionType)Enum.Parse (typeof(CollisionType), collision_key);
			}	
		}
	
		public DamageType DamageType {
			get { 
				return (DamageType)Enum.Parse (typeof(DamageType), damage_key);
			}	
		}

		/// <summary>
		/// すべてのマスターデータの存在するモンスターデータ
		/// </summary>
		/// <value>すべての</value>
		public static CharacterInfo[] All {
			get {
				return MonsumCache.StaticData.character_infos;
			}
		}
	
		/// <summary>
		/// First throws InvalidOperationException when the job has no material entry for this
		/// character's rarity. A null JobInfo or OfficialRarityInfo throws NullReferenceException
		/// before that.
		/// </summary>
		public JobChangeMaterialInfo JobChangeMaterialInfo {
			get {
				return JobInfo.JobChangeMaterialInfos.First (x => x.official_rarity_key == OfficialRarityInfo.key);
			}		
		}
	
		public ItemInfo[] JobChangeMaterialItemInfos {
			get {
				return JobChangeMaterialInfo.ItemInfos;
			}		
		}
	
		public string RoleFrameSpriteName {
			get {
				var star_level = OfficialRarityInfo.star_level;
				// Star level 1 uses the level 2 frame and other levels map directly. For role key
				// R, star 1 gives frame_R_r2 and star 3 gives frame_R_r3.
				return string.Format ("frame_{0}_r{1}", JobInfo.RoleInfo.key, star_level == 1 ? 2 : star_level);
			}		
		}
	
		public string DamageTypeSpriteName {
			get {
				// Formats the enum member name, so damage_key must parse as a DamageType or this
				// throws.
				return string.Format ("status_damage_type_{0}", DamageType);
			}		
		}

		public PotentialInfo[] PotentialInfos {
			get {
				return JobInfo.RoleInfo.PotentialInfos;
			}
		}
	
		public PlayerStageInfo CreateStageInfo (int level = 1, int potential_level = 0)
		{
			// Builds a PlayerStageInfo from a four-item array ordered key, name, level, potential
			// level, with both numbers written as decimal strings.
			return new PlayerStageInfo (new []{key, name, level.ToString (), potential_level.ToString ()});
		}



		/// <summary>
		/// Linear search over All; returns null when no character has the key.
		/// </summary>
		public static CharacterInfo GetItem(string characterKey)
		{
			return CharacterInfo.All.FirstOrDefault( x=> x.key == characterKey);
		}
		/// <summary>
		/// モンスターの立ち絵(card)のテクスチャを非同期でロードする
		/// キャッシュするので、2回目以降は直ぐにロード完了
		/// </summary>
		/// <param name="completion">Completion.</param>
		public void LoadCardTextureAsync(Action<UnityEngine.Texture> completion)
		{
			// Once a callback has stored the texture, later calls complete at once with the cached
			// value. Calls made before the first callback runs still see null and each start their
			// own load.
			if (cardTexture == null)
			{
				try
				{
					Manager.AssetBundleManager.GetItemAsync<UnityEngine.Texture> (Data.AssetBundleTypes.Character, family_key, family_key + "_card", texture =>
						{
							this.cardTexture = texture;
							completion (texture);
						}
					);
				}
				catch (UnityEngine.MissingReferenceException)
				{
					// If the request throws MissingReferenceException, the cache stays empty and
					// completion is not called for this attempt.
					this.cardTexture = null;
				}
				
			}
			else
			{
				completion(cardTexture);
			}
			
		}
		/// <summary>
		/// モンスターの立ち絵(detail)のテクスチャを非同期でロードする
		/// </summary>
		/// <param name="completion">Completion.</param>
		public void LoadDetailCardTexture(Action<UnityEngine.Texture> completion)
		{
			// Not cached: every call issues a new request for the family_key + _detail asset in
			// the same bundle.
			Manager.AssetBundleManager.GetItemAsync<UnityEngine.Texture> (Data.AssetBundleTypes.Character, family_key, family_key + "_detail", completion);
		}
		/// <summary>
		/// Loads the family_key + _quest texture with the same uncached request as
		/// LoadDetailCardTexture.
		/// </summary>
		public void LoadQuestCardTexture(Action<UnityEngine.Texture> completion)
		{
			Manager.AssetBundleManager.GetItemAsync<UnityEngine.Texture> (Data.AssetBundleTypes.Character, family_key, family_key + "_quest", completion);
		}

		/// <summary>
		/// コンボスキルの有無
		/// </summary>
		/// <value><c>true</c> if this instance has combo skill; otherwise, <c>false</c>.</value>
		public bool HasComboSkill {
			get {
				return !string.IsNullOrEmpty (combo_skill_key);
			}
		}
		/// <summary>
		/// 特殊スキルの有無
		/// </summary>
		/// <value><c>true</c> if this instance has special skill; otherwise, <c>false</c>.</value>
		public bool HasSpecialSkill {
			get 
			{
				return !string.IsNullOrEmpty (special_skill_key);
			}
		}
		/// <summary>
		/// 特殊スキルがあり、感電キーがある場合 = TRUE
		/// </summary>
		public bool HasSpecialContactSkill
		{
			get
			{
				// The && short-circuits, so SpecialSkillInfo is looked up only when a key exists.
				// A key with no matching SpecialSkillInfo then throws NullReferenceException.
				// HasSpecialReleaseSkill works the same way.
				return this.HasSpecialSkill && !string.IsNullOrEmpty(this.SpecialSkillInfo.special_skill_contact_key);
			}
		}
		/// <summary>
		/// 特殊スキルがあり、発動キーがある場合 = TRUE
		/// </summary>
		public bool HasSpecialReleaseSkill
		{
			get
			{
				return this.HasSpecialSkill && !string.IsNullOrEmpty(this.SpecialSkillInfo.special_skill_release_key);
			}
		}
		/// <summary>
		/// バトルスキルの有無
		/// </summary>
		/// <value><c>true</c> if this instance has battle skills; otherwise, <c>false</c>.</value>
		public bool HasBattleSkills {
			get {
				// Checks for null as well as empty. Keys that fail to resolve still count, so this
				// can be true while BattleSkillInfos is empty.
				return battle_skill_keys != null && battle_skill_keys.Length > 0;		
			}
		}
		/// <summary>
		/// アビリティの有無
		/// </summary>
		/// <value><c>true</c> if this instance has abilities; otherwise, <c>false</c>.</value>
		public bool HasAbilities {
			get {
				return ability_keys != null && ability_keys.Length > 0;
			}
		}

		/// <summary>
		/// レア後の初期開始レベルか
		/// </summary>
		public bool IsRareStartLevel
		{
			get
			{
				// Throws NullReferenceException when official_rarity_key has no matching
				// OfficialRarityInfo.
				return MinRareStarLevel <= this.OfficialRarityInfo.star_level;
			}
		}
	}
}
