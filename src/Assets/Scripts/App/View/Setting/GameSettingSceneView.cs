/*
 * Runs the settings screen's four rows: volume steppers for BGM and SE, and on/off switches for
 * stamina and quest event notifications. Each time the view is enabled, OnEnableChanged creates
 * one helper per row; the helper finds its row by path, subscribes to the row's buttons with
 * subscriptions bound to the view's GameObject and ended by its disabling, and paints the current
 * state. Volume levels live in the SoundManager singleton and are copied to MonsumCache after each
 * change, while notification flags live in MonsumCache and also schedule or cancel local
 * notifications. Every successful write redraws its row.
 */
using System;
using App.Common;
using App.Data.Cache;
using App.Localize;
using App.Manager;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Setting {
    sealed class GameSettingSceneView : MonsumSceneViewBase {
        /// <summary>
        /// Controls
        /// </summary>
        private enum Controls {
            /// <summary>
            /// Row paths under this view; the first two are handled by VolumeChange and the last
            /// two by SwitchFlag.
            /// </summary>
            [StringValue("Container/BGM")]
            BGM,
            [StringValue("Container/SE")]
            SE,
            [StringValue("Container/StaminaFull")]
            StaminaFull,
            [StringValue("Container/QuestEvent")]
            QuestEvent
        }

        /// <summary>
        /// Controls
        /// </summary>
        private enum VolumeControls {
            /// <summary>
            /// Paths inside one volume row, resolved relative to that row's GameObject.
            /// </summary>
            [StringValue("Antennas")]
            Antennas,
            [StringValue("BtnDown")]
            BtnDown,
            [StringValue("BtnUp")]
            BtnUp
        }

        /// <summary>
        /// Controls
        /// </summary>
        private enum SwitchControls {
            [StringValue("BtnOn")]
            BtnOn,
            [StringValue("BtnOff")]
            BtnOff
        }

        /// <summary>
        /// Sprites
        /// </summary>
        private enum SwitchSprites {
            /// <summary>
            /// Sprite names shared by both helpers: volume buttons show On when usable and Off when
            /// not, and switches show On on the selected side.
            /// </summary>
            [StringValue("btn_filter_on")]
            On,
            [StringValue("btn_filter_off")]
            Off
        }

        /// <summary>
        /// ヘッダータイトル
        /// </summary>
        public override string HeaderTitle {
            get {
                return MonsumLocalization.Get(LocalizationKey.setting_title);
            }
        }

        /// <summary>
        /// 音量調整モノ
        /// </summary>
        private sealed class VolumeChange {
            /// <summary>
            /// The view's GameObject; its disabling ends this helper's subscriptions.
            /// </summary>
            private GameObject parent;
            private GameObject self;
            private Controls control;
            /// <summary>
            /// Antenna sprites in hierarchy order; sprite i is lit while i is below the level.
            /// </summary>
            private UISprite[] anntenaSprites;

            private VolumeChange(GameObject parent, Controls control) {
                this.parent = parent;
                this.control = control;
                this.self = parent.FindChildGO(control);
                this.anntenaSprites = self.FindChildGO(VolumeControls.Antennas).GetComponentsInChildren<UISprite>();
            }

            /// <summary>
            /// Reads and writes the level of this row's own control; any control other than BGM or
            /// SE throws.
            /// </summary>
            private int VolumeLevel {
                get {
                    switch (this.control) {
                        case Controls.BGM:
                            return Singleton<SoundManager>.Instance.BGMVolumeLevel;
                        case Controls.SE:
                            return Singleton<SoundManager>.Instance.SEVolumeLevel;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                set {
                    switch (this.control) {
                        case Controls.BGM:
                            Singleton<SoundManager>.Instance.BGMVolumeLevel = value;
                            // The cache receives what SoundManager reports after the write rather
                            // than the raw value passed in.
                            MonsumCache.BGMVolumeLevel = Singleton<SoundManager>.Instance.BGMVolumeLevel;
                            break;
                        case Controls.SE:
                            Singleton<SoundManager>.Instance.SEVolumeLevel = value;
                            MonsumCache.SEVolumeLevel = Singleton<SoundManager>.Instance.SEVolumeLevel;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Repaints after every write.
                    this.UpdateUI();
                }
            }

            /// <summary>
            /// No reference to the instance is kept; it stays reachable through the button
            /// subscriptions that capture it.
            /// </summary>
            public static void Init(GameObject parent, Controls control) {
                var instance = new VolumeChange(parent, control);
                instance.Init();
                instance.UpdateUI();
            }

            private void Init() {
                // Each click steps the level by one; the ends of the range are handled by
                // disabling buttons in UpdateUI, not here.
                this.self.GetChildComponent<UIButton>(VolumeControls.BtnDown).OnClickAsObservable(0.05f).TakeUntilDisable(this.parent).Subscribe(x => {
                    this.VolumeLevel = this.VolumeLevel - 1;
                }).AddTo(this.parent);

                this.self.GetChildComponent<UIButton>(VolumeControls.BtnUp).OnClickAsObservable(0.05f).TakeUntilDisable(this.parent).Subscribe(x => {
                    this.VolumeLevel = this.VolumeLevel + 1;
                }).AddTo(this.parent);
            }

            private void UpdateUI() {
                // With level 3 and five antennas, sprites 0 to 2 are white and 3 to 4 are gray.
                this.anntenaSprites.ForEachWithIndex((x, i) => x.color = i >= this.VolumeLevel ? Color.gray : Color.white);

                var btnDown = self.GetChildComponent<MonsumButton>(VolumeControls.BtnDown);
                // Down is made non-interactive at level 0 or below and Up at 5 or above, so
                // neither stepper is offered past those ends.
                if (0 >= this.VolumeLevel) {
                    this.SetButtonDisable(btnDown);
                } else {
                    this.SetButtonEnable(btnDown);
                }

                var btnUp = self.GetChildComponent<MonsumButton>(VolumeControls.BtnUp);
                if (5 <= this.VolumeLevel) {
                    this.SetButtonDisable(btnUp);
                } else {
                    this.SetButtonEnable(btnUp);
                }
            }

            private void SetButtonEnable(MonsumButton button) {
                button.InteractionEnabled = true;
                button.GetComponentInChildren<UISprite>().spriteName = SwitchSprites.On.StringValue();
            }

            private void SetButtonDisable(MonsumButton button) {
                button.InteractionEnabled = false;
                button.GetComponentInChildren<UISprite>().spriteName = SwitchSprites.Off.StringValue();
            }
        }

        /// <summary>
        /// 通知オンオフモノ
        /// </summary>
        private sealed class SwitchFlag {
            private GameObject parent;
            private GameObject self;
            private Controls control;

            private SwitchFlag(GameObject parent, Controls control) {
                this.parent = parent;
                this.control = control;
                this.self = parent.FindChildGO(control);
            }

            /// <summary>
            /// Any control other than StaminaFull reads the quest event flag, whereas the setter
            /// throws for anything but the two switch rows.
            /// </summary>
            private bool Flag {
                get {
                    return this.control == Controls.StaminaFull ?
                        MonsumCache.StaminaNotificationFlag : MonsumCache.QuestEventNotificationFlag;
                }

                set {
                    switch (this.control) {
                        case Controls.StaminaFull:
                            MonsumCache.StaminaNotificationFlag = value;
                            // Turning stamina notification off cancels it; turning it on schedules
                            // nothing here.
                            if (!value) {
                                Singleton<LocalNotificationManager>.Instance.CancelStaminaNotification();
                            }

                            break;
                        case Controls.QuestEvent:
                            MonsumCache.QuestEventNotificationFlag = value;
                            // The quest event switch schedules its notification on true and
                            // cancels it on false.
                            if (value) {
                                Singleton<LocalNotificationManager>.Instance.SetQuestEventNotification();
                            } else {
                                Singleton<LocalNotificationManager>.Instance.CancelEventQuestNotification();
                            }

                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    this.UpdateUI();
                }
            }

            public static void Init(GameObject parent, Controls control) {
                var instance = new SwitchFlag(parent, control);
                instance.Init();
                instance.UpdateUI();
            }

            private void Init() {
                // FirstOrDefault takes one click and RepeatUntilDisable subscribes again, so
                // clicks keep being handled one at a time until the view is disabled.
                self.GetChildComponent<UIButton>(SwitchControls.BtnOn).OnClickAsObservable(0.05f).FirstOrDefault().RepeatUntilDisable(this.parent).TakeUntilDisable(this.parent).Subscribe(x => {
                    this.Flag = true;
                }).AddTo(parent);

                self.GetChildComponent<UIButton>(SwitchControls.BtnOff).OnClickAsObservable(0.05f).FirstOrDefault().RepeatUntilDisable(this.parent).TakeUntilDisable(this.parent).Subscribe(x => {
                    this.Flag = false;
                }).AddTo(this.parent);
            }

            private void UpdateUI() {
                var btnOn = self.GetChildComponent<MonsumButton>(SwitchControls.BtnOn);
                var btnOff = self.GetChildComponent<MonsumButton>(SwitchControls.BtnOff);

                // The active side is shown pushed and non-interactive, the other side released and
                // clickable, so only a change of value can be clicked.
                if (Flag) {
                    this.SetButtonPush(btnOn);
                    this.SetButtonRelease(btnOff);
                } else {
                    this.SetButtonRelease(btnOn);
                    this.SetButtonPush(btnOff);
                }
            }

            private void SetButtonPush(MonsumButton button) {
                button.InteractionEnabled = false;
                button.GetComponentInChildren<UISprite>().spriteName = SwitchSprites.On.StringValue();
            }

            private void SetButtonRelease(MonsumButton button) {
                button.InteractionEnabled = true;
                button.GetComponentInChildren<UISprite>().spriteName = SwitchSprites.Off.StringValue();
            }
        }

        /// <summary>
        /// Helpers are created on every enable: earlier subscriptions ended through
        /// TakeUntilDisable, so each show wires the buttons again and repaints from current values.
        /// </summary>
        public override void OnEnableChanged(bool enable) {
            if (!enable) {
                return;
            }

            VolumeChange.Init(this.gameObject, Controls.BGM);
            VolumeChange.Init(this.gameObject, Controls.SE);
            SwitchFlag.Init(this.gameObject, Controls.StaminaFull);
            SwitchFlag.Init(this.gameObject, Controls.QuestEvent);
        }
    }
}
