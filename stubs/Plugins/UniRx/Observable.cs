// Stands in for UniRx's Observable factories (Create, Return, FromCoroutine, Timer, Interval, frame streams, Concat, Merge) and its main-thread runner.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx.InternalUtil;

namespace UniRx
{
	public static partial class Observable
	{
		/// <summary>Seconds of frame time below which two times count as equal (far less than a frame).</summary>
		const float Epsilon = 1e-4f;

		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(subscribe);
		}

		public static IObservable<T> Return<T>(T value)
		{
			return Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
		}

		// coroutines run by the engine on the runner object

		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
		{
			return FromCoroutine<Unit>(o => UnitCoroutine(coroutine(), o, publishEveryYield));
		}

		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
		{
			return Create<T>(o =>
			{
				var cancel = new Cancel();
				FrameRunner.Instance.StartCoroutine(Drive(coroutine(o), o, cancel));
				return cancel;
			});
		}

		public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
		{
			return FromCoroutine(() => coroutine, publishEveryYield);
		}

		static IEnumerator UnitCoroutine(IEnumerator routine, IObserver<Unit> observer, bool publishEveryYield)
		{
			while (routine.MoveNext())
			{
				if (publishEveryYield) observer.OnNext(Unit.Default);
				yield return routine.Current;
			}
			if (!publishEveryYield) observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		/// <summary>Steps the routine until it ends or is cancelled; what it throws becomes OnError.</summary>
		static IEnumerator Drive<T>(IEnumerator routine, IObserver<T> observer, ICancelable cancel)
		{
			while (!cancel.IsDisposed)
			{
				Exception error = null;
				var more = false;
				try { more = routine.MoveNext(); }
				catch (Exception e) { error = e; }
				if (error != null) { observer.OnError(error); break; }
				if (!more) break;
				yield return routine.Current;
			}
			var disposable = routine as IDisposable;
			if (disposable != null) disposable.Dispose();
		}

		// frame-time streams stepped by the runner each frame

		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return FromFrames<long>(o => TimerCore(o, dueTime, null));
		}

		public static IObservable<long> Interval(TimeSpan period)
		{
			return FromFrames<long>(o => TimerCore(o, period, period));
		}

		public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return FromFrames<long>(o => TimerFrameCore(o, dueTimeFrameCount), frameCountType);
		}

		public static IObservable<long> EveryUpdate()
		{
			return FromFrames<long>(EveryFrameCore);
		}

		/// <summary>Each frame after every Update has run (on the runner's LateUpdate).</summary>
		public static IObservable<long> EveryAfterUpdate()
		{
			return FromFrames<long>(EveryFrameCore, FrameCountType.EndOfFrame);
		}

		public static IObservable<long> EveryFixedUpdate()
		{
			return FromFrames<long>(EveryFrameCore, FrameCountType.FixedUpdate);
		}

		internal static IObservable<T> FromFrames<T>(Func<IObserver<T>, IEnumerator> routine, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Create<T>(o =>
			{
				var cancel = new Cancel();
				FrameRunner.Run(routine(o), cancel, frameCountType);
				return cancel;
			});
		}

		/// <summary>Calls tick once a frame from the next frame on, until it returns false or the result is disposed.</summary>
		internal static IDisposable EveryFrame(Func<bool> tick, FrameCountType frameCountType = FrameCountType.Update)
		{
			var cancel = new Cancel();
			FrameRunner.Run(Ticks(tick), cancel, frameCountType);
			return cancel;
		}

		static IEnumerator Ticks(Func<bool> tick)
		{
			do yield return null; while (tick());
		}

		internal static float Seconds(TimeSpan span) { return (float)span.TotalSeconds; }
		internal static bool Reached(float time) { return Time.time >= time - Epsilon; }

		static IEnumerator TimerCore(IObserver<long> observer, TimeSpan dueTime, TimeSpan? period)
		{
			var due = Time.time + Seconds(dueTime);
			for (long count = 0; ; count++)
			{
				do yield return null; while (!Reached(due));
				observer.OnNext(count);
				if (period == null) { observer.OnCompleted(); yield break; }
				due = Time.time + Seconds(period.Value);
			}
		}

		static IEnumerator TimerFrameCore(IObserver<long> observer, int frames)
		{
			for (var i = 0; i < frames; i++) yield return null;
			observer.OnNext(0);
			observer.OnCompleted();
		}

		static IEnumerator EveryFrameCore(IObserver<long> observer)
		{
			for (long count = 0; ; count++)
			{
				yield return null;
				observer.OnNext(count);
			}
		}

		// combining

		public static IObservable<T> Concat<T>(params IObservable<T>[] sources)
		{
			return Concat((IEnumerable<IObservable<T>>)sources);
		}

		/// <summary>Subscribes to each source in turn when the one before completes.</summary>
		public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources)
		{
			return Create<T>(o =>
			{
				var e = sources.GetEnumerator();
				var slot = new Slot();
				Action next = null;
				next = () =>
				{
					if (slot.IsDisposed) return;
					if (!e.MoveNext()) { o.OnCompleted(); return; }
					var source = e.Current;
					slot.Run(() => source.Subscribe(Observer.Create<T>(o.OnNext, o.OnError, () => next())));
				};
				next();
				return slot;
			});
		}

		public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
		{
			return Merge((IEnumerable<IObservable<T>>)sources);
		}

		public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
		{
			var all = new List<IObservable<T>> { first };
			all.AddRange(seconds);
			return Merge(all);
		}

		/// <summary>Subscribes to all sources at once and completes when all of them have completed.</summary>
		public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources)
		{
			return Create<T>(o =>
			{
				var left = 1;
				Action done = () => { if (--left == 0) o.OnCompleted(); };
				var subscriptions = new List<IDisposable>();
				foreach (var source in sources)
				{
					left++;
					subscriptions.Add(source.Subscribe(Observer.Create<T>(o.OnNext, o.OnError, done)));
				}
				done();
				return Disposable.Create(() => subscriptions.ForEach(s => s.Dispose()));
			});
		}
	}
}

