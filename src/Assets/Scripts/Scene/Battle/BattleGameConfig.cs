/*
 * Tuning values for the battle, shown in the Unity inspector, with defaults set in the
 * constructor. The values can be written out as JSON with JsonUtility.
 */
using UnityEngine;
using App.Define.Battle;

namespace App.Scene.Battle{
	[System.Serializable]
	public class BattleGameConfig{

		[Header("カンカンの設定")]
		[Range(0,20)]
		public float inductionRaycastDirection;
		[Range(0,45)]
		public float inductionRaycastEnableAngle;
		[Range(0,15)]
		public float inductionRaycastDisableAngle;


		[Header("プレイアコラーダの設定")]
		public bool colliderRotates;
		public ColliderType collidertypePlayer;

		[Header("敵コラーダの設定")]
		public ColliderType colliderTypeEnemy;

		[Range(0,1)]
		[Header("最初引っ張るの強さ")]
		public float pullminForce;

		[Header("ダイレクトアタック系SB(bullet, laser)エフェクト発生インターバル(秒)")]
		[Range(0,1)]
		public float directAttackInterval;

		public BattleGameConfig(){
			inductionRaycastDirection = 0;
			inductionRaycastEnableAngle = 7;
			inductionRaycastDisableAngle = 0;

			colliderRotates = false;
			collidertypePlayer = ColliderType.cube;

			colliderTypeEnemy = ColliderType.cube;

			pullminForce = 0.3f;

			directAttackInterval = 0.2f;
		}

		/// <summary>
		/// JsonUtility writes this object's serializable public fields. The same string is logged
		/// and then returned.
		/// </summary>
		public string SaveToJson(){
			var json = JsonUtility.ToJson(this);
			Debug.Log(json);
			return json;
		}
	}
}
