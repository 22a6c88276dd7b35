/// <summary>
/// ヘッダー部ボタン処理<br/>
/// Button Process for header part
/// </summary>

using UnityEngine;
using App.Common;
using App.Define;
using App.Manager;
using App.Api.EnumModel;

namespace App.Scene.Battle.UI.Button
{
    /// <summary>
    /// Base class for header buttons. It acts only on release, and only if the release point still
    /// lies inside its own collider, measured in a 640×1136 centred layout; it then plays the
    /// button sound and calls OnPressCall.
    /// </summary>
    public class HeaderButton : MonoBehaviour
    {
        [SerializeField]
        protected UISprite sprite;

		// 選択状態
        private bool selected = false;

        private BoxCollider2D box2DCollider;
        /// <summary>
        /// Sum of local positions up the hierarchy, computed once in Awake; later movement of the
        /// button is not reflected.
        /// </summary>
        private Vector3 uiWorldPos = new Vector3();

		/// <summary>
		/// Selected buttons are tinted white, unselected ones black.
		/// </summary>
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
				if(selected)
				{
					sprite.color = Color.white;
					return;
				}
				sprite.color = Color.black;
			}
		}

		void Awake()
		{
			box2DCollider = GetComponent<BoxCollider2D>();
			SetWorldPos(transform);
		}

		private void OnPress(bool isPressed)
		{
			// Multi-touch gestures are ignored so pinches do not trigger buttons.
			if(Input.touchCount >= 2) return;

			// マウスの位置をワールド座標に変更
			if(!isPressed && IsInsideCollider(MouseToScreenPoint(Input.mousePosition)))
			{
                Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S0002Button);

				// 各ボタンの処理
				OnPressCall();
			}
		}

		private bool IsInsideCollider(Vector3 pos)
		{
			// The box is centred on uiWorldPos with half-extents of collider size times this
			// transform's own local scale; parent scale is not applied.
			if(uiWorldPos.x - box2DCollider.size.x / 2 * transform.localScale.x <= pos.x && uiWorldPos.x + box2DCollider.size.x / 2 * transform.localScale.x >= pos.x && 
			   uiWorldPos.y + box2DCollider.size.y / 2 * transform.localScale.y >= pos.y && uiWorldPos.y - box2DCollider.size.y / 2 * transform.localScale.y <= pos.y)
			  {
				return true;
			}
			return false;
		}

		/**
		 * 再帰処理でUI親までのワールド座標取得
		 */
		private void SetWorldPos(Transform target)
		{
			// Adds each transform's localPosition walking upward and stops before the transform
			// whose parent is "UI Root", so that one's offset is not included. Rotation and scale
			// of ancestors are ignored.
			if(target.parent != null)
			{
				if(target.parent.name != "UI Root")
				{
					uiWorldPos += target.transform.localPosition;
					SetWorldPos(target.parent);
				}
			}
		}

		 private Vector3 MouseToScreenPoint(Vector3 mousePos)
		 {
			// Maps screen pixels to a 640×1136 space with the origin at the centre. On a 1280×2272
			// screen, a touch at (640, 1136) becomes (0, 0).
			float scaleY = 1136f / NGUITools.screenSize.y; 
			float scaleX = 640f / NGUITools.screenSize.x;
			
			 return new Vector3(mousePos.x * scaleX - 320 , mousePos.y * scaleY - 568, 0);
		 }

		protected virtual void	OnPressCall()
		{
		}
    }
}
