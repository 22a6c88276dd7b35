/*
 * Builds the POST that continues a stage by spending items. After the empty constructor, the
 * caller fills in the preparation id (the same id PreparationResponse returns), the item key and
 * the count, and ContinueResponse returns the new item amounts.
 */
using System;
using App.Api.Base;

namespace App.Api.Stages
{
    /// <summary>
    /// はじからコンティニュー
    /// </summary>
    public sealed class ContinuePostParam : ParamBase
    {
        /// <summary>
        ///戦闘準備完了ID
        /// </summary>
        public int stage_preparation_id;

        /// <summary>
        /// 使用個数
        /// </summary>
        public int count;

        /// <summary>
        /// 使用するアイテムのキー
        /// </summary>
        public string item_key;

        public ContinuePostParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/quest/stages/continue.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        public override Type GetResponseType()
        {
            return typeof(ContinueResponse);
        }
    }
}
