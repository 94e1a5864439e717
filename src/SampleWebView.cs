using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SampleWebView : MonoBehaviour
{
	public string Url;

	WebViewObject webViewObject;

	public Button CloseButton;
	public Button BackButton;
	public Button ForwardButton;

	public Action OnClose;

    public void Load()
    {
        StartCoroutine(LoadWebView());

    }

    private IEnumerator LoadWebView()
    {
		webViewObject =
			(new GameObject("WebViewObject")).AddComponent<WebViewObject>();
		webViewObject.Init(
			cb: (msg) =>
			{
				Debug.Log(string.Format("CallFromJS[{0}]", msg));
			},
			err: (msg) =>
			{
				Debug.Log(string.Format("CallOnError[{0}]", msg));
			},
			ld: (msg) =>
			{
				Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
				webViewObject.EvaluateJS("Unity.call('ua=' + navigator.userAgent)");
			},
			enableWKWebView: true);
		webViewObject.SetMargins(0, 175, 0, 0);
		webViewObject.SetVisibility(true);
		

#if !UNITY_WEBPLAYER
		if (Url.StartsWith("http"))
		{
			webViewObject.LoadURL(Url.Replace(" ", "%20"));
		}
		else
		{
			var exts = new string[]{
				".jpg",
				".html"  // should be last
			};
			foreach (var ext in exts)
			{
				var url = Url.Replace(".html", ext);
				var src = Path.Combine(Application.streamingAssetsPath, url);
				var dst = Path.Combine(Application.persistentDataPath, url);
				byte[] result = null;
				if (src.Contains("://"))
				{  // for Android
					var www = new WWW(src);
					yield return www;
					result = www.bytes;
				}
				else
				{
					result = File.ReadAllBytes(src);
				}
				File.WriteAllBytes(dst, result);
				if (ext == ".html")
				{
					webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
					break;
				}
			}
		}
#else
		if (Url.StartsWith("http")) {
			webViewObject.LoadURL(Url.Replace(" ", "%20"));
		} else {
			webViewObject.LoadURL("StreamingAssets/" + Url.Replace(" ", "%20"));
		}
#endif

		CloseButton.onClick.AddListener(CloseWebView);
		BackButton.onClick.AddListener(GoBack);
		ForwardButton.onClick.AddListener(GoForward);

		yield break;
	}

	private void Update()
	{
		BackButton.interactable = webViewObject.CanGoBack();
		ForwardButton.interactable = webViewObject.CanGoForward();
	}

	private void GoForward()
	{
		webViewObject.GoForward();
	}

	private void GoBack()
	{
		webViewObject.GoBack();
	}

	private void CloseWebView()
	{
		Destroy(gameObject);
		Destroy(webViewObject.gameObject);

		if (OnClose != null)
			OnClose();
	}
}
