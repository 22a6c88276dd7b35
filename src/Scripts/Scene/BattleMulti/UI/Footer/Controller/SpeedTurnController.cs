/*
 * Shows how many turns remain for the speed clear in the battle footer. SetSeedTurn derives the
 * count from the battle's clear turn and the boss battle turn and, if allowed, plays a one-second
 * animation before switching the Animator to start_anim.
 */
namespace App.Scene.Battle.UI.Footer
{
	using System.Collections;
	using UnityEngine;
	using App.Common;
	using App.Api.EnumModel;
	using App.Define.Battle;
	using App.Util;
	using App.View.Common;
	
	public class SpeedTurnController : MonoBehaviour
	{
		private const string ANIM_NAME= "speed_turn";
		
		/// <summary>
		/// アニメーションの時間
		/// </summary>
		private const float ANIM_TIME = 1f;

		// アニメ
		private Animator speedTurnAnim;

		// 残りターン数を表示するLabel
		[SerializeField]
		private MonsumGameFontLabel speed_turn_label;
		
		/// <summary>
		/// Starts true. The first SetSeedTurn call with permit true clears it, and nothing sets it
		/// back, so later calls without permit also update the label.
		/// </summary>
		private bool isNotPermitShow = true;
		
		private void Awake()
		{
			// 初期化系
			speedTurnAnim = GetComponentInChildren<Animator>();
			
			this.speed_turn_label.text = string.Empty;
			this.speed_turn_label.enabled = false;
		}
		
		/// <summary>
		/// 残りターン数を設定する
		/// </summary>
		public void SetSeedTurn(bool permit = false, bool isAnim = true)
		{
			this.isNotPermitShow = permit ? false : this.isNotPermitShow;
			if (this.isNotPermitShow)
			{
				return;
			}

			if (MasterController.Instance.turnsController.gamePhase != GamePhase.Player &&
				MasterController.Instance.turnsController.gamePhase != GamePhase.Enemy) {
				return;
			}

			// 残りターン数を求める
			var turn = 15;

			if (MasterController.Instance.IsBattleScene()) {
				turn = MasterController.Instance.preparationResponse.speed_clear_turn;
			}

			if (MasterController.Instance.battleData.detailData.boss_battle_turn > 0) {
				// Turns already spent before the boss battle are subtracted: with a clear turn of
				// 20 and a boss battle turn of 3, 20 - (3 - 1) = 18 is shown.
				turn -= MasterController.Instance.battleData.detailData.boss_battle_turn - 1;
			}

			if (turn <= 0) {
				this.speed_turn_label.enabled = false;
			} else {
				this.speed_turn_label.enabled = true;
			}
			
			// Labelに残りターン数を設定
			this.speed_turn_label.text = turn.ToString();
			
			// Coroutines can't be started on an inactive object, so the label is still updated but
			// the animation is skipped.
			if (!this.gameObject.activeSelf)
			{
				return;
			}

			if (isAnim) {
				// アニメを表示する
				this.StartCoroutine(ShowSpeedTurnAnim());
			}
		}
		
		private IEnumerator ShowSpeedTurnAnim()
		{
			if (this.speedTurnAnim == null)
			{
				yield break;
			}
			this.speedTurnAnim.Play(ANIM_NAME);
			yield return new WaitForSeconds(ANIM_TIME);
			this.speedTurnAnim.Play("start_anim");
		}
	}
}
