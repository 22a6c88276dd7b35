/*
 * Full-screen scene with the header and footer hidden, holding one job-change animation view under
 * Container; a click on Container, or the end of the animation itself, calls OnComplete.
 */
using System;
using App.Api.DomainModel;
using App.View.Common;
using UniRx;
using UnityEngine;
using CharacterInfo = App.Api.DomainModel.CharacterInfo;

namespace App.View.Character.JobChange
{
	sealed class JobChangeAnimationSceneView : MonsumSceneViewBase
	{
		private enum Controls
		{
			[StringValue("Container")]
			Container
		}

		private Action _onComplete;

		public override bool ShowHeader
		{
			get
			{
				return false;
			}
		}

		public override bool ShowFooter
		{
			get
			{
				return false;
			}
		}

		private JobChangeAnimationView animationView;

		public Action OnComplete
		{
			get
			{
				return _onComplete;
			}
			set
			{
				_onComplete = value;
				// Init must have created the animation view first; the same callback then also
				// fires from the view's final animation event.
				animationView.OnComplete = value;
			}
		}

		public override void Init()
		{
			// Running Init again replaces any earlier animation view.
			if (animationView != null)
			{
				NGUITools.Destroy(animationView.gameObject);
			}
			animationView = JobChangeAnimationView.CreateInstance(this.FindChildGO(Controls.Container));
		}

		void OnEnable()
		{
			this.GetChildComponent<UIWidget>(Controls.Container)
				.OnClickAsObservableWithJustOnceCommonChain(this)
				.Subscribe(x => OnComplete()).AddTo(this);
		}

		public void Play(UserCharacterInfo baseUserCharacterInfo, CharacterInfo targetCharacterInfo)
		{
			animationView.Play(baseUserCharacterInfo, targetCharacterInfo);
		}
	}
}
