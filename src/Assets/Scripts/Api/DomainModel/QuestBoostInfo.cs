/*
 * Holds one active quest boost: its type name, increase ratio and remaining time, with the type
 * parsed into QuestBoostType on each access.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class QuestBoostInfo
    {
        public string boost_type;
        public float increase_ratio;
        public long time_left;

        public QuestBoostInfo()
        {
        }

        public QuestBoostType QuestBoostType
        {
            get { return (QuestBoostType)Enum.Parse(typeof(QuestBoostType), boost_type); }
        }
    }
}
