/*
 * Mission kinds: normal_mission is zero and time_limited_mission is one.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// ミッションの種類.
    /// </summary>
    public enum MissionType
    {
        normal_mission,
        time_limited_mission,
    }
}
