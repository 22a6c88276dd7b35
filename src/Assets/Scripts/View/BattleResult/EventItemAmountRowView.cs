/*
 * Builds one result row from a prefab in the battle result prefab folder. The row shows an event
 * amount's title, and its amount followed by the target item's unit name.
 */
namespace App.View.BattleResult
{
    using App.Api.DomainModel;
    using App.Define.Resource;
    using UnityEngine;

    internal sealed class EventItemAmountRowView : MonoBehaviour
    {
        // ========================================
        //		Constant
        // ========================================
        private enum Controls
        {
            [StringValue("Title/Label")]
            LabelTitle,
            [StringValue("LabelAmount")]
            LabelAmount,
        }
        /// <summary>
        /// The resource path is the battle result view folder followed by this class's name.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewBattleResult.StringValue() + typeof(EventItemAmountRowView).Name;

        // ========================================
        //		Variable 
        // ========================================
        private ItemInfo item;


        // ========================================
        //		Protected/Private Property
        // ========================================        
        private EventItemAmountInfo AmountInfo
        {
            // This property is write-only and builds the label text once: an amount of 12 shows as
            // 12 followed directly by the unit name, with no space.
            set
            {
                this.GetChildComponent<UILabel>(Controls.LabelTitle).text = value.title;
                this.GetChildComponent<UILabel>(Controls.LabelAmount).text = string.Format("{0}{1}", value.amount, item.UnitName);
            }
        }

        /// <summary>
        /// Height of the row's root widget.
        /// </summary>
        internal int WidgetHeight { get { return this.GetComponent<UIWidget>().height; } }

        // ========================================
        //		Public Method
        // ========================================
        /// <summary>
        /// 指定したUIグループ内にプレハブをインスタンス化する.
        /// </summary>
        /// <param name="parent">親となるGameObject.</param>
        /// <param name="taretItem">タイルの対象アイテム.</param>
        /// <returns>インスタンス化したプレハブ.</returns>
        public static EventItemAmountRowView CreateInstance(GameObject parent, ItemInfo taretItem, EventItemAmountInfo amountInfo)
        {
            // Loads the prefab on every call and adds the instance as a child of parent.
            var row = NGUITools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
            row.name = typeof(EventItemAmountRowView).Name;
            var view = row.GetComponent<EventItemAmountRowView>();
            view.item = taretItem;
            // Must follow the assignment of item, because the setter reads item.UnitName.
            view.AmountInfo = amountInfo;
            return view;
        }
    }
}
