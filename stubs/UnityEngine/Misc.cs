// Stands in for the engine's small services: Random, Screen, SystemInfo, QualitySettings, Handheld, Android bridge, Event.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint x, y, z, w;
		static int seedField;
		static Random() { InitState(0); }

		public static void InitState(int seed)
		{
			seedField = seed;
			x = (uint)seed; y = x * 1812433253u + 1; z = y * 1812433253u + 1; w = z * 1812433253u + 1;
			if ((x | y | z | w) == 0) w = 1;
		}
		public static int seed { get { return seedField; } set { InitState(value); } }

		static uint Next()
		{
			uint t = x ^ (x << 11);
			x = y; y = z; z = w;
			return w = w ^ (w >> 19) ^ t ^ (t >> 8);
		}
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}
		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
		}
		public static Vector3 onUnitSphere
		{
			get { float zz = Range(-1f, 1f), a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(1f - zz * zz); return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, zz); }
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; }
		static Screen() { width = 640; height = 1136; dpi = 326f; orientation = ScreenOrientation.Portrait; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These device values are fixed in this stub, where Unity reports those of the device it
		/// runs on.
		/// </summary>
		public static bool supportsVibration { get { return false; } }
		public static string operatingSystem { get { return "Linux"; } }
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return "monsum"; } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
		public static int systemMemorySize { get { return 4096; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
	}

	public static class Handheld
	{
		/// <summary>
		/// Does nothing in this stub; Unity vibrates the device.
		/// </summary>
		public static void Vibrate() { }
	}

	// A Java object of the phone. The activity (UnityPlayer.currentActivity) gives its intent, whose data is the URL that
	// opened the app (IntentData, as the host gives it); every other call is recorded in Calls and printed on a line.
	public class AndroidJavaObject : IDisposable
	{
		public static readonly System.Collections.Generic.List<string> Calls = new System.Collections.Generic.List<string>();
		/// <summary>The data of the activity's intent: the URL the app was opened with.</summary>
		public static string IntentData { get; set; }
		readonly string className;
		string data;
		/// <summary>
		/// The arguments are ignored and no Java object is made here, where Unity constructs the
		/// Java object with them.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		object Answer(string methodName, object[] args)
		{
			switch (methodName)
			{
				case "getIntent": return new AndroidJavaObject("android.content.Intent") { data = IntentData };
				case "getDataString": return data;
				case "setIntent": IntentData = ((AndroidJavaObject)args[0]).data; return null;
			}
			string call = className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a))) + ")";
			Calls.Add(call);
			lock (Console.Out) Console.Out.WriteLine("android: " + call);
			return null;
		}
		static T As<T>(object value) { return value is T ? (T)value : default(T); }
		public void Call(string methodName, params object[] args) { Answer(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return As<T>(Answer(methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Answer(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Answer(methodName, args)); }
		/// <summary>
		/// Always default here, where Unity reads the Java field.
		/// </summary>
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return As<T>(fieldName == "currentActivity" ? new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity") : null); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }

	public sealed class Event
	{
		public static Event current { get; set; }
		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
		public KeyCode keyCode { get; set; }
		static Event() { current = new Event { type = EventType.Layout }; }
		public void Use() { type = EventType.Used; }
	}
}

namespace UnityEngine.iOS
{
	public enum DeviceGeneration { Unknown = 0 }
	public static class Device
	{
		public static DeviceGeneration generation { get { return DeviceGeneration.Unknown; } }
		/// <summary>
		/// Does nothing in this stub; Unity marks the file so iOS leaves it out of backups.
		/// </summary>
		public static void SetNoBackupFlag(string path) { }
	}
}
