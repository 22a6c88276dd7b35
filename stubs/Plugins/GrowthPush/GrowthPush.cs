// Stands in for the GrowthPush push-notification SDK: records each call in Calls and does nothing else.
using System.Collections.Generic;

public class GrowthPush
{
	public enum Environment { Unknown, Development, Production }

	public static readonly List<string> Calls = new List<string>();
	private static readonly GrowthPush instance = new GrowthPush();

	public static GrowthPush GetInstance() { return instance; }

	public void Initialize(string applicationId, string credentialId, Environment environment) { Calls.Add("Initialize " + applicationId + " " + environment); }
	public void RequestDeviceToken(string senderId) { Calls.Add("RequestDeviceToken " + senderId); }
	public string GetDeviceToken() { Calls.Add("GetDeviceToken"); return null; }
	public void ClearBadge() { Calls.Add("ClearBadge"); }
	public void SetTag(string name, string value) { Calls.Add("SetTag " + name + "=" + value); }
}
