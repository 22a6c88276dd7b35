/*
 * Scene view that shows a character's detail card image, which a tap switches between a card-only
 * layout and a card-with-description layout. Assigning CharacterInfo loads the texture
 * asynchronously, fills the labels, creates the glow effect once and resets to CardOnly. The
 * status setter then drives the texture's scale and position tweens. It needs the glow effect that
 * CharacterInfo creates, so CharacterInfo must be assigned before any status change. Each enable
 * subscribes the touch button to ToggleScreenStatus.
 */
using System;
using App.Api.DomainModel;
using App.Common;
using App.Util;
using App.View.Common;
using App.View.Effect;
using UniRx;
using UnityEngine;

namespace App.View.Character.Detail
{
    sealed class CharacterDetailCardSceneView : MonsumSceneViewBase
    {
        private enum ScreenStatus
        {
            CardOnly,
            WithDescription
        }

        private enum Controls
        {
            [StringValue("TouchScreen")]
            TouchScreen,
            [StringValue("Container/EffectPanel/Effect")]
            Effect,
            [StringValue("Container/Panel/Texture")]
            Texture,
            [StringValue("Container/Panel/Window")]
            Window,
            [StringValue("Container/Panel/Window/Name")]
            NameLabel,
            [StringValue("Container/Panel/Window/Description")]
            DescriptionLabel
        }

        public override bool ShowHeader
        {
            get { return false; }
        }

        public override bool FooterEnabled
        {
            get { return false; }
        }

        public override bool NeedRelayout
        {
            get { return true; }
        }

        /// <summary>
        /// Starts as CardOnly, the enum's first member.
        /// </summary>
        private ScreenStatus _screenStatus;

        private ScreenStatus CurrentScreenStatus
        {
            get { return _screenStatus; }
            set {
                _screenStatus = value;

                var scaleTween = this.GetChildComponent<TweenScale>(Controls.Texture);
                var posTween = this.GetChildComponent<TweenPosition>(Controls.Texture);
                var descTween = this.GetChildComponent<TweenPosition>(Controls.Window);
                // The description window is deactivated on every status change, in both states.
                descTween.gameObject.SetActive(false);
                // The glow effect is used without a null check, so CharacterInfo must already have
                // created it.
                _characterGlowEffect.SetAlphaStatus(true);
                switch (value) {
                    case ScreenStatus.CardOnly:
                        // The second argument is what tells the two states apart: false for
                        // CardOnly, true for WithDescription, on the same scale and position
                        // tweens.
                        iTweenWrapper.Play(scaleTween, false);
                        iTweenWrapper.Play(posTween, false);
                        break;
                    case ScreenStatus.WithDescription:
                        this.FindChildGO(Controls.DescriptionLabel).SetActive(true);
                        iTweenWrapper.Play(scaleTween, true);
                        iTweenWrapper.Play(posTween, true);
                        break;
                }
            }
        }

        private CharacterInfo _characterInfo;

        public CharacterInfo CharacterInfo
        {
            private get { return _characterInfo; }
            set {
                _characterInfo = value;

                // The texture arrives in a callback, so it may appear after the rest of this
                // setter has finished.
                value.LoadDetailCardTexture(texture => { this.GetChildComponent<UITexture>(Controls.Texture).mainTexture = texture; });

                this.GetChildComponent<UILabel>(Controls.NameLabel).text = value.name;
                this.GetChildComponent<UILabel>(Controls.DescriptionLabel).text = value.name;
                // The glow effect is created once and reused when CharacterInfo is assigned again;
                // only its colours are reset from the role type.
                if (_characterGlowEffect == null) {
                    _characterGlowEffect = CharacterGlowEffect.CreateInstance(this.FindChildGO(Controls.Effect));
                }
                _characterGlowEffect.SetColors(value.JobInfo.RoleInfo.RoleType);
                this.FindChildGO(Controls.TouchScreen).SetActive(false);
                // Every newly assigned character starts in CardOnly.
                CurrentScreenStatus = ScreenStatus.CardOnly;
            }
        }

        private CharacterGlowEffect _characterGlowEffect;

        public override void OnEnableChanged(bool enable)
        {
            // Only enabling does any work here; disabling returns at once.
            if (!enable) return;

            this.GetChildComponent<UIButton>(Controls.TouchScreen)
                .OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ => { ToggleScreenStatus(); })
                .AddTo(this);
        }

        private void ToggleScreenStatus()
        {
            // Any state other than CardOnly goes back to CardOnly, so repeated taps alternate
            // between the two states.
            switch (CurrentScreenStatus) {
                case ScreenStatus.CardOnly:
                    CurrentScreenStatus = ScreenStatus.WithDescription;
                    break;
                default:
                    CurrentScreenStatus = ScreenStatus.CardOnly;
                    break;
            }
        }
    }
}
