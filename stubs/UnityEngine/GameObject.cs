// Stands in for UnityEngine.GameObject: components, activity, tags, finding and messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[ThreadStatic] internal static GameObject constructing;
		internal readonly List<Component> components = new List<Component>();
		internal bool activeField = true;
		internal bool placeholder;
		internal bool asset;
		internal int sceneHandle;
		Transform trans;
		int layerField;
		string tagField = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool register)
		{
			this.name = name;
			trans = (Transform)AttachRaw(typeof(Transform));
			sceneHandle = SceneManager.activeHandle;
			if (register) Engine.Register(this, false);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return trans; } }
		public int layer { get { return layerField; } set { layerField = value; } }
		public string tag { get { return tagField; } set { tagField = value ?? "Untagged"; } }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return activeField; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = trans; t != null; t = t.parentField) if (!t.gameObject.activeField) return false;
				return true;
			}
		}
		public Scene scene { get { return new Scene(transform.root.gameObject.dontDestroy ? -1 : transform.root.gameObject.sceneHandle); } }
		// Made by the placeholder rules (a placeholder, its made children, their copies); what code makes and puts
		// under a placeholder keeps Unity's rules.
		internal bool InPlaceholder { get { return placeholder; } }
		internal bool IsAsset { get { return trans.root.gameObject.asset; } }

		public void SetActive(bool value)
		{
			if (activeField == value) return;
			activeField = value;
			Engine.Sync(this);
		}
		public void SetActiveRecursively(bool value)
		{
			foreach (Transform t in transform) t.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}
		public bool CompareTag(string tag) { return tagField == tag; }

		internal void CopyStateFrom(GameObject src)
		{
			activeField = src.activeField;
			layerField = src.layerField;
			tagField = src.tagField;
			placeholder = src.InPlaceholder;
			isStatic = src.isStatic;
		}

		// ---- components ----
		internal Component AttachRaw(Type type)
		{
			GameObject prev = constructing;
			constructing = this;
			try
			{
				var c = (Component)Activator.CreateInstance(type, true);
				c.go = this;
				components.Add(c);
				return c;
			}
			catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
			finally { constructing = prev; }
		}

		internal Transform ReplaceTransform(Type type)
		{
			Transform old = trans;
			var n = (Transform)AttachRaw(type);
			components.Remove(n);
			components[components.IndexOf(old)] = n;
			n.CopyLocal(old);
			n.TakeOver(old);
			old.destroyed = true;
			trans = n;
			return n;
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return type == trans.GetType() ? null : ReplaceTransform(type);
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && Own(type) != null) return null;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
				{
					if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
				}
			}
			Component c = AttachRaw(type);
			if (InPlaceholder) Placeholders.Fill(c);
			if (c is MonoBehaviour) Engine.Sync((MonoBehaviour)c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className, typeof(Component));
			return t == null ? null : AddComponent(t);
		}

		internal Component Own(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		internal static bool CanMake(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters && !typeof(Transform).IsAssignableFrom(type);
		}

		public Component GetComponent(Type type)
		{
			Component c = Own(type);
			// On a placeholder that is not destroyed, a missing component of a type CanMake
			// accepts is added and returned here, where Unity's GetComponent only ever returns
			// null for a component the object lacks.
			if (c == null && !destroyed && InPlaceholder && CanMake(type = Concrete(type))) c = AddComponent(type);
			return c;
		}

		// On a placeholder an abstract component type stands for the class the missing prefab carries:
		// the one named as the object, else the only concrete one.
		Type Concrete(Type type)
		{
			if (!type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return type;
			return Engine.FindType(name.Replace("(Clone)", "").Trim(), type) ?? Engine.OnlyConcrete(type) ?? type;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			Type t = Engine.FindType(type, typeof(Component));
			return t == null ? null : GetComponent(t);
		}

		public Component[] GetComponents(Type type) { return Collect(type, false, false).ToArray(); }
		public T[] GetComponents<T>() { return Collect(typeof(T), false, false).ConvertAll(c => (T)(object)c).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		internal List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			var list = new List<Component>();
			CollectInto(list, type, children, includeInactive);
			return list;
		}
		void CollectInto(List<Component> list, Type type, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			if (!children) return;
			foreach (Transform t in trans.children.ToArray()) t.gameObject.CollectInto(list, type, true, includeInactive);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> l = Collect(type, true, includeInactive);
			if (l.Count > 0) return l[0];
			if (!InPlaceholder || destroyed) return null;
			// A placeholder holds what is asked of it: one that is there, if inactive, else one made on it.
			if (!includeInactive && (l = Collect(type, true, true)).Count > 0) return l[0];
			// Like GetComponent, a placeholder makes and adds the component here, where Unity's
			// GetComponentInChildren returns null when no object under it carries one.
			if (CanMake(type = Concrete(type))) return AddComponent(type);
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return Collect(type, true, false).ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect(type, true, includeInactive).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), true, includeInactive).ConvertAll(c => (T)(object)c).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = trans; t != null; t = t.parentField)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.Own(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			for (Transform t = trans; t != null; t = t.parentField)
			{
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.Collect(type, false, true));
			}
			return list.ToArray();
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInParent(typeof(T), includeInactive), c => (T)(object)c); }

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = Messages.Send(this, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool got = Broadcast(methodName, parameter);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool got = Messages.Send(this, methodName, parameter);
			foreach (Transform t in trans.children.ToArray()) got |= t.gameObject.Broadcast(methodName, parameter);
			return got;
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			for (Transform t = trans; t != null; t = t.parentField) got |= Messages.Send(t.gameObject, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// ---- finding ----
		// In a scene that is not in the repository (a placeholder scene) the scene's own objects, found by name, are made
		// on demand under the scene's root, as the placeholder rules make a placeholder's children.
		public static GameObject Find(string name)
		{
			GameObject go = FindReal(name);
			GameObject root = go == null ? SceneManager.PlaceholderRoot() : null;
			if (root == null || string.IsNullOrEmpty(name) || name.IndexOf('/') >= 0 || !root.activeInHierarchy || name == root.name || SceneManager.IsSceneName(name)) return go;
			Transform t = root.transform.Find(name);
			return t == null || !t.gameObject.activeInHierarchy ? null : t.gameObject;
		}
		static GameObject FindReal(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.Objects()) if (go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			string path = name.TrimStart('/');
			int cut = path.IndexOf('/');
			string first = cut < 0 ? path : path.Substring(0, cut);
			// An active object that exists at the path under any root of that name wins over a placeholder child made under the first.
			foreach (GameObject go in Engine.Objects())
			{
				if (go.transform.parentField != null || go.name != first || !go.activeInHierarchy || cut < 0) continue;
				Transform t = go.transform;
				foreach (string part in path.Substring(cut + 1).Split('/'))
				{
					if (t != null && part.Length > 0) t = t.children.Find(c => c.go.name == part && !c.go.destroyed && c.go.activeSelf);
				}
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			foreach (GameObject go in Engine.Objects())
			{
				if (go.transform.parentField != null || go.name != first || !go.activeInHierarchy) continue;
				if (cut < 0) return go;
				Transform t = go.transform.Find(path.Substring(cut + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag no active object carries gives null here, or, in a placeholder scene, a made child
		/// bearing that tag; the tag is never checked against defined tags, where Unity throws a
		/// UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.Objects()) if (go.tagField == tag && go.activeInHierarchy) return go;
			GameObject root = SceneManager.PlaceholderRoot();
			if (root == null || string.IsNullOrEmpty(tag) || tag == "Untagged") return null;
			GameObject made = Placeholders.Child(root, tag);
			made.tag = tag;
			return made;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.Objects().FindAll(go => go.tagField == tag && go.activeInHierarchy).ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
