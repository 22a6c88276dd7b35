/*
 * Snapshots a BackgroundSetting component's two enum settings as plain ints and writes them back
 * later, refreshing the background both on capture and on restore.
 */
using System;
using UnityEngine;
using App.Scene.Battle.Stage;
using App.Define.Battle;

namespace Tools.StageCreator
{
    [Serializable]
    public class BackgroundSettingInfo
    {
        public int backgroundType;
        public int backgroundAttributeType;

        public BackgroundSettingInfo(Transform target)
        {
            BackgroundSetting comp = target.GetComponent<BackgroundSetting>();
            backgroundType = (int)comp.backgroundType;
            backgroundAttributeType = (int)comp.backgroundAttributeType;
            comp.RefreshBackground();
        }

        public void RestoreData(GameObject target)
        {
            BackgroundSetting comp = target.GetComponent<BackgroundSetting>();
            // The ints are cast straight back to the enums, so a stored number with no matching
            // enum member passes through unchecked.
            comp.backgroundType = (BackgroundType)backgroundType;
            comp.backgroundAttributeType = (BackgroundAttributeType)backgroundAttributeType;
            comp.RefreshBackground();
        }
    }
}
