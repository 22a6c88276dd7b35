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
		Start(args.Length > 0 ? args[0] : "TitleScene");
		string line;
		while ((line = Console.ReadLine()) != null && !Engine.QuitRequested)
		{
			if (!Run(line, Console.Out)) break;
		}
		Engine.Quit();
		return 0;
	}

	public static void Start(string scene)
	{
		System.Reflection.Assembly.Load("Assembly-CSharp");
		SceneManager.LoadScene(scene);
		Engine.RunFrame();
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
		var go = GameObject.Find(path);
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
		method.Invoke(target, args);
		Engine.RunFrame();
	}

	// A finger goes down at `from`, moves over ten frames and lifts at `to`; the object at `path`, if given, gets
	// NGUI's press, drag start, drag, drag end and release messages as the finger goes.
	public static void Drag(Vector2 from, Vector2 to, string path = null)
	{
		const int steps = 10;
		var go = path == null ? null : GameObject.Find(path);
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

	// The active objects under each root, by path, with label texts, sprite names and button states.
	public static string Screen()
	{
		var text = new StringBuilder();
		var roots = new List<Transform>();
		foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t.parent == null) roots.Add(t);
		}
		foreach (var root in roots) Write(root, root.name, text);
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
		}
		text.AppendLine();
		for (int i = 0; i < t.childCount; i++)
		{
			var child = t.GetChild(i);
			Write(child, path + "/" + child.name, text);
		}
	}
}
