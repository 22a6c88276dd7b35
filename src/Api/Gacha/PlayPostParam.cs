/*
 * Builds the POST that plays a named gacha a chosen number of times while consuming a named item.
 * Unlike PlayFriendPointPostParam, it carries the gacha key and the item key alongside the count,
 * and both requests name PlayResponse as their reply.
 */
using App.Api.Base;
using System;

namespace App.Api.Gacha
{
    /// <summary>
    /// ガチャを回す(ガチャに必要なアイテムをプレイした数分だけ使う)
    /// </summary>
    public sealed class PlayPostParam : ParamBase
    {
        /// <summary>
        /// ガチャキー
        /// </summary>
        public string gacha_key;

        /// <summary>
        /// 回す数
        /// </summary>
        public int lottery_count;

        /// <summary>
        /// ガチャ回数消費アイテムキー
        /// このキーを持っているアイテムを制限数まで消費してガチャを回すようにする
        /// </summary>
        public string item_key;

        /// <summary>
        /// Copies the arguments without checks, so null keys or a count of zero or less pass
        /// through unchanged.
        /// </summary>
        public PlayPostParam(string gachaKey, int lotteryCount, string item_key)
        {
            this.gacha_key = gachaKey;
            this.lottery_count = lotteryCount;
            this.item_key = item_key;
        }

        public override string GetUrl()
        {
            return "/api/v1/gacha/play.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        public override Type GetResponseType()
        {
            return typeof(PlayResponse);
        }
    }
}
