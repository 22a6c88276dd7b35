/*
 * Serializable stage record with its quest key, position, sub-missions, cost and exp; StageStatus
 * parses the status string into the StageStatus enum by name and throws on unknown text.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class StageStateInfo
    {
        public StageStateInfo()
        {
        }

        public string key;
        public string quest_key;
        public string name;
        public int position;
        public SubMissionInfo[] submissions;
        public int cost;
        public int exp;
        public string status;

        public StageStatus StageStatus
        {
            get { return (StageStatus)Enum.Parse(typeof(StageStatus), status); }
        }
    }
}
