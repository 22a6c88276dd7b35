/*
 * Keeps one dot child per page and marks the current page. Setting PageCount grows the children by
 * cloning the first child and turns on exactly the first PageCount of them. Refresh then gives the
 * child at PageIndex the current sprite and every other active child the other sprite.
 */
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// ページ数だけ点を並べ、表示中のページの点を強調するグリッド(UIGridと同じオブジェクトに付ける).
    /// 最初の子を点の雛形にする.
    /// </summary>
    public class PagerGrid : MonoBehaviour
    {
        [SerializeField]
        private string _currentSpriteName = "pager_on";

        [SerializeField]
        private string _otherSpriteName = "pager_off";

        private int _pageCount;
        private int _pageIndex;

        /// <summary>ページ数</summary>
        public int PageCount
        {
            get { return this._pageCount; }
            set
            {
                // Negative counts become 0, which hides every child.
                this._pageCount = Mathf.Max(0, value);
                var template = this.transform.childCount > 0 ? this.transform.GetChild(0).gameObject : null;
                // Children past the new count are deactivated, never destroyed, so a later larger
                // count reuses them; e.g. with 3 children, a count of 5 adds Page3 and Page4, and
                // a count of 2 then hides the last three.
                for (var i = this.transform.childCount; i < this._pageCount; i++)
                {
                    var page = template != null ? NGUITools.AddChild(this.gameObject, template) : NGUITools.AddChild(this.gameObject);
                    // With no child to copy, the bare new child gets a UISprite so Refresh has a
                    // sprite to set.
                    if (template == null) { page.AddComponent<UISprite>(); }
                    page.name = "Page" + i;
                }
                for (var i = 0; i < this.transform.childCount; i++)
                {
                    this.transform.GetChild(i).gameObject.SetActive(i < this._pageCount);
                }
                this.Refresh();
            }
        }

        /// <summary>表示中のページ</summary>
        public int PageIndex
        {
            get { return this._pageIndex; }
            set
            {
                // No range check is made; an index outside 0 to PageCount-1 leaves every dot on
                // the other sprite.
                this._pageIndex = value;
                this.Refresh();
            }
        }

        private void Refresh()
        {
            for (var i = 0; i < this._pageCount && i < this.transform.childCount; i++)
            {
                var sprite = this.transform.GetChild(i).GetComponent<UISprite>();
                if (sprite != null) { sprite.spriteName = i == this._pageIndex ? this._currentSpriteName : this._otherSpriteName; }
            }
        }
    }
}
