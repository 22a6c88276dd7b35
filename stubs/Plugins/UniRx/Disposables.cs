// Stands in for UniRx's Disposable, observers, ObservableExtensions.Subscribe and DisposableExtensions.AddTo.
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx.InternalUtil;
using UniRx.Triggers;

namespace UniRx
{
	public static class Disposable
	{
		public static readonly IDisposable Empty = new Cancel();

		public static IDisposable Create(Action disposeAction) { return new Cancel(disposeAction); }
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source)
		{
			return source.Subscribe(Observer.Create<T>(null, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(Observer.Create(onNext, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			return source.Subscribe(Observer.Create(onNext, onError, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
		{
			return source.Subscribe(Observer.Create(onNext, null, onCompleted));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return source.Subscribe(Observer.Create(onNext, onError, onCompleted));
		}
	}

	public static class DisposableExtensions
	{
		/// <summary>Disposes the subscription when the component's GameObject is destroyed.</summary>
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			return disposable.AddTo(component == null ? null : component.gameObject);
		}

		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null) { disposable.Dispose(); return disposable; }
			ObservableTriggerExtensions.GetOrAdd<ObservableDestroyTrigger>(gameObject).AddDisposableOnDestroy(disposable);
			return disposable;
		}
	}
}

namespace UniRx.InternalUtil
{
	internal static class Observer
	{
		static readonly Action<Exception> Rethrow = e => { throw e; };

		/// <summary>An observer from delegates; with no error handler the error is thrown, as UniRx does.</summary>
		public static IObserver<T> Create<T>(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return new AnonymousObserver<T>(onNext, onError ?? Rethrow, onCompleted);
		}
	}

	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		/// <summary>
		/// Passes every call on, even after OnError or OnCompleted; the observers that UniRx's
		/// Subscribe builds ignore calls once stopped, and in this stub only the Sink of a
		/// subscription stops them.
		/// </summary>
		public void OnNext(T value) { if (onNext != null) onNext(value); }
		public void OnError(Exception error) { if (onError != null) onError(error); }
		public void OnCompleted() { if (onCompleted != null) onCompleted(); }
	}

	/// <summary>Runs an action once on Dispose and tells whether it was disposed.</summary>
	internal sealed class Cancel : ICancelable
	{
		Action action;
		public Cancel(Action action = null) { this.action = action; }
		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			var a = action;
			action = null;
			if (a != null) a();
		}
	}

	/// <summary>
	/// One subscription: forwards to the observer until the sequence ends or it is disposed,
	/// and then disposes everything added to it (added later, it is disposed at once).
	/// </summary>
	internal sealed class Sink<T> : IObserver<T>, ICancelable
	{
		IObserver<T> observer;
		List<IDisposable> resources;

		public Sink(IObserver<T> observer) { this.observer = observer; }
		public bool IsDisposed { get { return observer == null; } }

		public void Add(IDisposable resource)
		{
			if (resource == null) return;
			if (observer == null) { resource.Dispose(); return; }
			(resources ?? (resources = new List<IDisposable>())).Add(resource);
		}

		public void OnNext(T value)
		{
			var o = observer;
			if (o != null) o.OnNext(value);
		}

		public void OnError(Exception error)
		{
			var o = observer;
			if (o == null) return;
			Dispose();
			o.OnError(error);
		}

		public void OnCompleted()
		{
			var o = observer;
			if (o == null) return;
			Dispose();
			o.OnCompleted();
		}

		public void Dispose()
		{
			observer = null;
			var list = resources;
			resources = null;
			if (list != null) foreach (var r in list) r.Dispose();
		}
	}

	/// <summary>Holds the latest of a series of subscriptions; a subscription made while a newer one started is dropped.</summary>
	internal sealed class Slot : ICancelable
	{
		IDisposable current;
		int generation;
		public bool IsDisposed { get; private set; }

		public void Run(Func<IDisposable> subscribe)
		{
			if (IsDisposed) return;
			var g = ++generation;
			var d = subscribe();
			if (g != generation) return;
			if (IsDisposed) { d.Dispose(); return; }
			var old = current;
			current = d;
			if (old != null) old.Dispose();
		}

		public void Dispose()
		{
			IsDisposed = true;
			if (current != null) current.Dispose();
			current = null;
		}
	}
}
