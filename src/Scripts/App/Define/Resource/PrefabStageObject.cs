using App.Util;

namespace App.Define.Resource
{
    /// <summary>
    /// バトルオブジェクトのプレハブパス定義.
    /// </summary>
    public enum PrefabStageObject
    {
        /// <summary>
        /// 宝箱のオブジェクト.
        /// </summary>
        [StringValue("Prefab/Battle/Stage/Objects/Chest/obj_chest")]
        TreasureDrop,

        /// <summary>
        /// 固定の宝箱のオブジェクト.
        /// </summary>
        [StringValue("Prefab/Battle/Stage/Objects/Chest/obj_chest_static")]
        TreasureStaticDrop,
    }
}
