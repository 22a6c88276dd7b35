/*
 * Widens a traveling laser into a cone. LateUpdate moves the radius from attackInfo.radius toward
 * maxRadius over the laser's travel time. Only newly emitted particles take the new size, and the
 * first child's emitter shape is resized. ignoreUpdate keeps LateUpdate idle during InitData and
 * after the widening reaches 1.
 */
using UnityEngine;

using App.Api.DomainModel;
using App.Api.EnumModel;

namespace App.Scene.Battle.Unit {
  public class LaserConeAttackController : LaserAttackController {
    float maxRadius;
    float timeScale;
    float timeAnimation;
    bool ignoreUpdate;
    float newRadius;
    private ParticleSystem.Particle[] m_Particles;
    private ParticleSystem particleChildSubEffect;

    public LaserConeAttackController() {
    }

    void LateUpdate() {
      if (this.ignoreUpdate) {
        return;
      }

      this.timeAnimation += Time.deltaTime * this.timeScale;
      // timeAnimation goes from 0 to 1 over the travel time, so the cone reaches full width as the
      // laser arrives.
      this.newRadius = Mathf.Lerp(this.attackInfo.radius, this.maxRadius, this.timeAnimation);
      
      this.InitializeIfNeeded();
      int numParticlesAlive = this.attackParticleSystem.GetParticles(m_Particles);

      for (int i = 0; i < numParticlesAlive; i++) {
        // A particle counts as new while its remaining lifetime is within two frames of the start
        // lifetime. Older particles keep the size they were born with.
        if (this.IsParticleNew(m_Particles[i], attackParticleSystem.startLifetime)) {
          m_Particles[i].startSize = newRadius * radiusMultiplier;
        }
        var shape = this.particleChildSubEffect.shape;
        shape.radius = this.newRadius * this.radiusMultiplierSubEffect;
      }
      // Apply the particle changes to the particle system
      this.attackParticleSystem.SetParticles(m_Particles, numParticlesAlive);
      
      if (this.timeAnimation >= 1) {
        this.ignoreUpdate = true;
      }
    }
    
    public override void InitData<T>(T battleUnitInfo, Vector3 attacker, Vector3 target, App.Api.DomainModel.AttackInfo attackInfo) {
      // Blocks LateUpdate while the base setup runs, so it never reads half-set attack data.
      this.ignoreUpdate = true;
      base.InitData(battleUnitInfo, attacker, target, attackInfo);
      // The cone's final radius uses the same height formula as the bomb arc: attacker-to-target
      // distance scaled by the tangent of attackInfo.angle.
      this.maxRadius = this.CalculateHeight(attacker, target, attackInfo.angle);
      // timeScale is the inverse of the travel time. Example: originalDistance 10, remainDistance
      // 2 and speed 4 give a travel time of 8 / 4 = 2 seconds, so timeScale is 0.5.
      timeScale = 1 / ((this.originalDistance - this.remainDistance) / attackSpeedInfo.speed);
      this.newRadius = 0;
      this.timeAnimation = 0;

      // The prefab needs a ParticleSystem on its first child.
      particleChildSubEffect = this.transform.GetChild(0).GetComponent<ParticleSystem>();

      ignoreUpdate = false;
    }

    void InitializeIfNeeded() {
      if (attackParticleSystem == null) {
        attackParticleSystem = GetComponent<ParticleSystem>();
      }
      // The buffer is reallocated only when it is missing or smaller than maxParticles, so
      // GetParticles can return every live particle.
      if (m_Particles == null || m_Particles.Length < attackParticleSystem.maxParticles) {
        m_Particles = new ParticleSystem.Particle[attackParticleSystem.maxParticles];
      }
    }

    bool IsParticleNew(ParticleSystem.Particle particleTarget, float lifeTime) {
      return particleTarget.lifetime >= lifeTime - Time.deltaTime * 2;
    }
  }
}
