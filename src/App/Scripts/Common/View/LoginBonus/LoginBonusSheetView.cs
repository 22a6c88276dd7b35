/*
 * Shows one login-bonus sheet. CreateInstance instantiates its prefab under a parent and caches
 * the inner table. Assigning GiftshipInfos replaces the table's rows with one row per gift. Hide
 * switches visibility through the widget alpha. AsyncSheetOpenAnimation plays a two-step scale
 * tween and reports once to the observer.
 */
using App.Common;
using App.Define.Resource;
using System;
using System.Collections;
using System.Linq;
using App.Api.DomainModel;
using UniRx;
using UnityEngine;
using App.View.Common;

namespace App.View.LoginBonus
{
	internal sealed class LoginBonusSheetView : MonoBehaviour
	{
		internal Boolean Hide
		{
			set
			{
				if (value)
				{
					this.GetComponent<UIWidget>().alpha = 0;
				}
				else
				{
					this.GetComponent<UIWidget>().alpha = 1;
				}
			}
		}

		internal GiftshipInfo[] GiftshipInfos
		{
			set
			{
				// Existing rows are destroyed first, so a second assignment replaces the rows
				// rather than appending. Rows keeps the order of the input array.
				NGUITools.DestroyChildren(this.table.transform);
				this.Rows = (from x in value
							 select LoginBonusRowView.CreateInstance(this.table.gameObject, x)).ToArray();
				this.table.Reposition();
			}
		}

		internal LoginBonusRowView[] Rows { get; set; }

		internal static LoginBonusSheetView CreateInstance(GameObject parent)
		{
			// The prefab is loaded by a path made of the login-bonus directory plus this class's
			// name.
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var clone = NGUITools.AddChild(parent, prefab);
			clone.name = typeof(LoginBonusStampView).Name;
			var view = clone.GetComponent<LoginBonusSheetView>();
			view.table = clone.GetChildComponent<UITable>(Controls.Table);

			return view;
		}

		internal IEnumerator AsyncSheetOpenAnimation(IObserver<Unit> observer)
		{
			// Starts at (0.3, 1), shrinks to (0.1, 0) over 0.5 s, then grows to full size over 0.3
			// s.
			this.transform.localScale = BeginScale;
			yield return new TweenScaleCoroutines(this.gameObject, this.transform.localScale,
				new Vector3(0.1f, 0), 0.5f);
			yield return new TweenScaleCoroutines(this.gameObject, new Vector3(0.1f, 0),
				Vector3.one, 0.3f);
			observer.OnNext(Unit.Default);
		}

		private enum Controls
		{
			[StringValue("Table")]
			Table
		}

		private static readonly String PrefabPath = PrefabDirectoryPath.ViewLoginBonus.StringValue() +
		                                             typeof(LoginBonusSheetView).Name;
		private static readonly Vector3 BeginScale = new Vector3(0.3f, 1);

		private UITable table;
	}

}
