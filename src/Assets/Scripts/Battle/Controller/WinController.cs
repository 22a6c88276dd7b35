/*
 * Runs the steps of the battle win sequence, each called separately. InitDataWinMap freezes the
 * battlefield and the players. ActionsWinMap starts the jingle, the win animation and the win UI.
 * PlayWinAnimation makes the players do their win motion, and ShowParticles adds the win effects
 * to the battle UI.
 */
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Manager;
using App.Scene.Battle.Unit;
using App.Scene.Battle.UI;
using UnityEngine;
#pragma warning disable 618
namespace App.Scene.Battle.Controller
{
/// <summary>
/// Class controlling Win sequence
/// </summary>
public class WinController : MonoBehaviour
{
    /// <summary>
    /// Initializes the data win map.
    /// </summary>
    public void InitDataWinMap()
    {
        Singleton<MasterController>.Instance.mapManager.blackTextureGO.SetActive(false);
        Singleton<MasterController>.Instance.cameraController.flagCameraInteraction = false;
        Singleton<MasterController>.Instance.battleCamera.enabled = false;
        Singleton<MasterController>.Instance.unitsController.players.ForEach(delegate(UnitPlayer x)
        {
            // Effects are despawned before InitDataNextStage. Afterwards, disabling each
            // UnitPlayer component stops its Update and similar callbacks.
            x.graphicController.DespawnActiveEffect();
        });
        Singleton<MasterController>.Instance.unitsController.InitDataNextStage();
        Singleton<MasterController>.Instance.unitsController.CleanPlayersUI();
        Singleton<MasterController>.Instance.unitsController.players.ForEach(delegate(UnitPlayer x)
        {
            x.enabled = false;
        });
        Singleton<MasterController>.Instance.battleUIController.HideUIPull();
        Singleton<BlockTouchController>.Instance.SetActive(false, 0f);
    }
    /// <summary>
    /// Actionses the win map.
    /// </summary>
    public void ActionsWinMap()
    {
        Singleton<SoundManager>.Instance.StopBgm();
        Singleton<SoundManager>.Instance.PlayJingle(JingleType.J1001Win);
        // Requires an Animator on this object with a state named win.
        gameObject.GetComponent<Animator>().Play("win");
        Singleton<MasterController>.Instance.battleUIController.battleUIMenusManager.ShowWinUI();
    }
    /// <summary>
    /// Plaies the win animation.
    /// </summary>
    public void PlayWinAnimation()
    {
        Singleton<MasterController>.Instance.unitsController.players.ForEach(delegate(UnitPlayer x)
        {
            x.unitAnimatorController.Play(App.Define.Battle.MotionName.Win);
        });
    }
    /// <summary>
    /// Shows the particles.
    /// </summary>
    public void ShowParticles()
    {
        Singleton<MasterController>.Instance.battleUIController.ShowWinEffect();
        // Loaded from Resources on each call, from the EffectsUI directory path joined with
        // quest_clear_simple. It is added as a child of the battle UI, 200 units below its centre.
        string prefabName = PrefabDirectoryPath.EffectsUI.StringValue() + "quest_clear_simple";
        GameObject parent = Singleton<MasterController>.Instance.battleUIController.gameObject;
        GameObject winGo = NGUITools.AddChild(parent, Resources.Load<GameObject>(prefabName));
        winGo.transform.localPosition = new Vector3(0f, -200f, 0f);
    }
}
}
