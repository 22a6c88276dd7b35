/*
 * After InitData, moves the object toward a destination at a fixed speed. On arrival it jumps back
 * to the start point and toggles the child effect off and on, so the path repeats for as long as
 * the object lives.
 */
using UnityEngine;

namespace App.Scene.Battle.UI.Tutorial
{
	public class TutorialHate : MonoBehaviour
	{
		[SerializeField]
		private GameObject effect;

		private Vector3 initPos;
		private Vector3 destPos;
		private bool enterUpdate;

		[SerializeField]
		private float speed;

		public void InitData(Vector3 initPos, Vector3 destPos)
		{
			this.initPos = initPos;
			this.destPos = destPos;
			effect.SetActive(true);
			enterUpdate = true;
		}

		void Update()
		{
			if (!enterUpdate) return;

			transform.position = Vector3.MoveTowards(transform.position, destPos, Time.deltaTime * speed);

			if (transform.position == destPos)
			{
				effect.SetActive(false);
				transform.position = initPos;
				effect.SetActive(true);
			}

		}
	}
}
