/*
 * Spawns the job-change effect prefab from the EffectUI directory under the given parent. When
 * depthTop stays true, the root Renderer's material gets render queue 4000, so it is drawn after
 * materials with lower queues.
 */
using App.Common;
using App.Define;
using App.Util;
using UnityEngine;

namespace App.View.Effect
{
	using Path = Define.Resource.PrefabDirectoryPath;

	/// <summary>
	/// 職業変更時のエフェクト.
	/// </summary>
	internal sealed class JobChangeEffect : MonoBehaviour
	{
		#region resource
	
		private const int TopRenderQueue = 4000;

		private static readonly string PrefabPath = Path.EffectUI.StringValue() + typeof(JobChangeEffect).Name;
		
		#endregion

		#region public

		public static JobChangeEffect CreateInstance(GameObject parent, bool depthTop = true)
		{
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var view = NGUITools.AddChild(parent, prefab);
			view.name = typeof (JobChangeEffect).Name;

			var result = view.GetComponent<JobChangeEffect>();
			if (depthTop)
			{
				// Renderer.material gives this object its own material instance, so the queue
				// change leaves other users of the shared material untouched.
				result.GetComponent<Renderer>().material.renderQueue = TopRenderQueue;
			}
			return result;
		}

		#endregion
		
	}
}
