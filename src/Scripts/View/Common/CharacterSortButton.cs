/*
 * A toggle-style sort button that swaps its background sprite by selection state, ignores taps
 * while selected, and on each click flips its selection and then invokes OnClick, which lets the
 * filter/sort popup build a single-select group from several of them.
 */
using System;

using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

using App.Define.Character;

namespace App.View.Common
{
	/// <summary>
	/// キャラクターのリスト表示で利用するソートボタン（ON・OFF付き）.
	/// </summary>
	sealed class CharacterSortButton : MonoBehaviour
	{
		#region SerializeField

		/// <summary>
		/// ソートタイプ.
		/// </summary>
		[SerializeField]
		SortType _sortType;

		#endregion

		internal SortType SortType
		{
			get
			{
				return _sortType;
			}
		}

		/// <summary>
		/// 選択状態.
		/// </summary>
		bool _isSelected = true;

		/// <summary>
		/// 選択状態を管理.
		/// </summary>
		internal bool IsSelected {
			private get
			{
				return _isSelected;
			}
			// Setting the value always refreshes the sprite and interactivity, even when the value
			// is unchanged, so assigning the same value re-applies the visuals.
			set
			{
				_isSelected = value;

				// 選択中の背景と切り替える
				var sprite = this.GetChildComponent<UISprite>("Background");
				sprite.spriteName = value ? "btn_filter_on" : "btn_filter_off";

				// 選択中はタップを効かなくする
				this.GetComponent<MonsumButton>().InteractionEnabled = !value;
			}
		}

		/// <summary>
		/// 選択切り替え時のコールバック.
		/// </summary>
		internal Action OnClick
		{
			get;
			set;
		}

		/// <summary>
		/// The subscription is created on each enable and ended by TakeUntilDisable, so handlers do
		/// not pile up across disable/enable cycles.
		/// </summary>
		void OnEnable()
		{
			// クリックしたら選択状態を切り替えてOnClickを呼ぶ
			this.GetComponent<UIButton>().OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					// Because a selected button is non-interactive, a click normally arrives while
					// the button is unselected and flips it to selected before OnClick runs.
					// OnClick is invoked without a null check, so it must be assigned before the
					// first click.
					this.IsSelected = !this.IsSelected;
					this.OnClick();
				})
				.AddTo(this);
		}
	}
}
