/*
 * Static lookups between rank and experience over the cached rank table.
 */
using System;
using System.Linq;
using App.Data.Cache;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class UserRankInfo
    {
        public UserRankInfo()
        {
        }

        public int rank;
        public int exp;

        public static UserRankInfo[] All
        {
            get { return MonsumCache.StaticData.user_rank_infos; }
        }

        public static int RankToExp(int rank)
        {
            // First throws when the table has no row for this rank.
            return All.First(x => x.rank == rank).exp;
        }

        public static int ExpToRank(int exp)
        {
            // Takes the first row, in table order, whose exp is at least the given value; rows
            // (1,100),(2,300) map exp 150 to rank 2, and exp past every row maps to the last row's
            // rank.
            var data = All.FirstOrDefault(x => x.exp >= exp);

            if (data == null) return All.Last().rank;

            return data.rank;
        }
    }
}
