/*
 * Drives a paged scroll on the character detail screen, holding character, skill, combo and
 * ability rows plus a pager with next and previous buttons. Assigning CharacterInfo fills the
 * combo and ability rows, removes the second ability row when it isn't needed, sorts the wrap
 * children by name and records them as the page list. All page changes go through PageIndex, which
 * wraps around and updates the pager. Centring on a child sets PageIndex by parsing the child's
 * name, so the children must stay named by their index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using App.Manager;
using App.Common;
using App.Define;

namespace App.View.Character.Detail
{
	internal sealed class ScrollViewContainer : MonoBehaviour
	{
		private enum Controls
		{
			[StringValue( "Scroll" )] ScrollView,
			[StringValue( "Scroll/UIWrap" )] UIWrap,
			[StringValue( "Scroll/UIWrap/0" )] CharacterRow,
			[StringValue( "Scroll/UIWrap/1" )] SkillRow,
			[StringValue( "Scroll/UIWrap/2" )] ComboRow,
			[StringValue( "Scroll/UIWrap/3" )] AbilityRow1,
			[StringValue( "Scroll/UIWrap/4" )] AbilityRow2,
			[StringValue( "Pager/Grid" )] PagerGrid,
			[StringValue( "Pager/BtnNext" )] BtnNext,
			[StringValue( "Pager/BtnPrev" )] BtnPrev,
		}

		const int MaxAbilityListCount = 3;
		List<GameObject> scrollContents;

		/// <summary>
		/// Starts at -1 so that the first assignment of 0 is not skipped by the equality check.
		/// </summary>
		int _pageIndex = -1;
		int PageIndex
		{
			get
			{
				return this._pageIndex;
			}
			set
			{
				if( value == this._pageIndex ) {
					return;
				}
				// Out-of-range values wrap around: -1 becomes the last page, and with 5 pages a
				// value of 5 becomes 0.
				if( value < 0 ) {
					this._pageIndex = scrollContents.Count() - 1;
				}
				else if( value >= scrollContents.Count() ) {
					this._pageIndex = 0;
				}
				else {
					this._pageIndex = value;
				}
				this.GetChildComponent<App.View.Common.PagerGrid>( Controls.PagerGrid ).PageIndex = this._pageIndex;
				// The swipe sound plays only for user-driven changes; isAutoScroll suppresses it
				// once and is then cleared.
				if( !isAutoScroll ) {
					Singleton<SoundManager>.Instance.PlaySe( SEType.S0000Swipe );
				}
				isAutoScroll = false;
			}
		}
		bool isAutoScroll;

		internal Api.DomainModel.CharacterInfo CharacterInfo
		{
			set
			{
				var comboRow = this.GetChildComponent<ComboUIWrapRowView>(Controls.ComboRow);
				comboRow.ComboSkillInfo = value.ComboSkillInfo;
				var abilities = value.AbilityInfos;
				var upperRow = this.GetChildComponent<AbilityUIWrapRowView>(Controls.AbilityRow1);
				upperRow.AbilityInfos = abilities.Take( MaxAbilityListCount ).ToArray();
				var lowerRow = this.GetChildComponent<AbilityUIWrapRowView>(Controls.AbilityRow2);
				// With 3 or fewer abilities, the second ability row is destroyed instead of being
				// filled.
				if( MaxAbilityListCount < abilities.Count() ) {
					lowerRow.AbilityInfos = abilities.Skip( MaxAbilityListCount ).ToArray();
				}
				else if( lowerRow != null ) {
					NGUITools.Destroy( lowerRow.gameObject );
				}
				var wrap = this.GetChildComponent<UIWrapContent>(Controls.UIWrap);
				wrap.SortAlphabetically();

				// Collected after sorting, so the list index matches each child's numeric name and
				// page number.
				scrollContents = wrap.gameObject.GetChilds( false ).ToList();

				this.GetChildComponent<App.View.Common.PagerGrid>( Controls.PagerGrid ).PageCount = scrollContents.Count();
				this.GetChildComponent<UIGrid>( Controls.PagerGrid ).Reposition();

				var center = this.GetChildComponent<UICenterOnChild>( Controls.UIWrap );

				var ori = center.springStrength;
				// Spring strength is raised briefly so the first centring happens fast; onFinished
				// then centres on page 0, restores the strength and from then on maps each centred
				// child to PageIndex.
				center.springStrength = 1000;
				center.onFinished = () =>
				{
					center.onFinished = null;
					center.CenterOn( scrollContents[0].transform );
					center.springStrength = ori;
					center.onCenter = go =>
					{
						PageIndex = int.Parse( go.name );
					};
				};
				isAutoScroll = true;
				PageIndex = 0;
			}
		}

		/// <summary>
		/// Subscriptions are made on each enable and end when the object is disabled.
		/// </summary>
		void OnEnable()
		{
			var center = this.GetChildComponent<UICenterOnChild>( Controls.UIWrap );

			this.GetChildComponent<UIButton>( Controls.BtnNext )
				.OnClickAsObservable( 0.05 )
				.TakeUntilDisable( this )
				.Subscribe(_ =>
				{
					// PageIndex wraps before the lookup, so CenterOn always receives a valid
					// index.
					this.PageIndex += 1;
					center.CenterOn( this.scrollContents[ this.PageIndex ].transform );
				} )
				.AddTo( this );
			this.GetChildComponent<UIButton>( Controls.BtnPrev )
				.OnClickAsObservable( 0.05 )
				.TakeUntilDisable( this )
				.Subscribe( _ =>
				{
					this.PageIndex -= 1;
					center.CenterOn( this.scrollContents[ this.PageIndex ].transform );
				} )
				.AddTo( this );
		}
	}
}
