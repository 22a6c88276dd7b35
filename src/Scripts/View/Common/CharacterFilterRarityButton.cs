/*
 * A filter toggle for one serialized rarity value. It starts selected, flips on each click, shows
 * the on or off background sprite, then calls OnClick, which must be assigned first.
 */
using System;
using UnityEngine;
using UniRx;

namespace App.View.Common
{
	internal sealed class CharacterFilterRarityButton : MonoBehaviour
	{
		[SerializeField] private Define.Character.FilterRarityType _filterRarityType;
		private bool _isSelected = true;

		internal Define.Character.FilterRarityType FilterRarityType { get { return _filterRarityType; } }

		internal bool IsSelected
		{
			private get { return _isSelected; }
			set { _isSelected = value; this.GetChildComponent<UISprite>("Background").spriteName = (value == false) ? "btn_filter_off" : "btn_filter_on"; }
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
