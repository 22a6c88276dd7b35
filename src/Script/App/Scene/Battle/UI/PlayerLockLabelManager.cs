/*
 * Plays the "lock_text" animation on a child Animator for SHOW_TIME seconds. Awake finds the
 * Animator and hides it, Show activates and plays it, and the Hide coroutine stops it and
 * deactivates it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App.Scene.Battle.UI
{
	public class PlayerLockLabelManager : MonoBehaviour
	{
		const string ANIM_NAME = "lock_text";
		const float SHOW_TIME = 1f;

		Animator lockAnim;

		private void Awake()
		{
			lockAnim = GetComponentInChildren<Animator>();
			lockAnim.gameObject.SetActive(false);
		}

		public void Show()
		{
			lockAnim.gameObject.SetActive(true);
			lockAnim.Play(ANIM_NAME);

			StartCoroutine(Hide());
		}

		IEnumerator Hide()
		{
			yield return new WaitForSeconds( SHOW_TIME );

			if ( lockAnim.gameObject.activeSelf )
			{
				lockAnim.Stop();
				lockAnim.gameObject.SetActive(false);
			}
		}
	}
}
