using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.MedalShop
{
    /// <summary>
    /// メダルショップスケジュール
    /// </summary>
    public sealed class SchedulesResponse : ResponseBase
    {
        /// <summary>
        /// メダルショップスケジュールリスト
        /// </summary>
        public MedalShopSchedule[] medal_shop_schedules;
    }
}
