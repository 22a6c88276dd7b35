/*
 * Shows a character model that loads asynchronously. Dragging the model turns it, and each tap
 * plays the next motion in a short fixed list. SetInit stores the scale and the default motion
 * before assigning CharacterInfo, which starts the load; the load callback finds the animation
 * controller and plays the default motion. The isMotion flag is set by Running and FixMotion, and
 * it makes taps do nothing until the current tween or timer clears it. InitButton rebuilds the
 * drag and tap subscriptions when the view is enabled or when clicks are switched back on, and
 * disabling the view ends them.
 */
namespace App.View.Character.Common
{
    using System;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using App.Api.DomainModel;
    using App.Define;
    using App.View.Control;
    using App.Common;
    using App.Scene.Battle.Unit;
    using App.Util;
    using App.Define.Battle;
    using App.Scene.Battle.UI;
    using CharacterInfo = App.Api.DomainModel.CharacterInfo;

    internal sealed class CharacterModelView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("model")] Model,
        }

        private const float DefaultCharacterScale = 150f;
        private const float DefaultTime = 0.2f;
        private const float WinTime = 1.5f;
        private const float DamageTime = 0.15f;
        /// <summary>
        /// Order in which taps cycle motions; MotionListIndex wraps back to the start.
        /// </summary>
        private static readonly List<MotionName> RotationMotionList = new List<MotionName>() {
            MotionName.Win,
            MotionName.Attack,
            MotionName.Damage
        };
        private MotionName _motion;
        private int _motionListIndex;
        private GameObject _modelGO;
        private bool _onClickEnable = true;
        private Vector3 rotation = Vector3.zero;
        private Vector3 characterScale = new Vector3(CharacterModelView.DefaultCharacterScale, CharacterModelView.DefaultCharacterScale, CharacterModelView.DefaultCharacterScale);

        private IDisposable fixMotion = null;
        private IDisposable modelOnDrag = null;
        private IDisposable modelOnClick = null;
        private MotionName defaultMotionName;
        private bool isMotion = false;
        private UnitAnimationController unitAnimationController;
        private UIButton btn = null;

        /// <summary>
        /// Before the model has loaded the value is only stored; the load callback then plays
        /// defaultMotionName, not this stored value.
        /// </summary>
        private MotionName Motion {
            get {
                return _motion;
            }
            set {
                _motion = value;
                if (this.unitAnimationController != null) {
                    this.unitAnimationController.Play(value);
                }
            }
        }

        private int MotionListIndex {
            get {
                return _motionListIndex;
            }
            // The setter wraps to 0 once the count is reached, so with three entries a
            // post-increment from 2 stores 0 and taps go Win, Attack, Damage, Win.
            set {
                _motionListIndex = value;
                if (_motionListIndex >= RotationMotionList.Count) {
                    _motionListIndex = 0;
                }
            }
        }

        /// <summary>
        /// The child is looked up by the string value of Controls.Model on first use and then
        /// cached.
        /// </summary>
        private GameObject ModelGO {
            get {
                if (_modelGO == null) {
                    _modelGO = this.FindChildGO(Controls.Model);
                }
                return _modelGO;
            }
        }

        public CharacterInfo CharacterInfo {
            set {
                // characterScale is read when this setter runs, so SetInit must assign the scale
                // before CharacterInfo.
                ModelUtil.InitCharacterModel(gameObject, value.key, characterScale, false, modelGO => {
                    // The callback can arrive after this component is destroyed; Unity's
                    // overloaded equality then reports null, and the freshly loaded model is
                    // destroyed.
                    if (this == null) {
                        GameObject.Destroy(modelGO);
                        return;
                    }

                    var gc = gameObject.GetOrAddComponent<PlayerGraphicsController>();
                    unitAnimationController = gameObject.GetComponentInChildren<UnitAnimationController>();
                    unitAnimationController.InitData(gc, value.GenderType);
                    // Plays defaultMotionName, which SetInit sets before the load is requested.
                    this.Motion = defaultMotionName;
                });
            }
        }
        
        public bool OnClickEnable {
            get {
                return _onClickEnable;
            }
            // True rebuilds the drag and tap subscriptions; false disposes them and clears both
            // fields, so a later true starts from nothing.
            set {
                _onClickEnable = value;
                if (value) {
                    InitButton();
                } else {
                    if (this.modelOnDrag != null) {
                        this.modelOnDrag.Dispose();
                    }
                    if (this.modelOnClick != null) {
                        this.modelOnClick.Dispose();
                    }
                    this.modelOnDrag = null;
                    this.modelOnClick = null;
                }
            }
        }

        /// <summary>
        /// Becomes true only when the load callback has found the animation controller.
        /// </summary>
        public bool IsModelLoaded {
            get {
                return unitAnimationController != null;
            }
        }
        
        public Vector3 SetPosition {
            set {
                this.ModelGO.transform.localPosition = value;
            }
        }

        /// <summary>
        /// Subscriptions are created here because TakeUntilDisable ends them on each disable.
        /// InitButton reads _onClickEnable, which defaults to true before SetInit runs.
        /// </summary>
        private void OnEnable()
        {
            btn     = gameObject.GetOrAddComponent<UIButton>();
            gameObject.GetOrAddComponent<BoxCollider2D>();
            GetComponent<UIWidget>().ResizeCollider();
            InitButton();
        }
        
        public void SetInit(CharacterInfo characterInfo, float scale = 150f, bool onClickEnable = true
                            , MotionName defaultMotionName = MotionName.Wait)
        {
            this.defaultMotionName = defaultMotionName;
            characterScale = new Vector3(scale, scale, scale);
            this.CharacterInfo = characterInfo;
            // Assigning true rebuilds subscriptions that OnEnable may already have made;
            // InitButton disposes the old ones first.
            OnClickEnable = onClickEnable;
        }
        
        /// <summary>
        /// Moves the model's parent by moveDiff over time seconds while playing Move, then switches
        /// to Wait. The start position is read at the time of the call, so each call adds moveDiff
        /// to wherever the parent currently is.
        /// </summary>
        public void Running(Vector3 moveDiff, float time = 1f, Action onComplete = null)
        {
            this.Motion = MotionName.Move;
            this.isMotion = true;
            
            iTweenWrapper.Stop(this.ModelGO);
            iTweenWrapper.iTweenValueTo(this.ModelGO, this.ModelGO.transform.parent.localPosition, this.ModelGO.transform.parent.localPosition + moveDiff, time,
                                         onUpdate: v => {
                this.ModelGO.transform.parent.localPosition = (Vector3)v;
            }, onComplete: v => {
                this.Motion = MotionName.Wait;
                this.isMotion = false;
                if (onComplete != null) {                
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Plays motionName and holds isMotion for GetDelayTime seconds. When that time ends it
        /// clears the flag and plays afterMotion, unless afterMotion is Default; for example Win
        /// stays locked for 1.5 seconds.
        /// </summary>
        public void FixMotion(MotionName motionName, MotionName afterMotion = MotionName.Default)
        {
            Motion = motionName;
            this.isMotion = true;
            //motionが終了するまで固定
            this.fixMotion = Observable.Return(Unit.Default)
                .Delay(TimeSpan.FromSeconds(GetDelayTime(motionName)))
                .First().Subscribe(_ => {
                // The subscription is disposed from inside its own handler.
                this.fixMotion.Dispose();
                this.isMotion = false;
                
                if (afterMotion != MotionName.Default) {
                    Motion = afterMotion;
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Win gives 1.5 seconds and Damage gives 0.15; every other motion, including Attack, gives
        /// 0.2.
        /// </summary>
        private float GetDelayTime(MotionName motionName)
        {
            switch (motionName)
            {
                case MotionName.Win:
                    return WinTime;

                case MotionName.Damage:
                    return DamageTime;

                default:
                    return DefaultTime;
            }
        }

        private void InitButton()
        {
            // Does nothing while clicks are off.
            if (this.OnClickEnable == false) {
                return;
            }
            // Existing subscriptions are disposed so that handlers do not stack on repeated calls.
            if (this.modelOnDrag != null) {
                this.modelOnDrag.Dispose();
            }
            if (this.modelOnClick != null) {
                this.modelOnClick.Dispose();
            }

            //ドラック操作でキャラのY軸を回転
            this.modelOnDrag = Observable.TakeUntilDisable(btn.OnDragAsObservable(), this).Subscribe(delta => {
                // Each drag's horizontal delta turns the model about Y by its negative, so a delta
                // of 10 rotates it by -10 degrees.
                this.rotation.y = -delta.x;
                this.ModelGO.transform.Rotate(this.rotation);
            }).AddTo(this);

            //タップ操作でモーション切替
            this.modelOnClick = Observable.TakeUntilDisable(btn.OnClickAsObservable(0.05), this).Subscribe(_ => {
                // Taps during a locked motion are ignored and do not advance the index.
                if (this.isMotion == false)
                {
                    // Post-increment reads the current entry and then advances the index, which
                    // the setter wraps.
                    var motionName = RotationMotionList[MotionListIndex++];
                    switch (motionName)
                    {
                        case MotionName.Win:
                            this.FixMotion(MotionName.Win, MotionName.Default);
                            break;

                        case MotionName.Attack:
                            this.FixMotion(MotionName.Attack, MotionName.Default);
                            break;

                        case MotionName.Damage:
                            this.FixMotion(MotionName.Damage, MotionName.Default);
                            break;
                    }
                }

            }).AddTo(this);
        }
    }
}
