// Stands in for the Unity player loop: the live objects, the life cycle messages, the frame and the destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<GameObject, bool> registered = new Dictionary<GameObject, bool>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		// ---- registry ----
		internal static void Register(GameObject go, bool recursive)
		{
			if (go.IsAsset || registered.ContainsKey(go)) return;
			registered[go] = true;
			objects.Add(go);
			if (recursive) foreach (Transform t in go.transform.children) Register(t.gameObject, true);
		}
		internal static bool IsRegistered(GameObject go) { return registered.ContainsKey(go); }
		internal static List<GameObject> Objects() { return objects.FindAll(g => !g.destroyed); }
		internal static List<GameObject> Roots() { return objects.FindAll(g => !g.destroyed && g.transform.parentField == null); }
		internal static int RootIndex(GameObject go) { return Roots().FindAll(g => g.sceneHandle == go.sceneHandle).IndexOf(go); }
		internal static List<Object> FindAll(Type type, bool includeInactive)
		{
			var list = new List<Object>();
			foreach (GameObject go in Objects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components) if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabledRaw)) list.Add(c);
			}
			return list;
		}
		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in Objects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
			}
			return list;
		}

		internal static Type OnlyConcrete(Type baseType)
		{
			Type found = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
				{
					if (t == null || t.IsAbstract || !baseType.IsAssignableFrom(t)) continue;
					if (found != null) return null;
					found = t;
				}
			}
			return found;
		}

		internal static Type FindType(string name, Type baseType)
		{
			Type found;
			string key = baseType.Name + ":" + name;
			if (types.TryGetValue(key, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts;
				try { ts = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { ts = e.Types; }
				foreach (Type t in ts)
				{
					if (t != null && (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t) && !t.IsAbstract) { found = t; break; }
				}
				if (found != null) break;
			}
			types[key] = found;
			return found;
		}

		// ---- life cycle ----
		static bool Live(GameObject go) { return go != null && !go.destroyed && go.activeInHierarchy && registered.ContainsKey(go); }

		internal static void Sync(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Sync((MonoBehaviour)c);
			foreach (Transform t in go.transform.children.ToArray()) Sync(t.gameObject);
		}

		internal static void Sync(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			GameObject go = mb.go;
			if (Live(go) && !mb.awoken)
			{
				mb.awoken = true;
				Messages.Run(mb, "Awake");
			}
			if (Live(go) && mb.enabledRaw && !mb.destroyed)
			{
				if (!mb.onEnabled) { mb.onEnabled = true; Messages.Run(mb, "OnEnable"); }
			}
			else if (mb.onEnabled)
			{
				mb.onEnabled = false;
				Messages.Run(mb, "OnDisable");
			}
			if (!go.activeInHierarchy) Coroutines.Stop(mb, c => true);
		}

		static void EnsureStarted(MonoBehaviour mb)
		{
			if (mb.started) return;
			mb.started = true;
			Messages.Run(mb, "Start");
		}

		static void Phase(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.destroyed || !mb.enabledRaw || !mb.onEnabled || !Live(mb.go)) continue;
				EnsureStarted(mb);
				if (message != null && !mb.destroyed && mb.enabledRaw && Live(mb.go)) Messages.Run(mb, message);
			}
		}

		/// <summary>Runs one frame: time, scene loads, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
		public static void RunFrame()
		{
			Time.Advance();
			SceneManager.ApplyPending();
			Phase(null);
			// FixedUpdate and the physics step run exactly once per frame here, while Unity runs
			// them zero or more times per frame to keep a fixed time step.
			Phase("FixedUpdate");
			Physics.Step();
			Coroutines.Resume(Coroutines.Fixed);
			Phase("Update");
			foreach (Animator a in FindAll(typeof(Animator), false)) a.Step();
			Invokes.Run();
			Coroutines.Resume(Coroutines.Next);
			Phase("LateUpdate");
			Event.current = Input.MouseEvent();
			// OnGUI is called once per frame with the mouse event, while Unity calls it several
			// times per frame, once for each GUI event.
			Phase("OnGUI");
			Coroutines.Resume(Coroutines.EndOfFrame);
			// Destroys with no delay take effect only here, after OnGUI and the end-of-frame
			// coroutines, while Unity carries them out after the Update loop and before rendering.
			ProcessDestroys();
			Input.EndFrame();
		}
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		/// <summary>The app to the background (true) or back: OnApplicationPause, then OnApplicationFocus, to every live behaviour.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours()) Messages.Send(mb, "OnApplicationPause", paused);
			Focus(!paused);
		}
		/// <summary>Sends OnApplicationFocus to every live behaviour.</summary>
		public static void Focus(bool focused)
		{
			foreach (MonoBehaviour mb in Behaviours()) Messages.Send(mb, "OnApplicationFocus", focused);
		}
		/// <summary>Sends OnApplicationQuit to every live behaviour and saves PlayerPrefs.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours()) Messages.Run(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Destroys every object and resets time, input, scenes, resources and settings (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in Roots()) DestroyNow(go);
			objects.Clear();
			registered.Clear();
			destroyQueue.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			Time.Reset();
			Input.Reset();
			// Each reset seeds Random with 0, so every run repeats the same sequence, unlike
			// Unity, which seeds differently at start.
			UnityEngine.Random.InitState(0);
			Resources.Clear();
			SceneManager.Reset();
			PlayerPrefs.Reload();
			Application.Reset();
			Debug.Reset();
			QuitRequested = false;
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, t <= 0f ? float.MinValue : Time.time + t));
		}
		static void ProcessDestroys()
		{
			var due = destroyQueue.FindAll(p => p.Value <= Time.time);
			destroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			if (obj is GameObject)
			{
				var go = (GameObject)obj;
				Transform p = go.transform.parentField;
				Bury(go);
				if (p != null) p.children.RemoveAll(x => ReferenceEquals(x, go.transform));
				go.transform.parentField = null;
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			}
			else if (obj is Component)
			{
				var c = (Component)obj;
				BuryComponent(c);
				c.go.components.RemoveAll(x => ReferenceEquals(x, c));
			}
			else obj.destroyed = true;
		}

		static void Bury(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) BuryComponent(c);
			foreach (Transform t in go.transform.children.ToArray()) Bury(t.gameObject);
			go.destroyed = true;
			go.transform.destroyed = true;
			if (registered.Remove(go)) objects.RemoveAll(x => ReferenceEquals(x, go));
		}

		static void BuryComponent(Component c)
		{
			if (c.destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.onEnabled) { mb.onEnabled = false; Messages.Run(mb, "OnDisable"); }
				Coroutines.Stop(mb, x => true);
				Invokes.Cancel(mb, null);
				if (mb.awoken) Messages.Run(mb, "OnDestroy");
			}
			c.destroyed = true;
		}
	}

	// Finds and calls message methods (any visibility) by name, cached per type.
	static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters && (m == null || mi.GetParameters().Length == 0)) m = mi;
				}
			}
			byName[name] = m;
			return m;
		}

		/// <summary>Calls the method if the object has it; logs what it throws. Returns the method's result.</summary>
		internal static object Call(Component target, string name, object arg, bool startCoroutine)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return null;
			object r = null;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				r = m.Invoke(target, args);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			if (startCoroutine && r is IEnumerator && target is MonoBehaviour) Coroutines.Start((MonoBehaviour)target, (IEnumerator)r, null);
			return r;
		}
		internal static void Run(MonoBehaviour mb, string name) { Call(mb, name, null, true); }
		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			if (Find(mb.GetType(), name) == null) return false;
			Call(mb, name, arg, true);
			return true;
		}
		internal static bool Send(GameObject go, string name, object arg)
		{
			bool got = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed) got |= Send((MonoBehaviour)c, name, arg);
			}
			return got;
		}
	}
}
