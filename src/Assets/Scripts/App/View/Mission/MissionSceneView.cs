/*
 * Runs the mission screen. It has a normal tab and a time-limited tab, each with its own row
 * table, plus a toggle between unreceived and received rewards. SetData stores the missions and
 * the fetch time, then sets DisplayReceived, which rebuilds every row in both tables, and then
 * sets ActiveTab, which shows one container and greys out the other tab button. Row events go out
 * through OnClickReceive, OnMissionOpen and OnClickRecieveAll, and SetReceived later removes
 * collected missions and rebuilds the screen. While the view is enabled, OnEnableChanged wires the
 * buttons and clears table anchors once each container has been active.
 */
using System;
using System.Linq;
using UnityEngine;
using App.Define.Resource;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.View.Common;
using UniRx;
using App.Common;
using App.Manager;
using App.Localize;
using App.Util;

namespace App.View.Mission {
    public sealed class MissionSceneView : MonsumSceneViewBase {
        public override string HeaderTitle {
            get {
                return MonsumLocalization.Get (LocalizationKey.mission);
            }
        }

        #region View
        private enum Controls {
            [StringValue ("BtnNormal")] BtnNormal,
            [StringValue ("BtnNormal/Sprite")] BtnNormalSprite,
            [StringValue ("Normal")] NormalContainer,
            [StringValue ("Normal/Scroll/Table")] NormalTable,
            [StringValue ("BtnLimited")] BtnLimited,
            [StringValue ("BtnLimited/Sprite")] BtnLimitedSprite,
            [StringValue ("Limited")] LimitedContainer,
            [StringValue ("Limited/Scroll/Table")] LimitedTable,
            [StringValue ("Control/BtnBack")] BtnBack,
            [StringValue ("Control/BtnBack/Background")] BtnBackSprite,
            [StringValue ("Control/BtnFront")] BtnFront,
            [StringValue ("Control/BtnFront/Background")] BtnFrontSprite,
            [StringValue ("Control/Description")] DescriptionLabel,
            [StringValue ("Control/BtnRecieveAll")] BtnRecieveAll,
        }
        #endregion
        private UserMissionInfo[] _userMissionInfos;

        public UserMissionInfo[] UserMissionInfos {
            get {
                return _userMissionInfos;
            }
            private set {
                this._userMissionInfos = value;
            }
        }
        private MissionType _activeTab;

        public Action<MissionType> OnClickRecieveAll { get; set; }

        public Action<UserMissionInfo> OnClickReceive { get; set; }

        public Action<UserMissionInfo> OnMissionOpen { get; set; }

