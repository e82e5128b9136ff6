/*
 * A web overlay panel opens pages in a UniWebView. Each button plays a click and starts
 * WebLinkRoutine on the web view, which activates this panel, downloads the URL with WWW and loads
 * the result as an HTML string. WebClose hides the view and stops the routine, and the routine
 * checks that the panel is still active before showing anything. Privacy and terms fall back to
 * the bundled pptouText on a download error, while other links show a short error message.
 */
using UnityEngine;
using System.Collections;

public class WebPanelUI : MonoBehaviour {

    public UniWebView webView;
    public TextAsset pptouText;

	// Use this for initialization
	public void Start () {
        gameObject.SetActive(false);
	}

    public void MoreGames() {
        GM.S.PlayClick();
        WebLink("http://www.publisher.example/", false);
    }

    public void PrivacyPolicy() {
        GM.S.PlayClick();
        WebLink("http://www.publisher.example/legal/priv_tou.html#textBox_priv_a", true);
    }

    public void TermsOfUse() {
        GM.S.PlayClick();
        WebLink("http://www.publisher.example/legal/priv_tou.html#textBox_tou_a", true);
    }

    void WebLink(string url, bool textFallback) {
        // The coroutine runs on webView so that WebClose can cancel it with
        // webView.StopAllCoroutines.
        webView.StartCoroutine(WebLinkRoutine(url, textFallback));
    }

    IEnumerator WebLinkRoutine(string url, bool textFallback) {
        gameObject.SetActive(true);

        WWW www = new WWW(url);
        yield return www;

        // Load page if web layer hasn't been closed out yet
        if (gameObject.activeSelf) {
            if (www.error != null) {
                if (textFallback) {
                    webView.LoadHTMLString(pptouText.text, url);
                } else {
                    webView.LoadHTMLString("Error: Could not load URL.", url);
                }
            } else {
                webView.LoadHTMLString(www.text, url);
            }

            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
        } else {
            webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
        }
        www.Dispose();
    }

    public void WebClose() {
        webView.Stop();
        webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
        webView.StopAllCoroutines(); // Cancel webLink routine

        gameObject.SetActive(false);
    }

    void WebViewKeyCodeReceived(UniWebView webView, int keyCode) {
        if (keyCode == 4) { // Back key
            WebClose();
        }
    }

    bool WebViewAndroidBackClick(UniWebView webview) {
        if (gameObject.activeSelf) WebClose();
        return false;
    }
}
