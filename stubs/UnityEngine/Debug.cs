// Stands in for UnityEngine.Debug and its logger: lines to standard output, and an event to listen to.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public interface ILogger
	{
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }
		void Log(object message);
		void Log(string tag, object message);
		void Log(LogType logType, object message);
		void LogWarning(string tag, object message);
		void LogError(string tag, object message);
		void LogException(Exception exception);
		void LogFormat(LogType logType, string format, params object[] args);
	}

	public class Logger : ILogger
	{
		public bool logEnabled { get; set; }
		public LogType filterLogType { get; set; }
		public Logger() { logEnabled = true; filterLogType = LogType.Log; }
		public void Log(object message) { Write(LogType.Log, message); }
		public void Log(string tag, object message) { Write(LogType.Log, tag + ": " + message); }
		public void Log(LogType logType, object message) { Write(logType, message); }
		public void LogWarning(string tag, object message) { Write(LogType.Warning, tag + ": " + message); }
		public void LogError(string tag, object message) { Write(LogType.Error, tag + ": " + message); }
		public void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public void LogFormat(LogType logType, string format, params object[] args) { Write(logType, string.Format(format, args)); }

		internal void Write(LogType type, object message)
		{
			if (!logEnabled || (type != LogType.Exception && type > filterLogType)) return;
			string text = message == null ? "Null" : message.ToString();
			string line = type == LogType.Log ? text : "[" + type + "] " + text;
			lock (Console.Out) Console.Out.WriteLine(line);
			Debug.Raise(text, type);
			// Listeners of Application.logMessageReceived get an empty stack trace here, where
			// Unity passes the trace of the call.
			Application.RaiseLog(text, type);
		}
	}

	public static class Debug
	{
		static readonly Logger log = new Logger();
		/// <summary>Raised for every line logged (the text and its type).</summary>
		public static event Action<string, LogType> Logged;
		internal static void Raise(string text, LogType type) { Action<string, LogType> h = Logged; if (h != null) h(text, type); }

		// A program starts with the log on.
		internal static void Reset() { log.logEnabled = true; log.filterLogType = LogType.Log; }
		public static ILogger logger { get { return log; } }
		public static ILogger unityLogger { get { return log; } }
		public static bool isDebugBuild { get { return true; } }
		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message) { log.Write(LogType.Log, message); }
		/// <summary>
		/// These overloads ignore the context object, which Unity uses to select the object in the
		/// editor.
		/// </summary>
		public static void Log(object message, Object context) { log.Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { log.Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { log.Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { log.Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { log.Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { log.Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { log.Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { log.Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { log.Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { log.Write(LogType.Exception, exception); }
		public static void Assert(bool condition) { if (!condition) log.Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) log.Write(LogType.Assert, message); }
		public static void Assert(bool condition, string message) { if (!condition) log.Write(LogType.Assert, message); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) log.Write(LogType.Assert, string.Format(format, args)); }
		/// <summary>
		/// DrawLine, DrawRay, Break and ClearDeveloperConsole do nothing here. Unity draws the
		/// lines in the Scene view, and its Break pauses the editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void Break() { }
		public static void ClearDeveloperConsole() { }
	}
}
