/*
 * Describes one rarity tier, filled from serialized data or a CSV row, and maps its star level to
 * a reward box color and a job-window background sprite name.
 */
using System;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Util;

namespace App.Api.DomainModel
{
    /// <summary>
    /// レアリティ情報
    /// </summary>
    [Serializable]
    public sealed class OfficialRarityInfo
    {
        public string key;
        public int star_level;
        public int level_max;
        public int obtain_exp;
        public string treasure_box_color;

        public OfficialRarityInfo()
        {
        }

        public OfficialRarityInfo(string[] csv)
        {
            // Reads columns 0 to 3 and 5 by position, so the row needs at least six entries.
            key = csv[0];
            star_level = DomainModelUtils.CastToInt(csv[1]);
            level_max = DomainModelUtils.CastToInt(csv[2]);
            obtain_exp = DomainModelUtils.CastToInt(csv[3]);
            treasure_box_color = csv[5];
        }

        public RewardBoxColor RewardBoxColor
        {
            // Enum.Parse throws if treasure_box_color is null or not a RewardBoxColor name.
            get { return (RewardBoxColor)Enum.Parse(typeof(RewardBoxColor), treasure_box_color); }
        }

        /// <summary>
        /// ジョブゲットウィンドウの背景の種類.
        /// </summary>
        internal string JobWinSpriteName
        {
            get
            {
                // Stars 3 to 6 each get their own sprite; every other value, including 1, 2 or
                // anything above 6, falls back to Bronze.
                switch (star_level)
                {
                    case 3:
                        return JobWinSpriteTypes.Silver.StringValue();
                    case 4:
                        return JobWinSpriteTypes.Gold.StringValue();
                    case 5:
                        return JobWinSpriteTypes.Blue.StringValue();
                    case 6:
                        return JobWinSpriteTypes.Red.StringValue();
                    default:
                        return JobWinSpriteTypes.Bronze.StringValue();
                }
            }
        }

        /// <summary>
        /// The sprite name returned is the StringValue attribute of the chosen member, read through
        /// StringValue().
        /// </summary>
        private enum JobWinSpriteTypes
        {
            [StringValue("job_win_a")]
            Bronze,
            [StringValue("job_win_b")]
            Silver,
            [StringValue("job_win_c")]
            Gold,
            [StringValue("job_win_d")]
            Blue,
            [StringValue("job_win_e")]
            Red
        }
    }
}
