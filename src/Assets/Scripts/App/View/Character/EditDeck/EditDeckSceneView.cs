/*
 * Shows the user's decks one at a time in a horizontally scrolling panel. It keeps the shown deck
 * in step with the pager, deck name, total HP label, reset button and MonsumCache.CurrentDeckId.
 * SetData builds one DeckView per deck in position order, wires up drag handling and jumps without
 * animation to the requested or cached current deck. Drags, arrow buttons and the initial load all
 * move through AdjustScroll, which tweens the panel and, when the tween ends, sets
 * DisplayDeckIndex; that setter updates all the dependent UI. isAutoScroll silences the swipe
 * sound for the programmatic first move.
 */
using UnityEngine;
using System.Linq;
using App.Api.DomainModel;
using UniRx;
using System.Collections.Generic;
using System;
using App.Common;
using App.Define;
using App.Localize;
using App.Manager;
using App.View.Common;
using App.Data.Cache;

namespace App.View.Character.EditDeck
{
	public sealed class EditDeckSceneView : MonsumSceneViewBase
	{
		private enum Controls
		{
			[StringValue("Header/LabelTotalHp")]
			TotalHpLabel,

			[StringValue("Header/BtnReset")]
			BtnReset,

			[StringValue("Deck/DeckName/Label")]
			LabelDeckName,

			[StringValue("Deck")]
			Deck,

			[StringValue("Deck/ScrollView")]
			DeckScrollView,

			[StringValue("Deck/ScrollView/Container")]
			DeckContainer,

			[StringValue("Deck/Control/BtnLeft")]
			DeckBtnLeft,

			[StringValue("Deck/Control/BtnRight")]
			DeckBtnRight,

			[StringValue("Deck/Control/PagerContainer/Grid")]
			DeckPagerGrid
		}

		private PagerGrid _pagerGrid;
		private PagerGrid PagerGrid
		{
			get
			{
				if (_pagerGrid == null)
				{
					_pagerGrid = this.GetChildComponent<PagerGrid>(Controls.DeckPagerGrid);
				}
				return _pagerGrid;
			}
		}

		private MonsumButton _btnReset;
		private MonsumButton BtnReset
		{
			get
			{
				if (_btnReset == null)
				{
					_btnReset = this.GetChildComponent<MonsumButton>(Controls.BtnReset);
				}
				return _btnReset;
			}
		}

		private UILabel _deckNameLabel;
		private UILabel DeckNameLabel
		{
			get
			{
				if (_deckNameLabel == null)
				{
					_deckNameLabel = this.GetChildComponent<UILabel>(Controls.LabelDeckName);
				}
				return _deckNameLabel;
			}
		}

		private UILabel _totalHpLabel;
		private UILabel TotalHpLabel
		{
			get
			{
				if (_totalHpLabel == null)
				{
					_totalHpLabel = this.GetChildComponent<UILabel>(Controls.TotalHpLabel);
				}
				return _totalHpLabel;
			}
		}

		private const float DragThrethold = 50.0f;
		private const float AdjustScrollTime = 0.2f;
		private UIPanel scrollViewPanel;
		private Vector4 baseClipRegion;
		private Vector3 localPosition;
		/// <summary>
		/// Starts at -1 so the first snap always counts as a change and refreshes the dependent UI.
		/// </summary>
		private int _displayDeckIndex = -1;
		private List<DeckView> deckViewList = new List<DeckView>();

		public override string HeaderTitle
		{
			get
			{
				return MonsumLocalization.Get(Localize.LocalizationKey.edit_deck_title);
			}
		}

		public DeckInfo DisplayDeckInfo
		{
			get
			{
				// Valid only after the first scroll has finished, because DisplayDeckIndex starts
				// at -1.
				return deckViewList[DisplayDeckIndex].DeckInfo;
			}
			set
			{
				// Replacing the info makes that DeckView rebuild its members; the HP label and
				// reset button are then refreshed for the new contents.
				deckViewList[DisplayDeckIndex].DeckInfo = value;
				ChangeTotalHp();
				ChangeBtnRestState();
			}
		}

