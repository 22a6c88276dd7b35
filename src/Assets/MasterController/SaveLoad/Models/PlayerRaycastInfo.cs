/*
 * Holds a player's position, facing, current speed and remaining distance in serializable form,
 * converting the Unity vectors into SerializableVector3 fields on assignment.
 */
using UnityEngine;

namespace App.Scene.Battle.SaveLoad {
	[System.Serializable]
	public class PlayerRaycastInfo {
		public SerializableVector3 position;
		public SerializableVector3 playerForward;
		public float currentSpeed;
		public float distanceRemain;

		public PlayerRaycastInfo (Vector3 position, Vector3 playerForward, float currentSpeed, float distanceRemain) {
			this.position = position;
			this.playerForward = playerForward;
			this.currentSpeed = currentSpeed;
			this.distanceRemain = distanceRemain;
		}
	}
}
