// Stands in for Photon PUN's PhotonView: RPCs to everyone or the master client run here at once, RPCs to the others go nowhere.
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
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		foreach (MonoBehaviour behaviour in this.GetComponents<MonoBehaviour>())
		{
			PhotonNetwork.Call(behaviour, methodName, parameters ?? new object[0], true);
		}
	}
}
