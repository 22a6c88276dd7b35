// Stands in for UniRx's Unit, Subject<T>, ScheduledNotifier<T> and the read-only reactive interfaces.
using System;
using System.Collections.Generic;
using UniRx.InternalUtil;

namespace UniRx
{
	[Serializable]
	public struct Unit : IEquatable<Unit>
	{
		public static readonly Unit Default = new Unit();
		public bool Equals(Unit other) { return true; }
		public override bool Equals(object obj) { return obj is Unit; }
		public override int GetHashCode() { return 0; }
		public override string ToString() { return "()"; }
		public static bool operator ==(Unit a, Unit b) { return true; }
		public static bool operator !=(Unit a, Unit b) { return false; }
	}

	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}

	public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
	{
	}

	/// <summary>Hands each notification to every current subscriber; after the end it replays the end to late ones.</summary>
	public sealed class Subject<T> : IObserver<T>, IObservable<T>
	{
		readonly List<Sink<T>> observers = new List<Sink<T>>();
		bool stopped;
		Exception error;

		public void OnNext(T value)
		{
			if (stopped) return;
			foreach (var o in observers.ToArray()) o.OnNext(value);
		}

		public void OnError(Exception error)
		{
			// A null error is not checked here, unlike UniRx, which throws ArgumentNullException;
			// later subscribers then get OnCompleted instead of OnError, since error stays null.
			if (stopped) return;
			stopped = true;
			this.error = error;
			foreach (var o in Drain()) o.OnError(error);
		}

		public void OnCompleted()
		{
			if (stopped) return;
			stopped = true;
			foreach (var o in Drain()) o.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (error != null) { observer.OnError(error); return Disposable.Empty; }
			if (stopped) { observer.OnCompleted(); return Disposable.Empty; }
			var sink = new Sink<T>(observer);
			observers.Add(sink);
			sink.Add(Disposable.Create(() => observers.Remove(sink)));
			return sink;
		}

		Sink<T>[] Drain()
		{
			var all = observers.ToArray();
			observers.Clear();
			return all;
		}
	}

	/// <summary>Progress reporter that publishes each reported value to its subscribers.</summary>
	public class ScheduledNotifier<T> : IObservable<T>, IProgress<T>
	{
		readonly Subject<T> trigger = new Subject<T>();

		public void Report(T value) { trigger.OnNext(value); }
		public IDisposable Subscribe(IObserver<T> observer) { return trigger.Subscribe(observer); }
	}
}
