/*
 * One drawn character together with its new flag.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ガチャ結果情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GachaResultInfo
	{
		public CharacterInfo character_info;
		public bool new_flag;
	}
}