namespace UniRx.InternalUtil
{
	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;
		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var sink = new Sink<T>(observer);
			sink.Add(subscribe(sink));
			return sink;
		}
	}

	/// <summary>
	/// The hidden object that hosts the engine coroutines of FromCoroutine and steps the frame routines of the
	/// time-based operators: each routine is stepped once when started and then once a frame (Update, FixedUpdate
	/// or LateUpdate), never twice in one frame, until it ends or its subscription is disposed.
	/// </summary>
	internal sealed class FrameRunner : MonoBehaviour
	{
		sealed class Entry
		{
			public IEnumerator Routine;
			public ICancelable Cancel;
			public int Frame;
		}

		static FrameRunner instance;
		readonly List<Entry>[] queues = { new List<Entry>(), new List<Entry>(), new List<Entry>() };

		public static FrameRunner Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("UniRx FrameRunner");
					go.hideFlags = HideFlags.HideAndDontSave;
					DontDestroyOnLoad(go);
					instance = go.AddComponent<FrameRunner>();
				}
				return instance;
			}
		}

		public static void Run(IEnumerator routine, ICancelable cancel, FrameCountType frameCountType)
		{
			var entry = new Entry { Routine = routine, Cancel = cancel, Frame = Time.frameCount };
			var queue = Instance.queues[(int)frameCountType];
			if (Step(entry)) queue.Add(entry);
		}

		void Update() { StepAll(queues[(int)FrameCountType.Update]); }
		void FixedUpdate() { StepAll(queues[(int)FrameCountType.FixedUpdate]); }
		void LateUpdate() { StepAll(queues[(int)FrameCountType.EndOfFrame]); }

		static void StepAll(List<Entry> queue)
		{
			var frame = Time.frameCount;
			var count = queue.Count;
			for (var i = 0; i < count; i++)
			{
				var entry = queue[i];
				if (entry.Frame == frame) continue;
				entry.Frame = frame;
				if (!Step(entry)) queue[i] = null;
			}
			queue.RemoveAll(e => e == null);
		}

		/// <summary>Steps the routine once; false when it is over.</summary>
		static bool Step(Entry entry)
		{
			if (entry.Cancel.IsDisposed) return false;
			try
			{
				if (entry.Routine.MoveNext() && !entry.Cancel.IsDisposed) return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			entry.Cancel.Dispose();
			return false;
		}
	}
}
