/*
 * Saves and restores the drop-info key of a TreasureBoxStatic: the constructor reads it from a
 * scene object, and RestoreData writes it back onto a rebuilt one.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;

namespace Tools.StageCreator
{
    [Serializable]
    public class TrasureBoxStaticObjInfo : PrefabObjInfo
    {
        public string stage_drop_info_key;

        public TrasureBoxStaticObjInfo(Transform target, string root) : base(target, root)
        {
            stage_drop_info_key = target.GetComponent<TreasureBoxStatic>().stage_drop_info_key;
        }

        /// <summary>
        /// The target must carry a TreasureBoxStatic component, or the assignment fails.
        /// </summary>
        public void RestoreData(GameObject target)
        {
            target.GetComponent<TreasureBoxStatic>().stage_drop_info_key = stage_drop_info_key;
        }
    }
}
