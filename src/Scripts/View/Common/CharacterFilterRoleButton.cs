/*
 * A filter toggle for one serialized role value. It starts selected and flips on each click,
 * greying the whole button out when deselected, then calls OnClick, which must be assigned first.
 */
using System;
using UnityEngine;
using UniRx;

namespace App.View.Common
{
	internal sealed class CharacterFilterRoleButton : MonoBehaviour
	{
		[SerializeField] private Define.Character.FilterRoleType _filterRoleType;
		private bool _isSelected = true;

		internal Define.Character.FilterRoleType FilterRoleType { get { return _filterRoleType; } }

		internal bool IsSelected
		{
			private get { return _isSelected; }
			set { _isSelected = value; this.SetGrayOut(value == false); }
		}

		internal Action OnClick
		{
			get;
			set;
		}

		void OnEnable()
		{
			var btn = GetComponent<UIButton>();
			btn.OnClickAsObservable()
					.TakeUntilDisable(this)
					.Subscribe(_ =>
					{
						IsSelected = !IsSelected;
						OnClick();
					})
					.AddTo(this);
		}
	}
}
