/*
 * Holds a product code and its display name, filled from serialized data.
 */
using System;

namespace App.Api.DomainModel
{
    /// <summary>
    /// 商品情報
    /// </summary>
    [Serializable]
    public sealed class ProductInfo
    {
        public string product_code;
        public string display_name;

        public ProductInfo()
        {
        }
    }
}
