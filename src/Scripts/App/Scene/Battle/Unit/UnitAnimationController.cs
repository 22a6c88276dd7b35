/*
 * Drives a unit's Animator. InitData must run first to store the graphic controller, find the
 * Animator and set the gender blend. After that, Play fires a trigger named after the motion, and
 * SetSpeed scales playback by how fast the unit moves compared with the fastest speed seen so far.
 * While Move is the current motion, a coroutine spawns the run effect at the unit's bottom effect
 * position every half second.
 */
using UnityEngine;
using System.Collections;
using App.Define.Battle;
using App.Api.EnumModel;
using App.Common;
using App.Define.Resource;
using App.Manager;
using App.Scene.Battle.UI;

namespace App.Scene.Battle.Unit
{
    public sealed class UnitAnimationController : MonoBehaviour
    {
        private MotionName currentAnimationType = MotionName.Default;
        private Animator animator;
        public EffectType effectRun { get; set; }
        private UnitGraphicController unitGraphicController;
        private float currentMaxSpeed;

        /// <summary>
        /// Inits the data.
        /// </summary>
        /// <param name="gender">Gender.</param>
        public void InitData(UnitGraphicController unitGraphicController, GenderType gender)
        {
            this.unitGraphicController = unitGraphicController;
            this.currentMaxSpeed = 0;
            animator = (Animator)this.gameObject.GetComponent<Animator>();
            SetGender(gender);
            currentAnimationType = MotionName.Wait;
        }

        /// <summary>
        /// Play the specified type.
        /// </summary>
        /// <param name="type">Type.</param>
        public void Play(MotionName type)
        {
            // Until the Animator is initialised, nothing happens, and the current motion is not
            // updated either.
            if (!animator.isInitialized)
            {
                return;
            }

            if (type == MotionName.Dead)
            {
                // This class never clears the Dead bool.
                animator.SetBool("Dead", true);
            }

            currentAnimationType = type;
            animator.speed = 1;
            // A trigger is set only if layer 0 has a state with the motion's name. Otherwise only
            // the stored motion and the speed change.
            if (animator.HasState(0, Animator.StringToHash(currentAnimationType.ToString())))
            {
                animator.SetTrigger(currentAnimationType.ToString());
            }

            if (currentAnimationType == MotionName.Move)
            {
                // Each call with Move starts a new coroutine, and any earlier one keeps running.
                // Each one ends only when the motion changes away from Move.
                StartCoroutine(SoundEffectRun());
            }
        }

        public void SetSpeed(float speed)
        {
            // currentMaxSpeed only grows. With max 10 and speed 4, t is 0.4 and is clamped up to
            // 0.5. A first call with 0 leaves max at 0, InverseLerp returns 0, and the speed
            // becomes 0.5.
            if (speed > currentMaxSpeed)
            {
                currentMaxSpeed = speed;
            }

            float t = Mathf.InverseLerp(0, currentMaxSpeed, speed);
            animator.speed = Mathf.Clamp(t, 0.5f, 1f);
        }

        private IEnumerator SoundEffectRun()
        {
            while (currentAnimationType == MotionName.Move)
            {
                if (effectRun != EffectType.none)
                {
                    Singleton<EffectManager>.Instance.Spawn(
                        effectRun.ToString(),
                        unitGraphicController.GetEffectTransform(EffectPosition.Bottom).position,
                        1.0f,
                        AttributeType.none,
                        "pool_effects");
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void SetGender(GenderType gender)
        {
            // unknown leaves GenderBlender as it was.
            switch (gender)
            {
                case GenderType.unknown:
                    break;
                case GenderType.male:
                    animator.SetFloat("GenderBlender", 1f);
                    break;
                case GenderType.female:
                    animator.SetFloat("GenderBlender", 0f);
                    break;
            }
        }
    }
}
