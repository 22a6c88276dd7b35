// Stands in for UniRx.Triggers: ObservableTriggerBase, the Update/Enable/Destroy trigger components and their extensions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
	public abstract class ObservableTriggerBase : MonoBehaviour
	{
		void OnDestroy()
		{
			RaiseOnCompletedOnDestroy();
		}

		/// <summary>Ends the trigger's streams when its object is destroyed.</summary>
		protected abstract void RaiseOnCompletedOnDestroy();
	}

	public sealed class ObservableUpdateTrigger : ObservableTriggerBase
	{
		Subject<Unit> update;

		void Update()
		{
			if (update != null) update.OnNext(Unit.Default);
		}

		public IObservable<Unit> UpdateAsObservable()
		{
			return update ?? (update = new Subject<Unit>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (update != null) update.OnCompleted();
		}
	}

	public sealed class ObservableEnableTrigger : ObservableTriggerBase
	{
		Subject<Unit> onDisable;

		void OnDisable()
		{
			if (onDisable != null) onDisable.OnNext(Unit.Default);
		}

		public IObservable<Unit> OnDisableAsObservable()
		{
			return onDisable ?? (onDisable = new Subject<Unit>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onDisable != null) onDisable.OnCompleted();
		}
	}

	/// <summary>Disposes what was added to it and signals once when its GameObject is destroyed.</summary>
	public sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		bool destroyed;
		Subject<Unit> onDestroy;
		readonly List<IDisposable> disposables = new List<IDisposable>();

		void OnDestroy()
		{
			if (destroyed) return;
			destroyed = true;
			var all = disposables.ToArray();
			disposables.Clear();
			foreach (var d in all) d.Dispose();
			if (onDestroy == null) return;
			onDestroy.OnNext(Unit.Default);
			onDestroy.OnCompleted();
		}

		public IObservable<Unit> OnDestroyAsObservable()
		{
			if (destroyed) return Observable.Return(Unit.Default);
			return onDestroy ?? (onDestroy = new Subject<Unit>());
		}

		public void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (destroyed) { disposable.Dispose(); return; }
			disposables.RemoveAll(d => d is ICancelable && ((ICancelable)d).IsDisposed);
			disposables.Add(disposable);
		}
	}

	public static class ObservableTriggerExtensions
	{
		internal static T GetOrAdd<T>(GameObject gameObject) where T : Component
		{
			var component = gameObject.GetComponent<T>();
			if (component == null) component = gameObject.AddComponent<T>();
			return component;
		}

		public static IObservable<Unit> UpdateAsObservable(this Component component)
		{
			// A null or destroyed component is not checked here, unlike UniRx, which returns an
			// empty stream for one.
			return GetOrAdd<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
		}

		public static IObservable<Unit> OnDisableAsObservable(this Component component)
		{
			// A missing component gives one Unit and then completion here, while UniRx gives an
			// empty stream in this case.
			if (component == null || component.gameObject == null) return Observable.Return(Unit.Default);
			return component.gameObject.OnDisableAsObservable();
		}

		public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject)
		{
			if (gameObject == null) return Observable.Return(Unit.Default);
			return GetOrAdd<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();
		}

		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null) return Observable.Return(Unit.Default);
			return GetOrAdd<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
		}
	}
}
