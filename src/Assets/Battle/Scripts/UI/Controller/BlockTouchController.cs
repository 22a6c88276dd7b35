/*
 * Singleton that switches a touch-blocking collider: the polygon collider inside a Photon room,
 * the box collider otherwise. Every SetActive call first disables the collider that is not in use.
 * A delayed call does not apply the requested value; it schedules a check that turns the blocker
 * off if it is still on and no special turn state is active. CancelInvokeMethod drops that pending
 * check.
 */
using UnityEngine;
using App.Common;

namespace App.Scene.Battle.UI
{
	public class BlockTouchController : Singleton<BlockTouchController>
	{
		[SerializeField]
		private PolygonCollider2D polygonCollider;
		[SerializeField]
		private BoxCollider2D boxCollider;

		private Collider2D ActiveCollider2D
		{
			get
			{
				Collider2D activeCollider = (PhotonNetwork.inRoom) ? (Collider2D)polygonCollider : boxCollider; 
				return activeCollider;
			}
		}

		private Collider2D OtherCollider2D
		{
			get
			{
				Collider2D otherCollider = (PhotonNetwork.inRoom) ? (Collider2D)boxCollider : polygonCollider; 
				return otherCollider;
			}
		}

		public void SetActive(bool value, float time=0f)
		{
			// 使っているColliderを切り替え
			OtherCollider2D.enabled = false;

			// With a delay, value is ignored; the scheduled check can only disable the blocker.
			if (time > 0f)
			{
				Invoke("SecutirySetActive", time);
			}
			else
			{
				// コライダー制御
				ActiveCollider2D.enabled = value;
			}
		}

		private void SecutirySetActive()
		{
			// Leaves the blocker on while the turns controller reports a special state.
			if(ActiveCollider2D.enabled
			&& !Singleton<MasterController>.Instance.turnsController.hasSpecialState)
			{
				SetActive(false);
			}
		}

		public void CancelInvokeMethod()
		{
			// Drops any pending delayed check.
			CancelInvoke("SecutirySetActive");
		}
	}
}
