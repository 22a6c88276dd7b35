/*
 * Converts between levels and cumulative experience using the cached level table, and computes the
 * experience needed between two levels. Each call scans All, and ExpToLevel relies on the table
 * being ordered by rising exp.
 */
using App.Util;
using App.Data.Cache;
using System;
using System.Linq;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class CharacterLevelInfo
	{
		public int level;
		public int exp;

		public CharacterLevelInfo ()
		{
		}
	
		/// <summary>
		/// キャッシュしているすべてのCharacterLevelInfoを返す
		/// </summary>
		/// <value>すべての</value>
		public static CharacterLevelInfo[] All {
			get {
				return MonsumCache.StaticData.character_level_infos;
			}
		}
	
		/// <summary>
		/// レベルから累積経験値を取得する
		/// </summary>
		/// <returns>累積経験値を返します</returns>
		/// <param name="level">取得するレベル</param>
		public static int LevelToExp (int level)
		{
			// First throws InvalidOperationException when the level is not in the table.
			return All.First (x => x.level == level).exp;
		}
	
		/// <summary>
		/// 累積経験値からレベルを取得する
		/// </summary>
		/// <returns>累積経験値からレベルを取得します</returns>
		/// <param name="exp">経験値</param>
		public static int ExpToLevel (int exp)
		{
			// Takes the last row whose exp does not exceed the value. With rows 1:0, 2:100 and
			// 3:250, an exp of 180 gives level 2. A value below the first row's exp throws,
			// because Last finds no row.
			return All.Where (x => x.exp <= exp).Last ().level;
		}
	
		/// <summary>
		/// 2つのレベル間に必要な経験値数を取得する
		/// </summary>
		/// <returns>2つのレベル間に必要な経験数を返します</returns>
		/// <param name="fromLevel">開始レベル</param>
		/// <param name="toLevel">終了レベル</param>
		public static int LevelUpExp (int fromLevel, int toLevel)
		{
			if (toLevel <= fromLevel) {
				throw new ArgumentException ("toLevelはfromLevelよりも大きい値を指定してください", "toLevel");
			}
		
			// With the rows above, LevelUpExp(1, 3) returns 250 - 0 = 250.
			return LevelToExp (toLevel) - LevelToExp (fromLevel);
		}
	}
}
