/*
 * Shows a modal message dialog with a positive button and an optional negative button. ShowDialog
 * instantiates the prefab, caches the scale tween, button prefab, message label and button grid,
 * deactivates the object, and then Show fills it in. Show clones a button from the prefab for each
 * button, activates the dialog, plays the open tween and plays the open sound. A positive click
 * closes the dialog, animated the same way it was opened, and then runs its callback. A negative
 * click only runs its callback. Close hides the GameObject rather than destroying it.
 */
using App.Common;
using App.Manager;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Window
{
	public sealed class DialogView : MonsumViewBase
	{
		private enum Controls
		{
			[StringValue("TouchBlocker")]
			BlockerBackground,
			[StringValue("Container/Background")]
			Background,
			[StringValue("Container/Message")]
			Message,
			[StringValue("Container/Button/Grid")]
			ButtonGrid,
		}

		/// <summary>
		/// Black at 70% opacity for the touch blocker behind the dialog.
		/// </summary>
		private static readonly Color BlockerBgColor = new Color(0f, 0f, 0f, 0.7f);
		private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewWindow.StringValue() + typeof(DialogView).Name;
		private static readonly string ButtonPrefabPath = Define.Resource.PrefabDirectoryPath.ViewWindow.StringValue() + typeof(PopupButton).Name;

		/// <summary>
		/// Applied to the button prefab's sprite before cloning, so every button gets this width.
		/// </summary>
		private const int ButtonWidth = 200;

		private TweenScale tweenScale;
		private GameObject buttonPrefab;
		private UILabel messageLabel;
		private UIGrid btnGrid;

		protected override Define.Layers LayerType
		{
			get
			{
				return Define.Layers.Window;
			}
		}

		protected override int PanelDepth
		{
			get
			{
				return 250;
			}
		}

		internal static DialogView ShowDialog(string message, PopupButtonInfo positiveButton,
			PopupButtonInfo negativeButton = null, bool animate = true, Define.SEType openSE = Define.SEType.None)
		{
			var newObj = Resources.Load<GameObject>(PrefabPath);
			var instantiatedObj = Instantiate(newObj) as GameObject;
			instantiatedObj.name = typeof(DialogView).Name;

			var view = instantiatedObj.GetComponent<DialogView>();
			view.tweenScale = WindowTweenAnimation.GetTweenScale(view.UiContainerGO);
			view.buttonPrefab = Resources.Load<GameObject>(ButtonPrefabPath);
			view.messageLabel = instantiatedObj.GetChildComponent<UILabel>(Controls.Message);
			view.btnGrid = instantiatedObj.GetChildComponent<UIGrid>(Controls.ButtonGrid);
			// Kept inactive until Show has filled in the content and buttons, then Show activates
			// it.
			instantiatedObj.SetActive(false);

			view.Show(message, positiveButton, negativeButton, animate, openSE);
			return view;
		}

		private void Show(string message, PopupButtonInfo positiveButton, PopupButtonInfo negativeButton = null,
			bool animate = true, Define.SEType openSE = Define.SEType.None)
		{
			messageLabel.text = message;
			// This sets the width on the loaded prefab asset itself, so each clone made below
			// inherits it.
			buttonPrefab.GetComponentInChildren<UISprite>().width = ButtonWidth;
			
			GameObject negButton = null;
			// The negative button is added to the grid first, so after Reposition it comes before
			// the positive button.
			if (negativeButton != null)
			{
				negButton = NGUITools.AddChild(btnGrid.gameObject, buttonPrefab);
				negButton.name = "BtnNegative";
				negButton.GetComponent<UIWidget>().autoResizeBoxCollider = true;
				btnGrid.AddChild(negButton.transform);
				negButton.GetComponentInChildren<UILabel>().text = negativeButton.Title;
				negButton.GetComponentInChildren<UISprite>().spriteName = negativeButton.SpriteName;
				negButton.GetComponent<MonsumButtonSetting>().EnterSeType = negativeButton.SEType;
			}

			var posButton = NGUITools.AddChild(btnGrid.gameObject, buttonPrefab);
			posButton.name = "BtnPositive";
			posButton.GetComponent<UIWidget>().autoResizeBoxCollider = true;
			btnGrid.AddChild(posButton.transform);
			posButton.GetComponentInChildren<UILabel>().text = positiveButton.Title;
			posButton.GetComponentInChildren<UISprite>().spriteName = positiveButton.SpriteName;
			posButton.GetComponent<MonsumButtonSetting>().EnterSeType = positiveButton.SEType;
			// Reposition runs only after all buttons are added, so the layout accounts for one or
			// two buttons.
			btnGrid.Reposition();

			UISprite sprite = this.GetChildComponent<UISprite>(Controls.BlockerBackground);
			sprite.color = BlockerBgColor;

			gameObject.SetActive(true);
			if (negButton != null)
			{
				// The negative callback runs without closing the dialog. Closing from that path is
				// left to the callback, for example through Close.
				negButton.GetComponent<UIButton>()
					.OnClickAsObservableWithRepeatCommonChain(this, 0.05).Subscribe(_ =>
					{
						negativeButton.OnClick();
					}).AddTo(this);
			}

			posButton.GetComponent<UIButton>()
				.OnClickAsObservableWithRepeatCommonChain(this, 0.05).Subscribe(_ =>
				{
					Close(animate, positiveButton.OnClick);
				}).AddTo(this);

			if (animate)
			{
				// Play(false) runs the open tween, and the sound plays once the tween finishes.
				// Without animation the sound plays at once.
				tweenScale.Play(false, () =>
				{
					SoundManager.Instance.PlaySe(openSE);
				});
			}
			else
			{
				SoundManager.Instance.PlaySe(openSE);
			}
		}

		/// <summary>
		/// Play(true) runs the tween in reverse to close. Either path ends in CloseCompeteAction.
		/// </summary>
		internal void Close(bool animate = true, System.Action onCloseComplete = null)
		{
			if (animate)
			{
				tweenScale.Play(true, () =>
				{
					CloseCompeteAction(onCloseComplete);
				});
			}
			else
			{
				CloseCompeteAction(onCloseComplete);
			}
		}

		/// <summary>
		/// The callback runs before deactivation, so it still sees the dialog active.
		/// </summary>
		private void CloseCompeteAction(System.Action onCloseComplete)
		{
			if (onCloseComplete != null)
			{
				onCloseComplete();
			}
			gameObject.SetActive(false);
		}
	}
}
