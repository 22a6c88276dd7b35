/*
 * Per-player data stored as JSON in a Photon player's "PlayerInfo" custom property; ToObject reads
 * it back, and BattlePlayerInfos keeps only entries with IsConfirm set.
 */
using System;
using App.Api.DomainModel;
using UnityEngine;

namespace App.View.Control
{
	[Serializable]
	public sealed class PlayerInfo
	{
		public string Uid;
		public string UserName;
		public string Comment;
		public int PlayerNum;
		public int DeckId;
		public UserCharacterInfo[] UserCharacterInfos;
		public bool IsConfirm;

		public static PlayerInfo ToObject(ExitGames.Client.Photon.Hashtable customProperties)
		{
			return JsonUtility.FromJson<PlayerInfo>((string)customProperties["PlayerInfo"]);
		}
	}
}