		public void SetData(DeckInfo[] deckInfos, UserCharacterInfo[] userCharacterInfos, int? deckId)
		{
			this.GetChildComponent<PagerGrid>(Controls.DeckPagerGrid).PageCount = deckInfos.Count();
			this.GetChildComponent<UIGrid>(Controls.DeckPagerGrid).Reposition();

			deckViewList.Clear();

			var deckContainer = this.FindChildGO(Controls.DeckContainer);
			NGUITools.DestroyChildren(deckContainer.transform);
			deckInfos.OrderBy(x => x.position).ForEachWithIndex((x, i) =>
			{
				var view = DeckView.CreateInstance(deckContainer, x, userCharacterInfos);
				// Each view is named by its index, and SortAlphabetically below orders the wrap
				// content's children by these names.
				view.name = i.ToString();
				view.OnIconClick = (chara, index) =>
				{
					if (OnCharacterIconClick != null)
					{
						OnCharacterIconClick(chara, index);
					}
				};
				view.OnIconLongPress = (chara) =>
				{
					if (OnCharacterIconLongPress != null)
					{
						OnCharacterIconLongPress(chara);
					}
				};

				deckViewList.Add(view);
			});

			var wrapContent = deckContainer.GetComponent<UIWrapContent>();
			wrapContent.SortAlphabetically();

			scrollViewPanel = this.GetChildComponent<UIPanel>(Controls.DeckScrollView);
			// The clip region and panel position at load are kept as the reference that
			// AdjustScroll restores and offsets from.
			baseClipRegion = scrollViewPanel.baseClipRegion;
			localPosition = scrollViewPanel.transform.localPosition;

			var scrollView = scrollViewPanel.GetComponent<UIScrollView>();
			var dragStartOffsetX = 0.0f;
			var dragStartDeckIndex = 0;
			scrollView.onDragStarted = () =>
			{
				dragStartOffsetX = scrollViewPanel.clipOffset.x;
				dragStartDeckIndex = CurrentDeckIndex;
			};
			scrollView.onDragFinished = () =>
			{
				var finishDeckIndex = CurrentDeckIndex;
				var dragOffsetX = scrollViewPanel.clipOffset.x - dragStartOffsetX;
				// A drag that ends on the deck it started from moves one deck only if it travelled
				// more than DragThrethold. Starting on deck 2, an offset change of +70 snaps to
				// deck 3, -70 snaps to deck 1, and +30 snaps back to deck 2.
				if (dragStartDeckIndex == finishDeckIndex)
				{
					// デッキが変わっていなければ、ドラッグ量としきい値の結果に決めた位置にスクロールさせる
					if (Math.Abs(dragOffsetX) > DragThrethold)
					{
						if (dragOffsetX >= 0.0f)
						{
							finishDeckIndex++;
						}
						else
						{
							finishDeckIndex--;
						}
					}
				}
				// AdjustScroll wraps an index of -1 or one past the end.
				AdjustScroll(finishDeckIndex);
			};

			// Marks the initial jump as automatic so DisplayDeckIndex skips the swipe sound.
			isAutoScroll = true;
			// Uses the requested deckId, or the cached current deck when none is given, and looks
			// it up in the same position order as deckViewList.
			var targetDeckIndex = deckInfos.OrderBy(x => x.position).ToArray().IndexWhere(x => x.id == (deckId.HasValue ? deckId.Value : MonsumCache.CurrentDeck.id));
			AdjustScroll(targetDeckIndex, false);
		}

		private int CurrentDeckIndex
		{
			get
			{
				// Needs at least one deck, and takes every deck to be as wide as the first.
				var deckWidth = deckViewList[0].GetComponent<UIWidget>().width;
				if (scrollViewPanel.clipOffset.x >= 0)
				{
					var panelRight = scrollViewPanel.clipOffset.x + scrollViewPanel.GetViewSize().x / 2;
					// Takes the panel's right edge, divides it by the deck width, truncates and
					// applies modulo 5. With decks 600 wide, a view 600 wide and offset 900, (900
					// + 300) / 600 = 2.
					return (int)(panelRight / deckWidth) % 5;
				}
				else
				{
					var panelRight = -scrollViewPanel.clipOffset.x + scrollViewPanel.GetViewSize().x / 2;
					// A negative offset is mirrored and the result negated, so offset -900 gives
					// -2; AdjustScroll turns such values into indices counted from the end.
					return -((int)(panelRight / deckWidth) % 5);
				}
			}
		}

