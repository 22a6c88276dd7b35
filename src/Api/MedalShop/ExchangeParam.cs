/*
 * Holds one medal-shop exchange line, made of a product id and a quantity. It is used as an
 * element of ExchangePostParam's array.
 */
using App.Api.Base;
using System;

namespace App.Api.MedalShop
{
    /// <summary>
    /// メダル交換リクエストパラメータ
    /// </summary>
    [Serializable]
    public class ExchangeParam : NestedParamBase
    {
        /// <summary>
        /// 交換商品ID
        /// </summary>
        public int id;

        /// <summary>
        /// 交換個数
        /// </summary>
        public int amount;

        /// <summary>
        /// Renders both fields through one string.Format call, with id first and then amount.
        /// </summary>
        public override string FiledToString
        {
            get
            {
                return string.Format(
                    "id={0}" +
                    "amount={1}",
                    id,
                    amount
                    );
            }
        }
    }
}
