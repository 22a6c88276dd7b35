/*
 * Serializable reward entry that ties a sub-mission and its gift to a box color and a status. Two
 * properties parse those strings by name into RewardBoxColor and OnceDropItemStatus, and throw on
 * unknown text.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class SubmissionRewardItemInfo
    {
        public SubmissionRewardItemInfo()
        {
        }

        public string box_color;
        public string status;
        public SubMissionInfo submission;
        public GiftshipInfo giftship_info;

        public RewardBoxColor RewardBoxColor
        {
            get { return (RewardBoxColor)Enum.Parse(typeof(RewardBoxColor), box_color); }
        }

        public OnceDropItemStatus OnceDropItemStatus
        {
            get { return (OnceDropItemStatus)Enum.Parse(typeof(OnceDropItemStatus), status); }
        }
    }
}
