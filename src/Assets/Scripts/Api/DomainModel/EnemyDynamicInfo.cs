/*
 * Builds an enemy's battle values for one stage by combining a stat CSV row with an
 * EnemyStageInfo. The constructor keeps the row and reads the key and min/max pairs through the
 * CsvColumns indices. It turns each pair into one stat for the stage's level with
 * DomainModelUtils.CalculateStat. Attack list, body size, type, break keys and mode keys are
 * copied from the stage info instead. The properties then resolve the stored keys against
 * MonsumCache.StaticData on each read.
 */
using System;
using System.Linq;
using App.Util;
using App.Api.EnumModel;
using App.Data.Cache;

namespace App.Api.DomainModel
{
	/// <summary>
	/// 敵のダイナミック情報
	/// </summary>
	[Serializable]
	public sealed class EnemyDynamicInfo
	{
		/// <summary>
		/// ステータス指定キー
		/// </summary>
		public string enemy_info_key;
		/// <summary>
		/// HP
		/// </summary>
		public int hit_point;
		/// <summary>
		/// 物攻
		/// </summary>
		public int physical_attack;
		/// <summary>
		/// 魔攻
		/// </summary>
		public int magic_attack;
		/// <summary>
		/// 物防
		/// </summary>
		public int physical_defense;
		/// <summary>
		/// 魔防
		/// </summary>
		public int magic_defense;
		/// <summary>
		/// 体幅
		/// </summary>
		public float body_size;
		/// <summary>
		/// キャラ種別キー = string型だが、EnumModel.EnemyTypeに入る値しか入れない
		/// </summary>
		public string enemy_type_key;
		/// <summary>
		/// 持つ攻撃キー
		/// </summary>
		public string enemy_attack_list_key;
		/// <summary>
		/// ブレイスキル発動条件キー
		/// </summary>
		public string[] break_keys;
		/// <summary>
		/// 発動モード条件キー
		/// </summary>
		public string[] mode_keys;
		
		/// <summary>
		/// 内部動作用
		/// </summary>
		private string[] csv;

		public EnemyDynamicInfo (string[] csv, EnemyStageInfo enemyStageInfo)
		{
			// Must run first, because every GetCsvValue call below reads this field; moving it
			// later makes those calls throw NullReferenceException.
			this.csv = csv;
			this.enemy_info_key = this.GetCsvValue (CsvColumns.EnemyInfoKey);
			// Each stat passes the stage level together with the raw minimum and maximum column
			// strings, so the same row yields different values at different levels.
			this.hit_point = DomainModelUtils.CalculateStat (enemyStageInfo.level, GetCsvValue (CsvColumns.MinHitPoint), GetCsvValue (CsvColumns.MaxHitPoint));
			this.physical_attack = DomainModelUtils.CalculateStat (enemyStageInfo.level, GetCsvValue (CsvColumns.MinPhysicalAttack), GetCsvValue (CsvColumns.MaxPhysicalAttack));
			this.physical_defense = DomainModelUtils.CalculateStat (enemyStageInfo.level, GetCsvValue (CsvColumns.MinPhysicalDefense), GetCsvValue (CsvColumns.MaxPhysicalDefense));
			this.magic_attack = DomainModelUtils.CalculateStat (enemyStageInfo.level, GetCsvValue (CsvColumns.MinMagicalAttack), GetCsvValue (CsvColumns.MaxMagicalAttack));
			this.magic_defense = DomainModelUtils.CalculateStat (enemyStageInfo.level, GetCsvValue (CsvColumns.MinMagicalDefense), GetCsvValue (CsvColumns.MaxMagicalDefense));
			this.enemy_attack_list_key = enemyStageInfo.enemy_attack_list_key;
			this.body_size = enemyStageInfo.body_size;
			// Stored as text, and the EnemyType property parses it back.
			this.enemy_type_key = enemyStageInfo.enemy_type_key.ToString ();
			// Break and mode keys arrive as single strings on the stage info and are split into
			// arrays here.
			this.break_keys = DomainModelUtils.SplitKeys (enemyStageInfo.break_keys);
			this.mode_keys = DomainModelUtils.SplitKeys (enemyStageInfo.mode_keys);
		}

		/// <summary>
		/// 敵の情報
		/// </summary>
		public EnemyInfo EnemyInfo {
			get { 
				return MonsumCache.StaticData.enemy_infos.FirstOrDefault (x => x.key == this.enemy_info_key);
			}		
		}
		
		/// <summary>
		/// キャラクター種別
		/// </summary>
		public EnemyType EnemyType {
			get {
				return (EnemyType)Enum.Parse (typeof(EnemyType), this.enemy_type_key);
			}	
		}
		
		/// <summary>
		/// エネミー行動リスト
		/// </summary>
		public EnemyAttackListInfo EnemyAttackListInfo {
			get { 
				return MonsumCache.StaticData.enemy_attack_list_infos.FirstOrDefault (x => x.key == this.enemy_attack_list_key);
			}
		}
		
		/// <summary>
		/// ブレイクスキル情報
		/// </summary>
		public System.Collections.Generic.IEnumerable<ModeInfo> BreakInfo {
			get {
				// Returns ModeInfo records taken from the break_info table, not mode_info. Keys
				// with no match are dropped.
				return this.break_keys.Select (x => MonsumCache.StaticData.break_info.FirstOrDefault (y => y.key == x)).Where (x => x != null).ToArray ();
			}
		}
		
		/// <summary>
		/// モード情報
		/// </summary>
		public System.Collections.Generic.IEnumerable<ModeInfo> ModeInfo {
			get {
				return this.mode_keys.Select (x => MonsumCache.StaticData.mode_info.FirstOrDefault (y => y.key == x)).Where (x => x != null).ToArray ();
			}
		}
		
		/// <summary>
		/// AI制御が持たされているか
		/// </summary>
		/// <value><c>true</c> if this instance has attacks; otherwise, <c>false</c>.</value>
		public bool HasAttacks {
			get {
				return !string.IsNullOrEmpty (this.enemy_attack_list_key);
			}
		}

		
		/// <summary>
		/// Indexes the stored row directly, so a row too short for the requested column throws
		/// IndexOutOfRangeException.
		/// </summary>
		private string GetCsvValue (CsvColumns column)
		{
			return csv [(int)column];
		}
		
		/// <summary>
		/// Column positions in the stat row; column 1 is not read by this class.
		/// </summary>
		private enum CsvColumns
		{
			EnemyInfoKey = 0,
			MinHitPoint = 2,
			MaxHitPoint = 3,
			MinPhysicalAttack = 4,
			MaxPhysicalAttack = 5,
			MinPhysicalDefense = 6,
			MaxPhysicalDefense = 7,
			MinMagicalAttack = 8,
			MaxMagicalAttack = 9,
			MinMagicalDefense = 10,
			MaxMagicalDefense = 11
		}
	}
}
