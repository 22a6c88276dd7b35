/*
 * Attack that can spin a child transform. When rotate_flag is set, InitData starts a coroutine
 * that adds 45 degrees of z rotation to child_transform at each step. The loop only ends when the
 * coroutine is stopped, for example when the object is deactivated.
 */
using UnityEngine;
using System.Collections;

using App.Api.DomainModel;
using App.Api.EnumModel;

namespace App.Scene.Battle.Unit {
  public class PhysicalLaserAttackChildController : AttackDistanceBase  {
    private const float ROTATE_SPEED = 0.01f;
    private const float ROTATE_ANGLE = 45;

    [SerializeField] private bool rotate_flag;
    [SerializeField] private Transform child_transform;
    
    public PhysicalLaserAttackChildController() {}

    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, AttackInfo attackInfo) {
      base.InitData(battleUnitInfo, attacker, target, attackInfo);
      if (this.rotate_flag) {
        StartCoroutine(this.RotateObject());
      }
    }
    
    IEnumerator RotateObject() {
      while(true){
        // WaitForSeconds resumes at most once per frame, so at normal frame rates the child turns
        // 45 degrees every frame.
        yield return new WaitForSeconds(ROTATE_SPEED);
        this.child_transform.eulerAngles += new Vector3(0, 0, ROTATE_ANGLE);
      }
    }
  }
}
