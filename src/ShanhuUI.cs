/*
 * Full-screen web page view that opens when a MINE_PRIVACY event arrives while it is enabled.
 * MinePrivacy creates the UniWebView component on first use, starts a loading bar, loads a fixed
 * address and shows the view. OnPageFinished hides the bar. Click walks back through the page
 * history and, when there is none, stops and removes the web view before closing the UI.
 */
using DG.Tweening;
using UIFrameWork;
using UnityEngine;
using UnityEngine.UI;

public class ShanhuUI : BaseUI
{
    private UniWebView webView;
    private Text TitleName;
    private Image loading;

    void Awake()
    {
        currentUIType.type = UIFormType.Normal;
        currentUIType.mode = UIFormShowMode.Normal;
        currentUIType.lucenyType = UIFormLucenyType.Lucency;
        RigisterBtnOnClick("Titel/RetBtn", (e) => { Click(); });
        TitleName = UnityHelper.Find(gameObject.transform, "Titel/Name").GetComponent<Text>();
        loading = UnityHelper.Find(gameObject.transform, "loading").GetComponent<Image>();
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Click();
            }
        }
    }

    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if (success)
        {
            webView.Show();
        }
        else
        {
            var message = "Something wrong in webview loading: " + errorMessage;
            Debuger.Log(message);
        }
    }


    private void OnEnable()
    {
        EventCenter.AddListener<int>(eEventType.MINE_PRIVACY, MinePrivacy);
    }

    private void OnDisable()
    {
        EventCenter.RemoveListener<int>(eEventType.MINE_PRIVACY, MinePrivacy);
    }


    private Tween ani;

    /// <summary>
    /// The int argument is not used. Every call restarts the loading bar, which eases from 0 to 0.9
    /// over 5 seconds and is hidden by OnPageFinished rather than filled to the end.
    /// </summary>
    void MinePrivacy(int what)
    {
        // Kills any running fill tween first, so an earlier animation cannot keep writing
        // fillAmount after the reset.
        ani?.Kill();
        loading.gameObject.SetActive(true);
        loading.fillAmount = 0;
        ani = loading.DOFillAmount(0.9f, 5).SetEase(Ease.OutQuint);


        // The component is added once and reused. After Click destroys it, Unity's null check
        // reports it as null and a new one is created here.
        if (webView == null)
        {
            webView = UnityHelper.Find(transform, "webview").gameObject.AddComponent<UniWebView>();
            webView.ReferenceRectTransform = UnityHelper.Find(transform, "webview").GetComponent<RectTransform>();
        }

        var mineURL = "https://www.wjx.cn/vj/YHs0QVy.aspx";

        Debug.Log("打开" + mineURL);
        // In the Windows editor the page is also opened in the system browser.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Application.OpenURL(mineURL);
        }

        webView.Load(mineURL);
        webView.Show();
        webView.OnPageFinished += OnPageFinished;
    }

    void OnPageFinished(UniWebView webView, int statusCode, string url)
    {
        Debuger.Log("网页加载成功");
        loading.gameObject.SetActive(false);

    }


    /// <summary>
    /// Navigates back inside the page while history exists. Otherwise it stops loading,
    /// unsubscribes, destroys the component and closes.
    /// </summary>
    void Click()
    {
        if (webView != null && webView.CanGoBack)
        {
            webView.GoBack();
        }
        else
        {
            if (webView != null)
            {
                webView.Stop();
                webView.OnPageFinished -= OnPageFinished;
                Destroy(webView);
            }

            CloseUI((str) => { });
        }
    }

    /// <summary>
    /// The native web view is hidden while the app is paused and shown again on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            if (webView != null)
                webView.Hide();
        }
        else
        {
            if (webView != null)
                webView.Show();
        }
    }

    public override void BeginAni()
    {
    }

    public override void EndAni()
    {
    }
}
