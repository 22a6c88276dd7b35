/*
 * Builds and runs the quest selection screen, which has two tabs: normal quests and event quests.
 * SetData clears both tables, keeps only the quests that should be displayed at the given data
 * time, and creates one QuestSelectRowView per quest under the table for its type. It also sets
 * the guerrilla badge and the new-quest icon on the event tab. The ActiveTab setter shows one
 * container and grays out the other tab button. Each layout change ends by calling
 * RepositionTables, which re-lays out both tables after a short delay.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using App.Common;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.View.Window;
using App.View.Common;
using App.Localize;
using App.Manager;
using App.Define;

namespace App.View.Quest
{
	public sealed class QuestSelectSceneView
		: MonsumSceneViewBase
	{
		#region 実装
		public override string HeaderTitle
		{
			get
			{
				// The title falls back to the localized default whenever OverrideTitle is null or
				// empty.
				return !string.IsNullOrEmpty(OverrideTitle)
					? OverrideTitle
					: MonsumLocalization.Get(LocalizationKey.quest_select_title);
			}
		}

		public string OverrideTitle      // HeaderTitleで勝手に言語読み込みしてくれるようにしてしまったため…
		{
			get { return _overrideTitle; }
			set { _overrideTitle = value; }
		}
        private string _overrideTitle = string.Empty;

        private bool _guerrillaInSession = false;

        /// <summary>
        /// The starting value is event_quest, so the first time ActiveTab is set to event_quest,
        /// OnActiveTabChanged is not raised.
        /// </summary>
        private QuestType _activeTab = QuestType.event_quest;

		public Action<QuestStateInfo> OnQuestSelected { get; set; }
		public Action<QuestType> OnActiveTabChanged { get; set; }

		public QuestType ActiveTab
		{
			set
			{
				var normalContainer = FindChildGO(Controls.NormalContainer);
				var btnNormal = GetChildComponent<BoxCollider2D>(Controls.BtnNormal);
				var btnNormalSprite = GetChildComponent<UISprite>(Controls.BtnNormalSprite);
				var eventContainer = FindChildGO(Controls.EventContainer);
				var btnEvent = GetChildComponent<BoxCollider2D>(Controls.BtnEvent);
				var btnEventSprite = GetChildComponent<UISprite>(Controls.BtnEventSprite);

				// Both tabs are first reset to hidden, clickable and grayed, so the switch below
				// only has to turn on the chosen tab. A QuestType other than these two leaves both
				// containers hidden.
				normalContainer.SetActive(false);
				btnNormal.enabled = true;
				eventContainer.SetActive(false);
				btnEvent.enabled = true;

				btnNormalSprite.SetGrayOut(true);
				btnEventSprite.SetGrayOut(true);

				switch (value)
				{
					case QuestType.normal_quest:
						normalContainer.SetActive(true);
						// The collider of the selected tab's button is turned off, so pressing the
						// tab that is already open does nothing.
						btnNormal.enabled = false;
						btnNormalSprite.SetGrayOut(false);
						break;

					case QuestType.event_quest:
						eventContainer.SetActive(true);
						btnEvent.enabled = false;
						btnEventSprite.SetGrayOut(false);
						break;
				}

				this.RepositionTables();

                // The layout above is always reapplied, but the callback fires only on an actual
                // change. For example, setting normal_quest twice raises it once.
                if (_activeTab != value)
                {
                    _activeTab = value;

                    if (OnActiveTabChanged != null)
                    {
                        this.OnActiveTabChanged(value);
                    }
                }
			}
		}

		private bool GuerrillaInSession
		{
			get
			{
				return _guerrillaInSession;
			}
			set
			{
				_guerrillaInSession = value;
                
                var guerrillaBadgeGO = FindChildGO(Controls.EventBadge);
				guerrillaBadgeGO.SetActive(value);
			}
		}

		private bool HasNewEventQuest {
			set {
				var HasNewEventQuestGO = FindChildGO(Controls.EventNewIcon);
				HasNewEventQuestGO.SetActive(value);
				if (value && eventNewIcon == null) {
					// The NewIcon is created only once, on the first true. After that, a false
					// value only hides its parent object.
					this.eventNewIcon = NewIcon.CreateInstance(HasNewEventQuestGO, 10, 0.6f);
					this.eventNewIcon.gameObject.name = "_NewIcon";
				}
			}
		}
		#endregion

		#region unity
		public override void OnEnableChanged(bool enable)
		{
			if (enable)
			{
				this.RepositionTables();

				// イベントを再設定
                this.GetChildComponent<UIButton>(Controls.BtnNormal)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ => ActiveTab = QuestType.normal_quest)
                    .AddTo(this);
                
                this.GetChildComponent<UIButton>(Controls.BtnEvent)
                    .OnClickAsObservable()
                    .TakeUntilDisable(this)
                    .Subscribe(_ => ActiveTab = QuestType.event_quest)
                    .AddTo(this);

				// First() limits this to the first after-update tick after enabling. It then
				// clears the anchors of both tables; if the view is disabled before that tick,
				// nothing runs.
				Observable.EveryAfterUpdate()
					.First()
					.TakeUntilDisable(this)
					.Subscribe(_ =>
						{
							GetChildComponent<UIWidget>(Controls.NormalTable).ClearAnchors();
							GetChildComponent<UIWidget>(Controls.EventTable).ClearAnchors();
						})
					.AddTo(this);
            }
		}
		#endregion

		#region view
		private enum Controls
		{
			[StringValue("BtnNormal")]
			BtnNormal,
			[StringValue("BtnNormal/Sprite")]
			BtnNormalSprite,
			[StringValue("Normal")]
			NormalContainer,
			[StringValue("Normal/Scroll")]
			NormalScroll,
			[StringValue("Normal/Scroll/Table")]
			NormalTable,

			[StringValue("BtnEvent")]
			BtnEvent,
			[StringValue("BtnEvent/Sprite")]
			BtnEventSprite,
			[StringValue("BtnEvent/_Badge")]
			EventBadge,
            [StringValue("BtnEvent/_New")]
            EventNewIcon,
			[StringValue("Event")]
			EventContainer,
			[StringValue("Event/Scroll")]
			EventScroll,
			[StringValue("Event/Scroll/Table")]
			EventTable,
		}
		#endregion

		#region public
        public void SetData(QuestStateInfo[] questStateInfos, StageStateInfo[] stageStateInfos, Int64 dataGetTime)
		{
			var normalTable = FindChildGO(Controls.NormalTable);
            normalTable.transform.DestroyChildren();
			var eventTable = FindChildGO(Controls.EventTable);
			eventTable.transform.DestroyChildren();

            var displayQuestStateInfos = questStateInfos.Where(x => x.GetNeedDisplay(dataGetTime));

            // 限定クエストが発生している
            GuerrillaInSession = displayQuestStateInfos.Any(x => x.guerrilla_flag && x.PastOpenTime(dataGetTime));

            // イベントクエストの未読バッジ
            var eventQuests = displayQuestStateInfos.Where(x => x.QuestType == QuestType.event_quest);
            // The event tab is marked new only when some new_stage belongs to a displayed event
            // quest, matched on quest_key against key.
            HasNewEventQuest = stageStateInfos.Any(x => x.StageStatus == StageStatus.new_stage && eventQuests.Any(y => y.key == x.quest_key));

			displayQuestStateInfos
				.GroupBy(x => x.QuestType)
				.ForEach( x =>
					{
						// Rows are created in descending position order, and each row is named
						// after its position. For example, positions 3, 1 and 2 are added as 3, 2,
						// 1.
						x.OrderByDescending(y => y.position).ForEach(y =>
							{
								var rowParent = (QuestType.normal_quest == x.Key) ? normalTable : eventTable;
								var row = QuestSelectRowView.CreateInstance(rowParent);
								row.name = y.position.ToString();
								row.SetData(y, stageStateInfos.Where(z => z.quest_key == y.key).ToArray(), dataGetTime);
								row.OnClick = () => {
									// 行がタップされた時の処理（遷移）
									OnQuestSelected(y);
								};
                                row.OnQuestEnd = () => {
                                    // 行内のステージを一つクリアした時の処理
                                    this.SetData(questStateInfos, stageStateInfos, dataGetTime);
                                };
                                row.ShowDetail = () => {
                                    // 報酬一覧のポップアップ表示処理
                                    SoundManager.Instance.PlaySe(SEType.S0002Button);
                                    QuestRewardPopupView.ShowPopup(
                                        y.quest_achieve_giftship_info,
                                        y.achieved_flag,
                                        y.character_key
                                    );
                                };
							});
					});

            this.RepositionTables();
		}

        private void RepositionTables()
        {
            // Nothing is scheduled while the object is inactive. OnEnableChanged repositions the
            // tables again when the view comes back.
            if (this.gameObject.activeSelf)
            {
                this.RunAfterDelay(() => 
                    {
                        GetChildComponent<UITable>(Controls.NormalTable).Reposition();
                        GetChildComponent<UITable>(Controls.EventTable).Reposition();
                    }, 0.1f);
            }
        }

		public QuestSelectRowView GetRowViewByKey(string key)
		{
            // GetComponentsInChildren skips inactive objects by default, so rows inside the hidden
            // tab's container are not found. If no row matches the key, the result is null.
            return this.GetComponentsInChildren<QuestSelectRowView>().FirstOrDefault(x => x.QuestState.key == key);
		}
		#endregion

        private NewIcon eventNewIcon;
	}
}
