/*
 * Applies a stage area's battle skill to a player unit that enters its trigger, but only while the
 * turn controller reports that a player action has started. Only the poison type is handled. The
 * configured BattleStateInfo is wrapped first into a domain BattleSkillInfo and then into a
 * CombatBattleSkillInfo before it is applied to the unit.
 */
using App.Common;
using App.Define;
using App.Scene.Battle.Combat;
using App.Scene.Battle.Effect;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    public sealed class ObjectBattleState : MonoBehaviour
    {
        //========================================config================================================//
        public BattleStateInfo battleStateInfo;

        //========================================================================================//
        //							 System
        //========================================================================================//
        void OnTriggerEnter(Collider other)
        {
            if (other.tag == Layers.Player.StringValue())
            {
                if(MasterController.Instance.turnsController.StartActionPlayer)
                {
                    UnitPlayer activePlayer = other.GetComponent<UnitPlayer>();
                    if (battleStateInfo.battleSkillType == Api.EnumModel.BattleSkillType.poison)
                    {
                        Api.DomainModel.BattleSkillInfo battleSkillInfo = new Api.DomainModel.BattleSkillInfo(battleStateInfo);
                        CombatBattleSkillInfo combatBattleSkillInfo = new CombatBattleSkillInfo(battleSkillInfo, false, true, true);
                        // The player's own battleUnitInfo is passed as both the receiver and the
                        // source of the skill.
                        activePlayer.battleUnitInfo.ApplyBattleSkill(combatBattleSkillInfo, activePlayer.battleUnitInfo);

                    }
                }

            }

            
        }
    }
}
