// Stands in for UnityEngine.SceneManagement: a scene is a root GameObject carrying the MonoBehaviour of the scene's name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly int handleField;
		internal Scene(int handle) { handleField = handle; }
		public int handle { get { return handleField; } }
		public string name { get { return handleField == -1 ? "DontDestroyOnLoad" : SceneManager.NameOf(handleField); } }
		public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
		public bool isLoaded { get { return handleField == -1 || SceneManager.IsLoaded(handleField); } }
		/// <summary>
		/// Always -1 in this stub, whereas Unity gives the scene's index in the build settings and
		/// -1 only for a scene that is not listed there.
		/// </summary>
		public int buildIndex { get { return -1; } }
		public bool IsValid() { return handleField != 0; }
		public int rootCount { get { return GetRootGameObjects().Length; } }
		public GameObject[] GetRootGameObjects()
		{
			int h = handleField;
			return Engine.Roots().FindAll(g => (g.dontDestroy ? -1 : g.sceneHandle) == h).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) { return a.handleField == b.handleField; }
		public static bool operator !=(Scene a, Scene b) { return a.handleField != b.handleField; }
		public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
		public override int GetHashCode() { return handleField; }
	}

	public static class SceneManager
	{
		class Info { public int handle; public string name; public bool loaded; public GameObject root; }
		class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }
		static readonly List<Info> scenes = new List<Info>();
		static readonly List<Pending> pending = new List<Pending>();
		static int nextHandle;
		internal static int activeHandle;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		static SceneManager() { Reset(); }
		internal static void Reset()
		{
			scenes.Clear();
			pending.Clear();
			nextHandle = 1;
			scenes.Add(new Info { handle = nextHandle, name = "", loaded = true });
			activeHandle = nextHandle++;
		}
		static Info Get(int handle) { return scenes.Find(s => s.handle == handle); }
		internal static string NameOf(int handle) { Info i = Get(handle); return i == null ? null : i.name; }
		internal static bool IsLoaded(int handle) { Info i = Get(handle); return i != null && i.loaded; }
		/// <summary>The placeholder root of the active scene (a scene not in the repository), or null.</summary>
		internal static GameObject PlaceholderRoot()
		{
			Info i = Get(activeHandle);
			return i != null && i.loaded && Object.Alive(i.root) ? i.root : null;
		}

		/// <summary>Whether a name is one of the game's scenes: a member of its own `SceneTypes` enum, as Unity's build settings list them.</summary>
		internal static bool IsSceneName(string name)
		{
			Type t = Engine.FindType("SceneTypes", typeof(Enum));
			return t != null && Enum.IsDefined(t, name);
		}

		internal static bool IsSceneRoot(GameObject go) { return scenes.Exists(s => s.loaded && ReferenceEquals(s.root, go)); }

		public static int sceneCount { get { return scenes.FindAll(s => s.loaded).Count; } }
		public static Scene GetSceneAt(int index) { return new Scene(scenes.FindAll(s => s.loaded)[index].handle); }
		public static Scene GetActiveScene() { return new Scene(activeHandle); }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded || scene.handle == -1) return false;
			Scene old = GetActiveScene();
			activeHandle = scene.handle;
			if (activeSceneChanged != null && old != scene) activeSceneChanged(old, scene);
			return true;
		}
		public static Scene GetSceneByName(string name)
		{
			Info i = scenes.FindLast(s => s.loaded && s.name == name);
			return new Scene(i == null ? 0 : i.handle);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { pending.Add(new Pending { name = sceneName, mode = mode }); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		/// <summary>
		/// The load happens in one step at the start of the next frame, not spread over several
		/// frames as in Unity.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add(new Pending { name = sceneName, mode = mode, op = op });
			return op;
		}

		/// <summary>Loads the scenes asked for since the last frame (called at the start of a frame).</summary>
		internal static void ApplyPending()
		{
			while (pending.Count > 0)
			{
				Pending p = pending[0];
				pending.RemoveAt(0);
				Scene s = Load(p.name, p.mode);
				if (p.op != null) p.op.Finish();
				if (sceneLoaded != null) sceneLoaded(s, p.mode);
			}
		}

		static Scene Load(string name, LoadSceneMode mode)
		{
			// Unlike Unity, a Single load here raises no sceneUnloaded for the scenes it drops,
			// and it raises no activeSceneChanged when it makes the new scene active.
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in Engine.Roots()) if (!go.dontDestroy) Engine.DestroyNow(go);
				foreach (Info i in scenes) i.loaded = false;
				Time.levelLoadTime = Time.time;
			}
			var info = new Info { handle = nextHandle++, name = name, loaded = true };
			scenes.Add(info);
			if (mode == LoadSceneMode.Single) activeHandle = info.handle;
			var root = new GameObject(name, false);
			root.placeholder = true;
			root.sceneHandle = info.handle;
			info.root = root;
			Engine.Register(root, false);
			// The objects of a scene that is not in the repository may be written as a prefab: Assets/Scenes/<name>.prefab.
			GameObject content = Resources.PrefabFile(System.IO.Path.Combine(Application.dataPath, "Scenes/" + name + ".prefab"));
			if (content != null) foreach (Transform c in content.transform.children.ToArray()) Object.Instantiate(c.gameObject, root.transform).name = c.name;
			Type t = Engine.FindType(name, typeof(MonoBehaviour));
			// A scene file that puts the scene's MonoBehaviour on one of its objects leaves the root without one.
			if (t != null && (content == null || content.Collect(t, true, true).Count == 0)) root.AddComponent(t);
			else if (t == null) Debug.LogWarning("Scene '" + name + "' has no MonoBehaviour class of that name.");
			return new Scene(info.handle);
		}

		/// <summary>
		/// Unity takes only root GameObjects here, while this stub moves the root of whatever
		/// object it is given.
		/// </summary>
		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go == null || !scene.isLoaded) return;
			GameObject root = go.transform.root.gameObject;
			root.dontDestroy = false;
			root.sceneHandle = scene.handle;
		}

		public static bool UnloadScene(string sceneName) { return UnloadScene(GetSceneByName(sceneName)); }
		public static bool UnloadScene(Scene scene)
		{
			Info info = Get(scene.handle);
			if (info == null || !info.loaded) return false;
			foreach (GameObject go in scene.GetRootGameObjects()) Engine.DestroyNow(go);
			info.loaded = false;
			if (activeHandle == info.handle)
			{
				Info other = scenes.FindLast(s => s.loaded);
				if (other != null) activeHandle = other.handle;
			}
			if (sceneUnloaded != null) sceneUnloaded(scene);
			return true;
		}
		/// <summary>
		/// Unloads at once and returns an operation that has already finished, where Unity unloads
		/// over later frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			UnloadScene(sceneName);
			op.Finish();
			return op;
		}
	}
}
