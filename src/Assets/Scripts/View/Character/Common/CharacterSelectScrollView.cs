/*
 * Hosts a scrollable NGUI table of CharacterListIconView children used to pick characters, and
 * holds the selection, deck membership and base-character state that those icons read when they
 * refresh. CreateInstance loads the prefab and sets defaults. SetInit then anchors the view to a
 * parent, caches the deck character ids, resets the selection and builds the filter/sort header
 * once. Reload filters and sorts the existing icons, reorders them and finishes the layout inside
 * the table's reposition callback. Header status changes call Reload again, and most state changes
 * end by calling UpdateView on every active icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Define.Resource;

namespace App.View.Character.Common
{
    sealed class CharacterSelectScrollView : MonoBehaviour
    {
        /// <summary>
        /// Passed to ResizeHeight as the per-element height when the table is resized after a
        /// reposition.
        /// </summary>
        const int ElementHeight = 138;
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue() + typeof(CharacterSelectScrollView).Name;
        /// <summary>
        /// Extra height added to the table in Sell and SynthesisMaterial views when the table comes
        /// within this many pixels of the container's height.
        /// </summary>
        const int AdjustBottomHeight = 140;
        
        internal System.Action<App.Api.DomainModel.UserCharacterInfo> OnClickCharacterIconAction { get; set; }
        
        internal System.Action<App.Api.DomainModel.UserCharacterInfo> OnLongPressCharacterIconAction { get; set; }

        internal int[] InDeckUserCharacterIds { get; set; }

        internal int EditSelectedCharacterId { get; set; }

        internal UserCharacterInfo BaseUserCharacterInfo { get; set; }

        internal List<UserCharacterInfo> _selectedUserCharacterInfos;
        /// <summary>
        /// The getter returns the stored list itself, so Add or Clear on it does not run the setter
        /// or refresh the icons.
        /// </summary>
        internal List<UserCharacterInfo> SelectedUserCharacterInfos
        {
            get { return _selectedUserCharacterInfos; }
            set
            {
                // Assigning a new list redraws every active icon so each one shows the new
                // selection state.
                _selectedUserCharacterInfos = value;

                var listView = Table.GetComponentsInChildren<CharacterListIconView>();
                listView.ForEach( x => x.UpdateView() );
            }
        }

        internal bool IsMaxSelect
        {
            get
            {
                // A limit of 0 means no limit, so selection is never full; with a limit of 10 and
                // 10 selected, the result is true.
                if (maxSelectCount == 0)
                    return false;
                
                return maxSelectCount <= SelectedUserCharacterInfos.Count;
            }
        }

        public bool IsMaxLevel
        {
            get
            {
                // With no base character set, this is false.
                if (BaseUserCharacterInfo != null && BaseUserCharacterInfo.IsMaxLevel)
                    return true;
                
                return false;
            }
        }

        public bool IsMaxPotential
        {
            get
            {
                if (BaseUserCharacterInfo != null && BaseUserCharacterInfo.IsMaxPotential)
                    return true;

                return false;
            }
        }

        internal CharacterListViewType ViewType { get; set; }

        internal UITable Table
        {
            // Looked up by the "Scroll/Table" child path on each access rather than cached.
            get { return this.GetChildComponent<UITable>(Controls.Table); }
        }

        internal int FilterdCharacterCount
        {
            // Counts inactive icons too (the true argument), keeping only those whose IsFilterd is
            // set.
            get { return Table.GetComponentsInChildren<CharacterListIconView>(true).Count( x => x.IsFilterd ); }
        }

        /// <summary>
        /// Set by SetInit. UpdatePossessionLabel does nothing while it is null, and Reload reads
        /// its UIWidget in Sell and SynthesisMaterial views.
        /// </summary>
        UnityEngine.GameObject anchorParent;

        /// <summary>
        /// 0 from CreateInstance (no limit) until SetInit replaces it, with 10 by default.
        /// </summary>
        int maxSelectCount;

        enum Controls
        {
            [StringValue("Panel/Header")]
            Header,
            [StringValue("Scroll")]
            ScrollView,
            [StringValue("Scroll/Table")]
            Table
        }

        UIScrollView scrollView;
        public App.View.Common.CharacterFilterSortHeaderView headerView;

        /// <summary>
        /// Gives a Box view with no selection limit and an empty selection. SetInit must run before
        /// Reload, because Reload uses headerView and this class assigns it only in SetInit.
        /// </summary>
        internal static CharacterSelectScrollView CreateInstance(GameObject parent)
        {
            var prefab = Resources.Load <GameObject>(PrefabPath);
            var go = NGUITools.AddChild(parent, prefab);
            go.name = typeof(CharacterSelectScrollView).Name;
            var comp = go.GetComponent <CharacterSelectScrollView>();
            comp.scrollView = go.GetChildComponent <UIScrollView>(Controls.ScrollView);
            comp.ViewType = CharacterListViewType.Box;
            comp.maxSelectCount = 0;
            comp.SelectedUserCharacterInfos = new List<UserCharacterInfo>();
            return comp;
        }

        /// <summary>
        /// Calling this again resets the deck ids, edit id, base character and selection, but keeps
        /// the existing header.
        /// </summary>
        internal void SetInit(GameObject parent, int anchorBottom = 100, int maxSelectCount = 10)
        {
            var widget = GetComponent <UIWidget>();
            widget.SetAnchor(parent, 0, anchorBottom, 0, 0);
            widget.ResetAndUpdateAnchors();
            anchorParent = parent;
            this.maxSelectCount = maxSelectCount;

            // Flattens the character ids of all cached decks into one array; an id found in
            // several decks appears once per deck.
            InDeckUserCharacterIds = App.Data.Cache.MonsumCache.DynamicData.deck_infos.SelectMany(x => x.user_character_info_ids).ToArray();
            EditSelectedCharacterId = 0;
            BaseUserCharacterInfo = null;
            SelectedUserCharacterInfos = new List<UserCharacterInfo>();

            // Guards against creating a second header and a second Reload subscription on repeated
            // SetInit calls.
            if (headerView == null)
            {
                headerView = App.View.Common.CharacterFilterSortHeaderView.CreateInstance(this.FindChildGO(Controls.Header), false);
                headerView.OnStatusChanged = () => Reload();
            }
        }

        internal void Reload( bool needScrollReposition = true)
        {
            gameObject.SetActive( true );
            var optimizer = GetComponent <App.View.Control.ScrollBarOptimizerController>();
            // Cleared while the icons are reordered and set back to true only in the reposition
            // callback.
            optimizer.FilterApplied = false;
            // Includes inactive icons so those hidden by an earlier filter can be shown again.
            var all = Table.GetComponentsInChildren <CharacterListIconView>( true ).ToList();
            var filtered = headerView.FilterAndSort( all );
            all.ForEach( x => x.CheckSortFilter( filtered ) );
            App.Manager.CharacterSortManager.Instance.SortType = headerView.SelectedSortType;
            // Sibling order is the order the table lays out, so the filtered order becomes the
            // on-screen order.
            filtered.ForEachWithIndex( (x, i) => x.gameObject.transform.SetSiblingIndex( i ) );
            // Replaced on every Reload, so only the latest callback runs after Reposition.
            Table.onReposition = () =>
            {
                optimizer.Elements = filtered.Select( x => x.transform ).ToArray();
                Table.ResizeHeight( base.GetComponent <UIWidget>().height, ElementHeight );
                if (ViewType == CharacterListViewType.Sell ||
                    ViewType == CharacterListViewType.SynthesisMaterial)
                {
                    var containerWidget = anchorParent.GetComponent <UIWidget>();
                    var tableWidget = Table.GetComponent <UIWidget>();

                    // Example: container 1000 and table 900 gives 1000 - 140 = 860 < 900, so the
                    // table grows to 1040.
                    if (containerWidget.height - AdjustBottomHeight < tableWidget.height)
                        tableWidget.height += AdjustBottomHeight;
                }
                optimizer.FilterApplied = true;
                // Deactivating and reactivating the scroll view re-runs its Unity enable handling
                // on the new layout.
                scrollView.gameObject.SetActive( false );
                scrollView.gameObject.SetActive( true );
                UpdateViews();
                // Pass false to keep the current scroll position, for example when refreshing in
                // place.
                if (needScrollReposition)
                    scrollView.ResetPosition();
            };
            Table.Reposition();
            
            // Runs straight after Reposition is requested, not inside the callback, and counts
            // only active icons.
            UpdatePossessionLabel();
        }

        void UpdatePossessionLabel()
        {
            if (anchorParent == null)
                return;

            var characterCount = Table.GetComponentsInChildren <CharacterListIconView>().ToList().Count;
            // Box, DeckEdit and SynthesisBase views all report to the enclosing
            // CharacterBoxSceneView; view types not listed here update no label.
            if (ViewType == CharacterListViewType.Box ||
                ViewType == CharacterListViewType.DeckEdit ||
                ViewType == CharacterListViewType.SynthesisBase)
            {
                var box = anchorParent.GetComponentInParent <App.View.Character.Box.CharacterBoxSceneView>();
                box.UpdatePossessionLabel(characterCount);
            }
            else if (ViewType == CharacterListViewType.SynthesisMaterial)
            {
                var view = anchorParent.GetComponentInParent <App.View.Character.Synthesis.SynthesisSelectSceneView>();
                view.UpdatePossessionLabel(characterCount);
            }
            else if (ViewType == CharacterListViewType.Sell)
            {
                var view = anchorParent.GetComponentInParent <App.View.Character.Sell.CharacterSellSelectSceneView>();
                view.UpdatePossessionLabel(characterCount);
            }
            else if (ViewType == CharacterListViewType.JobChangeBase)
            {
                var view = anchorParent.GetComponentInParent <App.View.Character.JobChange.JobChangeBaseSelectSceneView>();
                view.UpdatePossessionLabel(characterCount);
            }
        }

        /// <summary>
        /// Clears the list in place, so the setter's refresh does not run; each icon's selection
        /// mark is removed and redrawn here instead.
        /// </summary>
        internal void ClearSelect()
        {
            SelectedUserCharacterInfos.Clear();
            
            var listView = Table.GetComponentsInChildren<CharacterListIconView>();
            listView.ForEach( x => {
                 x.RemoveIconSelect();
                 x.UpdateView();});
        }

        internal void UpdateViews()
        {
            var listView = Table.GetComponentsInChildren <CharacterListIconView>();
            listView.ForEach( x => x.UpdateView() );
        }
    }
}
