/*
 * Tells the local player how many turns remain before their own. Show finds the player whose turn
 * it is. If that is another player's turn, it counts forward around the player list to the next
 * local player and shows a matching "hit_" sprite through an animation. StopComplete hides the
 * widget again.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Scene.Battle.Unit;
using System.Linq;

namespace App.Scene.Battle.UI {
	public class MultiTurnMessageController : MonoBehaviour {
		private const string ANIM_NAME = "multi_turn_message";

		private Animator animator;
		private UISprite countSprite;
		private GameObject widget;


		void Awake() {
			this.animator = GetComponent<Animator>();
			Transform tmpTrans = this.transform.GetChildTransformRecursive("count_label", true);
			if (tmpTrans != null) {
				this.countSprite = tmpTrans.GetComponent<UISprite>();
			}
			tmpTrans = this.transform.GetChildTransformRecursive("Widget", true);
			if (tmpTrans != null) {
				this.widget = tmpTrans.gameObject;
				this.widget.SetActive(false);
			}
		}

		public bool Show(List<UnitPlayer> players, int turn) {
			// 何ターン目の時にこれを表示するか
			var playerIndex = (turn - 1) % players.Count;
			var count = 1; // どれくらい攻撃を遅くするか

			if (!players[playerIndex].IsMine) {
				var nextIndex = playerIndex + 1;
				// count is the number of steps forward to reach a player with IsMine; with 4
				// players, current index 1 and the local player at index 3, count is 2 and the
				// sprite is "hit_2". With no local player the loop ends when count reaches
				// players.Count + 1.
				while (count <= players.Count) {
					if (nextIndex == players.Count) {
						// ループ
						nextIndex = 0;
					}
					if (players[nextIndex].IsMine) break; // 自分の順番になったので遅くする回数も取得できる
					count++;
					nextIndex++;
				}
			} else {
				// 自分の場合は何もしない
				return false;
			}


			// UIだすよ！だしちゃうよ！
			this.widget.SetActive(true);
			this.countSprite.spriteName = "hit_" + count;
			this.animator.Play(ANIM_NAME, 0, 0);

			return true;
		}

		public void StopComplete() {
			this.widget.SetActive(false);
		}
	}
}
