/*
 * Describes a timed event whose begin and end arrive as offsets from the moment the data was
 * fetched. Absolute Unix times are rebuilt by adding each offset to DataGetTime, and IsActive
 * compares them with the current Unix time.
 */
using System;
using App.Util;

namespace App.Api.DomainModel
{
    public sealed class ExpLeverageEventInfo
    {
        internal long DataGetTime { get; set; }
        internal long ExpLeverageEventBeginTimeLeft { get; set; }
        internal long ExpLeverageEventEndTimeLeft { get; set; }
        
        internal DateTime BeginTime
        {
            get { return DateTimeUtil.CreateDateTime(BeginUnixTime); }
        }

        internal DateTime EndTime
        {
            get { return DateTimeUtil.CreateDateTime(EndUnixTime); }
        }

        private long BeginUnixTime
        {
            // For example, DataGetTime 1000 and a begin offset of 60 give 1060.
            get { return DataGetTime + ExpLeverageEventBeginTimeLeft; }
        }

        private long EndUnixTime
        {
            get { return DataGetTime + ExpLeverageEventEndTimeLeft; }
        }

        internal bool IsActive
        {
            get
            {
                // An end offset of 0 means there is no event, so it is inactive whatever the clock
                // says.
                if (ExpLeverageEventEndTimeLeft == 0) return false;

                long unixNow = DateTimeUtil.UnixNow;
                // The begin time is inclusive and the end time is exclusive.
                return BeginUnixTime <= unixNow && EndUnixTime > unixNow;
            }
        }
    }
}
