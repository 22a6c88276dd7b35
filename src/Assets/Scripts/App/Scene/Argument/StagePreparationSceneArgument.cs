/*
 * Passes quest and stage state to the stage preparation scene and derives the stage cost from
 * them. QuestState and StageState must both be set before CalculatedCost is read.
 */
using App.Api.DomainModel;

namespace App.Scene.Argument
{
    sealed class StagePreparationSceneArgument
    {
        #region Hidden Accessors
        internal QuestStateInfo QuestState { get; set; }

        internal StageStateInfo StageState { get; set; }

        internal long DataGetTime { get; set; }
        #endregion Hidden Accessors

        #region Internal Accessors

        /// <summary>
        /// クエストの激減値を考慮した、ステージのコスト
        /// </summary>
        /// <returns>激減値を考慮した、ステージのコスト</returns>
        internal int CalculatedCost
        {
            get
            {
                // Passes the stage's base cost to the quest, which applies any reduction.
                return this.QuestState.GetCalculatedCost(this.StageState.cost);
            }
        }

        internal bool IsLineInvite { get; set; }

        #endregion
    }
}
