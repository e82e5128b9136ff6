// Stand-in for UniWebView (a native browser view): records what it was asked to show; a load reports OnPageFinished with a status code on the engine's main loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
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

	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
	readonly ConcurrentQueue<(int load, int status, string message)> finished = new ConcurrentQueue<(int, int, string)>();
	int loadId;

	// A page the host serves (Engine.WebPages, as the WWW stand-in reads) loads with 200; any other URL is fetched off the
	// main loop, status -1 with the error when it can't be reached.
	public void Load(string url, bool skipEncoding = false) {
		Url = url; Html = null;
		int id = ++loadId;
		var queue = finished;
		string page;
		if (Application.internetReachability != NetworkReachability.NotReachable && Engine.WebPages.TryGetValue(url, out page)) {
			Html = page;
			queue.Enqueue((id, 200, url));
			return;
		}
		Task.Run(async () => {
			try {
				using (var response = await http.GetAsync(url)) queue.Enqueue((id, (int)response.StatusCode, url));
			} catch (Exception e) {
				queue.Enqueue((id, -1, e.Message));
			}
		});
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