        private MissionType ActiveTab {
            get {
                return _activeTab;
            }
            set {
                // Both tabs are first reset to hidden and greyed out with their colliders on, then
                // only the chosen tab is shown. Its collider is turned off so the current tab
                // cannot be pressed again. A value outside the two cases leaves both containers
                // hidden.
                _activeTab = value;
                GameObject normalContainer = this.FindChildGO (Controls.NormalContainer);
                BoxCollider2D btnNormalCollider = this.GetChildComponent<BoxCollider2D> (Controls.BtnNormal);
                var btnNormalSprite = this.GetChildComponent<UISprite> (Controls.BtnNormalSprite);
                GameObject limitedContainer = this.FindChildGO (Controls.LimitedContainer);
                BoxCollider2D btnLimitedCollider = this.GetChildComponent<BoxCollider2D> (Controls.BtnLimited);
                var btnLimitedSprite = this.GetChildComponent<UISprite> (Controls.BtnLimitedSprite);

                normalContainer.SetActive (false);
                btnNormalCollider.enabled = true;
                limitedContainer.SetActive (false);
                btnLimitedCollider.enabled = true;
                btnNormalSprite.SetGrayOut (true);
                btnLimitedSprite.SetGrayOut (true);
                switch (value) {
                    case MissionType.normal_mission:
                        normalContainer.SetActive (true);
                        btnNormalCollider.enabled = false;
                        btnNormalSprite.SetGrayOut (false);
                        break;
                    case MissionType.time_limited_mission:
                        limitedContainer.SetActive (true);
                        btnLimitedCollider.enabled = false;
                        btnLimitedSprite.SetGrayOut (false);
                        break;
                }
                // Tables are repositioned because their container may have just become active, and
                // the receive-all button depends on the tab.
                RepositionTables ();
                ChangeAllReceiveActive ();
            }
        }
        private bool _displayReceived;
        private bool DisplayReceived {
            set {
                _displayReceived = value;
                this.GetChildComponent<UILabel> (Controls.DescriptionLabel).text =  MonsumLocalization.Get (value ? LocalizationKey.received_award : LocalizationKey.awaiting_award);
                var normalTable = this.FindChildGO (Controls.NormalTable);
                var limitedTable = this.FindChildGO (Controls.LimitedTable);
                // If rows already exist, both tables are hidden while they are destroyed and
                // rebuilt, and they are shown again by the frame timer below.
                var isAlreadyExistsMissionRows = normalTable.transform.childCount + limitedTable.transform.childCount > 0;
                if (isAlreadyExistsMissionRows) {
                    normalTable.SetActive (false);
                    limitedTable.SetActive (false);
                }
                normalTable.transform.DestroyChildren ();
                limitedTable.transform.DestroyChildren ();


                // A mission is kept when it has no time limit, is always published, or its expiry
                // (fetch time plus time_left) is still after the current UTC time. For example, a
                // mission fetched 100 seconds ago with time_left 60 gives -40 and is dropped.
                // dataGetTime has to be in UTC for this subtraction to mean anything.
                UserMissionInfos.Where (x => {
                    if (x.time_left == 0 || x.IsAlwaysPublishing) {
                        return true;
                    }
                    var ts = this.dataGetTime.AddSeconds (x.time_left) - DateTime.Now.ToUniversalTime ();
                    return ts.TotalSeconds > 0;
                }).Where (x => x.collected_flag == value)
                .GroupBy (x => x.MissionType)
                .ForEach (x => {
                    // Within each mission type, rows are sorted by position and named by their
                    // index. Normal missions go to the normal table, and every other type goes to
                    // the limited table.
                    x.OrderBy (y => y.position).ForEachWithIndex ((y, i) => {
                        var rowView = MissionRowView.CreateInstance (x.Key == MissionType.normal_mission ? normalTable : limitedTable);
                        rowView.name = i.ToString ();
                        rowView.SetData (y, this.dataGetTime);
                        rowView.OnClickRecieve = () => {
                            OnClickReceive (y);
                        };
                        rowView.OnMissionOpen = () => {
                            OnMissionOpen (y);
                        };
                        // An expired row destroys only itself. UserMissionInfos keeps the entry,
                        // and the next rebuild filters it out through the time check above.
                        rowView.OnRemainTimeEnd = () => {
                            Destroy (rowView.gameObject);
                            RepositionTables ();
                        };
                    });
                });
                if (value) {
                    this.GetChildComponent<UISprite> (Controls.BtnFrontSprite).spriteName = "bt_received_on";
                    this.GetChildComponent<UISprite> (Controls.BtnBackSprite).spriteName = "bt_receives_off";
                } else {
                    this.GetChildComponent<UISprite> (Controls.BtnFrontSprite).spriteName = "bt_receives_on";
                    this.GetChildComponent<UISprite> (Controls.BtnBackSprite).spriteName = "bt_received_off";
                }

                IDisposable timerFrame = null;
                // The timer waits 1 frame when old rows were destroyed and 3 frames on the first
                // build. It then shows both tables and reassigns ActiveTab, which hides the
                // inactive container again, repositions the tables and refreshes the receive-all
                // button.
                timerFrame = Observable.TimerFrame (isAlreadyExistsMissionRows ? 1 : 3, FrameCountType.Update).First ().Subscribe (_ => {
                    timerFrame.Dispose ();
                    normalTable.SetActive (true);
                    limitedTable.SetActive (true);
                    this.ActiveTab = this.ActiveTab;
                });

            }

            get {
                return _displayReceived;
            }
        }

