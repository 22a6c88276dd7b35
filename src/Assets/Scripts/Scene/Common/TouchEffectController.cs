/*
 * Shows a burst effect at the pointer on each primary-button press, and keeps one trailing effect
 * following the pointer while the button is held. OnEnable starts a per-frame loop that does three
 * things: it spawns the burst, assigns the button state to ShowTouchMove, and moves the trailing
 * object. The ShowTouchMove setter creates the trailing object on first use, shows it at once and
 * hides it only after a 0.3 second delay. Instance returns an object already in the scene, or else
 * instantiates one from a Resources prefab.
 */
using System;
using App.Common;
using App.Util;
using UniRx;
using UnityEngine;

namespace App.Scene.Common
{
    /// <summary>
    /// タッチ時のエフェクト.
    /// NOTE:Scene終了時にちゃんと破棄されているか注意! 基本的にこのComponent以上に残存するGameObjectは存在し無いはず.
    /// </summary>
    internal sealed class TouchEffectController : Singleton<TouchEffectController>
    {
        /// <summary>
        /// Backing flag for ShowTouchMove. It becomes true as soon as the effect is shown, but
        /// becomes false only when the delayed hide fires.
        /// </summary>
        private bool _showTouchMove;

        /// <summary>
        /// The single trailing effect object. It is created once and then toggled active instead of
        /// being recreated.
        /// </summary>
        private GameObject touchMoveGO;
        /// <summary>
        /// The pending delayed hide. Non-null means a hide is already scheduled, so false
        /// assignments on every frame during the delay do not stack timers.
        /// </summary>
        private IDisposable touchMoveDestroy;

        private enum PrefabName
        {
            [StringValue("TouchDown")]
            TouchDown,
            [StringValue("TouchMove")]
            TouchMove,
            [StringValue("TouchEffectController")]
            TouchEffectController
        }

        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.Common.StringValue() + PrefabName.TouchEffectController.StringValue();
        private static readonly string TouchMovePrefabPath = Define.Resource.PrefabDirectoryPath.EffectUI.StringValue() + PrefabName.TouchMove.StringValue();
        /// <summary>
        /// Cached after the first load by TouchMovePrefab. Unity's == null also reports a destroyed
        /// asset as null, so the getter reloads it in that case.
        /// </summary>
        private static GameObject _touchMovePrefab = null;

        private static GameObject TouchMovePrefab{
            get
            {
                if (_touchMovePrefab == null)
                {
                    _touchMovePrefab = Resources.Load<GameObject>(TouchMovePrefabPath);    
                }
                return _touchMovePrefab;
            }           
        }

        /// <summary>
        /// FingerIDの取得
        /// </summary>
        private int TouchFingerId
        {
            // Returns -1 when there are no touches, as with a mouse in the editor. That equals the
            // starting value of touchDownFingerId in OnEnable.
            get { return Input.touchCount > 0 ? Input.touches[0].fingerId : -1; }
        }

        /// <summary>
        /// ShowTouchMoveの状態変更
        /// </summary>
        private bool ShowTouchMove {
            get
            {
                return _showTouchMove;
            }
            set
            {
                // Makes the per-frame assignment cheap when the value is unchanged. While a hide
                // is pending the flag still reads true, so assigning true returns here.
                if (_showTouchMove == value) return;

                if (value)
                {
                    if (touchMoveGO == null)
                    {
                        // Created on the first show at the current pointer world position, with
                        // this component's transform passed in.
                        touchMoveGO = MonsumUtil.ShowUiEffect(TouchMovePrefab, WorldPoint, 0, transform);
                    }
                    _showTouchMove = value;
                    touchMoveGO.SetActive(true);
                }
                else
                {
                    if (touchMoveDestroy == null)
                    {
                        // Hiding is delayed 0.3 s so the trail lingers after release. AddTo(this)
                        // ends the subscription together with this component.
                        touchMoveDestroy = Observable.Return(Unit.Default)
                            .Delay(TimeSpan.FromSeconds(0.3))
                            .Subscribe(
                                __ =>
                                {
                                    // The callback disposes its own subscription and clears the
                                    // field, so the next release can schedule a new hide.
                                    touchMoveDestroy.Dispose();
                                    touchMoveDestroy = null;
                                    _showTouchMove = value;
                                    touchMoveGO.SetActive(false);
                                }).AddTo(this);
                    }
                }
            }
        }

        public static TouchEffectController Instance
        {
            get
            {
                if (_instance == null)
                {
                    // An instance already in the scene is preferred over loading the prefab.
                    _instance = (TouchEffectController) FindObjectOfType(typeof (TouchEffectController));

                    if (_instance == null)
                    {
                        var prefab = Resources.Load<GameObject>(PrefabPath);
                        var newClone = (GameObject) Instantiate(prefab);
                        newClone.name = typeof (TouchEffectController).Name;
                        // GetOrAddComponent still yields a controller if the prefab lacks one.
                        _instance = newClone.GetOrAddComponent<TouchEffectController>();
                    }
                }
                return _instance;
            }
        }

        private Vector3 WorldPoint
        {
            get
            {
                // Falls back to the origin when there is no main camera.
                return Camera.main == null ? Vector3.zero : Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }

        void OnEnable()
        {
            // Captured by the closure, so this value persists across frames. It stays -1 until the
            // first press.
            int touchDownFingerId = -1;
            
            // TakeUntilDisable ends the loop when the component is disabled, so re-enabling starts
            // one new loop instead of a second one.
            Observable.EveryUpdate().TakeUntilDisable(this).Subscribe(
                _ =>
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        // The burst prefab is loaded from Resources on every press. It is not
                        // cached the way TouchMovePrefab is.
                        var prefab = Resources.Load<GameObject>(Define.Resource.PrefabDirectoryPath.EffectUI.StringValue() + PrefabName.TouchDown.StringValue());
                        MonsumUtil.ShowUiEffect(prefab, WorldPoint, 0.8f, transform);
                        touchDownFingerId = TouchFingerId;
                    }

                    ShowTouchMove = Input.GetMouseButton(0);

                    // The trail follows when the first touch still has the pressing finger, or
                    // when exactly one touch exists. With a mouse both ids are -1, so the trail
                    // always follows.
                    if (TouchFingerId == touchDownFingerId || Input.touchCount == 1)
                    {
                        if (touchMoveGO != null)
                        {
                            // x and y follow the pointer, and z is fixed at -0.1.
                            touchMoveGO.transform.localPosition =  new Vector3(WorldPoint.x, WorldPoint.y, -0.1f);
                        }
                    }
                }
            ).AddTo(this);

        }
    }

}
