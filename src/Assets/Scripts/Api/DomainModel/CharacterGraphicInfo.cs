using System;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class CharacterGraphicInfo
	{
		public string key;
		/// <summary>
		/// プレハブの名前
		/// </summary>
		public string prefab;
		/// <summary>
		/// 容姿
		/// </summary>
		public string all;
		/// <summary>
		/// 武器
		/// </summary>
		public string weapon;
		/// <summary>
		/// アニメーション
		/// </summary>
		public string animation;

		/// <summary>
		/// Reads columns 0 to 4. StringArray returns them in the same order, so its output can be
		/// fed back into this constructor.
		/// </summary>
		public CharacterGraphicInfo(string[] csv)
		{
			key = csv[0];
			prefab = csv[1];
			all = csv[2];
			weapon = csv[3];
			animation = csv[4];
		}

		// utility

		public string[] StringArray => new[] {key, prefab, all, weapon, animation};
	}
}
