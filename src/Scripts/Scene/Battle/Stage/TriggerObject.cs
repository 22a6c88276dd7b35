/*
 * Map object that rises out of the ground after a turn countdown or an enemy attack, stays up for
 * turnDuration turns and then sinks again. InitData registers it, drops it Height below its placed
 * position at once and hides its mesh, then checks the countdown after one second. DecreaseTurn is
 * the per-turn entry: while the object is up it counts down turnDurationCount, otherwise it counts
 * down waitTurnCount unless the object is driven by enemy attacks. Rising and sinking are iTween
 * moves over MovementSecond, and the mesh is hidden when a sink completes.
 */
using App.Api.DomainModel;
using App.Define;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using App.Common;
using App.Api.EnumModel;
using App.Scene.Battle;
using App.Scene.Battle.SaveLoad;
using App.Manager;

namespace App.Scene.Battle.Stage
{
    public class TriggerObject : MapObject
    {
        public const float MovementSecond = 1.5f;

        /// <summary>
        /// Number of turns the object stays up after it appears.
        /// </summary>
        public int turnDuration;
  
        [Header("ターン数で起動")]
        public int firstTurn;
        /// <summary>
        /// firstTurn is subtracted from requiredTurn only for the first wait; later waits reset to
        /// the full requiredTurn.
        /// </summary>
        public int requiredTurn;

        [Header("敵の攻撃で起動")]
        public bool isEnemyAttack;

	    private Vector3 effectPos;

        public float Height = 1f;

        public int waitTurnCount { get; private set; }

        public int turnDurationCount { get; private set; }

        public bool isAppear { get; private set; }

        public void InitData()
        {
            this.SetObjectId();
            waitTurnCount = requiredTurn;
            // Example: requiredTurn 3 and firstTurn 1 give a first wait of 2 turns; with firstTurn
            // equal to requiredTurn the wait is 0, and the delayed check raises the object
            // straight away.
            waitTurnCount -= firstTurn;

            turnDurationCount = 0;
            // The effect position is taken at the placed, raised position, before the instant drop
            // below.
            this.effectPos = this.transform.position;
            // Dropping by Height puts the object in its hidden spot, so a later rise brings it
            // back to where it was placed.
            this.MoveInMoment(false);
            this.SetShown(false);

            StartCoroutine(InitDelay());
        }

        public void DecreaseTurn()
        {
            if (this.isAppear)
            {
                this.turnDurationCount--;
                this.CheckTurnDuration();
            }
            else
            {
                if (this.isEnemyAttack == false)
                {
                    this.waitTurnCount--;
                }

                // Enemy-attack objects skip the decrement, and CheckWaitTurn returns early for
                // them, so they rise only through CheckEnemyKey.
                this.CheckWaitTurn();
            }
        }

        IEnumerator InitDelay()
        {
            yield return new WaitForSeconds(1f);
            this.CheckWaitTurn();
        }

        public void CheckEnemyKey(AttackInfo attackInfo)
        {
            // Substring match: any attack whose key contains this object's name raises it.
            if(attackInfo.key.Contains(gameObject.name))
            {
                this.Appear();
            }
        }

        /// <summary>
        /// Restores the counters, position and up or down state directly without animation; mesh
        /// visibility follows isAppear.
        /// </summary>
        public void SynchronizeBattleInfo(TriggerObjectRuntime runtime)
        {
            this.waitTurnCount = runtime.waitTurnCount;
            this.turnDurationCount = runtime.turnDurationCount;
            transform.position = runtime.position;
            isAppear = runtime.isAppear;

            this.SetShown(isAppear);
        }

        private void CheckTurnDuration()
        {
            if (this.turnDurationCount <= 0)
            {
                this.DisAppear();
            }
        }

        private void CheckWaitTurn()
        {
            if (this.isEnemyAttack)
            {
                return;
            }

            if (this.waitTurnCount <= 0)
            {
                // Reset before Appear, so the next wait starts full after the object has sunk
                // again.
                this.waitTurnCount = this.requiredTurn;
                this.Appear();
            }
        }

        private void Appear()
        {
            // Set even when the object is already up, so a repeated trigger restarts its stay
            // duration.
            turnDurationCount = turnDuration;
            if (isAppear)
            {
                return;
            }
            SetShown(true);
            this.MoveTo(true, MovementSecond);
        }

        private void DisAppear()
        {
            this.MoveTo(false, MovementSecond);
        }

        private void MoveInMoment(bool appear)
        {
            isAppear = appear;
            var pos = transform.position;
            // Example: at y 0 with Height 1, appear gives y 1 and disappear gives y -1.
            pos.y = pos.y + (!appear ? -Height : Height);
            transform.position = pos;
        }

        private void MoveTo(bool appear, float time = MovementSecond)
        {
            // isAppear flips at the start of the tween, so DecreaseTurn treats the object as up or
            // down at once.
            isAppear = appear;
           
            // The magic circle shows only for enemy-attack objects on a full-length move, both
            // when rising and when sinking.
            if (isEnemyAttack && time == MovementSecond)
            {
                this.ShowMagicCircle();
            }
            var d = !appear ? -Height : Height;
            Hashtable args = new Hashtable();
            // The target y is relative to the current y; for example, at y -1 with Height 1 a rise
            // targets y 0.
            args.Add("y", d + transform.position.y);
            args.Add("time", time);
            args.Add("easetype", (!appear ? iTween.EaseType.easeInCubic : iTween.EaseType.easeOutCubic));
            if (!appear)
            {
                // Only sinking hides the mesh, through iTween calling OnCompleteDisAppear by name
                // when the move ends; a rise shows the mesh before it moves.
                args.Add("oncomplete", "OnCompleteDisAppear");
            }
            iTween.MoveTo(this.gameObject, args);
        }

        private void OnCompleteDisAppear()
        {
            this.SetShown(false);
        }

        private void ShowMagicCircle()
        {
            Singleton<EffectManager>.Instance.Spawn("subject_magic_circle", this.effectPos, 1);
        }

        private void SetShown(bool isShow)
        {
            var meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.enabled = (isShow);
        }
    }
}
