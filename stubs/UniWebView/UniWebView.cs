// Stand-in for the UniWebView browser view: records the url, raises its load-complete event, shows or hides, takes the page's messages from Host, and closes by its Done button when asked.
using UnityEngine;

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;
	public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public struct UniWebViewMessage
{
	public string path;
	public UniWebViewMessage(string raw) { path = raw; }
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public UniWebViewEdgeInsets insets;
	public bool bouncesEnable;
	public bool visible { get; private set; }
	public string loadedUrl { get; private set; }

	public void Load()
	{
		loadedUrl = url;
		Debug.Log("UniWebView: load " + url);
		if (OnLoadComplete != null) OnLoadComplete(this, true, null);
	}
	public void Show() { visible = true; }
	public void Hide() { visible = false; }

	/// The page sends a message such as "close".
	internal void Receive(string message)
	{
		if (OnReceivedMessage != null) OnReceivedMessage(this, new UniWebViewMessage(message));
	}

	/// The view's own close, its Done button or the back key (`press UniWebView Done`): it closes when OnWebViewShouldClose agrees.
	void Done()
	{
		if (OnWebViewShouldClose == null || OnWebViewShouldClose(this))
		{
			Hide();
			Destroy(gameObject);
		}
	}
}
