/*
 * Shows a potential icon that can be revealed with a delayed scale animation, a touch effect and a
 * jingle, plus a floating description shown while the icon is pressed. CreateInstance adds the
 * prefab, fills in the description from the PotentialInfo, sets the closed or opened sprite and
 * loads the effect prefab. A caller drives the reveal through AsyncOpenAnimate. It starts Open
 * once, then waits on the isAnimate flag until Open's timer or SkipAnimation clears it, and then
 * signals the observer. OnEnable wires up the press handler, which shifts the description sideways
 * when it would cross the FixWidth margin.
 */
using System;
using System.Collections;

using UnityEngine;

using UniRx;
using UniRx.Triggers;

using App.Define;
using App.Define.Resource;
using App.Api.DomainModel;
using App.Util;
using App.Manager;
using App.Common;
using System.Runtime.InteropServices;

namespace App.View.Character.Common
{
    sealed class PotentialIconView : MonoBehaviour
    {
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue() + typeof(PotentialIconView).Name;
        static readonly string iconAnimationEffectPrefabPath = PrefabDirectoryPath.EffectUI.StringValue() + "TouchDown";
        const int DefaultDepth = 20;
        /// <summary>
        /// Depth given to the top panel only when the icon is created on the Window layer.
        /// </summary>
        const int DefautWindowLayerDepth = 203;
        const int FixWidth = 20;
        const int DefaultAnimationDelaySec = 2;
        const float DefaultScale = 32f;

        private PotentialInfo _potentialInfo = default(PotentialInfo);
        GameObject effectPrefab;
        /// <summary>
        /// True while an animated open's timer is pending; cleared by the timer or by
        /// SkipAnimation.
        /// </summary>
        bool isAnimate = false;
        /// <summary>
        /// Stays true after the first animated Open, so AsyncOpenAnimate never starts a second one.
        /// </summary>
        bool isAnimationStarted;
        
        enum Controls
        {
            [StringValue("Icon")]
            Icon,
            [StringValue("UITopPanel")]
            UITopPanel,
            [StringValue("UITopPanel/FloatingDescription")]
            FloatingDescription,
            [StringValue("UITopPanel/FloatingDescription/Icon")]
            IconFloatingDescription,
            [StringValue("UITopPanel/FloatingDescription/Name")]
            FloatingNameLabel,
            [StringValue("UITopPanel/FloatingDescription/Description")]
            FloatingDescriptionLabel,
        }

        /// <summary>
        /// The sprite name comes from the current PotentialInfo, so PotentialInfo must be set
        /// first, as CreateInstance does.
        /// </summary>
        internal bool IsOpened
        {
            set
            {
                var iconSprite = this.GetChildComponent<UISprite>(Controls.Icon);
                iconSprite.spriteName = PotentialInfo.GetSpriteName( value );
                iconSprite.depth = DefaultDepth;
            }
        }
        
        internal PotentialInfo PotentialInfo
        {
           get { return this._potentialInfo; }
           set
           {
                this._potentialInfo = value;
                this.GetChildComponent<UISprite>(Controls.IconFloatingDescription).spriteName = value.GetSpriteName(isOpened:true);
                this.GetChildComponent<UILabel>(Controls.FloatingNameLabel).text = value.PotentialKindInfo.name;
                this.GetChildComponent<UILabel>(Controls.FloatingDescriptionLabel).text = value.value_str;
            }
        }
        
        /// <summary>
        /// Invoked with the PotentialInfo every time the non-animated open runs, including from the
        /// timer and from SkipAnimation.
        /// </summary>
        internal System.Action<PotentialInfo> WithOpenAnimation { get; set; }
        
        /// <summary>
        /// Seconds that Open waits before revealing; CreateInstance sets it to 2.
        /// </summary>
        internal float AnimationDelaySec { get; set; }

        /// <summary>
        /// Scales uniformly on all three axes; 1.5 gives (1.5, 1.5, 1.5).
        /// </summary>
        public float SetScale
        {
            set
            {
                var scale = new Vector3(value, value, value);
                gameObject.transform.localScale = scale;
            }
        }
        
