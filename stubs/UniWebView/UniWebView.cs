// Stand-in for UniWebView (a native browser view): records what it was asked to show; a load reports OnPageFinished with a status code on the engine's main loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None }

public class UniWebView : MonoBehaviour {
	public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
	public delegate bool ShouldCloseDelegate(UniWebView webView);
	public event PageFinishedDelegate OnPageFinished;
	public event ShouldCloseDelegate OnShouldClose;

	public RectTransform ReferenceRectTransform { get; set; }
	public string Url { get; private set; }
	// Stand-in's own read-back of what the view was asked.
	public string Html { get; private set; }
	public bool Shown { get; private set; }

	readonly Queue<(int load, int status, string message)> finished = new Queue<(int, int, string)>();
	int loadId;

	// A page the host serves (Engine.WebPages, as the WWW stand-in reads) loads with 200; any other URL can't be reached
	// (status -1): nothing goes to the network.
	public void Load(string url, bool skipEncoding = false) {
		string page;
		bool served = Engine.Serves(url, out page);
		Url = url; Html = page;
		finished.Enqueue((++loadId, served ? 200 : -1, served ? url : "Cannot resolve destination host"));
	}

	public void LoadHTMLString(string htmlString, string baseUrl, bool skipEncoding = false) {
		Url = baseUrl; Html = htmlString;
		finished.Enqueue((++loadId, 200, baseUrl));
	}

	public void Stop() { ++loadId; }

	public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null) {
		Shown = true; return true;
	}

	public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null) {
		Shown = false; return true;
	}

	public void SetShowToolbar(bool show, bool animated = false, bool onTop = true, bool adjustInset = false) { }

	public void EvaluateJavaScript(string jsString, Action<string> completionHandler = null) { }

	void Update() {
		while (finished.TryDequeue(out var f)) {
			if (f.load == loadId && OnPageFinished != null) OnPageFinished(this, f.status, f.message);
		}
	}
}
