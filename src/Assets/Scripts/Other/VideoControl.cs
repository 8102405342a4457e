/*
 * Runs a video page that holds a MyVideo player and a WebViewBehavior showing a local HTML file.
 * It is opened through init or initFromDownload with an object array; it slides in from the right
 * while LockScreen blocks input, and loads the HTML only when the slide ends. It makes itself
 * keyMonitor's current receiver and keeps the previous one in SaveReceiver to restore when
 * closing. Back, from the A or Escape keys or the button, first goes to myVideo. If that does not
 * take it, the page closes at once or slides out, and closing ends in the same teardown. When
 * opened from the download list, it reports back and full-screen changes to the saved receiver and
 * does not re-show the banner.
 */
using UnityEngine;
using DG.Tweening;

public class VideoControl : MonoBehaviour
{
    public GameObject pTop;
    public GameObject pTopVideo, pTopTips;
    private GameObject pTopHtml;
    private GameObject SaveReceiver;
    //返回
    private GameObject buttonBack;
    private GameObject buttonRole;
    public WebViewBehavior webview;
    public MyVideo myVideo;
    public GameObject tips;
    private string closeMode;
    private bool isFromVideoDownload;

    // Use this for initialization
    void Start()
    {
        // The banner stays hidden while the page exists; dispose shows it again only when the page
        // was not opened from the download list.
        ADControl.getInstance().BannerIsShow = false;
    }



