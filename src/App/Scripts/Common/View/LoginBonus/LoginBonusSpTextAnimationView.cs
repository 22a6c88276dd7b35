/*
 * Plays the special title animation. CreateInstance instantiates the prefab and hooks the
 * animator's finish event to clear isAnimate. AsyncPushAnimation starts the clip on its first run,
 * polls every frame until that event fires, then notifies the observer.
 */
using System;
using System.Collections;
using App.Common;
using App.Define.Resource;
using UniRx;
using UnityEngine;

namespace App.View.LoginBonus
{
	internal sealed class LoginBonusSpTextAnimationView : MonoBehaviour
	{
		public static LoginBonusSpTextAnimationView CreateInstance(GameObject parent)
		{
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var clone = NGUITools.AddChild(parent, prefab);
			clone.name = typeof (LoginBonusSpTextAnimationView).Name;
			var view = clone.GetComponent<LoginBonusSpTextAnimationView>();
			view.animator = clone.GetComponent<Animator>();
			// This handler is the only place isAnimate is cleared, so AsyncPushAnimation waits
			// until it runs.
			clone.GetComponent<AnimatorFinishEventTrigger>().OnFinishAnimation += _ => view.isAnimate = false;
			return view;
		}

		/// <summary>
		/// Later calls do not restart the clip. They only wait while isAnimate is set, so once the
		/// clip has finished they report immediately. The yield after starting the clip gives it
		/// one frame before polling begins.
		/// </summary>
		internal IEnumerator AsyncPushAnimation(IObserver<Unit> observer)
		{
			if (!this.isAnimationStarted)
			{
				this.PlayAnimation();
				yield return null;
			}
			while (this.isAnimate)
			{
				yield return null;
			}
			observer.OnNext(Unit.Default);
		}

		private void PlayAnimation()
		{
			this.isAnimationStarted = true;
			this.isAnimate = true;
			this.animator.Play(AnimationName);
		}

		private const String AnimationName = "loginbonus";

		private static readonly String PrefabPath = PrefabDirectoryPath.ViewLoginBonus.StringValue() +
		                                            typeof(LoginBonusSpTextAnimationView).Name;

		private Animator animator;

		private Boolean isAnimationStarted;

		private Boolean isAnimate;
	}
}
