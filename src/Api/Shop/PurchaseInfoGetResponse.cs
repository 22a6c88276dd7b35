/*
 * Holds the shop flags and this month's spend, and turns the spend into per-age limits.
 * GetBuyablePrice gives the amount left and CanPurchase whether any is left, both measured against
 * caps of 6000 for Child and 24000 for Young.
 */
using App.Api.Base;
using App.View.Shop;

namespace App.Api.Shop
{
    /// <summary>
    /// ユーザーの課金上限情報取得レスポンス
    /// </summary>
    public sealed class PurchaseInfoGetResponse : ResponseBase
    {
        /// <summary>
        /// 終了したかのフラグ
        /// true: 終了した
        /// </summary>
        public bool shop_end_flag;

        /// <summary>
        /// 販売中か
        /// </summary>
        public bool shop_enable_flag;

        /// <summary>
        /// 当月課金額
        /// </summary>
        public int current_month_purchase_price;

        /// <summary>
        /// SKU情報リスト
        /// </summary>
        public string[] skus;



        /// <summary>
        /// 購入できる金額
        /// </summary>
        /// <param name="ageType">Age type.</param>
        public int GetBuyablePrice(AgeType ageType)
        {
            switch (ageType)
            {
                case AgeType.Child:
                    // Returns the remainder of the cap: 4500 spent gives 1500, and a spend above
                    // the cap gives a negative result.
                    return 6000 - current_month_purchase_price;
                case AgeType.Young:
                    return 24000 - current_month_purchase_price;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 購入できるかどうかの判定
        /// </summary>
        /// <param name="ageType">Age type.</param>
        public bool CanPurchase(AgeType ageType)
        {
            switch (ageType)
            {
                case AgeType.Child:
                    // Uses a strict comparison, so this is false at exactly 6000 spent and true at
                    // 5999.
                    return 6000 > current_month_purchase_price;
                case AgeType.Young:
                    return 24000 > current_month_purchase_price;
                default:
                    // Any other age type is allowed with no check against the spend.
                    return true;
            }
        }
    }
}
