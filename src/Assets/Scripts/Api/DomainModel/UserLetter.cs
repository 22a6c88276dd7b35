/*
 * Serializable letter with id, title, gift and end_time; LimitTimeValue converts end_time through
 * DateTimeUtil.CreateDateTime to local time and formats a Japanese deadline label as month/day
 * hour:minute.
 */
using System;
using App.Util;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class UserLetter
    {
        public UserLetter()
        {
        }

        public int id;
        public string title;
        public GiftshipInfo giftship_info;
        public long end_time;

        public string LimitTimeValue
        {
            get
            {
                var endTime = DateTimeUtil.CreateDateTime(end_time).ToLocalTime();
                return string.Format("受取期限 {0}/{1} {2:D2}:{3:D2}まで", endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);
            }
        }
    }
}
