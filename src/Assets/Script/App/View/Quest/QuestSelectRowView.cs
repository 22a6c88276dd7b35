/*
 * Displays one row of the quest selection list and runs its time-dependent state. CreateInstance
 * adds the prefab under a parent. SetData then fills the icon, attribute, stage status, name and
 * boost label, and starts two countdowns. All times are offsets added to dataGetTime. The boost
 * timer clears the label when the boost expires. The quest timer first counts down to opening
 * while the row is grayed out and unclickable, then re-runs itself to count down to closing and
 * calls OnQuestEnd. OnEnable connects the row and icon clicks to the OnClick and ShowDetail
 * callbacks set by the owner.
 */
using System;
using System.Linq;
using Object = UnityEngine.Object;
using Define = App.Define;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Localize;
using App.Manager;
using App.Util;
using UniRx;

namespace App.View.Quest
{
	/// <summary>
	/// QuestのRowViewクラス.
	/// </summary>
	public sealed class QuestSelectRowView : UnityEngine.MonoBehaviour
	{
		static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewQuest.StringValue()
			+ typeof(QuestSelectRowView).Name;

		/// <summary>
		/// Cached prefab shared by all rows; it is loaded on the first read of Prefab and reused
		/// afterwards.
		/// </summary>
		static UnityEngine.GameObject _prefab = null;

		static UnityEngine.GameObject Prefab {
			get {
				if (_prefab == null) {
					_prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>(PrefabPath);
				}
				return _prefab;
			}
		}

		enum Controls
		{
			[StringValue("Status")]
			SpriteStatus,
			[StringValue("IconCharacter")]
			IconCharacter,
			[StringValue("IconAttributeType")]
			IconAttributeType,
			[StringValue("LabelBoost")]
			LabelBoost,
			[StringValue("LabelName")]
			LabelName,
			[StringValue("LabelRemainTime")]
			LabelRemainTime
		}

		//CountDown
		private CountDownTimer boostCountDownTimer  = new CountDownTimer();
		/// <summary>
		/// Reused for both the opening and the closing phase, so it is stopped before each new
		/// countdown.
		/// </summary>
		private CountDownTimer questCountDownTimer  = new CountDownTimer();

		//クエスト情報.
		internal QuestStateInfo QuestState { get; set; }
		
		//クエストクリック時 クエスト選択ViewContainerからコールバック.
		internal Action OnClick { get; set; }

		/// <summary>
		/// Called without a null check when the closing countdown completes, so it must be assigned
		/// before then.
		/// </summary>
		internal Action OnQuestEnd { get; set; }

		//キャラクター画像クリック時.
		internal Action ShowDetail { private get; set; }
		
		/// <summary>
		/// Create instance at parent;
		/// </summary>
		internal static QuestSelectRowView CreateInstance(UnityEngine.GameObject parent)
		{
			// NGUITools.AddChild instantiates the prefab as a child of parent.
			var questSelectRawView = NGUITools.AddChild(parent, Prefab);
			questSelectRawView.name = typeof(QuestSelectRowView).Name;
			return questSelectRawView.GetComponent<QuestSelectRowView>();
		}
		internal void SetData(QuestStateInfo questState, StageStateInfo[] stageStateInfos, long dataGetTime)
		{
			
			QuestState = questState;

			// A character key takes precedence over an item key; with neither, the icon keeps its
			// existing texture.
			var characterIconGo = this.FindChildGO(Controls.IconCharacter);
			characterIconGo.SetActive(false);
			var iconTexture = this.GetChildComponent<UITexture>(Controls.IconCharacter);
			if (!string.IsNullOrEmpty(questState.character_key))
			{
				var character = CharacterInfo.GetItem(questState.character_key);
				character.LoadQuestCardTexture(texture => {
					iconTexture.mainTexture = texture;
				});
			}
			else if (!string.IsNullOrEmpty(questState.item_key))
			{
				var item = ItemInfo.GetItem(questState.item_key);
				item.LoadTextureAsync(texture => {
					iconTexture.mainTexture = texture;
				});
			}
			characterIconGo.SetActive(true);


			var iconAttributeTypeGO = this.FindChildGO(Controls.IconAttributeType);
			if (string.IsNullOrEmpty(questState.attribute_type))
			{
				iconAttributeTypeGO.SetActive(false);
			}
			else
			{
				// attribute_type must name an AttributeType member, or Enum.Parse throws; the
				// sprite name is "attribute_" followed by that member name.
				var type = (Api.EnumModel.AttributeType)Enum.Parse(typeof(Api.EnumModel.AttributeType),questState.attribute_type);
				this.GetChildComponent<UISprite>(Controls.IconAttributeType).spriteName = "attribute_" + type;
				iconAttributeTypeGO.SetActive(true);
			}
			

			var statusSprite = this.GetChildComponent<UISprite>(Controls.SpriteStatus);
			statusSprite.gameObject.SetActive(true);
			// The summary status chooses the badge sprite; not_cleared hides the badge entirely.
			switch (GetStageStatus(stageStateInfos))
			{
			case StageStatus.new_stage:
				statusSprite.spriteName = "status_new";
				break;
			case StageStatus.cleared:
				statusSprite.spriteName = "status_clear";
				break;
			case StageStatus.completed:
				statusSprite.spriteName = "status_complete";
				break;
			case StageStatus.not_cleared:
				statusSprite.gameObject.SetActive(false);
				break;
			}

			this.GetChildComponent<UILabel>(Controls.LabelName).text = questState.name;
			var labelBoost =  this.GetChildComponent<UILabel>(Controls.LabelBoost);

			//ブースト情報の表示
			if (questState.quest_boost_time_left == 0L)
			{
				// A time left of zero means no boost is active.
				labelBoost.text = string.Empty;
			}
			else
			{
				// Boost descriptions are joined with " / ", e.g. two boosts give "A / B". The
				// expiry is dataGetTime plus the time left, e.g. 1000 + 3600 = 4600, and the label
				// is cleared when it is reached.
				labelBoost.text = string.Join(" / " ,questState.quest_boost_infos.Select(x => x.QuestBoostType.GetDisplayString(x.increase_ratio)).ToArray());
				var boostExpire = dataGetTime + questState.quest_boost_time_left;
				boostCountDownTimer.StartCountDown(this, DateTimeUtil.CreateDateTime(boostExpire), _ => { },
						completed: () => {
							labelBoost.text = string.Empty;
						}
					);
			}

			CheckOpenRemainTime(questState, dataGetTime);
		}

