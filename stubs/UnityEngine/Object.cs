// Stands in for UnityEngine.Object, the root of the engine's object model (life, copy, destroy, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed;
		internal bool dontDestroy;

		public virtual string name { get { return objName; } set { objName = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && !this; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return !la && !lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// ---- copy ----
		public static Object Instantiate(Object original) { return Copy(original, null, false, Vector3.zero, Quaternion.identity, false); }
		public static Object Instantiate(Object original, Transform parent) { return Copy(original, parent, false, Vector3.zero, Quaternion.identity, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Copy(original, parent, false, Vector3.zero, Quaternion.identity, instantiateInWorldSpace); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Copy(original, null, true, position, rotation, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Copy(original, parent, true, position, rotation, false); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object { return (T)Instantiate((Object)original, parent, worldSpace); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		static Object Copy(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot, bool worldSpace)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			if (srcGo == null)
			{
				// A non-GameObject copy is a MemberwiseClone, so its reference-type fields stay
				// shared with the original, such as a Material's value table. Unity's Instantiate
				// gives the copy its own serialized data.
				Object c = (Object)original.MemberwiseClone();
				c.id = ++nextId;
				c.destroyed = false;
				c.dontDestroy = false;
				c.name = original.name + "(Clone)";
				return c;
			}
			var map = new Dictionary<object, object>();
			GameObject go = CloneTree(srcGo, map);
			go.name = srcGo.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) Cloner.CopyFields(pair.Key, pair.Value, map);
			}
			Transform t = go.transform;
			if (parent != null) t.SetParentRaw(parent, worldSpace);
			if (placed) { t.position = pos; t.rotation = rot; }
			Engine.Register(go, true);
			Engine.Sync(go);
			return original is GameObject ? (Object)go : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			map[src] = go;
			go.CopyStateFrom(src);
			foreach (Component c in src.components)
			{
				if (c.destroyed) continue;
				Component n;
				if (c is Transform)
				{
					n = go.transform;
					if (c.GetType() != typeof(Transform) && go.transform.GetType() != c.GetType()) n = go.ReplaceTransform(c.GetType());
					((Transform)n).CopyLocal((Transform)c);
					Cloner.CopyFields(c, n, map);
				}
				else
				{
					n = go.AttachRaw(c.GetType());
				}
				if (c is Behaviour) ((Behaviour)n).enabledRaw = ((Behaviour)c).enabledRaw;
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.gameObject.destroyed) continue;
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParentRaw(go.transform, false);
			}
			return go;
		}

		// ---- destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so this call behaves like the one-argument form. In
		/// Unity the flag must be true to destroy an asset, and without it the call gives an error.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (!Alive(target)) return;
			GameObject go = target is GameObject ? (GameObject)target : target is Component ? ((Component)target).gameObject : null;
			if (go == null) { target.dontDestroy = true; return; }
			// An object of a scene (a child of the scene's root here, a root in Unity's scene) leaves the scene as a root.
			if (go.transform.parent != null && UnityEngine.SceneManagement.SceneManager.IsSceneRoot(go.transform.parent.gameObject)) go.transform.SetParent(null);
			// For a deeper child this flags its whole root, so the root and every sibling survive
			// loading. Unity applies DontDestroyOnLoad only to root objects or components on them,
			// and warns for a child.
			go.transform.root.gameObject.dontDestroy = true;
		}

		// ---- find ----
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindAll(type, false)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindAll(type, false).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T), false).ConvertAll(o => (T)o).ToArray(); }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindAll(type, true).ToArray(); }
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	// Copies the fields of components and serializable values for Instantiate.
	static class Cloner
	{
		static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (cache.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsStatic || f.IsLiteral) continue;
					if (t.Assembly == engine ? !f.IsDefined(typeof(NonSerializedAttribute), false) : IsSerialized(f)) list.Add(f);
				}
			}
			cache[type] = list;
			return list;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object)
			{
				object m;
				return map.TryGetValue(v, out m) ? m : v;
			}
			if (depth > 8 || v is Delegate) return v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				var a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
				return n;
			}
			// Dictionaries, other collections and types not marked [Serializable] go to the clone
			// by reference and stay shared with the original, as delegates do above. Unity does
			// not serialize such values, so its clone keeps the field's own initial value.
			if (t.IsValueType || !t.IsSerializable || v is IDictionary || v is ICollection) return v;
			object c;
			try { c = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); }
			catch (Exception) { return v; }
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
			{
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(c, CopyValue(f.GetValue(v), map, depth + 1));
				}
			}
			return c;
		}
	}
}
