// Stand-in for unity-webview's WebViewObject: shows no page; records the URLs loaded and keeps their history.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> _onLoaded;
    readonly List<string> _history = new List<string>();
    int _index = -1;

    public string Url { get { return _index >= 0 ? _history[_index] : null; } }
    public bool Visible { get; private set; }
    public string LastScript { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false)
    {
        // Only ld is kept, so the message and error callbacks never fire, unlike the plugin.
        _onLoaded = ld;
    }

    public void LoadURL(string url)
    {
        _history.RemoveRange(_index + 1, _history.Count - _index - 1);
        _history.Add(url);
        _index = _history.Count - 1;
        _onLoaded?.Invoke(url);
    }

    public void EvaluateJS(string js) { LastScript = js; }
    public void SetMargins(int left, int top, int right, int bottom) { }
    public void SetVisibility(bool v) { Visible = v; }
    public bool CanGoBack() { return _index > 0; }
    public bool CanGoForward() { return _index < _history.Count - 1; }

    public void GoBack()
    {
        if (!CanGoBack())
            return;
        _index--;
        _onLoaded?.Invoke(Url);
    }

    public void GoForward()
    {
        if (!CanGoForward())
            return;
        _index++;
        _onLoaded?.Invoke(Url);
    }
}
