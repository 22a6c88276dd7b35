// Stands in for the GrowthPush push-notification SDK: records each call in Calls, prints it on a line and does nothing else.
using System.Collections.Generic;

public class GrowthPush
{
	public enum Environment { Unknown, Development, Production }

	public static readonly List<string> Calls = new List<string>();

	static void Record(string call)
	{
		Calls.Add(call);
		lock (System.Console.Out) System.Console.Out.WriteLine("GrowthPush: " + call);
	}

	private static readonly GrowthPush instance = new GrowthPush();

	public static GrowthPush GetInstance() { return instance; }

	public void Initialize(string applicationId, string credentialId, Environment environment) { Record("Initialize " + applicationId + " " + environment); }
	public void RequestDeviceToken(string senderId) { Record("RequestDeviceToken " + senderId); }
	public string GetDeviceToken() { Record("GetDeviceToken"); return null; }
	public void ClearBadge() { Record("ClearBadge"); }
	public void SetTag(string name, string value) { Record("SetTag " + name + "=" + value); }
}
