/*
 * Drives the small floating label set over one player's unit. It shows a player-number tag and
 * class icon, and in online play it also shows a shortened user name tinted by player number.
 * Skill-icon calls are forwarded to the matching player frame, which is looked up by battle id.
 * The battle id is stored by InitData, so the forwarding methods need InitData to have run.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using App.View.Common;
using System.Linq;
using App.Api;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Manager;
using App.Scene.Battle.Unit;
using App.Util;

namespace App.Scene.Battle.UI
{
	public class Player2DUIController : Unit2DUIController
	{
		[SerializeField] UISprite classIconSprite;

		int playerId;
		MonsumGameFontLabel _playerNameLabel;
		public MonsumGameFontLabel PlayerNameLabel
		{
			get
			{
				if (_playerNameLabel == null)
					_playerNameLabel = GetComponentsInChildren<MonsumGameFontLabel>().First(x => x.gameObject.name.Equals("player_name_label"));
				return _playerNameLabel;
			}
		}

		MonsumGameFontLabel _userNameLabel;
		public MonsumGameFontLabel UserNameLabel
		{
			get
			{
				if (_userNameLabel == null)
					_userNameLabel = GetComponentsInChildren<MonsumGameFontLabel>().First(x => x.gameObject.name.Equals("user_name_label"));
				return _userNameLabel;
			}
		}


		Color _nameLabelColor;
		public Color NameLabelColor {
			get {
				// The label's own color is cached only while the field still equals
				// default(Color). After that, the cached or assigned value is returned.
				if (_nameLabelColor == default(Color))
					_nameLabelColor = PlayerNameLabel.color;
				return _nameLabelColor;
			}
			set {
				_nameLabelColor = value;
				// Setting the color paints both the player tag and the user name.
				PlayerNameLabel.color = value;
				UserNameLabel.color = value;
			}
		}


		PlayerLockLabelManager playerLockLabelManager;
		public PlayerLockLabelManager PlayerLockLabelManager
		{
			get
			{
				if (playerLockLabelManager == null)
					playerLockLabelManager = transform.GetComponentInChildren<PlayerLockLabelManager>();
				return this.playerLockLabelManager;
			}
		}

		public void InitData(UnitPlayer unitPlayer)
		{
			PlayerNameLabel.text = unitPlayer.BattleCharacterInfo.player_num + "P";
			classIconSprite.spriteName = unitPlayer.userCharacterInfo.RoleInfo.IconName;
			playerId = unitPlayer.battleId;

			// Names and team colors appear only inside a Photon room or in debug mode. Otherwise
			// both labels are hidden.
			if (PhotonNetwork.inRoom || MasterController.Instance.IsDebugModeToPhoton)
			{
				PlayerNameLabel.gameObject.SetActive(true);
				UserNameLabel.gameObject.SetActive(true);

				UserNameLabel.text = Ellipsis(unitPlayer.BattleCharacterInfo.user_name, 10);

				// Player numbers outside 1–4 leave the label color unchanged.
				switch (unitPlayer.BattleCharacterInfo.player_num)
				{
					case 1: NameLabelColor = ColorUtil.HexToColor("ff0a33"); break;
					case 2: NameLabelColor = ColorUtil.HexToColor("00c6ff"); break;
					case 3: NameLabelColor = ColorUtil.HexToColor("ffe20a"); break;
					case 4: NameLabelColor = ColorUtil.HexToColor("00ff33"); break;
				}
			}
			else
			{
				PlayerNameLabel.gameObject.SetActive(false);
				UserNameLabel.gameObject.SetActive(false);
			}

			InitData();
			CalculatePositionScale();
			// The completion flag is set last, after the base setup and position scaling have run.
			initDataComplete = true;
		}

		public void SetPlayerTagLabel(string playerName)
		{
		    UserNameLabel.text = playerName;
		}

		public void AddBattleSkillIcon(BattleSkillType battleSkillType)
		{
			// Each of these calls looks up the player frame by the id stored in InitData and
			// forwards to it.
			MasterController.Instance.battleUIController.GetPlayer(playerId).AddBattleSkillIcon(battleSkillType);
		}

		public void RemoveBattleSkillIcon(BattleSkillType battleSkillType)
		{
			MasterController.Instance.battleUIController.GetPlayer(playerId).RemoveBattleSkillIcon(battleSkillType);
		}

		public void RemoveAttributeBattleSkillIcon()
		{
			MasterController.Instance.battleUIController.GetPlayer(playerId).RemoveAttributeBattleSkillIcon();
		}

		public void SetProvAttributeBattleSkillIcon(BattleSkillType battleSkillType)
		{
			MasterController.Instance.battleUIController.GetPlayer (playerId).SetProvAttributeBattleSkillIcon (battleSkillType);
		}

		public void DeleteProvAttributeBattleSkillIcon()
		{
			MasterController.Instance.battleUIController.GetPlayer (playerId).DeleteProvAttributeBattleSkillIcon ();
		}

		bool IsChar2Byte(char c)
		{
			// Characters in the listed narrow ranges count as width 1, and every other character
			// counts as width 2.
			return !(
				'\u0000' <= c && c < '\u0081' ||
				c == '\uF870' ||
				'\uFF61' <= c && c < '\uFFA0' ||
				'\uF871' <= c && c < '\uF874'
			);
		}
			
		string Ellipsis(string st, int byteLength)
		{
			var chars = st.ToCharArray();

			var byteCount = 0;
			chars.ForEach(x => byteCount += (IsChar2Byte(x) ? 2 : 1));

			// When the total width exceeds the limit, characters are kept while they fit in the
			// limit minus 2, then "..." is added. With limit 10, "abcdefghijkl" (width 12) becomes
			// "abcdefgh...". Six wide characters (width 12) keep four, and five wide characters
			// (width 10) stay unchanged.
			if (byteCount > byteLength)
			{
				var length = 0;
				var list = new System.Collections.Generic.List<char>();

				for (int i = 0; i < st.Length; i++) 
				{
					var len = IsChar2Byte (st [i]) ? 2 : 1;
					
					if (length + len > byteLength - 2) 
					{
						st = new string (list.ToArray ()) + "...";
						break;
					}

					list.Add (st [i]);
					length += len;
				}
			}

			return st;
		}
	}
}
