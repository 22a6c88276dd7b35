/*
 * Banner destinations: two event screens first, then three open actions.
 */
namespace App.Api.EnumModel
{
    /// <summary>
    /// バナーの遷移先.
    /// </summary>
    public enum DestSceneViewType
    {
        event_quest_stage_select,
        event_gacha_top,
        oshirase_open,
        webview_open,
        url_open,
    }
}