        public override void OnEnableChanged (bool enable) {
            if (enable) {
                // Each subscription below ends when the view is disabled, so enabling the view
                // again wires the buttons afresh.
                RepositionTables ();
                this.GetChildComponent<UIButton> (Controls.BtnFront).OnClickAsObservable (delaySec: 0.05)
                    .TakeUntilDisable (this)
                    .Subscribe (_ => {
                        // The front button switches between the received and unreceived lists,
                        // which rebuilds all rows.
                        DisplayReceived = !DisplayReceived;
                    }).AddTo (this);
                this.GetChildComponent<UIButton> (Controls.BtnNormal).OnClickAsObservable (delaySec: 0.05)
                    .TakeUntilDisable (this)
                    .Subscribe (_ => {
                        ActiveTab = MissionType.normal_mission;
                    }).AddTo (this);
                this.GetChildComponent<UIButton> (Controls.BtnLimited).OnClickAsObservable (delaySec: 0.05)
                    .TakeUntilDisable (this)
                    .Subscribe (_ => {
                        ActiveTab = MissionType.time_limited_mission;
                    }).AddTo (this);
                this.GetChildComponent<UIButton> (Controls.BtnRecieveAll).OnClickAsObservable (delaySec: 0.05)
                    .TakeUntilDisable (this)
                    .Subscribe (_ => {
                        // Receive-all is sent for the currently shown tab only.
                        OnClickRecieveAll (this.ActiveTab);
                    }).AddTo (this);
                IDisposable clearAnchors = null;
                var normalCleared = false;
                var limitedCleared = false;
                // After every update, the anchors of each table whose container is active are
                // cleared. The loop stops once both tables have been cleared at least once,
                // meaning both tabs have been shown, or when the view is disabled.
                clearAnchors = Observable.EveryAfterUpdate ().TakeUntilDisable (this).Subscribe (__ => {
                    // 処理軽減のためアクティブになっていないやつはクリアしない
                    if (this.FindChildGO (Controls.NormalContainer).activeSelf) {
                        this.GetChildComponent<UIWidget> (Controls.NormalTable).ClearAnchors ();
                        normalCleared = true;
                    }
                    if (this.FindChildGO (Controls.LimitedContainer).activeSelf) {
                        this.GetChildComponent<UIWidget> (Controls.LimitedTable).ClearAnchors ();
                        limitedCleared = true;
                    }
                    if (normalCleared && limitedCleared) {
                        clearAnchors.Dispose ();
                    }
                }).AddTo (this);
            }
        }

        /// <summary>
        /// The missions and fetch time must be stored before DisplayReceived is set, because its
        /// setter reads both. Each call resets the view to unreceived rewards on the normal tab.
        /// </summary>
        public void SetData (UserMissionInfo[] userMissionInfos, DateTime dataGetTime) {
            this.UserMissionInfos = userMissionInfos;
            this.dataGetTime = dataGetTime;
            DisplayReceived = false;
            this.ActiveTab = MissionType.normal_mission;
        }
        private DateTime dataGetTime;

        public void SetReceived (ReceiveMissionRewardInfo[] received) {
            var receivedMissionKeys = received.Select (x => x.mission_key).ToArray ();
            // Missions are removed by mission_key, and SetData is called again with the same fetch
            // time, which also returns the view to the unreceived list and the normal tab.
            SetData (this.UserMissionInfos.Where (x => !receivedMissionKeys.Contains (x.mission_key)).ToArray (), this.dataGetTime);
        }

        public void Refresh () {
            // Reassigning the same values rebuilds the rows and reapplies the tab while keeping
            // the current mode and tab.
            DisplayReceived = DisplayReceived;
            ActiveTab = ActiveTab;
        }

        private void RepositionTables () {
            var normalTable = this.GetChildComponent<UITable> (Controls.NormalTable);
            normalTable.Reposition ();

            var limitedTable = this.GetChildComponent<UITable> (Controls.LimitedTable);
            limitedTable.Reposition ();
        }

        private void ChangeAllReceiveActive () {
            var recieveAll = this.FindChildGO (Controls.BtnRecieveAll);
            // Receive-all appears only in the unreceived list, and only when some mission in the
            // active tab is achieved but not yet collected.
            recieveAll.SetActive (UserMissionInfos.Any (x => x.achieve_flag && !x.collected_flag && x.MissionType == ActiveTab) && !DisplayReceived);
        }
    }
}
