/*
 * Builds the POST that starts a single-player stage, holding the stage key, deck id, chosen
 * supporter code and return-battle flag. The reply, PreparationResponse, carries the battle setup,
 * including the id that ContinuePostParam later sends.
 */
using System;
using App.Api.Base;

namespace App.Api.Stages
{
    /// <summary>
    /// ゲームスタート 情報取得
    /// </summary>
    public sealed class PreparationPostParam : ParamBase
    {
        /// <summary>
        /// 遊ぶステージキー
        /// </summary>
        public string stage_key;

        /// <summary>
        /// 使用するデッキID
        /// </summary>
        public int deck_id;

        /// <summary>
        /// 選択した協力者のコード
        /// </summary>
        public string support_code;

        /// <summary>
        /// 戻ってきた戦闘フラグ
        /// </summary>
        public bool return_battle_flag;

        /// <summary>
        /// All four fields keep their defaults (null, 0, null, false) until the caller sets them.
        /// </summary>
        public PreparationPostParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v2/quest/stages/preparation.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        public override Type GetResponseType()
        {
            return typeof(PreparationResponse);
        }
    }
}
