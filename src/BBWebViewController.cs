/*
 * Shows a news web page in a UniWebView component, inset from the screen edges, and turns messages
 * sent from the page into actions: opening a link, showing the store, loading the crafting scene
 * or closing. LoadWebView starts everything: it finds or adds the component, subscribes the four
 * handlers, sets the insets and loads the page. A successful load activates newsHolder and shows
 * the view. Closing can come from CloseButton, the page's "close" message, the view's own close
 * request or the app pausing. Each of these hides the view, unsubscribes the handlers, destroys
 * the component and leaves _webView null.
 */
using UnityEngine;
using NBuildScreen;
using NSceneLoader;
public class BBWebViewController : MonoBehaviour
{
    public GameObject newsHolder;

    private UniWebView _webView;

    private string _errorMessage;

    void Start()
    {
    }

    /// <summary>
    /// Only a pause (true) closes the view. Resuming returns without doing anything.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            return;
        }
        CloseButton();
    }

    public void LoadWebView()
    {
        _webView = GetComponent<UniWebView>();
        // The handlers are added on every call, whether the component was just added or already
        // existed. Only the close paths remove them.
        if (_webView == null)
        {
            _webView = gameObject.AddComponent<UniWebView>();

            _webView.OnReceivedMessage += OnReceivedMessage;
            _webView.OnLoadComplete += OnLoadComplete;
            _webView.OnWebViewShouldClose += OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
        }
        else
        {
            _webView.OnReceivedMessage += OnReceivedMessage;
            _webView.OnLoadComplete += OnLoadComplete;
            _webView.OnWebViewShouldClose += OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
        }
        
        // Offsets are measured from the screen centre. For an 800 by 1280 screen: top = 400 - 310
        // = 90, bottom = 400 - 270 = 130, left = 640 - 400 = 240, right = 640 - 390 = 250.
        int top = (int)(UniWebViewHelper.screenHeight / 2) - 310;
        int bottom = (int)(UniWebViewHelper.screenHeight / 2) - 270;
        int left = (int)(UniWebViewHelper.screenWidth / 2) - 400;
        int right = (int)(UniWebViewHelper.screenWidth / 2) - 390;
        
        // The choice uses Screen.height, but the offsets use UniWebViewHelper sizes. Below 500 the
        // constants shrink to 0.75 (310 becomes 232.5). Above 1070 they grow to 1.5 (310 becomes
        // 465), so a 1200-high helper screen gives top = 600 - 465 = 135.
        if (Screen.height < 500)
        {
            top = (int)(UniWebViewHelper.screenHeight / 2 - (310 * 0.75f));
            bottom = (int)(UniWebViewHelper.screenHeight / 2 - (270 * 0.75f));
            left = (int)(UniWebViewHelper.screenWidth / 2 - (400 * 0.75f));
            right = (int)(UniWebViewHelper.screenWidth / 2 - (390 * 0.75f));
        }

        else if (Screen.height > 1070)
        {
            top = (int)(UniWebViewHelper.screenHeight / 2 - (310 * 1.5f));
            bottom = (int)(UniWebViewHelper.screenHeight / 2 - (270 * 1.5f));
            left = (int)(UniWebViewHelper.screenWidth / 2 - (400 * 1.5f));
            right = (int)(UniWebViewHelper.screenWidth / 2 - (390 * 1.5f));
        }

        // The constructor receives the values in the order bottom, left, top, right.
        _webView.insets = new UniWebViewEdgeInsets(bottom, left, top, right);
        
        _webView.url = "https://cdn.example/newspage.html";

        _webView.Load();
        // Cleared on each load. OnLoadComplete stores the message again if this load fails.
        _errorMessage = null;
    }

    void Update()
    {
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            // newsHolder is activated before the view is shown. On failure neither happens, so the
            // view stays hidden.
            newsHolder.SetActive(true);
            webView.Show();
        }
        else
        {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
            _errorMessage = errorMessage;
        }
    }

    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
        if (string.Equals(message.path, "url"))
        {
            string address = message.args["address"];
            Application.OpenURL("http://" + address);
        }
        else if (string.Equals(message.path, "store"))
        {
            StorePressed();
            CloseButton();
        }
        else if (string.Equals(message.path, "craft"))
        {
            CraftingPressed();
            CloseButton();
        }
        else if (string.Equals(message.path, "close"))
        {
            // This teardown acts on the view that sent the message and does not call CheckForSpin,
            // unlike CloseButton.
            newsHolder.SetActive(false);
            webView.Hide();
            // Unity destroys the component at the end of the frame, so the unsubscribes that
            // follow still reach the live object.
            Destroy(webView);

            webView.OnReceivedMessage -= OnReceivedMessage;
            webView.OnLoadComplete -= OnLoadComplete;
            webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            _webView = null;
        }
    }

    public void CloseButton()
    {
        // Each step has its own try, so a failure in one step does not skip the later steps.
        // Calling this again after the view is gone only hits the null check.
        try { NBuildScreen.BuildScreen.Instance.CheckForSpin(); }
        catch { }
        try { newsHolder.SetActive(false); }
        catch { }
        try
        {
            if (_webView != null)
            {
                _webView.Hide();
                _webView.OnReceivedMessage -= OnReceivedMessage;
                _webView.OnLoadComplete -= OnLoadComplete;
                _webView.OnWebViewShouldClose -= OnWebViewShouldClose;
                _webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
                Destroy(_webView);
            }
            _webView = null;
        }
        catch
        {
            
        }
    }

    private void CraftingPressed()
    {
        SceneLoader.Instance.LoadScene("Crafting");
    }

    private void StorePressed()
    {
        FFIAPManager.Instance.ShowStore();
    }

    public void ShowAlertInWebview(float time, bool first)
    {
        if (first)
        {
            // Needs a loaded view, that is after LoadWebView and before any close. Nothing runs
            // unless first is true.
            _webView.EvaluatingJavaScript("sample(" + time + ")");
        }
    }

    private void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {
        Debug.Log("js result: " + result);
    }

    private bool OnWebViewShouldClose(UniWebView webView)
    {
        // Teardown happens, and true is returned, only for the view this controller tracks. Any
        // other view gets false and is left untouched.
        if (webView == _webView)
        {
            NBuildScreen.BuildScreen.Instance.CheckForSpin();
            newsHolder.SetActive(false);
            _webView.Hide();

            _webView.OnReceivedMessage -= OnReceivedMessage;
            _webView.OnLoadComplete -= OnLoadComplete;
            _webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            _webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;

            Destroy(_webView);
            _webView = null;

            return true;
        }
        return false;
    }
}
