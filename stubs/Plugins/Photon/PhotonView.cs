// Stands in for Photon PUN's PhotonView: RPCs go through the relay to the others or the master client, and run here at once when this player is among their targets.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	private static int lastViewId;
	public int viewID = ++lastViewId;

	public bool isMine { get { return true; } }
	public PhotonPlayer owner { get { return PhotonNetwork.player; } }

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not run.");
			return;
		}
		parameters = parameters ?? new object[0];
		bool here = target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
		if (target != PhotonTargets.MasterClient || !here) PhotonNetwork.SendRpc(this, methodName, target, parameters);
		if (!here) return;
		foreach (MonoBehaviour behaviour in this.GetComponents<MonoBehaviour>())
		{
			PhotonNetwork.Call(behaviour, methodName, parameters, true);
		}
	}
}
