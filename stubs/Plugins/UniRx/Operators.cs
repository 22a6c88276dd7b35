// Stands in for UniRx's operators on IObservable<T> (filtering, timing on frame time, repeating, life time of components).
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx.InternalUtil;
using UniRx.Triggers;

namespace UniRx
{
	public static partial class Observable
	{
		/// <summary>Subscribes to source with onNext; errors and completion pass through.</summary>
		static IObservable<TR> Relay<T, TR>(IObservable<T> source, Func<IObserver<TR>, Action<T>> onNext)
		{
			return Create<TR>(o => source.Subscribe(Observer.Create(onNext(o), o.OnError, o.OnCompleted)));
		}

		/// <summary>Calls f; what it throws goes to onError.</summary>
		static bool Try<T, TR>(Action<Exception> onError, Func<T, TR> f, T value, out TR result)
		{
			try { result = f(value); return true; }
			catch (Exception e) { result = default(TR); onError(e); return false; }
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Relay<T, T>(source, o => x => { bool pass; if (Try(o.OnError, predicate, x, out pass) && pass) o.OnNext(x); });
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return Relay<T, TR>(source, o => x => { TR r; if (Try(o.OnError, selector, x, out r)) o.OnNext(r); });
		}

		public static IObservable<T> First<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(Observer.Create<T>(
				x => { o.OnNext(x); o.OnCompleted(); }, o.OnError,
				() => o.OnError(new InvalidOperationException("sequence is empty")))));
		}

		public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(Observer.Create<T>(
				x => { o.OnNext(x); o.OnCompleted(); }, o.OnError,
				() => { o.OnNext(default(T)); o.OnCompleted(); })));
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			// A negative count completes at once here, as zero does, while UniRx's Take throws
			// ArgumentOutOfRangeException for it.
			if (count <= 0) return Create<T>(o => { o.OnCompleted(); return Disposable.Empty; });
			return Create<T>(o =>
			{
				var left = count;
				return source.Subscribe(Observer.Create<T>(x => { o.OnNext(x); if (--left == 0) o.OnCompleted(); }, o.OnError, o.OnCompleted));
			});
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
		{
			return Create<T>(o =>
			{
				var left = count;
				// With a negative count every value passes here, while UniRx's Skip throws
				// ArgumentOutOfRangeException for it.
				return source.Subscribe(Observer.Create<T>(x => { if (left > 0) left--; else o.OnNext(x); }, o.OnError, o.OnCompleted));
			});
		}

		public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(o =>
			{
				var skipping = true;
				return source.Subscribe(Observer.Create<T>(x =>
				{
					if (skipping && !Try(o.OnError, predicate, x, out skipping)) return;
					if (!skipping) o.OnNext(x);
				}, o.OnError, o.OnCompleted));
			});
		}

		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Relay<T, T>(source, o => x => { bool pass; if (!Try(o.OnError, predicate, x, out pass)) return; if (pass) o.OnNext(x); else o.OnCompleted(); });
		}

		/// <summary>Passes values only after other has sent one.</summary>
		public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return Create<T>(o =>
			{
				var open = false;
				IDisposable gate = null;
				gate = other.Subscribe(Observer.Create<TOther>(_ => { open = true; if (gate != null) gate.Dispose(); }, o.OnError, null));
				if (open) gate.Dispose();
				var main = source.Subscribe(Observer.Create<T>(x => { if (open) o.OnNext(x); }, o.OnError, o.OnCompleted));
				return Disposable.Create(() => { gate.Dispose(); main.Dispose(); });
			});
		}

		/// <summary>Completes when other sends a value.</summary>
		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return Create<T>(o =>
			{
				var stop = other.Subscribe(Observer.Create<TOther>(_ => o.OnCompleted(), o.OnError, null));
				var main = source.Subscribe(o);
				return Disposable.Create(() => { stop.Dispose(); main.Dispose(); });
			});
		}

		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
		{
			return source.TakeUntil(target.OnDisableAsObservable());
		}

		public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target)
		{
			return source.TakeUntil(target.OnDisableAsObservable());
		}

		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
		{
			return source.TakeUntil(target.OnDestroyAsObservable());
		}

		public static IObservable<IList<T>> ToList<T>(this IObservable<T> source)
		{
			return Create<IList<T>>(o =>
			{
				var list = new List<T>();
				return source.Subscribe(Observer.Create<T>(list.Add, o.OnError, () => { o.OnNext(list); o.OnCompleted(); }));
			});
		}

		public static IObservable<T[]> ToArray<T>(this IObservable<T> source)
		{
			return source.ToList().Select(list => ((List<T>)list).ToArray());
		}

		// repeating

		public static IObservable<T> Repeat<T>(this IObservable<T> source)
		{
			return Concat(Forever(source));
		}

		static IEnumerable<IObservable<T>> Forever<T>(IObservable<T> source)
		{
			while (true) yield return source;
		}

		public static IObservable<T> RepeatUntilDisable<T>(this IObservable<T> source, GameObject target)
		{
			return RepeatUntil(source, target.OnDisableAsObservable(), target);
		}

		public static IObservable<T> RepeatUntilDisable<T>(this IObservable<T> source, Component target)
		{
			return RepeatUntil(source, target.OnDisableAsObservable(), target.gameObject);
		}

		public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
		{
			return RepeatUntil(source, target.OnDestroyAsObservable(), target.gameObject);
		}

		/// <summary>
		/// Subscribes again each time source completes, until trigger fires or the object is gone; a second
		/// subscription within one frame waits for the next frame, so a source that ends at once cannot spin.
		/// </summary>
		static IObservable<T> RepeatUntil<T>(IObservable<T> source, IObservable<Unit> trigger, GameObject target)
		{
			return Create<T>(o =>
			{
				var stopped = false;
				var lastFrame = -1;
				var slot = new Slot();
				var stopper = trigger.Subscribe(Observer.Create<Unit>(_ => stopped = true, o.OnError, null));
				Action subscribe = null;
				Action next = () =>
				{
					if (stopped || target == null) { o.OnCompleted(); return; }
					if (lastFrame == Time.frameCount)
					{
						slot.Run(() => TimerFrame(1).Subscribe(_ => subscribe()));
						return;
					}
					subscribe();
				};
				subscribe = () =>
				{
					lastFrame = Time.frameCount;
					slot.Run(() => source.Subscribe(Observer.Create<T>(o.OnNext, o.OnError, next)));
				};
				subscribe();
				return Disposable.Create(() => { stopper.Dispose(); slot.Dispose(); });
			});
		}

		/// <summary>On an error of type TException, calls onError and subscribes again after delay, trying retryCount times in all.</summary>
		public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError, int retryCount, TimeSpan delay)
			where TException : Exception
		{
			return Create<T>(o =>
			{
				var attempts = 0;
				var slot = new Slot();
				Action subscribe = null;
				subscribe = () => slot.Run(() => source.Subscribe(Observer.Create<T>(o.OnNext, e =>
				{
					var error = e as TException;
					if (error == null) { o.OnError(e); return; }
					onError(error);
					if (++attempts < retryCount) slot.Run(() => Timer(delay).Subscribe(_ => subscribe()));
					else o.OnError(e);
				}, o.OnCompleted)));
				subscribe();
				return slot;
			});
		}

		// frame time

		/// <summary>Sends each value and the completion dueTime later (errors at once).</summary>
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				var due = Seconds(dueTime);
				var queue = new Queue<KeyValuePair<float, T>>();
				var end = float.MaxValue;
				var main = source.Subscribe(Observer.Create<T>(
					x => queue.Enqueue(new KeyValuePair<float, T>(Time.time + due, x)), o.OnError, () => end = Time.time + due));
				var ticks = EveryFrame(() =>
				{
					while (queue.Count > 0 && Reached(queue.Peek().Key)) o.OnNext(queue.Dequeue().Value);
					if (queue.Count > 0 || !Reached(end)) return true;
					o.OnCompleted();
					return false;
				});
				return Disposable.Create(() => { main.Dispose(); ticks.Dispose(); });
			});
		}

		/// <summary>Sends each value and the completion frameCount frames later.</summary>
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Create<T>(o =>
			{
				var pending = new List<IDisposable>();
				Action<Action> later = send => pending.Add(TimerFrame(frameCount, frameCountType).Subscribe(_ => send()));
				var main = source.Subscribe(Observer.Create<T>(x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted)));
				return Disposable.Create(() => { main.Dispose(); pending.ForEach(p => p.Dispose()); });
			});
		}

		/// <summary>Fails with TimeoutException when no value comes within dueTime of the subscription or the last value.</summary>
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				var due = Seconds(dueTime);
				var deadline = Time.time + due;
				var main = source.Subscribe(Observer.Create<T>(x => { deadline = Time.time + due; o.OnNext(x); }, o.OnError, o.OnCompleted));
				var ticks = EveryFrame(() =>
				{
					if (!Reached(deadline)) return true;
					o.OnError(new TimeoutException());
					return false;
				});
				return Disposable.Create(() => { main.Dispose(); ticks.Dispose(); });
			});
		}

		/// <summary>Passes a value, then drops the values that come within dueTime of it.</summary>
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				var openAt = float.MinValue;
				return source.Subscribe(Observer.Create<T>(x =>
				{
					if (!Reached(openAt)) return;
					openAt = Time.time + Seconds(dueTime);
					o.OnNext(x);
				}, o.OnError, o.OnCompleted));
			});
		}

		/// <summary>Passes a value, then drops the values of the next frameCount frames.</summary>
		public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount)
		{
			return Create<T>(o =>
			{
				var last = int.MinValue;
				return source.Subscribe(Observer.Create<T>(x =>
				{
					if (last != int.MinValue && Time.frameCount <= last + frameCount) return;
					last = Time.frameCount;
					o.OnNext(x);
				}, o.OnError, o.OnCompleted));
			});
		}
	}

	public static class ObserveExtensions
	{
		/// <summary>Sends the property's value now and then each frame in which it changed; completes when the source is destroyed.</summary>
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source,
			Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update) where TSource : class
		{
			return Observable.FromFrames<TProperty>(o => EveryValueChanged(source, propertySelector, o), frameCountType);
		}

		static System.Collections.IEnumerator EveryValueChanged<TSource, TProperty>(TSource source, Func<TSource, TProperty> selector, IObserver<TProperty> observer)
			where TSource : class
		{
			var unityObject = source as UnityEngine.Object;
			var comparer = EqualityComparer<TProperty>.Default;
			var last = selector(source);
			observer.OnNext(last);
			while (true)
			{
				yield return null;
				if (ReferenceEquals(unityObject, null) ? source == null : !unityObject) { observer.OnCompleted(); yield break; }
				var value = selector(source);
				if (comparer.Equals(value, last)) continue;
				last = value;
				observer.OnNext(value);
			}
		}
	}
}
