/*
 * Shows one player's slot in the multiplayer preparation screen: name, comment, one of that
 * player's characters, a player-number sprite and a waiting mask. CreateInstance instantiates a
 * prefab that is cached statically. Set fills the row from a PlayerInfo and a character position,
 * and UnSet returns the row to the waiting state. Each setter property writes straight to its
 * widgets. MaskType also records its value so that IsPartySelecting can report it. A click on the
 * character frame plays a sound and passes the character to OnClickCharacter, together with
 * whether it belongs to a player other than the local one.
 */
using System;
using App.View.Control;
using App.Scene.Battle.UI;
using App.Localize;
using UnityEngine;
using App.Data.Cache;
using App.Common;
using App.Manager;
using App.Data.Master;
using App.Define;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using UniRx;

namespace App.View.StagePreparation
{
	/// <summary>
	/// マルチ用プレイヤー.
	/// </summary>
	internal sealed class StagePreparationMultiPlayerRowView : MonoBehaviour
	{
		private static readonly string PrefabPath = (Define.Resource.PrefabDirectoryPath.ViewStagePreparation.StringValue() + typeof(StagePreparationMultiPlayerRowView).Name);
		/// <summary>
		/// The prefab is loaded on first use and kept for every later row; Unity's overloaded null
		/// check makes it load again if the cached asset has been destroyed.
		/// </summary>
		private static GameObject _prefab;
		private static GameObject Prefab
		{
			get
			{
				if (_prefab == null)
				{
					_prefab = Resources.Load<GameObject>(PrefabPath);
				}
				return _prefab;
			}
		}

		private App.Api.DomainModel.UserCharacterInfo _userCharacterInfo;
		private App.View.Control.PlayerInfo _player;

		internal App.View.Control.PlayerInfo Player
		{
			get { return _player; }
			set
			{
				_player = value;
				// A null player clears both labels to empty strings.
				this.GetChildComponent<UILabel>(Controls.LabelPlayerName).text = value != null ? value.UserName : string.Empty;
				this.GetChildComponent<UILabel>(Controls.LabelComment).text = value != null ? value.Comment : string.Empty;
				// The target mark is shown only when the row's player has the same Uid as the
				// locally cached user.
				this.FindChildGO(Controls.TargetMark).SetActive(value != null && value.Uid == MonsumCache.Uid);
			}
		}
		
		internal UserCharacterInfo UserCharacterInfo
		{
			get { return _userCharacterInfo; }
			set
			{
				_userCharacterInfo = value;
				var jobFrame = this.GetChildComponent<UISprite>(Controls.SpriteJobFrame);
				var iconTexture = this.GetChildComponent<UITexture>(Controls.TextureCharacterIcon);
				var level = this.GetChildComponent<UILabel>(Controls.LabelLevel);
				var levelMax = this.GetChildComponent<UISprite>(Controls.SpriteLevelMax);
				var roleFrame = this.GetChildComponent<UISprite>(Controls.SpriteRoleFrame);
				// The empty state hides the job frame and both level widgets, clears the icon
				// texture and switches the frame sprite; it does not touch the gray-out.
				if (value == null)
				{
					jobFrame.gameObject.SetActive(false);
					iconTexture.mainTexture = null;
					level.gameObject.SetActive(false);
					levelMax.gameObject.SetActive(false);
					roleFrame.spriteName = "frame_empty";
				}
				else
				{
					jobFrame.spriteName = value.CharacterInfo.OfficialRarityInfo.JobWinSpriteName;
					jobFrame.gameObject.SetActive(true);
					this.GetChildComponent<UILabel>(Controls.LabelJobName).text =
						value.JobInfo.short_name;
					roleFrame.spriteName = value.CharacterInfo.RoleFrameSpriteName;
					// The card texture arrives asynchronously, and the callback assigns it
					// whenever loading finishes.
					value.CharacterInfo.LoadCardTextureAsync(texture =>
					{
						iconTexture.mainTexture = texture;
					});

					// Both level widgets are hidden first, so exactly one of the three branches
					// below makes a widget visible.
					level.gameObject.SetActive(false);
					levelMax.gameObject.SetActive(false);

					// Perfection is checked before max level, so a character that has both flags
					// shows "lv_max_s".
					if(value.IsPerfection)
					{
						levelMax.spriteName = "lv_max_s";
						levelMax.gameObject.SetActive(true);
					}
					else if (value.IsMaxLevel)
					{
						levelMax.spriteName = "lv_max";
						levelMax.gameObject.SetActive(true);
					}
					else
					{
						level.text = value.Decorate().Level;
						level.gameObject.SetActive(true);
					}
					// A filled slot is un-grayed here; Set assigns MaskType afterwards, so a
					// waiting mask can gray the slot again.
					this.FindChildGO(Controls.Container).SetGrayOut(false);
				}
			}
		}
		
		private MultiPlayerRowMaskType _maskType;

