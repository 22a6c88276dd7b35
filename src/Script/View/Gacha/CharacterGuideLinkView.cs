/*
 * Creates a prefab-based link button under a given parent and opens a fixed external web page when
 * it is clicked.
 */
namespace App.View.Gacha
{
	#region Unity Component

	using UniRx;
	using UnityEngine;

	[DisallowMultipleComponent]
	public sealed class CharacterGuideLinkView : MonoBehaviour
	{
		private static readonly string PrefabPath
			= Define.Resource.PrefabDirectoryPath.ViewGacha.StringValue()
				+ typeof(CharacterGuideLinkView).Name;

		/// <summary>
		/// Height of the NGUI widget on this object, for callers that lay out other views around
		/// it.
		/// </summary>
		internal int WidgetHeight
		{
			get
			{
				return this.GetComponent<UIWidget>().height;
			}
		}

		public static CharacterGuideLinkView CreateInstance(GameObject parent)
		{
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var instance = NGUITools.AddChild(parent, prefab);
			instance.name = typeof(CharacterGuideLinkView).Name;

			var view = instance.GetComponent<CharacterGuideLinkView>();

			// The subscription is added to the view, so it is disposed together with that
			// component.
			instance.GetComponent<Common.MonsumButton>()
				.OnClickAsObservableWithRepeatCommonChain(
					view)
				.Subscribe(_ =>
				{
					Application.OpenURL("https://publisher.example/title/game?utm_source=title&utm_medium=event&utm_campaign=app");
				})
				.AddTo(view);

			return view;
		}
	}

	#endregion
}