    /// <summary>
    /// Scales the page evenly only when getXY reports width no greater than height; otherwise the
    /// scale is left as it is.
    /// </summary>
    void UIAdjustment()
    {
        if (UIadaptation.getXY().x <= UIadaptation.getXY().y)
        {
            gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(), UIadaptation.getOnly(), 1.0f);
        }
        else
        {

        }
    }

    /// <summary>
    /// keyMonitor.getInstance().CurrentReceiver
    /// </summary>
    void setCurrentGO()
    {
        // The previous receiver must be saved before it is replaced, because every close path
        // restores it.
        SaveReceiver = keyMonitor.getInstance().CurrentReceiver;
        keyMonitor.getInstance().CurrentReceiver = this.gameObject;
    }

    /// <summary>
    /// 物理键监听
    /// </summary>
    /// <param name="kc"></param>
    void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.A || kc == KeyCode.Escape)
        {
            onBack();
        }
    }

    void dispose()
    {
        if (!isFromVideoDownload)
        {
            ADControl.getInstance().BannerIsShow = true;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// 关闭提示
    /// </summary>
    void onButtonCloseTips()
    {
        // After the tips close, the web view's top margin moves from pTopTips down to pTopVideo.
        // With Screen.height 1280 and the anchor at screen y 900, the margin is 380 pixels.
        Destroy(tips);
        pTopHtml = pTopVideo;
        Vector3 Point = Camera.main.WorldToScreenPoint(pTopHtml.transform.position);
        int needHeight = Screen.height - (int)Point.y;
        webview.SetMargins(0, needHeight, 0, 0);
    }

    /// <summary>
    ///右上角返回按钮
    /// </summary>
    void onBack()
    {
        // True means myVideo handled the back itself, so the page stays open.
        bool result = myVideo.onBack();
        if (result)
        {
            return;
        }
        if (!isFromVideoDownload)
        {
            buttonBack.SetActive(false);
            buttonRole.SetActive(true);
        }
        // Any closeMode other than "slide" closes immediately, without an animation.
        if (closeMode.Equals("slide"))
        {
            LockScreen.getInstance().lockAll();
            // Input stays locked during the slide; the page is torn down when the web view's Move
            // call invokes onMoveOutDone on this object's name, not from this empty tween
            // callback.
            transform.DOLocalMoveX(6.4f * UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete(() =>
            {

            });

            if (webview != null)
            {
                // The web view moves off to the right over the same time as the page, given in
                // milliseconds.
                webview.Move(0, Screen.width, 0, 0, (int)(Exchange.PageMoveTime * 1000.0f), gameObject.name, "onMoveOutDone");
            }
        }
        else
        {
            if (isFromVideoDownload)
            {
                SaveReceiver.SendMessage("onBackFromVideo");
            }
            keyMonitor.getInstance().CurrentReceiver = SaveReceiver;
            LockScreen.getInstance().unlockAll();
            webview = null;
            dispose();
        }
    }

    //组件初始化，并实现滑入效果
    void init(object[] obs)
    {
        // Array layout: [0] pTop, [1] back button, [2] role button, [3], [5] and [6] for
        // myVideo.init, [4] HTML path, [7] closeMode.
        isFromVideoDownload = false;
        UIAdjustment();
        LockScreen.getInstance().lockAll();
        pTop = obs[0] as GameObject;
        buttonBack = obs[1] as GameObject;
        buttonRole = obs[2] as GameObject;
        closeMode = obs[7] as string;
        myVideo.init(obs[3] as string, obs[5] as string,obs[6] as string, webview);
        setCurrentGO();
        // Starts off to the right at x 6.4 and slides to 0 over Exchange.PageMoveTime; input is
        // unlocked and the HTML loaded only once the slide finishes.
        transform.localPosition = new Vector3(6.4f, pTop.transform.position.y, -4.0f);
        transform.DOLocalMoveX(0, Exchange.PageMoveTime).OnComplete(() =>
        {
            LockScreen.getInstance().unlockAll();
            loadHtml(obs[4] as string);
        });
    }

    //组件初始化，并实现滑入效果
    void initFromDownload(object[] obs)
    {
        // Array layout: [0] pTop, [1], [3] and [4] for myVideo.init, [2] HTML path, [5] closeMode;
        // the back and role buttons are not set in this mode.
        isFromVideoDownload = true;
        UIAdjustment();
        LockScreen.getInstance().lockAll();
        pTop = obs[0] as GameObject;
        closeMode = obs[5] as string;
        myVideo.init(obs[1] as string, obs[3] as string,obs[4] as string,webview);
        setCurrentGO();
        transform.localPosition = new Vector3(6.4f, pTop.transform.position.y, -4.0f);
        transform.DOLocalMoveX(0, Exchange.PageMoveTime).OnComplete(() =>
        {
            LockScreen.getInstance().unlockAll();
            loadHtml(obs[2] as string);
        });
    }

    //加载webview
    void loadHtml(string path)
    {
        // Reuses an existing web view or adds one to this object.
        if (webview == null)
        {
            webview = gameObject.AddComponent<WebViewBehavior>();
        }
        webview.LoadURL("file://" + path);
        // The first margin lines up with pTopTips so the tips stay uncovered; onButtonCloseTips
        // later moves it to pTopVideo.
        pTopHtml = pTopTips;
        Vector3 Point = Camera.main.WorldToScreenPoint(pTopHtml.transform.position);
        int needHeight = Screen.height - (int)Point.y;
        webview.SetMargins(0, needHeight, 0, 0);
        webview.SetVisibility(true);
    }

    /// <summary>
    /// 滑出动作完成
    /// </summary>
    /// <param name="state"></param>
    void onMoveOutDone(string state)
    {
        // Same teardown as the immediate close: notify when opened from downloads, restore the
        // receiver, unlock input, destroy the page.
        if (isFromVideoDownload)
        {
            SaveReceiver.SendMessage("onBackFromVideo");
        }
        keyMonitor.getInstance().CurrentReceiver = SaveReceiver;
        LockScreen.getInstance().unlockAll();
        webview = null;
        dispose();
    }

    void onVideoFullCallBack(bool isFull)
    {
        // Full-screen changes are passed on only when the page was opened from the download list.
        if (isFromVideoDownload)
        {
            SaveReceiver.SendMessage("onVideoFullCallBack", isFull);
        }
    }
}
