/*
 * Holds a rotation as four public float fields that a serializer can store, with implicit
 * conversions both ways; converting a null instance back gives the identity rotation instead of
 * throwing.
 */
using UnityEngine;

namespace App.Scene.Battle.SaveLoad {
	/// <summary>
	/// 保存できる Quaternion（Quaternion と相互に変換できる）.
	/// </summary>
	[System.Serializable]
	public class SerializableQuaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public SerializableQuaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static implicit operator SerializableQuaternion (Quaternion value) {
			return new SerializableQuaternion (value.x, value.y, value.z, value.w);
		}

		public static implicit operator Quaternion (SerializableQuaternion value) {
			return value == null ? Quaternion.identity : new Quaternion (value.x, value.y, value.z, value.w);
		}
	}
}
