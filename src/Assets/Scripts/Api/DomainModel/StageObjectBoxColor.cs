/*
 * Serializable pairing of an object name with a box color string, which RewardBoxColor parses into
 * the enum by name.
 */
using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class StageObjectBoxColor
    {
        public StageObjectBoxColor()
        {
        }

        public string object_name;
        public string box_color;


        public RewardBoxColor RewardBoxColor
        {
            get { return (RewardBoxColor)Enum.Parse(typeof(RewardBoxColor), box_color); }
        }
    }
}
