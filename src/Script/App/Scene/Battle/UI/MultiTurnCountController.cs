/*
 * Shows a turn counter widget with show and hide animations. Show activates the hidden widget and
 * restarts the show clip only when the widget was hidden, and it refreshes the number on every
 * call. Hide only starts the hide clip; the widget stays active until StopComplete deactivates it.
 */
using UnityEngine;
using App.View.Common;

namespace App.Scene.Battle.UI {
	public class MultiTurnCountController : MonoBehaviour {
		private const string ANIM_NAME_SHOW = "multi_turn_count_show";
		private const string ANIM_NAME_HIDE = "multi_turn_count_hide";

		private Animator animator;
		private MonsumGameFontLabel countLabel;
		private GameObject widget;


		void Awake() {
			this.animator = GetComponent<Animator>();
			this.countLabel = GetComponentInChildren<MonsumGameFontLabel>(true);
			// The first UIWidget found, even an inactive one, is the widget that gets toggled, and
			// it starts hidden.
			this.widget = GetComponentInChildren<UIWidget>(true).gameObject;
			this.widget.SetActive(false);
		}

		public void Show(int count = 0) {
			if (!this.widget.activeSelf) {
				this.widget.SetActive(true);
				this.animator.Play(ANIM_NAME_SHOW, 0, 0);
			}
			this.countLabel.text = count.ToString();
		}

		public void Hide() {
			if (!this.widget.activeSelf) { return; }
			this.animator.Play(ANIM_NAME_HIDE, 0, 0);
		}

		public void StopComplete() {
			this.widget.SetActive(false);
		}
	}
}
