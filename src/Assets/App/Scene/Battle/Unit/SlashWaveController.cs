/*
 * Scales the wave uniformly to the attack diameter before the normal attack setup, so radius 1.5
 * gives scale 3.
 */
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Define.Battle;
using App.Manager;

namespace App.Scene.Battle.Unit
{
    public sealed class SlashWaveController : NormalAttackController
    {
        public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo)
        {
            gameObject.transform.localScale = Vector3.one * attackInfo.radius * 2;

            base.InitData(battleUnitInfo, attacker, target, attackInfo);
        }
    }
}
