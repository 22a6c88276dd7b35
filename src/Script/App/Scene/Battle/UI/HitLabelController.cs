/*
 * Shows a running hit counter built from one digit sprite per character. UpdateData opens the
 * counter on the first call and raises the target count. On every second frame, while no update
 * guard is running, Update moves the shown count toward that target, and SetGrid rebuilds the
 * digit sprites. PlayHideAnimation bounces the counter and then deactivates it, and OnDisable
 * resets both counts to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Util;
using System.Linq;

namespace App.Scene.Battle.UI
{
    public class HitLabelController : UnityEngine.MonoBehaviour
    {
        [SerializeField] private UIGrid hitGrid;
        [SerializeField] private GameObject damageSprite;

        [SerializeField] private TweenScale tweenScaleOpen;
        [SerializeField] private TweenScale tweenScaleBound;

        /// <summary>
        /// Seconds for which GuardUpdate blocks further steps after each nonzero SetGrid on an
        /// active object.
        /// </summary>
        [SerializeField] private float updateInterval;

        private Vector3 initScale;
        /// <summary>
        /// The count currently shown; updateCount is the target, which UpdateData raises by one per
        /// call.
        /// </summary>
        private int hitCount;
        private int updateCount;

        private bool canUpdate = true;
        private string spriteName = "hit_";
        private List<UISprite> spriteList = new List<UISprite>();

        #region Unity

        public void Start()
        {
            // Captures the authored scale for the open and bounce tweens, then starts hidden.
            this.initScale = this.gameObject.transform.localScale;
            this.gameObject.SetActive(false);
        }

        public void Update()
        {
            //スキル連続時は速い速度で値を上げる
            if (UnityEngine.Time.frameCount % 2 == 0)
            {
                if (this.hitCount < this.updateCount && this.canUpdate)
                    {
                    // When the shown count is more than ten behind, it jumps by 5 to 10; otherwise
                    // it steps by one. For example, shown 5 with target 20 jumps to between 10 and
                    // 15. The gap is over ten and the jump is at most ten, so the shown count
                    // never passes the target.
                    if (this.hitCount + 10 < this.updateCount)
                    {
                        SetGrid(Random.Range(5, 11));
                    }
                    else
                    {
                        SetGrid();
                    }
                }
            }
        }

        void OnDisable()
        {
            // Deactivation stops this object's coroutines, so a GuardUpdate cut short would leave
            // canUpdate false; SetGrid(0) sets it back to true and zeroes both counts.
            SetGrid(0);
        }

        #endregion Unity
        public void UpdateData()
        {
            Show();
            this.updateCount++;
        }

        public void PlayHideAnimation()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            this.tweenScaleBound.ResetToBeginning();
            this.tweenScaleBound.from = initScale;
            // The bounce stretches only the height, to 1.3 times the start scale, and
            // HideCompleted runs when it finishes.
            this.tweenScaleBound.to = new Vector3(initScale.x, initScale.y * 1.3f, initScale.z);
            EventDelegate.Add(this.tweenScaleBound.onFinished, HideCompleted);
            this.tweenScaleBound.PlayForward();
        }

        private void Show()
        {
            // If the counter is already visible it is mid-run, so the counts and the open tween
            // are left alone.
            if (gameObject.activeSelf)
            {
                return;
            }

            gameObject.SetActive(true);
            this.hitCount = 0;
            this.updateCount = 0;
            this.tweenScaleOpen.ResetToBeginning();
            this.tweenScaleOpen.to = this.initScale;
            this.tweenScaleOpen.PlayForward();
        }

        private void HideCompleted()
        {
            if (gameObject.activeSelf)
            {
                StartCoroutine(HideWithWait());
            }
        }

        private IEnumerator HideWithWait()
        {
            yield return new WaitForSeconds(0.1f);
            gameObject.SetActive(false);
        }

        private void SetGrid(int value = 1)
        {

            //以下条件での非表示の場合のみ全て初期化する。
            if (value == 0)
            {
                this.hitCount = 0;
                this.updateCount = 0;
                this.canUpdate = true;
            }
            else if (this.gameObject.activeSelf)
            {
                this.StartCoroutine(this.GuardUpdate());
            }

            this.hitCount += value;
            var sizeHitCount = spriteList.Count;
            var charHit = this.hitCount.ToString().ToCharArray();

            //増減を確認する
            var hitCountdifference = sizeHitCount - charHit.Length;

            // Surplus sprites are dropped from the front of the list, together with the same
            // number of the grid's first children. For example, a reset from 12 hits to 0 leaves
            // one digit, so one of the two sprites goes.
            if (hitCountdifference > 0)
            {
                //多い場合は、多い分を計算して、リストを一緒に削除する
                spriteList.RemoveRange(0, hitCountdifference);
                for (var i = 0; i < hitCountdifference; i++)
                {
                    UnityEngine.Object.Destroy(hitGrid.GetChild(i).gameObject);
                }
            }

            hitCountdifference = charHit.Length - spriteList.Count;
            for (var i = 0; i < hitCountdifference; i++)
            {
                GameObject obj = NGUITools.AddChild(hitGrid.gameObject, damageSprite);
                obj.SetActive(true);
                spriteList.Add(obj.GetComponent<UISprite>());
            }
            //更新
            this.hitGrid.Reposition();
            // Each sprite name is hit_ followed by the matching character of the count.
            for (int i = 0; i < this.spriteList.Count; i++)
            {
                this.spriteList[i].spriteName = this.spriteName + charHit[i];
            }

        }

        /// <summary>
        /// hit数の高速上昇時に無駄に値が上昇しないようupdateIntervalごとに更新
        /// </summary>
        private IEnumerator GuardUpdate()
        {
            this.canUpdate = false;
            yield return new WaitForSeconds(this.updateInterval);
            this.canUpdate = true;
        }
    }
}