        internal static PotentialIconView CreateInstance( GameObject parent, PotentialInfo potentialInfo, App.Define.Layers layer = App.Define.Layers.UI, bool opened = false)
        {
            var prefab = Resources.Load <GameObject>(PrefabPath);
			var go = NGUITools.AddChild(parent, prefab);
            go.name = typeof(PotentialIconView).Name;
            go.GetComponent<UIWidget>().depth = DefaultDepth;
            var panel = go.GetChildComponent<UIPanel>(Controls.UITopPanel);
            // Only the top panel's hierarchy is moved to the requested layer.
            panel.gameObject.SetLayerRecursive(LayerMask.NameToLayer(layer.StringValue()));
            
            if (layer.Equals(App.Define.Layers.Window))
            {
                panel.depth = DefautWindowLayerDepth;
            }

            var comp = go.GetComponent<PotentialIconView>();
            comp.PotentialInfo = potentialInfo;
            comp.IsOpened = opened;
            comp.effectPrefab = Resources.Load <GameObject>(iconAnimationEffectPrefabPath);
            comp.AnimationDelaySec = DefaultAnimationDelaySec;
            return comp;
        }

        void OnEnable()
        {
            var floatingSprite = this.GetChildComponent<UISprite>(Controls.FloatingDescription);
            // TakeUntilDisable ends the subscription on disable, so re-enabling subscribes again
            // without doubling the handler.
            this.GetComponent<UIButton>().OnPressAndDragOverAsObservable().TakeUntilDisable(this).Subscribe( isOver => {
                var xPos = 320f * floatingSprite.transform.position.x;
                int halfWidth = floatingSprite.width/2;
                // Example: halfWidth 100 and xPos 90 give d = -10 and padding 70, so with positive
                // xPos the anchors become -130 and 70.
                var d = halfWidth - Mathf.Abs(xPos) - FixWidth;
                if (0f > d)
                {
                    float padding = halfWidth + d - FixWidth;
                    if (0f < xPos)
                    {
                        floatingSprite.leftAnchor.Set(0.5f, -floatingSprite.width + padding);
                        floatingSprite.rightAnchor.Set(0.5f, padding);
                    }
                    else
                    {
                        floatingSprite.leftAnchor.Set(0.5f, -padding);
                        floatingSprite.rightAnchor.Set(0.5f, floatingSprite.width-padding);
                    }
                }
                // Shown while pressed or dragged over, hidden once the value is false.
                floatingSprite.gameObject.SetActive( isOver );
            }).AddTo(this);
        }
        
        /// <summary>
        /// Reveals at once with the effect, jingle and callback, and clears isAnimate so a pending
        /// timer returns early and AsyncOpenAnimate stops waiting.
        /// </summary>
        internal void SkipAnimation()
        {
            Open(animate:false);
            this.isAnimate = false;
        }

        /// <summary>
        /// Yields a frame after starting Open, then one frame per check while isAnimate is set.
        /// Calls OnNext when isLast is true, and OnCompleted otherwise.
        /// </summary>
        internal IEnumerator AsyncOpenAnimate(UniRx.IObserver<UniRx.Unit> observer, bool isLast)
        {
            if (!isAnimationStarted)
            {
                this.Open();
                yield return null;
            }

            while (this.isAnimate) yield return null;

            if (isLast) observer.OnNext (UniRx.Unit.Default);
            else observer.OnCompleted ();
        }
    
        void Open( bool animate = true )
        {
            if (animate)
            {
                this.isAnimate = true;
                this.isAnimationStarted = true;
                
                // Tied to this object with AddTo, so destroying the icon disposes the pending
                // timer.
                Observable.Timer (TimeSpan.FromSeconds (AnimationDelaySec))
					.Subscribe (_ => {
						if (!this.isAnimate) return;
						// Collapsed to zero scale before the reveal, so the TweenScale played
						// through iTweenWrapper grows the icon into view.
						this.transform.localScale = Vector3.zero;
						this.Open (animate: false);
						iTweenWrapper.Play (this.GetComponent <TweenScale>(), false);
						this.isAnimate = false;
					}).AddTo (this);
            }
            else
            {
                MonsumUtil.ShowUiEffect (effectPrefab, this.transform.localPosition, 0, this.transform);

                Singleton <SoundManager>.Instance.PlayJingle (JingleType.J4001Greadup);
					
				if (WithOpenAnimation != null) WithOpenAnimation (PotentialInfo);

                this.IsOpened = true;
            }
        }
    }
}