		private int DisplayDeckIndex
		{
			get
			{
				return _displayDeckIndex;
			}
			set
			{
				// Skipping an equal value avoids replaying the sound and rewriting the cache when
				// a scroll snaps back to the same deck.
				if (value == _displayDeckIndex)
				{
					// 同じ値なら何もしない
					return;
				}
				_displayDeckIndex = value;
				PagerGrid.PageIndex = _displayDeckIndex;
				MonsumCache.CurrentDeckId = deckViewList[_displayDeckIndex].DeckInfo.id;

				if (!isAutoScroll)
				{
					SoundManager.Instance.PlaySe(SEType.S0000Swipe, 0);
				}
				// Only the first change after isAutoScroll is set stays silent.
				isAutoScroll = false;

				DeckNameLabel.text = MonsumLocalization.Get(Localize.LocalizationKey.deck) + (_displayDeckIndex + 1);
				ChangeTotalHp();
				ChangeBtnRestState();
			}
		}

		private bool isAutoScroll = true;

		public Action<UserCharacterInfo, int> OnCharacterIconClick { get; set; }

		public Action<UserCharacterInfo> OnCharacterIconLongPress { get; set; }

		public Action OnBtnResetClick { get; set; }

		private void AdjustScroll(int index, bool animation = true)
		{
			// デッキの数より多ければ最初に戻す、マイナスなら最後のデッキにする
			if (index < 0)
			{
				index = deckViewList.Count() + index;
			}
			else if (index >= deckViewList.Count())
			{
				index = 0;
			}

			var moveX = deckViewList[index].transform.localPosition.x;
			// Tweens the clip offset from its current x to the target deck's local x. With
			// animation off the duration is 0, so the jump is immediate.
			iTweenWrapper.iTweenValueTo(scrollViewPanel.gameObject, scrollViewPanel.clipOffset.x, moveX, animation ? AdjustScrollTime : 0.0f,
				v =>
				{
					scrollViewPanel.clipOffset = new Vector2((float)v, scrollViewPanel.clipOffset.y);
					scrollViewPanel.baseClipRegion = baseClipRegion;
					// The panel transform moves opposite to the clip offset from its stored
					// position, so the visible window stays fixed on screen while the content
					// slides under it.
					scrollViewPanel.transform.localPosition = new Vector3(-(scrollViewPanel.clipOffset.x - localPosition.x), localPosition.y);
				},
				_ => { TouchEnabled = false; },
				_ =>
				{
					// Touch was disabled when the tween started. It is restored here before the
					// displayed index changes, which updates the pager, labels and cache.
					TouchEnabled = true;
					DisplayDeckIndex = index;
				});
		}

		public override void OnEnableChanged(bool enable)
		{
			if (enable)
			{
				// TakeUntilDisable ends these subscriptions on disable, and each enable makes them
				// again. The arrows step from the shown deck and rely on AdjustScroll to wrap.
				this.GetChildComponent<UIButton>(Controls.DeckBtnLeft).OnClickAsObservable().TakeUntilDisable(this)
					.Subscribe(_ => AdjustScroll(DisplayDeckIndex - 1)).AddTo(this);

				this.GetChildComponent<UIButton>(Controls.DeckBtnRight).OnClickAsObservable().TakeUntilDisable(this)
					.Subscribe(_ => AdjustScroll(DisplayDeckIndex + 1)).AddTo(this);

				this.GetChildComponent<UIButton>(Controls.BtnReset).OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => OnBtnResetClick());

				System.IDisposable observer = null;
				// Runs once, after a frame's updates. It passes the anchored container height to
				// every deck, then clears the anchors so that height stays as set.
				observer = Observable.EveryAfterUpdate().First().TakeUntilDisable(this).Subscribe(_ =>
				{
					observer.Dispose();
					var deckContainerWidget = this.GetChildComponent<UIWidget>(Controls.DeckContainer);
					deckViewList.ForEach(x => x.SetHeight(deckContainerWidget.height));
					deckContainerWidget.ClearAnchors();
				}).AddTo(this);
			}
		}

		private void ChangeTotalHp()
		{
			TotalHpLabel.text = deckViewList[DisplayDeckIndex].TotalHp.ToString();
		}

		private void ChangeBtnRestState()
		{
			// Reset is offered only when the shown deck is not the first one and at least one of
			// its slots is filled (not -1).
			var enabled = DisplayDeckIndex != 0 && deckViewList[DisplayDeckIndex].DeckInfo.user_character_info_ids.Any(x => x != -1);
			BtnReset.InteractionEnabled = enabled;
			BtnReset.SetGrayOut(!enabled);
		}
	}
}
