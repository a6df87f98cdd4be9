// Stand-in for the UniWebView web view: nothing renders; a page loads only when a test says an ad is there
// (and a file:// page only when its file exists), and a loaded ad, once shown, closes itself with the "onclose" message.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
	None
}

public class UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public class UniWebViewMessage
{
	public readonly string rawMessage;
	public readonly string path;

	// "scheme://path?args": e.g. "uniwebview://onclose" has the path "onclose".
	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		int sep = rawMessage.IndexOf("://", StringComparison.Ordinal);
		string rest = sep < 0 ? rawMessage : rawMessage.Substring(sep + 3);
		int query = rest.IndexOf('?');
		path = query < 0 ? rest : rest.Substring(0, query);
	}
}

public static class UniWebViewHelper
{
	public static string streamingAssetURLForPath(string path)
	{
		return "file://" + Path.Combine(Application.streamingAssetsPath, path);
	}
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
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool loadOnStart;
	public bool autoShowWhenLoadComplete;
	public readonly List<string> UrlSchemes = new List<string> { "uniwebview" };

	static string _adFolder;
	bool _loading;
	bool _loaded;
	bool _shown;
	bool _adEnded;

	// Test hook: the ad page has an ad to show (until the test's data folder changes).
	public static bool AdAvailableForTest
	{
		get { return _adFolder != null && _adFolder == Application.persistentDataPath; }
		set { _adFolder = value ? Application.persistentDataPath : null; }
	}

	public string currentUrl { get; private set; }

	public bool IsShown { get { return _shown; } }

	void Start()
	{
		if (loadOnStart)
			Load();
	}

	public void AddUrlScheme(string scheme)
	{
		if (!UrlSchemes.Contains(scheme))
			UrlSchemes.Add(scheme);
	}

	public void Load()
	{
		currentUrl = url;
		_loaded = false;
		_loading = true;
	}

	public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
	{
		_shown = true;
		_adEnded = false;
		if (finishAction != null)
			finishAction();
	}

	public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
	{
		_shown = false;
		if (finishAction != null)
			finishAction();
	}

	// The load finishes a frame after Load; a shown, loaded ad ends the frame after that.
	void Update()
	{
		if (_loading)
		{
			_loading = false;
			bool missing = currentUrl != null && currentUrl.StartsWith("file://") && !File.Exists(currentUrl.Substring(7));
			_loaded = !missing && AdAvailableForTest;
			if (_loaded && autoShowWhenLoadComplete)
				Show(false, UniWebViewTransitionEdge.None, 0, null);
			if (OnLoadComplete != null)
				OnLoadComplete(this, _loaded, _loaded ? null : missing ? "no file at " + currentUrl : "no ad available");
			return;
		}
		if (_shown && _loaded && !_adEnded)
		{
			_adEnded = true;
			if (OnReceivedMessage != null)
				OnReceivedMessage(this, new UniWebViewMessage("uniwebview://onclose"));
		}
	}
}
