/*
 * Defines the request that starts a multiplay stage. PreparationMultiPlayPostParam names the stage
 * and lists MultiPlayUserInfo entries, each a uid and a deck id. It posts to a v2 path and expects
 * the same PreparationResponse as the single-player PreparationPostParam.
 */
using System;
using App.Api.Base;

namespace App.Api.Stages
{
    /// <summary>
    /// マルチプレイのユーザー情報
    /// </summary>
    [Serializable]
    public class MultiPlayUserInfo : NestedParamBase
    {
        public string uid;

        public int deck_id;

        /// <summary>
        /// Formats both fields with one string.Format call, with uid first and then deck_id.
        /// </summary>
        public override string FiledToString
        {
            get
            {
                return string.Format(
                    "uid={0}" +
                    "deck_id={1}",
                    uid,
                    deck_id
                    );
            }
        }
    }

    /// <summary>
    /// ゲームスタート 情報取得（マルチ2人引き）
    /// </summary>
    public sealed class PreparationMultiPlayPostParam : ParamBase
    {
        /// <summary>
        /// 遊ぶステージキー
        /// </summary>
        public string stage_key;

        /// <summary>
        /// マルチプレイのユーザー情報リスト
        /// </summary>
        public MultiPlayUserInfo[] multi_play_user_infos;

        /// <summary>
        /// stage_key and the user array stay null until the caller sets them.
        /// </summary>
        public PreparationMultiPlayPostParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v2/quest/stages/preparation_multi_play.json";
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
