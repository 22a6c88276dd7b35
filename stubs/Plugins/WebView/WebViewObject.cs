// Stands in for gree/unity-webview's WebViewObject: keeps the URL, margins, visibility and scripts it is given and shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string Url { get; private set; }
	public string UserAgent { get; private set; }
	public bool Transparent { get; private set; }
	public int[] Margins { get; private set; }
	public bool Visibility { get; private set; }
	public readonly List<string> EvaluatedScripts = new List<string>();
	private Action<string> onJS;

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		this.onJS = cb;
		this.Transparent = transparent;
		this.UserAgent = ua;
	}

	public void LoadURL(string url) { this.Url = url; }
	public void SetMargins(int left, int top, int right, int bottom) { this.Margins = new[] { left, top, right, bottom }; }
	public void SetVisibility(bool v) { this.Visibility = v; }
	public void EvaluateJS(string js) { this.EvaluatedScripts.Add(js); }

	// What the page would send with Unity.call(msg).
	public void CallFromJS(string message)
	{
		if (this.onJS != null) this.onJS(message);
	}
}
