/*
 * Shows the support-user list. Assigning SupportUsers rebuilds one SupportUserRowView per entry
 * under the table. It routes each row's callbacks to this scene's callbacks, using that entry's
 * data, and then applies the header's filter and sort. Filtering moves row objects between the
 * Table and Hidden nodes and repositions the table, so a filter change never destroys rows. Init
 * must run before SupportUsers is assigned, because ApplyFilterSort uses the header created there.
 */
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Define;
using App.Localize;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.StagePreparation
{
    /// <summary>
    /// 出撃準備画面サポートキャラ選択Scene: ユーザーリストView
    /// </summary>
	public sealed class SupportUserSelectSceneView : MonsumSceneViewBase
	{
		//=====================================================
		// 静的メンバ
		//-----------------------------------------------------


		//=====================================================
		// 定数
		//-----------------------------------------------------


		//=====================================================
		// メンバ
		//-----------------------------------------------------

		/// <summary>参加ユーザー情報</summary>
		private SupportUserInfo[] _supportUsers;
		

		//=====================================================
		// プロパティ
		//-----------------------------------------------------

		public override string HeaderTitle
		{
			get { return MonsumLocalization.Get(LocalizationKey.support_user_select_title); }
		}

		public System.Action<SupportUserInfo> OnClickRow { get; set; }
		public System.Action<SupportCharacterInfo> OnClickSupportCharacterIcon { get; set; }
		/// <summary>
		/// Arguments are the row's user_id, its current favorite flag, and the row's completion
		/// action, which flips that row's flag when called.
		/// </summary>
		public System.Action<int, bool, System.Action> OnClickFavorite { get; set; }

		/// <summary>
		/// 参加ユーザー情報
		/// </summary>
        public SupportUserInfo[] SupportUsers
		{
			get { return _supportUsers; }
            set
            {
                _supportUsers = value;

                var table = this.GetChildComponent<UITable>(Controls.Table);
                // Existing rows under the table are destroyed and the list is cleared, so a new
                // assignment replaces the table's rows instead of appending to them.
                table.transform.DestroyChildren();
                supportRowViewList.Clear();
                value.ForEachWithIndex((x, i) =>
	                {
				    	var view = SupportUserRowView.CreateInstance(table.gameObject);
						supportRowViewList.Add(view);

                        // Rows are named after their index in the input array, such as "0", "1"
                        // and "2".
                        view.name = i.ToString();
                        view.SupportUser = x;
                        view.OnClick = () =>
	                        {
		                        // Each lambda captures its own entry x, so a tap on a row reports
		                        // the entry that built it.
		                        this.OnClickRow(x);
	                        };
                        view.OnClickCharacter = () =>
	                        {
		                        this.OnClickSupportCharacterIcon(x.support_character);
	                        };
                        // The row supplies its flag and completion, and this scene adds the
                        // user_id of the captured entry.
                        view.OnClickFavorite = (favorite, completion) => this.OnClickFavorite(x.user_id, favorite, completion);
                    }); ;

                this.ApplyFilterSort();
			}
		}
		/// <summary>並び替えヘッダー</summary>
		private Common.CharacterFilterSortHeaderView headerView;
		/// <summary>
		/// Holds every row built from the current array, visible or hidden. ApplyFilterSort filters
		/// this list rather than the table's children, so hidden rows can come back.
		/// </summary>
		private List<SupportUserRowView> supportRowViewList = new List<SupportUserRowView>();  



		//=====================================================
		// メソッド
		//-----------------------------------------------------

		/// <see cref="MonsumViewBase.Init"/>
		public override void Init()
		{
			this.headerView = Common.CharacterFilterSortHeaderView.CreateInstance(this.FindChildGO(Controls.Header), true);
			// Any change in the header's filter or sort re-runs the move-and-reposition pass.
			this.headerView.OnStatusChanged = () => this.ApplyFilterSort();
		}

		/// <see cref="MonsumSceneViewBase.OnEnableChanged"/>
		public override void OnEnableChanged(bool enable)
		{
			if (!enable)
			{
				return;
			}

			// Runs once, after the first update that follows enabling, then completes.
			Observable.EveryAfterUpdate().First()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				//　UITableのRepositionでReposition対象のNGUIオブジェクトが増えることにより、UIWidget_InstantUpdateMethod.Normalタイプのオブジェクトが再描画されなくなる見た目おかしくなる。
				//　原因はRepositionによるローカル座標変更のため、親が変更されず、UIWidget_InstantUpdateMethod.NormalタイプのFast関数が実行されない。
				var scroll = this.GetChildComponent<UIWidget>(Controls.Table);

				scroll.ClearAnchors();
			})
			.AddTo(this);

		}

		/// <summary>並び替えを適用する。</summary>
		private void ApplyFilterSort()
		{
			var tableNode = this.FindChild(Controls.Table);
			var hiddenNode = this.FindChild(Controls.Hidden);
			// FilterAndSort receives every row, including those currently parked under Hidden.
			var filtered = this.headerView.FilterAndSort(this.supportRowViewList);

			// Table rows that fail the filter move to Hidden, and Hidden rows that pass move back.
			// For example, with rows A, B and C and a filter keeping A and C, B moves under
			// Hidden.
			tableNode.GetComponentsInChildren<SupportUserRowView>()
				.Where(x => !filtered.Contains(x))
				.ForEach(x => x.transform.parent = hiddenNode);

			hiddenNode.GetComponentsInChildren<SupportUserRowView>()
				.Where(x => filtered.Contains(x))
				.ForEach(x => x.transform.parent = tableNode);

			// Reposition lays out only the table's current children, so hidden rows leave no gaps.
			tableNode.GetComponent<UITable>().Reposition();
		}

		/// <summary>リストの先頭行を返す。</summary>
		public SupportUserRowView GetTopRowView()
		{
			var table = this.GetChildComponent<UITable>(Controls.Table);
			// Returns null when the table has no rows, including when every row is filtered into
			// Hidden.
			return table.GetComponentsInChildren<SupportUserRowView>().FirstOrDefault();
		}

		//=====================================================
		// 列挙型
		//-----------------------------------------------------

		private enum Controls
		{
			[StringValue("FrontPanel/Header")]
			Header,
			[StringValue("Container/Scroll")]
			Scroll,
			[StringValue("Container/Scroll/Table")]
			Table,
			[StringValue("Container/Scroll/Hidden")]
			Hidden,
		}
	}
}
