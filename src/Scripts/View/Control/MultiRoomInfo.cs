/*
 * Room summary serialized with JsonUtility into the "RoomInfo" room property. JsonUtility handles
 * only the public fields, so RoomName, MaxPlayers and PlayerCount keep their defaults after
 * ToObject.
 */
using System;
using App.Api.DomainModel;
using UnityEngine;

namespace App.View.Control
{
	[Serializable]
	public sealed class MultiRoomInfo
	{
		public string UserName;
		public string Comment;
		public int Rank;
		public UserCharacterInfo UserCharacter;
		public string QuestName;
		public string StageName;

		public string RoomName { get; set; }

		public int MaxPlayers { get; set; }

		public int PlayerCount { get; set; }

		/// <summary>
		/// For example, 2 players in a 4-player room gives "2/4".
		/// </summary>
		public string MemberCountLabel
		{
			get
			{
				return string.Format("{0}/{1}", PlayerCount, MaxPlayers);
			}
		}

		public static MultiRoomInfo ToObject(ExitGames.Client.Photon.Hashtable customProperties)
		{
			return JsonUtility.FromJson<MultiRoomInfo>((string)customProperties["RoomInfo"]);
		}
	}
}
