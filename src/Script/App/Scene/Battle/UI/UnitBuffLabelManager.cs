/*
 * Shows a buff or debuff sprite for SHOW_TIME seconds. Show sets the child UISprite's name and
 * plays "buff_text_down" or "buff_text_up", and the Hide coroutine then stops the Animator and
 * deactivates its object.
 */
using System.Collections;
using UnityEngine;

namespace App.Scene.Battle.UI
{
	public class UnitBuffLabelManager : MonoBehaviour 
	{
		#region Constraints

		const string ANIM_NAME = "buff_text_";
		const float SHOW_TIME = 1.5f;
		#endregion

		UISprite buffSprite;
		Animator buffAnim;

		void Awake()
		{
			buffAnim = GetComponentInChildren<Animator>();
			buffSprite = GetComponentInChildren<UISprite>();

			buffSprite.gameObject.SetActive(false);
		}

		public void Show(string spriteName)
		{
			// A null or empty name changes nothing, so any label already showing stays as it is.
			if (string.IsNullOrEmpty(spriteName)) return;

			buffSprite.gameObject.SetActive(true);
			buffSprite.spriteName = spriteName;

			// Contains is case-sensitive here: "atk_down" plays the down animation, while
			// "atk_Down" plays the up animation.
			if (spriteName.Contains("down"))
			{
				buffAnim.Play(ANIM_NAME + "down");
			}
			else
			{
				buffAnim.Play(ANIM_NAME + "up");
			}

			StartCoroutine(Hide());
		}

		IEnumerator Hide()
		{
            yield return new WaitForSeconds(SHOW_TIME);

			if (buffAnim.gameObject.activeSelf)
			{
				buffAnim.Stop();
				buffAnim.gameObject.SetActive(false);
			}
		}
	}
}
