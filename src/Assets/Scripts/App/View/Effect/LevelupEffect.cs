/*
 * Spawns the level-up effect prefab from the EffectUI directory as a child of the parent. Unless
 * depthTop is false, the root Renderer's material is moved to render queue 4000 so it draws after
 * lower-queue materials.
 */
using App.Common;
using App.Define;
using App.Util;
using UnityEngine;

namespace App.View.Effect
{
	using Path = Define.Resource.PrefabDirectoryPath;

	/// <summary>
	/// レベル上昇時のエフェクト.
	/// </summary>
	internal sealed class LevelupEffect : MonoBehaviour
	{
		#region resource
	
		private const int TopRenderQueue = 4000;

		private static readonly string PrefabPath = Path.EffectUI.StringValue() + typeof(LevelupEffect).Name;
		
		#endregion

		#region public

		public static LevelupEffect CreateInstance(GameObject parent, bool depthTop = true)
		{
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var view = NGUITools.AddChild(parent, prefab);
			view.name = typeof (LevelupEffect).Name;

			var result = view.GetComponent<LevelupEffect>();
			if (depthTop)
			{
				// Reading Renderer.material makes a per-object material copy, so only this
				// effect's queue changes.
				result.GetComponent<Renderer>().material.renderQueue = TopRenderQueue;
			}
			return result;
		}

		#endregion
		
	}
}
