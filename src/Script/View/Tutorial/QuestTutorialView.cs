/*
 * Runs a tutorial overlay that points at a target with a finger and a fairy sprite. CreateInstance
 * instantiates the prefab on the Window layer, turns the touch blocker off, and sets the finger
 * hidden. ShowIcon places the finger through the base class, then offsets the fairy from the
 * returned position by an amount chosen by direction. HideIcon restores the hidden state and
 * deactivates the fairy.
 */
using App.Define;
using UnityEngine;

namespace App.View.Tutorial
{
	public class QuestTutorialView : TutorialViewBase
	{
		/// <summary>
		/// コントロール
		/// </summary>
		private enum Controls
		{
			[StringValue("Panel/Container")]
			Container,
			[StringValue("PanelFinger/Fairy")]
			Fairy,
		}

		//-----------------------------------------------------
		// 静的メンバ
		//-----------------------------------------------------
		/// <summary>
		/// Prefabパス
		/// </summary>
		private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewTutorial.StringValue() + typeof(QuestTutorialView).Name;

		/// <summary>
		/// PrefabからInstantiate
		/// </summary>
		public static QuestTutorialView CreateInstance(GameObject parent)
		{
			// The prefab is loaded from Resources on every call; nothing is cached.
			var go = NGUITools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
            go.name = typeof(QuestTutorialView).Name;
            // The layer is set recursively so that every child object is on the Window layer.
            go.SetLayerRecursive(LayerMask.NameToLayer(Layers.Window.StringValue()));

		    var self = go.GetComponent<QuestTutorialView>();
		    self.IsShowTouchBlocker = false; 
			self.SetFingerVisibiity(false, false, true);

			return self;
		}

		public void ShowIcon(Vector3 target, Vector3 add, FingerDimensions dimension)
		{
		    SetFingerVisibiity(true, false, false);

		    // SetFingerPosition returns the world position that the fairy offset is built from.
		    var basePosition = this.SetFingerPosition(target, dimension, add);
            this.FindChildGO(Controls.Fairy).SetActive(true);

		    var fairyAdd = Vector3.zero;
		    // Any direction not listed keeps a zero offset.
		    switch (dimension)
		    {
		    case FingerDimensions.Top:
                    fairyAdd = new Vector3(60, 0);
		        break;
            case FingerDimensions.TopRight:
                fairyAdd = new Vector3(60, 60);
		            break;
            case FingerDimensions.Right:
                fairyAdd = new Vector3(60, 40);
		            break;
            case FingerDimensions.BottomRight:
                fairyAdd = new Vector3(60, 0);
		            break;
            case FingerDimensions.Bottom:
                fairyAdd = new Vector3(70, 30);
		        break;
            case FingerDimensions.BottomLeft:
                fairyAdd = new Vector3(-60, 0);
		        break;
            case FingerDimensions.Left:
                fairyAdd = new Vector3(-60, 40);
		        break;
            case FingerDimensions.TopLeft:
                fairyAdd = new Vector3(-60, 60);
                    break;
		    }

            // basePosition is converted into this view's local space before the direction offset
            // is added. For example, Right gives the base point plus (60, 40).
            this.FindChild(Controls.Fairy).localPosition = transform.InverseTransformPoint(basePosition) + fairyAdd;


        }

        public void HideIcon()
        {
            this.SetFingerVisibiity(false, false, true);

            // The fairy is deactivated here because the finger visibility call does not cover it.
            this.FindChildGO(Controls.Fairy).SetActive(false);

        }
    }
}
