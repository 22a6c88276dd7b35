// Stands in for the F.O.X ad-tracking SDK's FoxPlugin: records each call in Calls, prints it on a line and does nothing else.
using System.Collections.Generic;

public static class FoxPlugin
{
	public static readonly List<string> Calls = new List<string>();

	static void Record(string call)
	{
		Calls.Add(call);
		lock (System.Console.Out) System.Console.Out.WriteLine("FoxPlugin: " + call);
	}

	public static void sendConversion(string url) { Record("sendConversion " + url); }
	/// <summary>
	/// Only the event name is recorded; action, label and value, which the SDK sends along, are
	/// dropped.
	/// </summary>
	public static void sendEvent(string eventName, string action, string label, int value) { Record("sendEvent " + eventName); }
	public static void sendLtv(int ltvId) { Record("sendLtv " + ltvId); }
	public static void sendLtv(int ltvId, string buid) { Record("sendLtv " + ltvId + " " + buid); }
	public static void addParameter(string name, string value) { Record("addParameter " + name + "=" + value); }
	public static void sendStartSession() { Record("sendStartSession"); }

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Record("sendEventPurchase " + eventName + " " + sku + " " + price + " " + currency);
	}
}
