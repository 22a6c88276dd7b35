/*
 * Passes the medal exchange schedules to the medal exchange scene.
 */
using App.Api.DomainModel;

namespace App.Scene.Argument
{
    sealed class MedalExchangeSceneArgument
    {
        #region Internal Accessors

        /// <summary>
        /// メダル交換所、のスケジュール。
        /// ない場合は要素０件。
        /// 異なるスケジュールが複数の場合は、要素複数件。
        /// </summary>
        internal MedalShopSchedule[] MedalShopSchedules { get; set; }

        #endregion
    }
}
