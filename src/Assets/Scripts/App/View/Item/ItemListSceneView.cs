/*
 * Fills the item list scene with icons for held items, split into four category tables: proof,
 * crystal, jewel and book. GetControls maps each category to its nested table path.
 * AddItemIconView clears that table, creates a scaled icon for every item of the category with a
 * positive amount, and lays the table out. Init lays out the outer table and resets the scroll
 * view only after all four inner tables are built, because the outer layout depends on their
 * heights.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Localize;
using App.View.Common;
using System;
using System.Linq;
using UnityEngine;
using App.Api.DomainModelDecorator;

namespace App.View.Item
{
    /// <summary>
    /// アイテム一覧シーンビュー
    /// </summary>
    sealed class ItemListSceneView : MonsumSceneViewBase
    {
        /// <summary>コントロール一覧</summary>
        enum Controls
        {
            [StringValue("Container/Scroll/ScrollView")]
            Scroll,
            [StringValue("Container/Scroll/ScrollView/Table")]
            Table,
            [StringValue("Container/Scroll/ScrollView/Table/ProofContainer/Table")]
            ProofTable,
            [StringValue("Container/Scroll/ScrollView/Table/CrystalContainer/Table")]
            CrystalTable,
            [StringValue("Container/Scroll/ScrollView/Table/JewelContainer/Table")]
            JewelTable,
            [StringValue("Container/Scroll/ScrollView/Table/BookContainer/Table")]
            BookTable,
        }

        /// <summary>ヘッダータイトル</summary>
        public override string HeaderTitle
        {
            get { return MonsumLocalization.Get(LocalizationKey.item_list_title); }
        }

        /// <summary>アイコンの縮尺</summary>
        private float iconScale = 0.625f;

        /// <summary>初期化処理</summary>
        public override void Init()
        {
            this.AddItemIconView(ItemCategory.proof);
            this.AddItemIconView(ItemCategory.crystal);
            this.AddItemIconView(ItemCategory.jewel);
            this.AddItemIconView(ItemCategory.book);
            // The outer table is positioned after the inner tables have resized, so each category
            // block takes its final height.
            var table = this.GetChildComponent<UITable>(Controls.Table);
            table.Reposition();
            table.ResizeHeight();
            var scroll = this.GetChildComponent<UIScrollView>(Controls.Scroll);
            // The scroll position is reset once the content size is known, so the view starts at
            // the top of the filled list.
            scroll.ResetPosition();
        }

        /// <summary>
        /// アイコンビューを追加する
        /// </summary>
        /// <param name="itemCategory">アイテムカテゴリ</param>
        private void AddItemIconView(ItemCategory itemCategory)
        {
            var table = this.GetChildComponent<UITable>(this.GetControls(itemCategory));
            // Existing icons are destroyed first, so running Init again does not duplicate them.
            table.transform.DestroyChildren();

            // Items with an amount of zero are skipped. Icon order follows the order of
            // ItemInfo.All.
            ItemInfo.All.Where(x => x.ItemCategory == itemCategory && 0 < x.Amount).ForEach(x =>
            {
                ItemIconView.CreateInstance(table.gameObject, x,this.iconScale);
            });
            table.Reposition();
            table.ResizeHeight();
        }
        /// <summary>
        /// アイテムカテゴリからコントロールを取得する
        /// </summary>
        /// <param name="itemCategory">アイテムカテゴリ</param>
        /// <returns>コントロール</returns>
        private ItemListSceneView.Controls GetControls(ItemCategory itemCategory)
        {
            switch (itemCategory)
            {
                case ItemCategory.proof:
                    return Controls.ProofTable;
                case ItemCategory.crystal:
                    return Controls.CrystalTable;
                case ItemCategory.jewel:
                    return Controls.JewelTable;
                case ItemCategory.book:
                    return Controls.BookTable;
                default:
                    // Any category other than the four above throws an ArgumentException.
                    throw new ArgumentException("転職アイテムカテゴリ以外を指定できません");
            }
        }
    }
}
