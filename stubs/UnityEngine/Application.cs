// Stands in for UnityEngine.Application: paths, platform and settings of the running player.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>The URLs that OpenURL was asked to open, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static string dataPath { get { return Path.GetFullPath("Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		/// <summary>
		/// The folder comes from the MONSUM_PERSISTENT environment variable, or else a hidden
		/// folder under the home folder, and it is created when read. Unity picks a location that
		/// depends on the platform.
		/// </summary>
		public static string persistentDataPath { get { return Dir(Path.Combine(Root, "persistent")); } }
		public static string temporaryCachePath { get { return Dir(Path.Combine(Root, "cache")); } }
		internal static string Root
		{
			get
			{
				string d = Environment.GetEnvironmentVariable("MONSUM_PERSISTENT");
				if (string.IsNullOrEmpty(d)) d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".monsum");
				return Dir(d);
			}
		}
		static string Dir(string d) { if (!Directory.Exists(d)) Directory.CreateDirectory(d); return d; }

		/// <summary>
		/// The platform is fixed at LinuxPlayer, and isPlaying, isEditor and isMobilePlatform are
		/// fixed too. Unity reports the platform and mode that are actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isFocused { get { return true; } }
		public static string version { get; set; }
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static string identifier { get { return "com.galtelix.monsum"; } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get { return "Monsum"; } }
		public static string companyName { get { return "galtelix"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
		public static NetworkReachability internetReachability { get; set; }
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		static Application() { Reset(); }
		internal static void Reset()
		{
			version = "1.0.0";
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			backgroundLoadingPriority = ThreadPriority.BelowNormal;
			OpenedUrls.Clear();
		}

		// Another app opens the URL (a browser, LINE): one line on the player's output, as a phone service's call.
		public static void OpenURL(string url) { OpenedUrls.Add(url); lock (Console.Out) Console.Out.WriteLine("OpenURL: " + url); }
		/// <summary>
		/// Here Quit only sets Engine.QuitRequested and ignores the exit code. A Unity player shuts
		/// down and hands the code to the process.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; }
		public static void Quit(int exitCode) { Quit(); }
		internal static void RaiseLog(string text, LogType type)
		{
			LogCallback h = logMessageReceived;
			if (h != null) h(text, "", type);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string File { get { return Path.Combine(Application.Root, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!System.IO.File.Exists(File)) return values;
				foreach (string line in System.IO.File.ReadAllLines(File))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string k = Unesc(p[1]), v = Unesc(p[2]);
					if (p[0] == "i") values[k] = int.Parse(v);
					else if (p[0] == "f") values[k] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
					else values[k] = v;
				}
				return values;
			}
		}
		internal static void Reload() { values = null; }
		static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unesc(string s)
		{
			var b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) { c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
				else b.Append(c);
			}
			return b.ToString();
		}

		static T Get<T>(string key, T def) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : def; }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		/// <summary>
		/// Values go to a tab-separated text file under the persistent root, one key per line, not
		/// to the store Unity uses on each platform.
		/// </summary>
		public static void Save()
		{
			var lines = new List<string>();
			foreach (var p in Values)
			{
				string t = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string v = p.Value is float ? ((float)p.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString();
				lines.Add(t + "\t" + Esc(p.Key) + "\t" + Esc(v));
			}
			System.IO.File.WriteAllLines(File, lines.ToArray());
		}
	}
}
