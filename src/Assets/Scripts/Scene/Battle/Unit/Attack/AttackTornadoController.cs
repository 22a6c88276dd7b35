/*
 * Moves a tornado attack in an outward spiral around a point just ahead of where it spawned. It
 * returns itself to the effect pool once it is the attack radius away from that point.
 */
namespace App.Scene.Battle.Unit {
    using UnityEngine;
    using System.Linq;
    using App.Common;
    using static App.Data.Cache.MonsumCache;
    using App.Api.DomainModel;
    using App.Define.Battle;
    using App.Scene.Battle.Unit.Interfaces;
    using App.Manager;

    public class AttackTornadoController : AttackBaseController
    {
        private bool enableUpdate;

        private Vector3 initPosition;

        public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo)
        {
            this.enableUpdate = false;

            this.attackSpeedInfo = StaticData.attack_speed_infos.First(x => x.AttackType == attackInfo.AttackType);

            this.attackInfo = attackInfo;
            this.battleUnitInfo = battleUnitInfo;

            // The centre sits 0.1 units ahead, so the tornado starts 0.1 units from it and the
            // spiral direction is defined from the first frame.
            this.initPosition = this.transform.position + this.transform.forward * 0.1f;
            

            this.enableUpdate = true;
        }

        private void Update()
        {
            if (!this.enableUpdate)
                return;

            var _param = Time.deltaTime * this.attackSpeedInfo.speed;


            // RotateAround takes degrees, so the orbit turns at ten times the speed value per
            // second.
            this.transform.RotateAround(this.initPosition, Vector3.up, _param * 10f);

            var _dir = (this.initPosition - this.transform.position).normalized;

            _dir.y = 0;


            // Subtracting the inward direction pushes the tornado outward. With speed 5 and a 0.02
            // s frame, the orbit turns 1 degree and the step is 0.002 units.
            this.transform.localPosition -= _dir * _param * 0.02f;

            if (Vector3.Distance(this.initPosition, this.transform.position) >= this.attackInfo.radius)
            {
                this.enableUpdate = false;

                EffectManager.Instance.Despawn(this.transform, "pool_effects");
            }
        }

    }
}
