/*
 * Serializable sub-mission entry holding a name and an achieved flag.
 */
using System;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class SubMissionInfo
    {
        public SubMissionInfo()
        {
        }

        public string name;
        public bool acheive_flag;
    }
}
