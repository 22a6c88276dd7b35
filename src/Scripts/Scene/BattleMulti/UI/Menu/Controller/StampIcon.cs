/*
 * One stamp button in the multiplayer stamp menu. InitData names the object and sprite after the
 * stamp and wires its click; a click broadcasts the stamp to everyone in the Photon room and
 * closes the menu.
 */
namespace App.Scene.Battle.UI.Menu
{
	using App.Manager;
	using UnityEngine;
	using App.Data.Cache;
	using UniRx;

	public class StampIcon : MonoBehaviour {
		
		private string stampName;
		
		private StampMenu battleStampMenu;

		private Photon.MonoBehaviour photon;

		public void InitData(Photon.MonoBehaviour photon, StampMenu menu, string stampName) {
			this.stampName = stampName;
			this.battleStampMenu = menu;
			this.photon = photon;
			
			this.gameObject.name = stampName;
			
			this.gameObject.GetComponent<UISprite>().spriteName = stampName;
			
			this.GetComponent<UISprite>().OnClickAsObservable()
				.TakeUntilDestroy(this)
				.Subscribe(_ => {
					Click();
				}).AddTo(this);
		}

		private void Click() {

			if (!PhotonNetwork.inRoom) {
				return;
			}
			
			// PhotonTargets.All includes the sender, so the stamp also appears on this client.
			photon.photonView.RPC("ShowStamp", PhotonTargets.All, MonsumCache.Uid, this.stampName);

			battleStampMenu.Close();
		}
	}
}
