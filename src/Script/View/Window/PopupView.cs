/*
 * Runs a single popup window. Show and ShowWeb first call Prepare, which activates the object and
 * sets its depth, title and optional close button. They then fill the body with a content object
 * and buttons, or with a web view, and end in Open, which raises OnShow and scales the container
 * in. Close raises OnClose, destroys any web view and scales the container out before deactivating
 * the object. OnShow and OnClose are static, so one listener hears every popup.
 */
using System;
using System.Collections.Generic;
using App.Define;
using App.Util;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Window
{
	/// <summary>
	/// タイトル・中身・ボタンを持つポップアップ(PopupManagerが作り、閉じた後に破棄する).
	/// </summary>
	public sealed class PopupView : MonsumViewBase
	{
		private enum Controls
		{
			[StringValue("TouchBlocker")]
			BlockerBackground,
			[StringValue("Container/Title")]
			Title,
			[StringValue("Container/Contents")]
			Contents,
			[StringValue("Container/Button/Grid")]
			ButtonGrid,
			[StringValue("Container/SingleButton")]
			SingleButton,
			[StringValue("Container/BtnClose")]
			BtnClose,
			[StringValue("Container/BtnOpenControl")]
			BtnOpenControl,
			[StringValue("Container/WebView")]
			WebView,
		}

		/// <summary>
		/// Panel depth is this plus the depth passed to Show, e.g. 202 for depth 2, so NotifyView's
		/// 300 stays above any popup whose depth is under 100.
		/// </summary>
		private const int BasePanelDepth = 200;
		private static readonly Color BlockerBgColor = new Color(0f, 0f, 0f, 0.7f);

		/// <summary>どれかのポップアップが開いた時</summary>
		internal static Action OnShow { get; set; }

		/// <summary>どれかのポップアップが閉じる時</summary>
		internal static Action OnClose { get; set; }

		private int depth;
		private GameObject webViewGO;

		protected override Layers LayerType
		{
			get { return Layers.Window; }
		}

		protected override int PanelDepth
		{
			get { return BasePanelDepth + this.depth; }
		}

		/// <summary>
		/// ボタン・中身を並べて開く
		/// </summary>
		/// <param name="onClose">閉じるボタンで閉じた後の処理</param>
		internal void Show(string title, IEnumerable<PopupButtonInfo> buttons, PopupButtonInfo singleButton, bool closeButton,
			Action onClose, bool animate = true, GameObject contents = null, int depth = 0, Action onOpenComplete = null)
		{
			this.Prepare(title, depth, closeButton, animate, onClose);

			if (contents != null)
			{
				// Setting transform.parent keeps the world transform, so local position and scale
				// are reset to put the content at the Contents origin at natural size; the layer
				// is copied so it renders on the popup's layer.
				contents.transform.parent = this.FindChildGO(Controls.Contents).transform;
				contents.transform.localPosition = Vector3.zero;
				contents.transform.localScale = Vector3.one;
				contents.SetLayerRecursive(this.gameObject.layer);
				contents.SetActive(true);
			}

			var grid = this.GetChildComponent<UIGrid>(Controls.ButtonGrid);
			foreach (var button in buttons)
			{
				PopupButton.CreateInstance(grid.gameObject, button);
			}
			// Reposition lays out the buttons just added to the grid.
			grid.Reposition();

			var single = this.FindChildGO(Controls.SingleButton);
			single.SetActive(singleButton != null);
			if (singleButton != null)
			{
				PopupButton.CreateInstance(single, singleButton);
			}

			this.Open(animate, onOpenComplete);
		}

		/// <summary>
		/// Webページを載せて開く
		/// </summary>
		internal void ShowWeb(string title, string url, bool animate, Action onClose, Action<string> jsCallback,
			bool transparent, Action<bool> onClickOpenControl = null)
		{
			this.Prepare(title, 0, true, animate, onClose);
			// The web view object is kept so that Close can destroy it.
			this.webViewGO = WebViewObjectUtil.Init(url, this.FindChildGO(Controls.WebView), jsCallback, transparent: transparent).gameObject;

			var openControl = this.GetChildComponent<UIButton>(Controls.BtnOpenControl);
			openControl.gameObject.SetActive(onClickOpenControl != null);
			if (onClickOpenControl != null)
			{
				// opened lives in the closure and flips on each press, so the callback receives
				// true, false, true and so on, starting with true.
				var opened = false;
				openControl.OnClickAsObservableWithRepeatCommonChain(this, 0.05).Subscribe(_ =>
				{
					opened = !opened;
					onClickOpenControl(opened);
				}).AddTo(this);
			}

			this.Open(animate, null);
		}

		/// <summary>
		/// 閉じる(非表示にする)
		/// </summary>
		internal void Close(bool animate = true, Action onCloseComplete = null)
		{
			// OnClose fires at the start of closing, before any animation, and the web view is
			// destroyed at once rather than after the scale-out.
			if (OnClose != null) { OnClose(); }
			if (this.webViewGO != null)
			{
				Destroy(this.webViewGO);
				this.webViewGO = null;
			}

			Action complete = () =>
			{
				if (onCloseComplete != null) { onCloseComplete(); }
				this.gameObject.SetActive(false);
			};
			// When the object is not active in the hierarchy the completion runs directly, so
			// onCloseComplete still runs and the object still ends inactive.
			if (animate && this.gameObject.activeInHierarchy)
			{
				WindowTweenAnimation.GetTweenScale(this.UiContainerGO).Play(true, complete);
			}
			else
			{
				complete();
			}
		}

		/// <summary>
		/// depth is stored before SetActive(true) because activation runs the base OnEnable, which
		/// reads PanelDepth; the explicit depth assignment covers a popup that was already active,
		/// where OnEnable does not run again.
		/// </summary>
		private void Prepare(string title, int depth, bool closeButton, bool animate, Action onClose)
		{
			this.depth = depth;
			this.gameObject.SetActive(true);
			this.GetComponent<UIPanel>().depth = this.PanelDepth;
			this.GetChildComponent<UISprite>(Controls.BlockerBackground).color = BlockerBgColor;
			this.GetChildComponent<UILabel>(Controls.Title).text = title;

			var btnClose = this.GetChildComponent<UIButton>(Controls.BtnClose);
			btnClose.gameObject.SetActive(closeButton);
			if (closeButton)
			{
				// The close button closes with the animate flag given to this call and passes
				// onClose as the completion, so onClose runs after the scale-out.
				btnClose.OnClickAsObservableWithJustOnceCommonChain(this).Subscribe(_ => this.Close(animate, onClose)).AddTo(this);
			}
		}

		private void Open(bool animate, Action onOpenComplete)
		{
			if (OnShow != null) { OnShow(); }

			Action complete = () =>
			{
				if (onOpenComplete != null) { onOpenComplete(); }
			};
			if (animate)
			{
				WindowTweenAnimation.GetTweenScale(this.UiContainerGO).Play(false, complete);
			}
			else
			{
				// Without the tween, the container is set to full scale directly, because an
				// earlier animated close plays the tween in reverse and leaves it at zero scale.
				this.UiContainerGO.transform.localScale = Vector3.one;
				complete();
			}
		}
	}
}