		/// <summary>
		/// 残り時間を再計算
		/// </summary>
		private void CheckOpenRemainTime(QuestStateInfo questState, long dataGetTime)
		{
			var labelRemainTime = this.GetChildComponent<UILabel>(Controls.LabelRemainTime);

			//常時公開クエスト
			if (questState.always_publishing_flag)
			{
				// Always-published quests show no remaining time and start no quest countdown.
				labelRemainTime.text = String.Empty;
				return;
			}
			
			questCountDownTimer.StopCountDown();

			//公開開始時間
			var timeOpen = DateTimeUtil.CreateDateTime(dataGetTime + questState.time_open);
			//クエスト閉鎖期限
			var timeExpire = DateTimeUtil.CreateDateTime(dataGetTime + questState.time_left);
			//現在時間
			var nowTime = DateTimeUtil.CreateDateTime(DateTimeUtil.GetUnixTime(DateTime.Now));

			// The current time is derived from DateTime.Now and compared with the opening time,
			// which is dataGetTime plus time_open.
			if (timeOpen > nowTime)
			{
				//未開放済み
				var box = this.GetComponent<UnityEngine.BoxCollider2D>();
				box.enabled = false;
				this.SetGrayOut(true);

				//公開までの時間を表示
				questCountDownTimer.StopCountDown();
				// When opening is reached, the collider and color are restored and the method
				// calls itself. The opening time is now past, so the recursive call counts down to
				// expiry instead.
				questCountDownTimer.StartCountDown(this, timeOpen,
					ticks =>
					{
						labelRemainTime.text = MonsumLocalization.Get(LocalizationKey.quest_open_time_prefix) + MonsumLocalization.GetCountDownStr(ticks);
					},
					completed: () =>
					{
						box.enabled = true;
						this.SetGrayOut(false);
						labelRemainTime.text = String.Empty;
						CheckOpenRemainTime(questState, dataGetTime); //再度計算もう一度表示
					});
			}
			else
			{
				// When the closing time is reached, OnQuestEnd is called.
				questCountDownTimer.StartCountDown(this, timeExpire,
					ticks =>
					{
						labelRemainTime.text = MonsumLocalization.Get(LocalizationKey.quest_remain_time_prefix) + MonsumLocalization.GetCountDownStr(ticks);
					},
					completed: () =>
					{
						this.OnQuestEnd();
					});

			}
		}

		/// <summary>
		/// Precedence: all new gives new_stage, all completed gives completed, any mix of completed
		/// and cleared gives cleared, and anything else gives not_cleared. For example, [completed,
		/// cleared] gives cleared and [new, cleared] gives not_cleared. An empty array gives
		/// new_stage, because All is true for no elements.
		/// </summary>
		private StageStatus GetStageStatus(StageStateInfo[] stageStateInfos)
		{
			if (stageStateInfos.All(x => x.StageStatus == StageStatus.new_stage))
			{
				return StageStatus.new_stage;
			}
			else if (stageStateInfos.All(x => x.StageStatus == StageStatus.completed))
			{
				return StageStatus.completed;
			}
			else if (stageStateInfos.All(x => x.StageStatus == StageStatus.completed || x.StageStatus == StageStatus.cleared))
			{
				return StageStatus.cleared;
			}
			return StageStatus.not_cleared;
		}

		/// <summary>
		/// 有効になって
		/// </summary>
		void OnEnable()
		{

			// The subscription ends on disable and is made again on every enable, so handlers do
			// not pile up. Each click plays the button sound effect, then calls OnClick.
			this.GetComponent<UIButton>().OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					Singleton<SoundManager>.Instance.PlaySe(Define.SEType.S0002Button);
					OnClick ();
				})
				.AddTo(this);

			var iconWidget = this.GetChildComponent<UIWidget>(Controls.IconCharacter);
			// The detail click is connected only if the character icon object is active at the
			// moment the row is enabled.
			if (iconWidget.gameObject.activeSelf)
			{
				iconWidget.OnClickAsObservableWithRepeatCommonChain(this)
					.Subscribe(_ => ShowDetail())
					.AddTo(this);
			}
			
		}
	}
}
