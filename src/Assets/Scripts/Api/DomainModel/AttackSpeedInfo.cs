/*
 * Holds the travel speed and sound keys for one attack type, read from a six-column CSV row whose
 * first column names the AttackType.
 */
using System;
using System.Globalization;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class AttackSpeedInfo
	{
		public string key;
		/// <summary>
		/// 移動速度
		/// </summary>
		public float speed;
		/// <summary>
		/// 移動開始時のサウンドマスタキー
		/// </summary>
		public string start_sound_key;
		/// <summary>
		/// 移動中のサウンドマスタキー
		/// </summary>
		public string loop_sound_key;
		/// <summary>
		/// 壁に衝突した時のサウンドマスタキー
		/// </summary>
		public string block_collision_sound_key;
		/// <summary>
		/// キャラクターに衝突した時のサウンドマスタキー
		/// </summary>
		public string unit_collision_sound_key;

		public AttackSpeedInfo(string[] csv)
		{
			// An empty key column falls back to the normal attack type's name, so AttackType still
			// has a name to parse.
			key = !string.IsNullOrEmpty(csv[0]) ? csv[0] : AttackType.normal.ToString();
			// Parsed with the invariant culture, so a value like "1.5" reads the same under any
			// device locale; an empty column gives 0.
			speed = !string.IsNullOrEmpty(csv[1]) ? float.Parse(csv[1], CultureInfo.InvariantCulture) : 0;
			start_sound_key = csv[2];
			loop_sound_key = csv[3];
			block_collision_sound_key = csv[4];
			unit_collision_sound_key = csv[5];
		}

		public AttackType AttackType => (AttackType)Enum.Parse(typeof(AttackType), key);
	}
}
