/*
 * Collects the data shown on the home screen and records the Unix time of construction in
 * DataGetTime.
 */
using System;
using App.Api.DomainModel;
using App.Util;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class MyPage
    {
        public BannerInfo[] banner_infos;
        public long guerrilla_quest_time_left; // ゲリラクエストの残り時間
        public QuestBoostInfo[] active_quest_boost_infos;
        public UserLetter[] user_letters;
        public MedalShopEventInfo[] medal_shop_event_infos;
        public long exp_leverage_event_begin_time_left;
        public long exp_leverage_event_end_time_left;

        /// <summary>
        /// データ取得時間
        /// </summary>
        public long DataGetTime { get; private set; }

        public MyPage()
        {
            DataGetTime = DateTimeUtil.UnixNow;
        }

        /// <summary>
        /// メインクエストの時のイベントがあるかどうか
        /// </summary>
        public bool GuerrillaInSession
        {
            // Compares the stored value only: time passed since DataGetTime is not subtracted, and
            // zero or a negative value counts as not in session.
            get { return guerrilla_quest_time_left > 0; }
        }
    }
}
