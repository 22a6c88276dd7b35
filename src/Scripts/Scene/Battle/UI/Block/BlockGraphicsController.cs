/*
 * Builds a block's HP UI from the BlockUIEF prefab under the shared unit UI root. It points the UI
 * at this block, runs the base setup and then starts the bar at full HP.
 */
using UnityEngine;
using App.Common;
using App.Api.EnumModel;
using App.Define.Resource;

namespace App.Scene.Battle.UI
{
    public class BlockGraphicsController : UnitGraphicController
    {

        [HideInInspector]
        public Block2DUIController uiController;

        public void InitData(int maxHP)
        {
            GameObject unitUI = MasterController.Instance.unitUI;
            GameObject uiObject = NGUITools.AddChild(unitUI, Resources.Load(PrefabDirectoryPath.BattleUI.StringValue() + "BlockUIEF") as GameObject);
            uiController = uiObject.GetComponent<Block2DUIController>();
            uiController.target = gameObject;
            InitDataBase(uiController);
            uiController.InitData(maxHP);
        }
    }
}
