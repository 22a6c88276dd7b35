/*
 * Carries the settings for entering a battle and builds the request parameters for either a
 * single-player or a multiplayer preparation. Stage key, deck and support code can be read only
 * through the built parameters.
 */
using App.Api.Stages;
using App.Define;

namespace App.Scene.Argument
{
    /// <summary>
    /// バトル、シーンの引数クラス
    /// </summary>
    sealed class BattleSceneArgument
    {
        #region Accessors

        internal string StageKey { private get; set; }

        internal int DeckId { private get; set; }

        internal string SupportCode { private get; set; }

        /// <summary>
        /// Neither the tutorial flag, the retire flag nor the seed is included in either parameter
        /// object.
        /// </summary>
        internal bool IsTutorialStage { get; set; }

        internal bool IsReturnBattle { get; set; }
        public bool IsRetireDisable { get; set; }

        internal MultiPlayUserInfo[] MultiPlayUserInfos { get; set; }

        internal int SharedRamdomSeed { get; set; }

        internal PreparationPostParam PostParam
        {
            get
            {
                return new PreparationPostParam
                {
                    stage_key = this.StageKey,
                    deck_id = this.DeckId,
                    support_code = this.SupportCode,
                    return_battle_flag = this.IsReturnBattle,
                };
            }
        }

        /// <summary>
        /// Carries only the stage key and the players; the deck, support code and return flag go
        /// into PostParam alone.
        /// </summary>
        internal PreparationMultiPlayPostParam MultiPlayPostParam
        {
            get
            {
                return new PreparationMultiPlayPostParam
                {
                    stage_key = this.StageKey,
                    multi_play_user_infos = this.MultiPlayUserInfos,
                };
            }
        }

        #endregion
    }
}
