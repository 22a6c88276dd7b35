/*
 * A coroutine yield instruction that keeps the coroutine suspended until the given gift box row
 * view reports, through its callback, that its texture has finished loading.
 */
namespace App.Scene.Common
{
    using UnityEngine;
    using View.Home;

    internal class WaitForLoadingGiftBoxRowTexture : CustomYieldInstruction
    {
        private bool isWait = true;
        public WaitForLoadingGiftBoxRowTexture(GiftBoxRowView view)
        {
            view.LoadTextureAsync(() =>
                {
                    this.isWait = false;
                });
        }
        public override bool keepWaiting
        {
            get
            {
                return this.isWait;
            }
        }
    }
}