		internal MultiPlayerRowMaskType MaskType
		{
			set
			{
				_maskType = value;
				var loading = this.FindChildGO(Controls.IconLoading);
				var container = this.FindChildGO(Controls.Container);
				var label = this.GetChildComponent<UILabel>(Controls.LabelMask);
				// Wanted and DeckSelect both gray the container and show the loading icon, and
				// differ only in label text; None and any unlisted value clear the mask.
				switch (value)
				{
					// 対象プレイヤー入室待ち
					case MultiPlayerRowMaskType.Wanted:
						container.SetGrayOut(true);
						loading.SetActive(true);
						label.text = MonsumLocalization.Get(LocalizationKey.multi_play_waiting_wanted);
						break;

					// 対象プレイヤー編成中
					case MultiPlayerRowMaskType.DeckSelect:
						container.SetGrayOut(true);
						loading.SetActive(true);
						label.text = MonsumLocalization.Get(LocalizationKey.multi_play_waiting_party_select);
						break;

					case MultiPlayerRowMaskType.None:
					default:
						container.SetGrayOut(false);
						label.text = string.Empty;
						loading.SetActive(false);
						break;
				}
			}
		}

		internal bool IsPartySelecting
		{
			get
			{
				// True only while DeckSelect is the most recent value written to MaskType.
				return _maskType == MultiPlayerRowMaskType.DeckSelect;
			}
		}

		internal int PlayerNum
		{
			set
			{
				var spritePlayerNumber = this.GetChildComponent<UISprite>(Controls.SpritePlayerNumber);
				// The sprite name is built from the number, so a value of 3 selects "multi_3p".
				spritePlayerNumber.spriteName = string.Format("multi_{0}p", value);
			}
		}
		
		/// <summary>
		/// The bool argument is true when the clicked character belongs to a player other than the
		/// local one.
		/// </summary>
		internal Action<UserCharacterInfo, bool> OnClickCharacter { get; set; }
		
		/// <summary>
		/// Child paths relative to the row root, resolved through their StringValue attributes.
		/// </summary>
		private enum Controls
		{
			[StringValue("Loading")]
			IconLoading,
			[StringValue("MaskLabel")]
			LabelMask,
			[StringValue("Container")]
			Container,

			[StringValue("Container/TargetMark")]
			TargetMark,
			[StringValue("Container/JobFrame")]
			SpriteJobFrame,
			[StringValue("Container/JobFrame/Label")]
			LabelJobName,
			[StringValue("Container/RoleFrame")]
			SpriteRoleFrame,
			[StringValue("Container/RoleFrame/Texture")]
			TextureCharacterIcon,
			[StringValue("Container/Level")]
			LabelLevel,
			[StringValue("Container/LevelMax")]
			SpriteLevelMax,
			[StringValue("Container/PlayerNumber")]
			SpritePlayerNumber,
			[StringValue("Container/PlayerName")]
			LabelPlayerName,
			[StringValue("Container/Comment")]
			LabelComment,
			[StringValue("Container/StampView")]
			StampView
		}

		#region 初期化

		private void OnEnable()
		{
			var roleFrameWidget = this.GetChildComponent<UIWidget>(Controls.SpriteRoleFrame);
			roleFrameWidget.OnClickAsObservableWithRepeatCommonChain(this, 0.05)
				.Subscribe(_ =>
				{
					// Clicks on an empty frame are ignored, and ownership is worked out from the
					// current Player at click time.
					if (UserCharacterInfo != null)
					{
						Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button);
						OnClickCharacter(UserCharacterInfo, Player.Uid != MonsumCache.Uid);
					}
				})
				.AddTo(this);
		}

		/// <summary>
		/// マルチ・プレイヤーコンテナ生成.
		/// </summary>
		internal static StagePreparationMultiPlayerRowView CreateInstance(GameObject parent)
		{
			var prefabGo = NGUITools.AddChild(parent, Prefab);
			// The instance is renamed to the class name, so it does not keep the name Unity gives
			// clones.
			prefabGo.name = typeof(StagePreparationMultiPlayerRowView).Name;
			var script = prefabGo.GetComponent<StagePreparationMultiPlayerRowView>();
			return script;
		}

		/// <summary>
		/// characterPosition indexes the player's UserCharacterInfos, with 0 selecting the first
		/// character. Only a confirmed player updates the number sprite and the character; an
		/// unconfirmed one empties the character and keeps the previous number sprite. MaskType is
		/// set last so that its gray-out overrides the un-gray done by the UserCharacterInfo
		/// setter.
		/// </summary>
		internal void Set(App.View.Control.PlayerInfo player, int characterPosition, MultiPlayerRowMaskType maskType)
		{
			Player = player;
			if (player != null && player.IsConfirm)
			{
				PlayerNum = player.PlayerNum;
				UserCharacterInfo = Player.UserCharacterInfos[characterPosition];
			}
			else
			{
				UserCharacterInfo = null;
			}
			MaskType = maskType;
		}

		/// <summary>
		/// プレイヤー退出の場合.
		/// </summary>
		internal void UnSet()
		{
			// Wanted grays the row, and the null-character path below never un-grays it, so the
			// row stays masked while its labels are cleared.
			MaskType = MultiPlayerRowMaskType.Wanted;
			Player = null;
			UserCharacterInfo = null;
			UnsetPlayerNum();
		}

		/// <summary>
		/// プレイヤー退出の場合PlayerNum解除.
		/// </summary>
		internal void UnsetPlayerNum()
		{
			var spritePlayerNumber = this.GetChildComponent<UISprite>(Controls.SpritePlayerNumber);
			// An empty sprite name removes the number shown in this row.
			spritePlayerNumber.spriteName = string.Empty;
		}

		internal void ShowStamp(string stampName)
		{
			var stamp = this.GetChildComponent<StampView>(Controls.StampView);
			// The coroutine runs on this row, so Unity stops the stamp animation if the row's
			// GameObject is deactivated or destroyed.
			StartCoroutine(stamp.Show(stampName));
		}
		#endregion
	}
}
