/*
 * Two popup kinds, each tagged with a StringValue text; GemGet is 0, the default.
 */
namespace App.View.Tutorial
{
    /// <summary>
    /// チュートリアルのポップアップタイプ.
    /// </summary>
    public enum TutorialPopupType
    {
        [StringValue("tutorial_last_popup_gem_get")]
        GemGet,
        [StringValue("tutorial_last_popup_gacha_play")]
        GachaPlay
    }
}
