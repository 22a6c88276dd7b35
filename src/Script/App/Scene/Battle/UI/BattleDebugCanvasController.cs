/*
 * Handles a button whose "SkillMax" argument, during the player phase only, zeroes each player's
 * special-skill wait turns and skill use counts; any other argument does nothing.
 */
using App.Common;
using UnityEngine;

public class BattleDebugCanvasController : MonoBehaviour
{
    /// <summary>
    /// Removes its GameObject and this component when the first frame starts.
    /// </summary>
    private void Start()
    {
        Destroy(gameObject);
        Destroy(this);
    }

    public void OnClickButton(string type)
    {
        var state = App.Common.Singleton<MasterController>.Instance.turnsController.gamePhase;

        if (state != App.Define.Battle.GamePhase.Player)
        {
            return;
        }

        switch (type)
        {
            case "SkillMax":
                App.Common.Singleton<MasterController>.Instance.unitsController.players.ForEach(x =>
                {
                    x.battleUnitInfo.battlePlayerInfo.specialSkillChecker.WaitTurn = 0;
                    x.battleUnitInfo.battleSkills.ForEach(y => y.usedTimes = 0);
                });
                break;

            default:
                break;
        }
    }
}
