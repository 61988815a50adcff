// Stand-in for UniWebView (a native web view; not rebuilt): it records the page it is given and
// reports it finished on the next frame.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public event PageFinishedDelegate OnPageFinished;

    public RectTransform ReferenceRectTransform;
    /// <summary>The page last loaded; null before any.</summary>
    public string Url;
    public bool Shown;
    bool loading;

    public bool CanGoBack { get { return false; } }

    public void Load(string url)
    {
        Url = url;
        loading = true;
        Debug.Log("UniWebView: load " + url);
    }

    public bool Show()
    {
        Shown = true;
        return true;
    }

    public bool Hide()
    {
        Shown = false;
        return true;
    }

    public void GoBack()
    {
    }

    public void Stop()
    {
        loading = false;
    }

    void Update()
    {
        if (!loading)
            return;
        loading = false;
        if (OnPageFinished != null)
            OnPageFinished(this, 200, Url);
    }
}
