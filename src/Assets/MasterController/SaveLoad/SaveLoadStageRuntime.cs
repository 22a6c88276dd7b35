/*
 * Keeps one StageInfoRunTime snapshot for the scene and moves it between the live battle and
 * MonsumCache. Saving refills the snapshot, creating it on first use, then writes it to the cache.
 * Loading applies it only when one exists. Multi-player battles are never saved.
 */
using UnityEngine;
using App.Common;
using App.Data.Cache;
using App.View.Control;

namespace App.Scene.Battle.SaveLoad {
	/// <summary>
	/// シングルプレイのバトルの中断セーブ（MonsumCache.StageInfoRunTimeData）と復帰.
	/// </summary>
	public class SaveLoadStageRuntime : MonoBehaviour {
		public StageInfoRunTime stageInfoRuntime {
			get;
			set;
		}

		/// <summary>
		/// 現在の状態を記録して端末に保存する（マルチプレイでは保存しない）.
		/// </summary>
		public void SaveStageInfoRunTime () {
			if (MultiPlayController.Instance.IsMultiBattle) {
				return;
			}
			if (this.stageInfoRuntime == null) {
				this.stageInfoRuntime = new StageInfoRunTime ();
			}
			this.stageInfoRuntime.SaveStageInfo ();
			this.SaveStageInCache ();
		}

		/// <summary>
		/// 復帰したバトルに記録した状態を戻す.
		/// </summary>
		public void LoadStageInfoRunTime () {
			if (this.stageInfoRuntime != null) {
				this.stageInfoRuntime.LoadStageInfo ();
			}
		}

		/// <summary>
		/// 記録した状態を端末に保存し、次の起動で復帰できるようにする.
		/// </summary>
		public void SaveStageInCache () {
			// A null snapshot still overwrites the cached data. The return flag is raised only
			// when there is a snapshot, and it is never cleared here.
			MonsumCache.StageInfoRunTimeData = this.stageInfoRuntime;
			if (this.stageInfoRuntime != null) {
				MonsumCache.ReturnBattleFlag = true;
			}
		}
	}
}
