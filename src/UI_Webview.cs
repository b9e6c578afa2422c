/*
 * Runs the web view window. Each showing instantiates the prefab under this window, takes its
 * UniWebView, lays it out over rect and loads the URL taken from Data. Links that use either of
 * the two registered schemes arrive in OnMessageReceived instead of loading, and their raw text is
 * handed to the system. onClickBack destroys the view object before going back, so the next
 * showing creates a fresh one.
 */
using UnityEngine;

public class UI_Webview : UIWindowBase
{
    private UniWebView uniWebView;

    public RectTransform rect;

    public GameObject prefab;

    public override UIFlag UIID
    {
        get
        {
            return UIFlag.UI_Webview;
        }
    }

    public override void OnShowWnd()
    {
        base.OnShowWnd();
        // Data must be a string; any other type makes this cast throw.
        string url = (string)Data;
        UniWebView.SetAllowAutoPlay(true);
        GameObject ob = GameObject.Instantiate(prefab);
        ob.transform.parent = transform;
        uniWebView = ob.GetComponent<UniWebView>();
        // The view takes its on-screen area from rect, so resizing rect resizes the page.
        uniWebView.ReferenceRectTransform = rect;
        uniWebView.AddUrlScheme("tenvideo2");
        uniWebView.AddUrlScheme("tbopen");
        uniWebView.OnMessageReceived += delegate (UniWebView webView, UniWebViewMessage message) {
            // Only these two schemes are forwarded, and the check matches the two schemes
            // registered above.
            if(message.Scheme=="tenvideo2" || message.Scheme=="tbopen")
            {
                // The whole link, scheme included, is passed on, so the system opens the app of that scheme.
                Application.OpenURL(message.RawMessage);
            }
        };
        uniWebView.Load(url, false);
        uniWebView.Show();
    }

    public void onClickBack()
    {
        // The view created in OnShowWnd is destroyed here, so repeated showings do not pile up web
        // view objects.
        Destroy(uniWebView.gameObject);
        GameManager.Instance.UIMgr.Back(this);
    }
    static UniWebView.MessageReceivedDelegate my;
}
