// Stands in for Photon PUN's Photon.MonoBehaviour (its photonView) and Photon.PunBehaviour (its callbacks).
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get
			{
				PhotonView view = this.GetComponent<PhotonView>();
				// When the object has no PhotonView this stub adds one; PUN's photonView does not
				// add one and gives null.
				return view != null ? view : this.gameObject.AddComponent<PhotonView>();
			}
		}
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
	}
}
