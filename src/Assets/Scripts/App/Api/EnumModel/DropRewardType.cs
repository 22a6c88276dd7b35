/*
 * Sources of battle rewards, from drop at zero to multi_play_friend at five.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// バトル報酬の種類.
    /// </summary>
    public enum DropRewardType
    {
        drop,
        achieve,
        turn,
        friend,
        multi_play,
        multi_play_friend,
    }
}
