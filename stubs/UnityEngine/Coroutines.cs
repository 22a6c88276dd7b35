// Stands in for Unity's coroutine scheduler, its yield instructions and MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int kind;
		internal int frame;
		internal float until;
		internal object wait;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	static class Coroutines
	{
		internal const int Next = 0, EndOfFrame = 1, Fixed = 2, Timed = 3, Until = 4;
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.go == null || !owner.go.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, method = method };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in running.FindAll(x => x.owner == (object)owner && which(x))) { c.done = true; }
			running.RemoveAll(x => x.done);
		}
		internal static void Clear() { running.Clear(); }

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; running.Remove(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; running.Remove(c); return; }
					continue;
				}
				object y = top.Current;
				c.frame = Time.frameCount;
				c.wait = null;
				if (y is WaitForSeconds) { c.kind = Timed; c.until = Time.time + ((WaitForSeconds)y).seconds; }
				else if (y is WaitForEndOfFrame) c.kind = EndOfFrame;
				else if (y is WaitForFixedUpdate) c.kind = Fixed;
				else if (y is CustomYieldInstruction || y is Coroutine || y is AsyncOperation) { c.kind = Until; c.wait = y; }
				else if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				else c.kind = Next;
				return;
			}
		}

		static bool Ready(Coroutine c, int phase)
		{
			switch (c.kind)
			{
				case EndOfFrame: return phase == EndOfFrame;
				case Fixed: return phase == Fixed;
				case Timed: return phase == Next && c.frame < Time.frameCount && Time.time >= c.until;
				case Until:
					if (phase != Next || c.frame >= Time.frameCount) return false;
					if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
					if (c.wait is AsyncOperation) return ((AsyncOperation)c.wait).isDone;
					try { return !((CustomYieldInstruction)c.wait).keepWaiting; }
					catch (Exception e) { Debug.LogException(e); return true; }
				default: return phase == Next && c.frame < Time.frameCount;
			}
		}

		/// <summary>Resumes at once the coroutines that wait for this operation, as the engine does when it completes.</summary>
		internal static void ResumeWaiting(AsyncOperation op)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (!c.done && c.kind == Until && c.wait == op && Object.Alive(c.owner) && c.owner.go.activeInHierarchy) Step(c);
			}
		}

		internal static void Resume(int phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || !Ready(c, phase)) continue;
				// A coroutine whose object was deactivated is dropped here only once it comes due
				// while the object is still inactive, so if the object is reactivated before then,
				// the coroutine carries on; Unity stops every coroutine of the object as soon as
				// it is deactivated.
				if (!Object.Alive(c.owner) || c.owner.go == null || !c.owner.go.activeInHierarchy) { c.done = true; running.Remove(c); continue; }
				Step(c);
			}
		}
	}

	static class Invokes
	{
		class Entry { public MonoBehaviour owner; public string method; public float due, rate; }
		static readonly List<Entry> entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float time, float rate)
		{
			entries.Add(new Entry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), rate = rate });
		}
		internal static void Cancel(MonoBehaviour owner, string method)
		{
			entries.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
		}
		internal static bool Has(MonoBehaviour owner, string method)
		{
			return entries.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
		}
		internal static void Clear() { entries.Clear(); }
		internal static void Run()
		{
			foreach (Entry e in entries.ToArray())
			{
				if (!entries.Contains(e) || e.due > Time.time) continue;
				if (!Object.Alive(e.owner)) { entries.Remove(e); continue; }
				if (!e.owner.go.activeInHierarchy) continue;
				if (e.rate > 0f) e.due += e.rate; else entries.Remove(e);
				Messages.Call(e.owner, e.method, null, true);
			}
		}
	}
}
