/*
 * Switches a barrier's collider and visibility on and off, and resets currentTurn to turnDuration
 * on every switch and on InitData; nothing in this class counts it down.
 */
using System.Collections;
using UnityEngine;

namespace App.Scene.Battle.Stage
{
    /// <summary>
    /// プレイヤーを跳ね返す障壁. 敵の攻撃で出るもの（isEnemyAttack）は初めは消えていて、
    /// turnDuration ターンの間だけ出る.
    /// </summary>
    public sealed class Barrier : MonoBehaviour
    {
        public int turnDuration;
        public bool isEnemyAttack;

        [HideInInspector]
        public int currentTurn;

        public bool EnableBarrier
        {
            get
            {
                return this.gameObject.activeSelf;
            }

            set
            {
                this.currentTurn = this.turnDuration;
                // The collider changes at once, but on disable the object stays visible for one
                // more second before it is deactivated.
                this.GetComponent<BoxCollider>().enabled = value;

                if (value)
                {
                    this.gameObject.SetActive(true);
                }
                else if (this.gameObject.activeInHierarchy)
                {
                    this.StartCoroutine(this.DisableDelay(1f));
                }
            }
        }

        public void InitData()
        {
            // Every barrier starts with its full turn count and its collider on; enemy-attack
            // barriers also start hidden until EnableBarrier is set to true.
            this.currentTurn = this.turnDuration;
            this.GetComponent<BoxCollider>().enabled = true;

            if (this.isEnemyAttack)
            {
                this.gameObject.SetActive(false);
            }
        }

        private IEnumerator DisableDelay(float time)
        {
            yield return new WaitForSeconds(time);
            this.gameObject.SetActive(false);
        }
    }
}
