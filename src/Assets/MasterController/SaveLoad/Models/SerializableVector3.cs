/*
 * Holds a position as three public float fields that a serializer can store, with implicit
 * conversions both ways; converting a null instance back gives Vector3.zero.
 */
using UnityEngine;

namespace App.Scene.Battle.SaveLoad {
	/// <summary>
	/// 保存できる Vector3（Vector3 と相互に変換できる）.
	/// </summary>
	[System.Serializable]
	public class SerializableVector3 {
		public float x;
		public float y;
		public float z;

		public SerializableVector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static implicit operator SerializableVector3 (Vector3 value) {
			return new SerializableVector3 (value.x, value.y, value.z);
		}

		public static implicit operator Vector3 (SerializableVector3 value) {
			return value == null ? Vector3.zero : new Vector3 (value.x, value.y, value.z);
		}

		/// <summary>
		/// The operand is converted to Vector3 before scaling, so a null operand scales the zero
		/// vector and the result is zero.
		/// </summary>
		public static Vector3 operator * (SerializableVector3 value, float d) {
			return (Vector3)value * d;
		}
	}
}
