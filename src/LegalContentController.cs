/*
 * Keeps terms-of-use and privacy HTML for offline display, preferring copies stored in PlayerPrefs
 * and seeding them from bundled Resources text on first run. Start fills the two public strings,
 * and loadCachedPrivacy and loadCachedTerms push those strings into a UniWebView. After a 2xx page
 * load, OnLoadComplete calls CacheBoth, which downloads both pages and overwrites only the
 * PlayerPrefs copies, so the refreshed text appears the next time Start runs.
 */
using UnityEngine;
using System.Collections;

public class LegalContentController : MonoBehaviour {

    TextAsset termsOfUse;
    TextAsset privacyPolicy;
    public string termsHTML;
    public string privacyHTML;

	// Use this for initialization
	void Start () {
        termsOfUse = Resources.Load("terms") as TextAsset;
        privacyPolicy = Resources.Load("privacy") as TextAsset;
        if (PlayerPrefs.HasKey("PrivacyHTML"))
        {
            this.privacyHTML = PlayerPrefs.GetString("PrivacyHTML");
            Debug.Log("loaded privacy from playerprefs ");
        }
        else
        {
            this.privacyHTML = privacyPolicy.text;
            Debug.Log("loaded privacy from resources");
            // Seeding the key here sends every later run down the PlayerPrefs branch, even if no
            // download ever succeeds.
            PlayerPrefs.SetString("PrivacyHTML", this.privacyHTML);
        }
        if (PlayerPrefs.HasKey("TermsHTML"))
        {
            this.termsHTML = PlayerPrefs.GetString("TermsHTML");
            Debug.Log("loaded terms from playerprefs ");
        }
        else
        {
            this.termsHTML = termsOfUse.text;
            Debug.Log("loaded terms from resources");
            PlayerPrefs.SetString("TermsHTML", this.termsHTML);
        }
	}

    public void OnLoadComplete(UniWebView webView, int statusCode, string errorMessage) {
        // Any status from 200 to 299 counts as success, for example 200 or 204, while 304 or 404
        // reach the error branch.
        bool success = statusCode >= 200 && statusCode <= 299;
        if (success) {
            print("LOADED");
            // Page load success, show the web view.
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            CacheBoth();
        } else {
            // Oops, something is wrong. Log an error message.
            Debug.LogError("Something wrong in web view loading: " + errorMessage);
        }
    }

    public void CacheBoth()
    {
        string privacyUrl = "https://www.publisher.example/legal/priv_tou.html#textBox_priv_a";
        WWW privacy = new WWW(privacyUrl);

        // Both downloads run as independent coroutines on this component, so either may finish
        // first or fail alone.
        StartCoroutine(CachePrivacy(privacy));

        string termsOfUseURL = "https://www.publisher.example/legal/priv_tou.html#textBox_tou_a";
        WWW termsOfUse = new WWW(termsOfUseURL);
        StartCoroutine(CacheTerms(termsOfUse));
    }


    IEnumerator CachePrivacy(WWW data)
    {
        yield return data;
        // An error-free response overwrites the stored copy, and a failed one leaves the previous
        // PlayerPrefs value untouched.
        if (data.error == null)
        {
            Debug.Log("cached new privacy");
            PlayerPrefs.SetString("PrivacyHTML", data.text);
        }
    }

    IEnumerator CacheTerms(WWW data)
    {

        yield return data;
        if (data.error == null)
        {
            Debug.Log("cached new terms ");
            PlayerPrefs.SetString("TermsHTML", data.text);
        }
    }


    public void loadCachedPrivacy(UniWebView webView)
    {
        // Shows the string read in Start, not any download cached since then.
        webView.LoadHTMLString(privacyHTML, "https://www.publisher.example", true);
        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
    }

    public void loadCachedTerms(UniWebView webView)
    {
        webView.LoadHTMLString(termsHTML, "https://www.publisher.example", true);
        webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
    }
}
