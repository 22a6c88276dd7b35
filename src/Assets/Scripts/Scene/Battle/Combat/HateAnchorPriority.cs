/*
 * Keeps an ordered list of battle IDs holding a hate anchor. The most recently added ID comes
 * first and is the one resolved to a player unit.
 */
using System.Collections.Generic;
using System.Linq;
using App.Common;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.Combat
{
    public class HateAnchorPriority
    {
        private List<int> Priorities = new List<int>();

        public bool HasHateAnchor
        {
            get { return this.Priorities.Count() >= 1; }
        }

        public UnitPlayer GetTopPriorityPlayerUnit
        {
            get
            {
                // Null when no anchor is held; otherwise the unit for the front ID.
                return HasHateAnchor
                    ? Singleton<MasterController>.Instance.unitsController.GetBattlePlayer(this.Priorities.First())
                    : null;
            }
        }

        /// <summary>
        /// Adding an ID already in the list moves it to the front instead of duplicating it. Adding
        /// 2 to [5, 2] gives [2, 5].
        /// </summary>
        public void Add(int battleId)
        {
            if (this.Priorities.Contains(battleId))
            {
                this.Remove(battleId);
            }

            this.Priorities.Insert(0, battleId);
        }

        public void Remove(int battleId)
        {
            this.Priorities.Remove(battleId);
        }
    }
}
