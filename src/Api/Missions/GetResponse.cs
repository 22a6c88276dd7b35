using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Missions
{
    /// <summary>
    /// レスポンス
    /// </summary>
    public sealed class GetResponse : ResponseBase
    {
        /// <summary>
        /// ミッション情報リスト
        /// </summary>
        public UserMissionInfo[] user_mission_infos;

    }
}
