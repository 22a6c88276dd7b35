/*
 * Lets callers pass C# delegates to iTween value tweens and to UITweener playback by attaching one
 * wrapper component to the target GameObject. iTween invokes OnStart, OnUpdate and OnComplete by
 * name on that object, and these forward to delegates stored in fields, so a later call on the
 * same GameObject replaces the earlier delegates. Play fires its callback from a UniRx timer.
 */
using System;
using UnityEngine;
using UniRx;


namespace App.Common {
	public sealed class iTweenWrapper : MonoBehaviour {

		private Action<object> startAction;
		private Action<object> updateAction;
		private Action<object> completeAction;

		public static void iTweenValueTo(
			GameObject go,
			object fromValue,
			object toValue,
			float time,
			Action<object> onUpdate,
			Action<object> onStart = null,
			Action<object> onComplete = null,
			iTween.LoopType loopType = iTween.LoopType.none,
			iTween.EaseType easeType = iTween.EaseType.linear,
			string name = "" ) {
			var instance = go.GetOrAddComponent<iTweenWrapper>();
			instance.iTweenValueToInner( fromValue, toValue, time, onUpdate, onStart, onComplete, loopType, easeType, name );
		}

		private void iTweenValueToInner(
			object fromValue,
			object toValue,
			float time,
			Action<object> onUpdate,
			Action<object> onStart = null,
			Action<object> onComplete = null,
			iTween.LoopType loopType = iTween.LoopType.none,
			iTween.EaseType easeType = iTween.EaseType.linear,
			string name = "" ) {

			startAction = onStart;
			updateAction = onUpdate;
			completeAction = onComplete;

			// iTween sends onupdate by name to the tweened object, which is this component's
			// GameObject.
			var h = iTween.Hash(
				"name", name,
				"from", fromValue,
				"to", toValue,
				"time", time,

				"onupdate",  "OnUpdate",

				"looptype", loopType,
				"easetype", easeType );

			h.Add( "onstarttarget", gameObject );
			// Each params entry is passed as the argument, so the start and complete delegates
			// receive the strings "OnStart" and "OnComplete", not the tween value.
			h.Add( "onstartparams", "OnStart" );
			h.Add( "onstart", "OnStart" );

			h.Add( "oncompletetarget", gameObject );
			h.Add( "oncompleteparams", "OnComplete" );
			h.Add( "oncomplete", "OnComplete" );

			iTween.ValueTo( gameObject, h );
		}

		private void OnStart( object obj ) {
			if ( startAction != null ) {
				startAction( obj );
			}
		}

		private void OnUpdate( object obj ) {
			updateAction( obj );
		}

		private void OnComplete( object obj ) {
			if ( completeAction != null ) {
				completeAction( obj );
			}
		}




		public static void Play( UITweener tween, bool reverse, Action onComplete = null ) {
			var instance = tween.gameObject.GetOrAddComponent<iTweenWrapper>();
			instance.PlayInner( tween, reverse, onComplete );
		}

		private void PlayInner( UITweener tween, bool reverse, Action onComplete = null ) {
			// Clearing onFinished drops handlers left from earlier plays.
			tween.onFinished.Clear();

			if ( reverse ) {
				tween.PlayReverse();
			} else {
				tween.PlayForward();
			}

			if ( onComplete == null ) {
				return;
			}

			// Zero duration calls back at once; otherwise the timer fires after duration seconds
			// (for example, 0.3 gives 300 ms), and AddTo ends it with this component.
			if ( tween.duration == 0 ) {
				onComplete();
			} else {
				Observable.Timer( TimeSpan.FromSeconds( tween.duration ) ).First().Subscribe( _ => {
					onComplete();
				} ).AddTo( this );
			}
		}


		public static void Stop( GameObject go ) {
			iTween.Stop( go );
		}
    }
}
