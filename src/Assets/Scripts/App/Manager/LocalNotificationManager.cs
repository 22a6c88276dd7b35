/*
 * Schedules and cancels device local notifications for the moment stamina is full and for the next
 * quest event that has not yet begun, using values from MonsumCache. When the app is paused, both
 * notifications are scheduled. On resume only the stamina one is cancelled, so an event
 * notification stays pending until CancelEventQuestNotification or CancelAllNotifications runs.
 * Each kind uses its own enum value as the notification id, so setting or cancelling one leaves
 * the other alone.
 */
using System.Linq;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Localize;
using App.Util;

namespace App.Manager
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class LocalNotificationManager : Singleton<LocalNotificationManager>
    {
        // ReSharper disable once UnusedMember.Local idの定義のために使用する enum を宣言しているのでusingされてないかもしれない
        private enum NotificationType
        {
            /// <summary>
            /// The integer value of each member is the id passed to LocalNotificationUtil, so
            /// reordering the members changes which id each notification uses.
            /// </summary>
            StaminaFull,
            EventQuest
        }

        #region Lifecycle Events

        /// <summary>
        /// Receives true when the app goes to the background and false when it returns.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                SetStaminaNotification();
                SetQuestEventNotification();
            }
            else
            {
                CancelStaminaNotification();
            }
        }

        #endregion

        public void CancelAllNotifications()
        {
            CancelStaminaNotification();
            CancelEventQuestNotification();
        }

        #region Stamina Full Notification

        public void SetStaminaNotification()
        {
            if (!MonsumCache.StaminaNotificationFlag) return;
            if (MonsumCache.DynamicData == null) return;

            var currentTime = DateTimeUtil.UnixNow;
            var lastCacheTime = DateTimeUtil.GetUnixTime(MonsumCache.DynamicData.LastCacheTime);
            // Seconds since the dynamic data was cached. The header values below are that old, so
            // this amount is taken off the computed wait.
            var startTime = currentTime - lastCacheTime;

            var headerInfo = MonsumCache.DynamicData.header_info;
            var recoveryNum = MonsumCache.StaticData.game_config.stamina_recovery_num;
            var recoveryInterval = MonsumCache.StaticData.game_config.stamina_recovery_interval;

            var currentStamina = headerInfo.current_stamina;

            // Nothing is scheduled when stamina is already at or above the maximum.
            if (!(currentStamina < headerInfo.max_stamina)) return;

            // A running recovery timer means one batch is already on its way. It is counted here,
            // and its remaining seconds are added at the recovery-period step.
            if (0 < headerInfo.recovery_time_left_stamina)
            {
                currentStamina = currentStamina + recoveryNum;
            }

            var restStamina = headerInfo.max_stamina - currentStamina;
            // Ceiling division. Example: max 100, current 78 plus a pending 5 gives 83; rest 17,
            // 17 / 5 = 3 with remainder 2, so 4 periods.
            var restPeriod = restStamina / recoveryNum;
            if (0 < restStamina % recoveryNum) restPeriod++;
            var recoveryPeriod = recoveryInterval * restPeriod;
            // Continuing the example: with an interval of 300 the wait is 1200, plus 120 seconds
            // left on the timer gives 1320, minus 60 seconds elapsed since caching gives 1260.
            recoveryPeriod = recoveryPeriod + (int)headerInfo.recovery_time_left_stamina;
            recoveryPeriod = recoveryPeriod - (int)startTime;

            // If that moment has already passed, no notification is set.
            if (0 < recoveryPeriod)
            {
                LocalNotificationUtil.SetLocalNotification((int)NotificationType.StaminaFull, 
                    MonsumLocalization.Get(LocalizationKey.app_name), 
                    MonsumLocalization.Get(LocalizationKey.local_notification_message_stamina_full),
                    recoveryPeriod);
            }
        }

        public void CancelStaminaNotification()
        {
            LocalNotificationUtil.CancelLocalNotification((int)NotificationType.StaminaFull);
        }

        #endregion

        #region Quest Event Notification

        public void SetQuestEventNotification()
        {
            if (!MonsumCache.QuestEventNotificationFlag) return;
            if (MonsumCache.WaitingQuestInfos == null || MonsumCache.WaitingQuestInfos.IsEmpty()) return;

            var now = DateTimeUtil.UnixNow;

            // Takes the first entry in list order whose begin_time is still ahead. That is the
            // earliest one only if the cached list is sorted by start time.
            var nextOpenEvent = MonsumCache.WaitingQuestInfos
                .Where(x => x.begin_time > now).FirstOrDefault();
            if (nextOpenEvent != null)
            {
                // Seconds from now until the event opens, used as the notification delay.
                var interval = (int)(nextOpenEvent.begin_time - now);
                LocalNotificationUtil.SetLocalNotification((int)NotificationType.EventQuest,
                    MonsumLocalization.Get(LocalizationKey.app_name),
                    string.Format("{0} {1}", MonsumLocalization.Get(LocalizationKey.local_notification_message_quest_event), nextOpenEvent.name),
                    interval);
            }
        }

        public void CancelEventQuestNotification()
        {
            LocalNotificationUtil.CancelLocalNotification((int)NotificationType.EventQuest);
        }

        #endregion
    }
}
