/*
 * Footer page button whose IsSelected swaps its background sprite between the localized selected
 * and normal sprite names.
 */
using App.Localize;
using App.View.Common;

namespace App.Scene.Common
{
    internal sealed class GlobalFooterButton : MonsumButton
    {
        private enum Controls
        {
            [StringValue("SpriteBackground")]
            BackgroundSprite,
        }

        internal bool IsSelected
        {
            set
            {
                var key = value ? LocalizationKey.menu_selected : LocalizationKey.menu_normal;
                var backgroundSpriteName = MonsumLocalization.Get(key);

                // The child sprite is looked up on every assignment rather than cached.
                this.GetChildComponent<UISprite>(Controls.BackgroundSprite).spriteName = backgroundSpriteName;
            }
        }
    }
}
