/*
 * A slide-in profile panel that shows the signed-in student, licence type, city, app version and
 * day/night state, and opens sub-panels from its rows. On start it takes the key receiver slot and
 * locks the screen, then slides its content in while fading the mask. Row presses either slide the
 * content out and instantiate another panel, or call native actions directly. Back restores the
 * previous key receiver and the ad banner, then destroys itself. The "onChangeRole" message
 * refreshes the header row while the panel is enabled.
 */
using DG.Tweening;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class PanelRole : MonoBehaviour
{

    /// <summary>
    /// Row buttons; handlers are wired to each entry, and presses are dispatched by GameObject name
    /// ("line1"…"line7"), not by array index, while index 0, 1 and 3 are also used directly for
    /// header, licence and version text.
    /// </summary>
    public GameObject[] lines;
    public GameObject line8;

    /// <summary>
    /// Key receiver that was active before this panel took over; it is given back when the panel
    /// closes.
    /// </summary>
    GameObject caller;
    public tk2dSlicedSprite mask;
    public GameObject buttonBack;
    public GameObject moveContent;
    public GameObject panelVideoDownloadInstantiate;
    public GameObject panelVideoDownload2Instantiate;
    public GameObject panelVideoDownload3Instantiate;
    public GameObject panelSelectInstantiate;
    public GameObject panelLoginInstantiate;
    public GameObject panelInfoInstantiate;
    public GameObject panelShareInstantiate;

    public Color from;
    public Color to;
    public Color buttonPress;
    /// <summary>
    /// Seconds elapsed in the current slide, turned into the mask colour lerp factor; it is reset
    /// before every tween.
    /// </summary>
    private float colorTime;

    // Use this for initialization
    void Start()
    {
        ADControl.getInstance().BannerIsShow = false;
        init();
    }

    void UIAdjustment()
    {
        // When the screen is not wider than tall, the whole panel is scaled by getOnly(), so
        // line8's y is divided by the same factor to keep it where it was. For example, with
        // factor 0.8 and y = -3, local y becomes -3.75, which renders at -3 after scaling. On
        // wider screens y is multiplied instead.
        if (UIadaptation.getXY().x <= UIadaptation.getXY().y)
        {
            gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(), UIadaptation.getOnly(), 1.0f);
            line8.transform.localPosition = new Vector3(0f, line8.transform.localPosition.y / UIadaptation.getOnly(), 0f);
        }
        else
        {
            line8.transform.localPosition = new Vector3(0f, line8.transform.localPosition.y * UIadaptation.getOnly(), 0f);
        }
    }

    void setCurrentGO()
    {
        // Save the current receiver before replacing it, so onBack can hand key input back.
        caller = keyMonitor.getInstance().CurrentReceiver;
        keyMonitor.getInstance().CurrentReceiver = gameObject;
    }

    void onKeyCode(KeyCode kc)
    {
        // Either key acts like the back button.
        if (kc == KeyCode.A || kc == KeyCode.Escape)
        {
            onBack();
        }
    }

    void init()
    {
        // Input stays locked until the slide-in tween completes and calls unlockAll.
        LockScreen.getInstance().lockAll();
        setCurrentGO();
        UIAdjustment();

        onChangeRole();

        if (Exchange.isNight == true)
        {
            line8.transform.FindChild("buttonLight").GetComponent<tk2dTextMesh>().text = "夜间";
            line8.transform.FindChild("role").GetComponent<tk2dSprite>().SetSprite("role_9");
        }
        else
        {
            line8.transform.FindChild("buttonLight").GetComponent<tk2dTextMesh>().text = "日间";
            line8.transform.FindChild("role").GetComponent<tk2dSprite>().SetSprite("role_1");
        }

        int type = UserData.getInstance().LicenseTypes;
        string city = PlayerPrefs.GetString("LocationCity", "全国通用");
        // Licence types other than 1, 2 or 3 leave the text untouched.
        if (type == 1)
        {
            lines[1].transform.FindChild("type").GetComponent<tk2dTextMesh>().text = city + "  小车";
        }
        else if (type == 2)
        {
            lines[1].transform.FindChild("type").GetComponent<tk2dTextMesh>().text = city + "  货车";
        }
        else if (type == 3)
        {
            lines[1].transform.FindChild("type").GetComponent<tk2dTextMesh>().text = city + "  客车";
        }

        lines[3].transform.FindChild("t").GetComponent<tk2dTextMesh>().text = "意见反馈(V" + UnityControl.GetAppVersion() + ")";

        colorTime = 0f;
        mask.color = from;
        // The panel is placed at a height scaled by the screen's Y factor. The content starts one
        // width to the left and tweens to x = 0.
        transform.localPosition = new Vector3(0f, UIadaptation.getXY().y * 4.8f, -2f);
        moveContent.transform.localPosition = new Vector3(-6.4f * UIadaptation.getXY().x, 0f, 0f);
        moveContent.transform.DOLocalMoveX(0f, Exchange.PageMoveTime).OnComplete(() =>
        {
            LockScreen.getInstance().unlockAll();
        }).OnUpdate(() =>
        {
            colorTime += Time.deltaTime;
            // Color.Lerp clamps its factor to 0..1, so a final frame that overshoots PageMoveTime
            // still ends exactly on "to". For example, with PageMoveTime 0.3, the colour is
            // halfway at 0.15 s.
            mask.color = Color.Lerp(from, to, colorTime / Exchange.PageMoveTime);
        });
    }



    /// <summary>
    /// Handlers are added here and removed in OnDisable with the same set, so disabling and
    /// re-enabling never stacks duplicate subscriptions.
    /// </summary>
    void OnEnable()
    {
        buttonBack.GetComponent<tk2dButton>().ButtonDownEvent += onButtonBackDown;
        for (int i = 0; i <= lines.Length - 1; i++)
        {
            lines[i].GetComponent<tk2dButton>().ButtonDownEvent += onButtonDown;
            lines[i].GetComponent<tk2dButton>().ButtonUpEvent += onButtonUp;
            lines[i].GetComponent<tk2dButton>().ButtonPressedEvent += onButtonPress;
        }

        Messenger.AddListener("onChangeRole", onChangeRole);
    }

    void OnDisable()
    {
        buttonBack.GetComponent<tk2dButton>().ButtonDownEvent -= onButtonBackDown;
        for (int i = 0; i <= lines.Length - 1; i++)
        {
            lines[i].GetComponent<tk2dButton>().ButtonDownEvent -= onButtonDown;
            lines[i].GetComponent<tk2dButton>().ButtonUpEvent -= onButtonUp;
            lines[i].GetComponent<tk2dButton>().ButtonPressedEvent -= onButtonPress;
        }

        Messenger.RemoveListener("onChangeRole", onChangeRole);
    }

    void onButtonBackDown(tk2dButton source)
    {
        onBack();
    }

    void onButtonDown(tk2dButton source)
    {
        // Pressed rows are tinted while held; onButtonUp resets them to white.
        source.GetComponent<tk2dSlicedSprite>().color = buttonPress;
    }

    void onButtonUp(tk2dButton source)
    {
        source.GetComponent<tk2dSlicedSprite>().color = Color.white;
    }

    void onButtonPress(tk2dButton source)
    {
        if (source.name.Equals("line1"))
        {
            // Each row that opens another panel first slides this content away and disables this
            // panel's collider. The new panel is created independently, and its reference is not
            // used further.
            onLeft();


            GameObject o = (GameObject)Instantiate(panelLoginInstantiate);

        }
        else if (source.name.Equals("line2"))
        {
            onLeft();


            GameObject o = (GameObject)Instantiate(panelSelectInstantiate);
        }
        else if (source.name.Equals("line3"))
        {

            onLeft();

            // The video download panel depends on the licence type, and each variant gets
            // init(-1). For any other type, the content still slides out but no panel is created.
            if (UserData.getInstance().LicenseTypes == 1)
            {
                GameObject o = (GameObject)Instantiate(panelVideoDownloadInstantiate);
                o.SendMessage("init", -1);
            }
            else if (UserData.getInstance().LicenseTypes == 2)
            {
                GameObject o = (GameObject)Instantiate(panelVideoDownload2Instantiate);
                o.SendMessage("init", -1);
            }
            else if (UserData.getInstance().LicenseTypes == 3)
            {
                GameObject o = (GameObject)Instantiate(panelVideoDownload3Instantiate);
                o.SendMessage("init", -1);
            }
        }
        else if (source.name.Equals("line4"))
        {
            // Rows 4 and 5 call native actions without sliding the panel.
            UnityControl.OpenUMengFeedback();
        }
        else if (source.name.Equals("line5"))
        {
            UnityControl.GetCommit();
        }
        else if (source.name.Equals("line7"))
        {
            onLeft();


            GameObject o = (GameObject)Instantiate(panelInfoInstantiate);
        }
    }

    void onLeft()
    {
        // Unlike onBack and init, this tween has no OnComplete, so nothing here releases the lock.
        // The slide target is a fixed -6.4 and is not scaled by the screen's X factor.
        LockScreen.getInstance().lockAll();
        GetComponent<BoxCollider>().enabled = false;
        colorTime = 0f;
        moveContent.transform.DOLocalMoveX(-6.4f, Exchange.PageMoveTime).OnUpdate(() =>
        {
            colorTime += Time.deltaTime;
            mask.color = Color.Lerp(to, from, colorTime / Exchange.PageMoveTime);
        });
    }

    void onRight()
    {
        colorTime = 0f;
        // The reverse of onLeft: it restores the collider, re-reads the licence text in case a
        // sub-panel changed it, and slides the content back while fading the mask in.
        GetComponent<BoxCollider>().enabled = true;

        int type = UserData.getInstance().LicenseTypes;

        string city = PlayerPrefs.GetString("LocationCity", "全国通用");
        if (type == 1)
        {
            lines[1].transform.FindChild("type").GetComponent<tk2dTextMesh>().text = city + "  小车";
        }
        else if (type == 2)
        {
            lines[1].transform.FindChild("type").GetComponent<tk2dTextMesh>().text = city + "  货车";
        }
        else if (type == 3)
        {
            lines[1].transform.FindChild("type").GetComponent<tk2dTextMesh>().text = city + "  客车";
        }

        moveContent.transform.DOLocalMoveX(0f, Exchange.PageMoveTime).OnComplete(() =>
       {
       }).OnUpdate(() =>
       {
           colorTime += Time.deltaTime;
           mask.color = Color.Lerp(from, to, colorTime / Exchange.PageMoveTime);
       });
    }

    void onBack()
    {
        LockScreen.getInstance().lockAll();

        colorTime = 0f;
        // Cleanup runs only after the slide-out finishes. The key receiver and banner are
        // restored, and the screen is unlocked before Destroy, so input is not left pointing at a
        // destroyed object.
        moveContent.transform.DOLocalMoveX(-6.4f, Exchange.PageMoveTime).OnComplete(() =>
        {
            ADControl.getInstance().BannerIsShow = true;
            keyMonitor.getInstance().CurrentReceiver = caller;
            LockScreen.getInstance().unlockAll();
            Destroy(gameObject);
        }).OnUpdate(() =>
       {
           colorTime += Time.deltaTime;
           mask.color = Color.Lerp(to, from, colorTime / Exchange.PageMoveTime);
       });
    }



    void onButtonSet()
    {

    }

    void onButtonLight()
    {
        // Toggles the shared night flag and persists it as the string "true" or "false" under
        // "isNight", then swaps the label and the role sprite to match.
        if (Exchange.isNight == true)
        {
            Exchange.isNight = false;
            PlayerPrefs.SetString("isNight", "false");

            line8.transform.FindChild("buttonLight").GetComponent<tk2dTextMesh>().text = "日间";
            line8.transform.FindChild("role").GetComponent<tk2dSprite>().SetSprite("role_1");
        }
        else
        {
            Exchange.isNight = true;
            PlayerPrefs.SetString("isNight", "true");
            line8.transform.FindChild("buttonLight").GetComponent<tk2dTextMesh>().text = "夜间";
            line8.transform.FindChild("role").GetComponent<tk2dSprite>().SetSprite("role_9");
        }
    }

    void onChangeRole()
    {
        // An empty user ID shows the guest header. Otherwise the header shows the user's school
        // name followed by "学员".
        if (Exchange.UserID == string.Empty)
        {
            lines[0].transform.FindChild("role").GetComponent<tk2dSprite>().SetSprite("role_login");
            lines[0].transform.FindChild("t1").GetComponent<tk2dTextMesh>().text = "驾校宝典学员";
            lines[0].transform.FindChild("t2").GetComponent<tk2dTextMesh>().text = "就要考试啦，好好练习哦！";
        }
        else
        {
            lines[0].transform.FindChild("role").GetComponent<tk2dSprite>().SetSprite("role_login_selected");
            lines[0].transform.FindChild("t1").GetComponent<tk2dTextMesh>().text = Exchange.UserSchoolName + "学员";
            lines[0].transform.FindChild("t2").GetComponent<tk2dTextMesh>().text = "就要考试啦，好好练习哦！";
        }
    }

}
