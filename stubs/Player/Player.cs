// Stands in for the host's part of Unity: loads the first scene, runs frames and feeds input from typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
	public static int Main(string[] args)
	{
		// MONSUM_SERVER_PORT: the game server's stand-in (API, bundles, Photon relay) on another port of this machine.
		string port = Environment.GetEnvironmentVariable("MONSUM_SERVER_PORT");
		if (!string.IsNullOrEmpty(port))
		{
			App.Define.AppDefine.ApiUrlPrefix = App.Define.AppDefine.AssetBundleUrlPrefix = "http://localhost:" + int.Parse(port);
			PhotonNetwork.PhotonServerSettings.ServerPort = int.Parse(port);
		}
		Start(args.Length > 0 ? args[0] : "TitleScene", args.Length > 1 ? args[1] : null);
		string line;
		while ((line = Console.ReadLine()) != null && !Engine.QuitRequested)
		{
			if (!Run(line, Console.Out)) break;
		}
		Engine.Quit();
		return 0;
	}

	// Loads the scene as the app starts, opened by `url` if given (the data of Android's launch intent).
	public static void Start(string scene, string url = null)
	{
		AndroidJavaObject.IntentData = url;
		System.Reflection.Assembly.Load("Assembly-CSharp");
		SceneManager.LoadScene(scene);
		Engine.RunFrame();
		Engine.Focus(true);
	}

	// Runs one command; false on `quit`.
	public static bool Run(string line, TextWriter output)
	{
		var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0])
		{
			case "frames": Engine.RunFrames(int.Parse(words[1])); break;
			case "tap": Tap(line.Trim().Substring(4).Trim()); break;
			case "type": Type(line.Trim().Substring(5).Trim()); break;
			case "pause": Engine.Pause(true); break;
			case "resume": if (words.Length > 1) AndroidJavaObject.IntentData = words[1]; Engine.Pause(false); break;
			case "drag": Drag(new Vector2(float.Parse(words[1]), float.Parse(words[2])), new Vector2(float.Parse(words[3]), float.Parse(words[4])), words.Length > 5 ? string.Join(" ", words, 5, words.Length - 5) : null); break;
			case "screen": output.Write(Screen()); break;
			case "call": Call(words[1], words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : null); break;
			case "quit": return false;
			default: output.WriteLine("unknown command: " + words[0]); break;
		}
		return true;
	}

	public static void Tap(string path)
	{
		var go = Find(path);
		if (go == null || !go.activeInHierarchy || Array.Exists(go.GetComponents<Collider>(), c => !c.enabled)
			|| Array.Exists(go.GetComponents<UIButton>(), b => !b.isEnabled))
		{
			Debug.Log("tap: nothing to tap at " + path);
			return;
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	// The text typed into the UIInput at `path`, as NGUI's input takes a device keyboard's text: its value changes and
	// its onChange fires.
	public static void Type(string path, string text)
	{
		var go = Find(path);
		var input = go == null || !go.activeInHierarchy ? null : go.GetComponent<UIInput>();
		if (input == null) Debug.Log("type: no input at " + path);
		else input.value = text;
	}

	// `type <path> <text>`: the text is the last word, or all between double quotes (spaces, or nothing: "").
	static void Type(string pathAndText)
	{
		bool quoted = pathAndText.EndsWith("\"") && pathAndText.IndexOf('"') < pathAndText.Length - 1;
		int cut = quoted ? pathAndText.IndexOf('"') : pathAndText.LastIndexOf(' ');
		if (cut < 0) Type(pathAndText, "");
		else Type(pathAndText.Substring(0, cut).Trim(), pathAndText.Substring(cut + 1, pathAndText.Length - cut - (quoted ? 2 : 1)));
	}

	// The object at `path` as `screen` names it: `Name#n` is the n-th active child of that name (the first is plain
	// `Name`, which `Name#1` also names). As GameObject.Find takes a path, the root is any of that name that holds the
	// rest, and only then may a placeholder make a missing plain child.
	public static GameObject Find(string path)
	{
		if (path.IndexOf('#') < 0) return GameObject.Find(path);
		var parts = path.Trim('/').Split('/');
		for (int pass = 0; pass < 2; pass++)
		{
			foreach (var root in Shown(null).FindAll(x => x.name == parts[0]))
			{
				var t = root;
				for (int i = 1; i < parts.Length && t != null; i++)
				{
					int hash = parts[i].LastIndexOf('#'), n;
					if (hash < 0 || !int.TryParse(parts[i].Substring(hash + 1), out n)) { hash = parts[i].Length; n = 1; }
					var name = parts[i].Substring(0, hash);
					var same = Shown(t).FindAll(x => x.name == name);
					t = n >= 1 && n <= same.Count ? same[n - 1] : n == 1 && pass == 1 ? t.Find(name) : null;
				}
				if (t != null) return t.gameObject;
			}
		}
		return null;
	}

	// The active children of `parent`, or the roots.
	static List<Transform> Shown(Transform parent)
	{
		var list = new List<Transform>();
		if (parent == null) list.AddRange(Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.parent == null));
		else for (int i = 0; i < parent.childCount; i++) if (parent.GetChild(i).gameObject.activeSelf) list.Add(parent.GetChild(i));
		return list;
	}

	// The name as `screen` writes it: the n-th of same-named children (after the first) as `Name#n`.
	static string Numbered(Transform t, List<Transform> siblings)
	{
		int n = siblings.FindAll(x => x.name == t.name).IndexOf(t) + 1;
		return n > 1 ? t.name + "#" + n : t.name;
	}

	// Calls a method as the editor does: a static one (a menu item, -executeMethod), else on the scene's object of that
	// MonoBehaviour type (an inspector button's UnityEvent, with its one argument), else on a new object of that class.
	public static void Call(string typeAndMethod, string argument = null)
	{
		int dot = typeAndMethod.LastIndexOf('.');
		string typeName = typeAndMethod.Substring(0, dot), methodName = typeAndMethod.Substring(dot + 1);
		Type type = null;
		foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try { types = assembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
			foreach (var t in types) if (t != null && (t.FullName == typeName || t.Name == typeName)) type = type ?? t;
		}
		var flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
		var method = type == null ? null : Array.Find(type.GetMethods(flags), m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1));
		if (method == null)
		{
			Debug.Log("call: no method " + typeAndMethod + (argument == null ? "()" : "(" + argument + ")"));
			return;
		}
		object target = null;
		if (!method.IsStatic) target = typeof(Component).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectOfType(type) : Activator.CreateInstance(type);
		if (!method.IsStatic && target == null)
		{
			Debug.Log("call: no " + typeName + " in the scene");
			return;
		}
		object[] args = null;
		if (argument != null)
		{
			var parameter = method.GetParameters()[0].ParameterType;
			args = new[] { parameter.IsEnum ? Enum.Parse(parameter, argument) : Convert.ChangeType(argument, parameter, System.Globalization.CultureInfo.InvariantCulture) };
		}
		// An exception in the called method is logged, as the editor logs it, and the player goes on.
		try { method.Invoke(target, args); }
		catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
		Engine.RunFrame();
	}

	// A finger goes down at `from`, moves over ten frames and lifts at `to`; the object at `path`, if given, gets
	// NGUI's press, drag start, drag, drag end and release messages as the finger goes.
	public static void Drag(Vector2 from, Vector2 to, string path = null)
	{
		const int steps = 10;
		var go = path == null ? null : Find(path);
		if (path != null && (go == null || !go.activeInHierarchy)) Debug.Log("drag: nothing to drag at " + path);
		for (int i = 0; i <= steps + 1; i++)
		{
			var position = Vector2.Lerp(from, to, Mathf.Clamp01(i / (float)steps));
			var phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
			var delta = i == 0 || i > steps ? Vector2.zero : (to - from) / steps;
			Input.SetTouches(new Touch { fingerId = 0, position = position, phase = phase, deltaPosition = delta });
			Input.mousePosition = position;
			Input.SetMouseButton(0, phase != TouchPhase.Ended);
			if (go != null && go.activeInHierarchy)
			{
				if (i == 0) go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				if (i == 1) go.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
				if (phase == TouchPhase.Moved) go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
				if (phase == TouchPhase.Ended)
				{
					go.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
					go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				}
			}
			Engine.RunFrame();
		}
		Input.SetTouches();
		Input.SetMouseButton(0, false);
	}

	// The active objects under each root, by path (the n-th of same-named children as `Name#n`), with label texts, sprite names and button states,
	// uGUI texts and dropdowns' chosen options, the states that animators play by name and the cameras' poses.
	public static string Screen()
	{
		var text = new StringBuilder();
		foreach (var root in Shown(null)) Write(root, root.name, text);
		return text.ToString();
	}

	static void Write(Transform t, string path, StringBuilder text)
	{
		if (!t.gameObject.activeInHierarchy) return;
		text.Append(path);
		foreach (var c in t.gameObject.GetComponents<Component>())
		{
			if (c is UILabel) text.Append(" [label \"").Append(((UILabel)c).text).Append("\"]");
			else if (c is UISprite) text.Append(" [sprite ").Append(((UISprite)c).spriteName).Append("]");
			else if (c is UIButton) text.Append(((UIButton)c).isEnabled ? " [button]" : " [button disabled]");
			else if (c is UnityEngine.UI.Text) text.Append(" [text \"").Append(((UnityEngine.UI.Text)c).text).Append("\"]");
			else if (c is UnityEngine.UI.Dropdown d && d.options.Count > 0) text.Append(" [dropdown \"").Append(d.options[d.value].text).Append("\"]");
			else if (c is Animator a && a.playingName != null) text.Append(" [animator \"").Append(a.playingName).Append("\"]");
			else if (c is Camera) text.Append(" [camera ").Append(c.transform.position).Append(" ").Append(c.transform.eulerAngles).Append("]");
		}
		text.AppendLine();
		var children = Shown(t);
		foreach (var child in children) Write(child, path + "/" + Numbered(child, children), text);
	}
}
