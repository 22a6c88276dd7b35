/*
 * Two banner kinds: win is 0, the default, and lose is 1.
 */
namespace App.Scene.Battle.UI
{
    public enum MessageBannerType
    {
        win,
        lose,
    }
}
