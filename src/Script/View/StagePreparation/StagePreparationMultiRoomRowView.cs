/*
 * Shows one joinable room in a room list: the host's name, comment and rank, the quest and stage
 * names, the member count and a character. CreateInstance instantiates a prefab that is cached
 * statically, fills the widgets through the Room setter and stores two callbacks. OnEnable wires
 * the character frame to onClickCharacter and the background to onClickRoom, using the room name
 * stored by the Room setter. Unity runs OnEnable during AddChild, before the callbacks are stored,
 * but the subscriptions read the fields only when a click happens, so the later assignment still
 * takes effect.
 */
using App.Api.DomainModel;
using System;
using UnityEngine;
using App.Localize;
using App.View.Control;
using App.Api.DomainModelDecorator;
using App.Data.Master;
using UniRx;
using App.Manager;
using App.Common;
using App.Define;

namespace App.View.StagePreparation
{
	/// <summary>
	/// マルチルーム行　モデル.
	/// </summary>
	internal sealed class StagePreparationMultiRoomRowView : MonoBehaviour
	{
		private static readonly string PrefabPath = (Define.Resource.PrefabDirectoryPath.ViewStagePreparation.StringValue() + typeof(StagePreparationMultiRoomRowView).Name);
		/// <summary>
		/// The prefab is loaded once and shared by every room row; Unity's overloaded null check
		/// makes it load again if the cached asset has been destroyed.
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
		private string roomName;

		private MultiRoomInfo Room
		{
			set
			{
				this.GetChildComponent<UILabel>(Controls.LabelPlayerName).text = value.UserName;
				this.GetChildComponent<UILabel>(Controls.LabelComment).text = value.Comment;
				// The rank label is the localized rank word, a colon and the number, so rank 25
				// gives that word followed by ": 25".
				this.GetChildComponent<UILabel>(Controls.LabelRank).text = string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.user_rank), value.Rank);
				this.GetChildComponent<UILabel>(Controls.LabelQuestName).text = value.QuestName;
				this.GetChildComponent<UILabel>(Controls.LabelStageName).text = value.StageName;
				this.GetChildComponent<UILabel>(Controls.LabelMemberCount).text = value.MemberCountLabel;
				// The character setter reads members of the value without a null check, so the
				// room is expected to carry a character.
				UserCharacterInfo = value.UserCharacter;
				// The room name is stored only so that the background click can pass it to
				// onClickRoom.
				roomName = value.RoomName;
			}
		}

		private UserCharacterInfo UserCharacterInfo
		{
			get
			{
				return _userCharacterInfo;
			}
			set
			{
				_userCharacterInfo = value;
				var jobFrame = this.GetChildComponent<UISprite>(Controls.SpriteJobFrame);
				var iconTexture = this.GetChildComponent<UITexture>(Controls.TextureCharacterIcon);
				var level = this.GetChildComponent<UILabel>(Controls.LabelLevel);
				var levelMax = this.GetChildComponent<UISprite>(Controls.SpriteLevelMax);
				var roleFrame = this.GetChildComponent<UISprite>(Controls.SpriteRoleFrame);

				// Unlike the player row, there is no empty-slot branch here, and the gray-out is
				// never touched.
				jobFrame.spriteName = value.CharacterInfo.OfficialRarityInfo.JobWinSpriteName;
				jobFrame.gameObject.SetActive(true);
				this.GetChildComponent<UILabel>(Controls.LabelJobName).text =
					value.JobInfo.short_name;
				roleFrame.spriteName = value.CharacterInfo.RoleFrameSpriteName;
				value.CharacterInfo.LoadCardTextureAsync(texture =>
				{
					iconTexture.mainTexture = texture;
				});

				// Both level widgets are hidden first, so exactly one of the branches below makes
				// a widget visible.
				level.gameObject.SetActive(false);
				levelMax.gameObject.SetActive(false);

				// Perfection takes precedence, so a character that is both perfected and at max
				// level shows "lv_max_s".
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
			}
		}

		/// <summary>
		/// Child paths relative to the row root, resolved through their StringValue attributes.
		/// </summary>
		private enum Controls
		{
			[StringValue("Container/Background")]
			Background,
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
			[StringValue("Container/Rank")]
			LabelRank,
			[StringValue("Container/PlayerName")]
			LabelPlayerName,
			[StringValue("Container/QuestName")]
			LabelQuestName,
			[StringValue("Container/StageName")]
			LabelStageName,
			[StringValue("Container/Comment")]
			LabelComment,
			[StringValue("Container/MemberCount")]
			LabelMemberCount,
		}

		#region 初期化

		private void OnEnable()
		{
			var roleFrameWidget = this.GetChildComponent<UIWidget>(Controls.SpriteRoleFrame);
			roleFrameWidget.OnClickAsObservableWithRepeatCommonChain(this, 0.05)
				.Subscribe(_ =>
				{
					// Clicks on the frame do nothing until a character has been assigned.
					if (UserCharacterInfo != null)
					{
						Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button);
						onClickCharacter(UserCharacterInfo);
					}
				})
				.AddTo(this);

			var background = this.GetChildComponent<UIWidget>(Controls.Background);
			background.OnClickAsObservableWithRepeatCommonChain(this, 0.05)
				.Subscribe(_ =>
				{
					// A null or empty room name blocks both the sound and the room callback.
					if (!String.IsNullOrEmpty(roomName))
					{
						Singleton<SoundManager>.Instance.PlaySe(SEType.S0002Button);
						onClickRoom(roomName);
					}
				})
				.AddTo(this);
		}

		/// <summary>
		/// Receives the room name when the background is clicked; it is set only by CreateInstance.
		/// </summary>
		private System.Action<string> onClickRoom;

		/// <summary>
		/// Receives the row's character when its frame is clicked; it is set only by
		/// CreateInstance.
		/// </summary>
		private System.Action<UserCharacterInfo> onClickCharacter;

		/// <summary>
		/// ルーム行生成.
		/// </summary>
		internal static StagePreparationMultiRoomRowView CreateInstance(GameObject parent, MultiRoomInfo roomInfo, System.Action<string> onClickRoom, System.Action<App.Api.DomainModel.UserCharacterInfo> onClickCharacter)
		{
			var prefabGo = NGUITools.AddChild(parent, Prefab);
			// The instance is renamed to the class name, so it does not keep the name Unity gives
			// clones.
			prefabGo.name = typeof(StagePreparationMultiRoomRowView).Name;
			var script = prefabGo.GetComponent<StagePreparationMultiRoomRowView>();
			script.Room = roomInfo;
			script.onClickRoom = onClickRoom;
			script.onClickCharacter = onClickCharacter;
			return script;
		}

		#endregion
		
	}
}
