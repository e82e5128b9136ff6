using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows terms or privacy in a UniWebView on the parent canvas, live when online and from
/// LegalContentController's cache offline.
/// </summary>
public class WebViewModalPresenter : MonoBehaviour 
{
    #region Inspector Variables

    [SerializeField]
    private RectTransform _webViewReference;

    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private Text _headerText;

    [SerializeField]
    private GameObject _loader;

    #endregion

    LegalContentController legalContent;
	#region Member Variables
	// Reference to using web views
	// Note that owner owns returned reference
	private UniWebView _webView;


    private GameObject _model;
	#endregion

    #region Unity Methods

    void Start()
    {
        
    }

    void Awake()
    {
        // The parent holds the Canvas that is toggled to show and hide the modal.
        _model = this.gameObject.transform.parent.gameObject;
        // LegalContentController must sit on the same GameObject, or the offline path fails with a
        // null reference.
        legalContent = this.gameObject.GetComponent<LegalContentController>();
        _closeButton.onClick.AddListener(OnCloseButtonClicked);
    }
    #endregion
    public void Activate()
    {
        _model = this.gameObject.transform.parent.gameObject;
        _model.GetComponent<Canvas>().enabled = true;

    }

    public void TermsOfUseClicked()
    {
        _headerText.text = "TERMS OF USE";
        Activate(); 
        // Allocate web view instance
        if (_webView == null)
        {
            // Create a new one if no one exists
            // The game object this component attached to will be used as web view container
            // Which means the web view actually resides on the game object
            _webView = this.gameObject.AddComponent<UniWebView>();
            _webView.SetShowToolbar(false, false, true, false);
            _webView.ReferenceRectTransform = _webViewReference;
        }
        else
        {
            // Get the web view component on game object
            _webView = this.GetComponent<UniWebView>();
        }

        // Offline, the page comes from the cache and no page-finished or close handlers are
        // attached.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            legalContent.loadCachedTerms(_webView);
        }
        else
        {
            _webView.ReferenceRectTransform = _webViewReference;
      
            _webView.Load("https://www.publisher.example/legal/priv_tou.html#textBox_tou_a", true);


            // The handler removes itself after one page load, so each click adds it exactly once.
            _webView.OnPageFinished += OnLoadComplete;
            // Listen the web view's close event.
            _webView.OnShouldClose += OnClose;
        }
    }


    /// <summary>
    /// Mirrors TermsOfUseClicked; only the header, cached text and fragment differ.
    /// </summary>
    public void PrivacyClicked()
    {
        _headerText.text = "PRIVACY POLICY";
        Activate();
        // Allocate web view instance
        if (_webView == null)
        {
            // Create a new one if no one exists
            // The game object this component attached to will be used as web view container
            // Which means the web view actually resides on the game object
            _webView = this.gameObject.AddComponent<UniWebView>();
            _webView.SetShowToolbar(false, false, true, false);
            _webView.ReferenceRectTransform = _webViewReference;
        }
        else
        {
            // Get the web view component on game object
            _webView = this.GetComponent<UniWebView>();
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            legalContent.loadCachedPrivacy(_webView);
        }
        else
        {
            _webView.ReferenceRectTransform = _webViewReference;
          
            _webView.Load("https://www.publisher.example/legal/priv_tou.html#textBox_priv_a", true);
            _webView.OnPageFinished += OnLoadComplete;
            // Listen the web view's close event.
            _webView.OnShouldClose += OnClose;
        }
    }

	
    private void OnLoadComplete(UniWebView webView, int statusCode, string errorMessage) {
        // Unsubscribe first so later navigations inside the view don't repeat the fragment scroll.
        _webView.OnPageFinished -= OnLoadComplete;
        bool success = statusCode >= 200 && statusCode <= 299;
        if (success) {

            _webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            legalContent.CacheBoth();
            // Reapplying the fragment through JavaScript scrolls to the section, e.g.
            // "...priv_tou.html#textBox_priv_a" jumps to textBox_priv_a.
            char splitSeparator = '#';
            string url = _webView.Url;
            if (url.Contains(splitSeparator.ToString())) {
                string[] split = url.Split(splitSeparator);
                string fragment = split[split.Length - 1];
                string jsFormat = "window.location.href = '#{0}'";
                string jsString = string.Format(jsFormat, fragment);
                _webView.EvaluateJavaScript(jsString, null);
            }

        } else {
            Debug.LogError("Something wrong in web view loading: " + errorMessage);
        }
    }
	// Handling close event.
	// This event occures when web content is trying to close the web view by user interaction, like pressing "Back" button on tool bar.
	// We can do some javascript asking or just destroy the web view game object.
	private bool OnClose(UniWebView webView) {
        // Destroying here makes the next click create a fresh web view.
        _webView.OnShouldClose -= OnClose;
        _model.GetComponent<Canvas>().enabled = false;
		Destroy(_webView);
		_webView = null;

		// Return true to tell web view component to destroy the object.
		return true;
	}

    public void OnCloseButtonClicked()
    {
        _model.GetComponent<Canvas>().enabled = false;
        // The web view is rebuilt on the next click, so toolbar and reference rect are set again.
        Destroy(_webView);
        _webView = null;
    }
}
