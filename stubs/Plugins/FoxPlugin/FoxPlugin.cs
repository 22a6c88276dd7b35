// Stands in for the F.O.X ad-tracking SDK's FoxPlugin: records each call in Calls and does nothing else.
using System.Collections.Generic;

public static class FoxPlugin
{
	public static readonly List<string> Calls = new List<string>();

	public static void sendConversion(string url) { Calls.Add("sendConversion " + url); }
	public static void sendEvent(string eventName, string action, string label, int value) { Calls.Add("sendEvent " + eventName); }
	public static void sendLtv(int ltvId) { Calls.Add("sendLtv " + ltvId); }
	public static void sendLtv(int ltvId, string buid) { Calls.Add("sendLtv " + ltvId + " " + buid); }
	public static void addParameter(string name, string value) { Calls.Add("addParameter " + name + "=" + value); }
	public static void sendStartSession() { Calls.Add("sendStartSession"); }

	public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
	{
		Calls.Add("sendEventPurchase " + eventName + " " + sku + " " + price + " " + currency);
	}
}
