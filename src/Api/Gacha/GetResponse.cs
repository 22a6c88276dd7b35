using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Gacha
{
    /// <summary>
    /// レスポンス
    /// </summary>
    public sealed class GetResponse : ResponseBase
    {
        /// <summary>
        /// ガチャリスト
        /// </summary>
        public GachaBaseInfo[] gacha_base_infos;
    }
}
