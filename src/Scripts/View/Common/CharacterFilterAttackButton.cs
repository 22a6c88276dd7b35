/*
 * A filter button that cycles the shown attack type through all, physical and magical with each
 * click, updates its icon, then calls OnClick. The serialized FilterAttackType is exposed
 * read-only, separately from the cycling display state.
 */
using System;
using UnityEngine;
using UniRx;

namespace App.View.Common
{
	internal sealed class CharacterFilterAttackButton : MonoBehaviour
	{
		enum Controls
		{
			[StringValue("Filter/AttackType/BtnToggle/Background")]
			BtnToggleBack,
		}

		private enum DisplayFilterAttackType
		{
			All,
			Physical,
			Magical,
		}

		[SerializeField] private Define.Character.FilterAttackType _filterAttackType;
		private DisplayFilterAttackType _nowSelected = DisplayFilterAttackType.All;

		internal Define.Character.FilterAttackType FilterAttackType
		{
			get { return _filterAttackType; }
		}

		/// <summary>
		/// The setter also swaps the sprite on the first UISprite found in the children, so the
		/// icon always matches the stored value.
		/// </summary>
		private DisplayFilterAttackType NowSelected
		{
			get { return _nowSelected; }
			set
			{
				_nowSelected = value;

				var typeSprite = GetComponentInChildren<UISprite>();
				switch (_nowSelected)
				{
					case DisplayFilterAttackType.All:
						typeSprite.spriteName = "help_type_all";
						break;
					case DisplayFilterAttackType.Physical:
						typeSprite.spriteName = "help_type_physical";
						break;
					case DisplayFilterAttackType.Magical:
						typeSprite.spriteName = "help_type_magical";
						break;
				}
			}
		}

		/// <summary>
		/// The order wraps around: All → Physical → Magical → All. Any unlisted value returns All.
		/// </summary>
		private DisplayFilterAttackType NextSelect()
		{
			switch (NowSelected)
			{
				case DisplayFilterAttackType.All:
					return DisplayFilterAttackType.Physical;
				case DisplayFilterAttackType.Physical:
					return DisplayFilterAttackType.Magical;
				case DisplayFilterAttackType.Magical:
					return DisplayFilterAttackType.All;
			}
			return DisplayFilterAttackType.All;
		}

		internal Action OnClick
		{
			get;
			set;
		}

		/// <summary>
		/// OnClick is called without a null check, so it must be assigned before the first click.
		/// The subscription ends when the button is disabled.
		/// </summary>
		void OnEnable()
		{
			var btn = GetComponent<UIButton>();
			btn.OnClickAsObservable()
					.TakeUntilDisable(this)
					.Subscribe(_ =>
					{
						NowSelected = NextSelect();
						OnClick();
					})
					.AddTo(this);
		}
	}
}
