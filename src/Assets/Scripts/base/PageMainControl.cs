/*
 * Runs the main screen: a row of bottom tab buttons that switch between the objects in `page`, a
 * title sprite, role and topic buttons, and a layout sized around an ad banner. Start first builds
 * the layout, then passes the top offset and banner height in screen pixels to ADControl before
 * showing the banner. init sets up optional replacement tabs 1 and 6 from ADControl state, picks
 * the starting page and subscribes the handlers. Exchange.PageNum is 1-based, while `page` and
 * `buttonDown` are indexed from 0. Pages are driven by SendMessage with method names.
 */
using UnityEngine;
using DG.Tweening;

public class PageMainControl : MonoBehaviour {
    public GameObject panelRoleInstantiate;				// 角色面板
    public GameObject panelTopicInstantiate;			// Topic面板

    public GameObject panelTopic2Instantiate;			// Topic2面板

    public GameObject pTop;								// 上
    public GameObject p2;								// 下
    public GameObject p3;								// 中
    public GameObject contentUp;						// 中-上
    public GameObject contentDown;						// 中-下

    public GameObject[] buttonDown;						// 按钮

    public GameObject adBanner;							// adbanner

	public GameObject[] page;							// 页面
	public GameObject title;							// 标题

	public GameObject buttonRole;						// 角色按钮
    public GameObject buttonBack;                       // 退出按钮

    private bool isExit = false;                        // 退出判断

    /// <summary>
    /// Set when onChangePage6(true) arrives while page 6 is already showing; onButtonDown applies
    /// it once another tab is chosen.
    /// </summary>
    private bool isReadyToChangePage6 = false;          // 准备切换第6页

    /// <summary>
    /// Page number to return to while the injected page 6 is open, or -1 when it is not open;
    /// onButtonDown, onBack, onClose and onClickPage1 branch on it.
    /// </summary>
    private int page6SaveNum = -1;

    private bool isReadyToChangePage1 = false;          // 准备切换第1页

    void Start() {
        setCurrentGO();
        init();
        UIAdjustment();

		// Unity screen y grows upward, so `top` is the pixel distance from the screen's top edge
		// down to pTop.
		Vector3 wpos1 = Camera.main.WorldToScreenPoint(pTop.transform.position);
        Vector3 wpos2 = Camera.main.WorldToScreenPoint(p2.transform.position);
		int top = Screen.height - (int)wpos1.y;
        int bottom = (int)wpos2.y;

        int bannerHeight = 0;
        // The world y of the banner edge depends on which getXY component is larger; e.g. with x =
        // 1 and x <= y the point is at -4.8 + 0.74 = -4.06, and its screen y becomes the banner
        // height.
        if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
            bannerHeight = (int)Camera.main.WorldToScreenPoint (new Vector3 (0, -4.8f + 0.74f * UIadaptation.getXY ().x, 0)).y;
		} else {
			bannerHeight = (int)Camera.main.WorldToScreenPoint (new Vector3 (0, -4.8f * UIadaptation.getXY ().y + 0.74f, 0)).y;
		}

        ADControl.getInstance().UnityIsReady = true;
        ADControl.getInstance().checkSplash();
        // BannerHeight must be set before setBanner below, which reads it back to place p2.
        ADControl.getInstance().BannerHeight = bannerHeight;
        ADControl.getInstance().SetBannerTop(top);
        ADControl.getInstance().ShowBanner();
        setBanner();
    }

    private void setCurrentGO() {
        // Registers this object with keyMonitor as its current receiver; onKeyCode is the handler
        // here for A, Escape and B.
        keyMonitor.getInstance().CurrentReceiver = gameObject;              // 监听
    }

    // 界面调整（主要调整宽度）
    private void UIAdjustment() {
        // Both branches move p3 under contentUp, keeping its x and y and forcing z to 0. Only when
        // x <= y are contentUp and contentDown also scaled by getOnly. Active pages then get
        // UIAdjustment with p3.
        if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
            contentUp.transform.localScale = new Vector3 (contentUp.transform.localScale.x * UIadaptation.getOnly (), contentUp.transform.localScale.y * UIadaptation.getOnly (), 1);
            contentDown.transform.localScale = new Vector3 (contentDown.transform.localScale.x * UIadaptation.getOnly (), contentDown.transform.localScale.y * UIadaptation.getOnly (), 1);

            Vector2 pos = p3.transform.position;
            p3.transform.parent = contentUp.transform;
            p3.transform.position = new Vector3 (pos.x, pos.y, 0);

            for (int i = 1; i <= page.Length; i++) {
                if (page [i - 1].activeSelf) {
                    page [i - 1].SendMessage ("UIAdjustment", p3);
                }
            }
        } else {
            Vector2 pos = p3.transform.position;
            p3.transform.parent = contentUp.transform;
            p3.transform.position = new Vector3 (pos.x, pos.y, 0);
            for (int i = 1; i <= page.Length; i++) {
                if (page [i - 1].activeSelf) {
                    page [i - 1].SendMessage ("UIAdjustment", p3);
                }
            }
        }
    }

    private void onKeyCode(KeyCode kc) {
        // The first press sets isExit and opens a 2-second window in waitExit. A second press
        // inside that window sends onQuitApp to page 6 (index 5) and quits.
        if (kc == KeyCode.A || kc == KeyCode.Escape) {
            if (isExit) {
                page[5].SendMessage("onQuitApp");
                Application.Quit();
            } else {
                isExit = true;
                StartCoroutine(waitExit());
            }
        } else if (kc == KeyCode.B) {
            ADControl.getInstance ().DebugBannerHeight ("100");
        }
    }

    private void init() {
        ADControl.getInstance ().addGameObjectTopic (gameObject);
        // Subscribes for topic updates and applies TopicState. TopicNewPic 1 then hides the topic
        // button; 2 swaps it to the 2D picture.
        onChangeTopic (ADControl.getInstance ().TopicState);
        if (ADControl.getInstance ().TopicNewPic == 1) {
            onChangeTopic (false);
        } else if (ADControl.getInstance ().TopicNewPic == 2) {
            onChangeTopic2D (true);
        }

        onChangePage6 (ADControl.getInstance ().Page6);

        // 页面
        if(ADControl.getInstance().Page1){
            // With the injected tab 1 enabled, start on page 2, because tapping tab 1 opens the
            // topic2 panel instead of a page.
            Exchange.PageNum = 2;
        } else{
            Exchange.PageNum = 1;
        }
        onChangePage1 (ADControl.getInstance ().Page1);

        Exchange.panelMain = gameObject;
        onChangeTitle();
        onChangeRole();
        // The starting tab's collider is disabled and the tab is shown pressed, so it cannot be
        // selected again.
        buttonDown[Exchange.PageNum - 1].GetComponent<BoxCollider>().enabled = false;
        buttonDown[Exchange.PageNum - 1].GetComponent<tk2dButton>().setPress(true);
        buttonDownActivated(Exchange.PageNum);

		// Because the name is lowercase, Unity does not call this as a callback; it runs only from
		// here.
		onEnable();
    }

    private void onButtonDown(tk2dButton source) {
        // Tab object names must be page numbers, e.g. "3"; int.Parse throws on any other name.
        int target = int.Parse(source.name);
        if (Exchange.PageNum == target) {
            return;
        }
        // When leaving the injected page 6 for another tab, restore its icon, tell page 6, and
        // treat the saved page as current so the slide direction is worked out from it. Example:
        // page 6 was opened from page 2 and the user taps 4; PageNum becomes 2, page6SaveNum
        // becomes -1, and the slide goes right.
        if (ADControl.getInstance ().Page6 && target != 6 && page6SaveNum != -1) {
            // 点击了其他，并且page6插入的情况
            buttonDown [5].transform.FindChild ("pic").GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page6Sprite [0];
            page[5].SendMessage ("onNewPage6Out");
            Exchange.PageNum = page6SaveNum;
            page6SaveNum = -1;       

            GameObject pic = buttonDown [5].transform.FindChild ("pic").gameObject;
            pic.GetComponent<BoxCollider> ().enabled = true;
        }
        // The old page slides off toward the side of the higher number and the new one starts on
        // the other side. Example: PageNum 3, target 1: page[2] tweens to x 6.4, page[0] is placed
        // at -6.4, then it tweens to 0.
        if (Exchange.PageNum > target) {
            // left
            page[Exchange.PageNum - 1].transform.DOLocalMoveX(6.4f, Exchange.PageMoveTime);
            Exchange.PageNum = target;
            page[Exchange.PageNum - 1].transform.localPosition = new Vector3(-6.4f, 0, 0);
        } else if (Exchange.PageNum < target) {
            // right
            page[Exchange.PageNum - 1].transform.DOLocalMoveX(-6.4f, Exchange.PageMoveTime);
            Exchange.PageNum = target;
            page[Exchange.PageNum - 1].transform.localPosition = new Vector3(6.4f, 0, 0);
        }
        // Input is unlocked only when the incoming tween ends; the lockAll call below runs in the
        // same frame, so taps are blocked during the slide.
        page[Exchange.PageNum - 1].transform.DOLocalMoveX(0, Exchange.PageMoveTime).OnComplete(delegate() {
            LockScreen.getInstance().unlockAll();
        });
        buttonDown[Exchange.PageNum - 1].GetComponent<BoxCollider>().enabled = false;
        buttonDown[Exchange.PageNum - 1].GetComponent<tk2dButton>().setPress(true);
        buttonDownActivated(Exchange.PageNum);   
        onChangeTitle();

        // Page 6 is asked to check its native/CPA content when shown, and to disable native
        // content on any other switch.
        if (Exchange.PageNum == 6) {
            page[Exchange.PageNum - 1].SendMessage ("onCheckNativeAndCPA");
		} else {
			page[5].SendMessage ("onDisableNative");
		}

        LockScreen.getInstance().lockAll();

        // Deferred tab replacements are applied now that PageNum has moved off the page, so the
        // checks inside them pass.
        if (isReadyToChangePage6) {
            isReadyToChangePage6 = false;
            onChangePage6 (true);
        }
        if (isReadyToChangePage1) {
            isReadyToChangePage1 = false;
            onChangePage1 (true);
        }
    }
    /// <summary>
    /// Index is 1-based. Other tabs get their colliders back, are unpressed and get a grey label
    /// (alpha 0.52). The selected tab's label takes its ColorSave color, which onChangePage1 and
    /// onChangePage6 may replace. The selected tab's collider is left to the callers.
    /// </summary>
    private void buttonDownActivated(int index) {
        for (int i = 1; i <= buttonDown.Length; i++) {
            if (i != index) {
                buttonDown[i - 1].GetComponent<BoxCollider>().enabled = true;
                buttonDown[i - 1].GetComponent<tk2dButton>().setPress(false);
                buttonDown[i - 1].transform.GetChild(0).GetComponent<tk2dTextMesh>().color = new Color(0, 0, 0, 0.52f);
            } else {
				buttonDown[i - 1].transform.GetChild(0).GetComponent<tk2dTextMesh>().color = buttonDown[i - 1].GetComponent<ColorSave>().Save;
            }
        }
    }

    private void onChangeTitle() {
        // Pages 2 to 5 map to sub titles 1 to 4, e.g. page 3 gives "main_title_sub2"; pages 1 and
        // 6 use the main title.
        if (Exchange.PageNum >= 2 && Exchange.PageNum <= 5) {
            title.GetComponent<tk2dSprite>().SetSprite("main_title_sub" + (Exchange.PageNum - 1).ToString());            
        } else {
            title.GetComponent<tk2dSprite>().SetSprite("main_title");
        }
    }

	private void onChangeRole() {
		// An empty UserID selects the not-logged-in sprite.
		if(Exchange.UserID == string.Empty) {
			buttonRole.GetComponent<tk2dSprite>().SetSprite("role_login");
		} else {
			buttonRole.GetComponent<tk2dSprite>().SetSprite("role_login_selected");
		}
	}

    /// <summary>
    /// Fired through Messenger "onChangePage"; on showing, setBanner runs again because it only
    /// lays out pages that are active.
    /// </summary>
    private void onChangePage(bool state) {
        contentDown.SetActive(state);
        contentUp.SetActive(state);
        if (state) {
            setBanner();
        }
    }

	private void onRole() {
		GameObject role = Instantiate(panelRoleInstantiate) as GameObject;
	}

    private void onTopic() {
        // When xcx is nonzero, UnityControl.openWX is called and no panel is created.
        if (ADControlInterface.xcx != 0) {
            UnityControl.openWX();
            return;
        }
        GameObject topic = Instantiate(panelTopicInstantiate) as GameObject;
    }

    /// <summary>
    /// Back goes to pages 1, 3 and 4, and to page 6 unless it is the injected page, which
    /// page6OnBack handles. Pages 2 and 5 ignore it.
    /// </summary>
    private void onBack() {
        if (Exchange.PageNum == 1) {
            page[Exchange.PageNum - 1].SendMessage ("onBack");
        } else if (Exchange.PageNum == 6) {
            if (ADControl.getInstance ().Page6 && page6SaveNum != -1) {
                page6OnBack ();
            } else {
                page[Exchange.PageNum - 1].SendMessage("onBack");
            }
        } else if (Exchange.PageNum == 3 || Exchange.PageNum == 4) {
            page[Exchange.PageNum - 1].SendMessage ("onBack");
        }
    }

    /// <summary>
    /// Close only acts on page 6; the injected case returns to the saved tab.
    /// </summary>
    private void onClose() {
        if (Exchange.PageNum == 6) {
            if (ADControl.getInstance ().Page6 && page6SaveNum != -1) {
                page6OnClose ();
            } else {
                page[Exchange.PageNum - 1].SendMessage ("onOldClose");
            }
        }
    }

    private void onEnable() {
        for (int i = 0; i <= buttonDown.Length - 1; i++) {
            // Each call adds another subscription to every tab and to both Messenger events.
            buttonDown[i].GetComponent<tk2dButton>().ButtonPressedEvent += onButtonDown;
        }
		Messenger.AddListener("onChangeRole", onChangeRole);    
		Messenger.AddListener<bool>("onChangePage", onChangePage);
    }

    private void onShare(tk2dUIItem source) {
        // Matched by exact object name; the four buttons share the same texts and download link,
        // and other names send nothing.
        if (source.name.Equals("buttonQQ")) {
            UnityControl.SendShare("QQ", "身边一起学车的小伙伴都在使用【考拉驾考】通过驾考，你还在等什么？", "我正在使用考拉驾考", Exchange.AppDownloadHttp);
        } else if (source.name.Equals("buttonFriend")) {
			UnityControl.SendShare("Friend", "身边一起学车的小伙伴都在使用【考拉驾考】通过驾考，你还在等什么？", "我正在使用考拉驾考", Exchange.AppDownloadHttp);
        } else if (source.name.Equals("buttonSpace")) {
			UnityControl.SendShare("Space","身边一起学车的小伙伴都在使用【考拉驾考】通过驾考，你还在等什么？", "我正在使用考拉驾考", Exchange.AppDownloadHttp);
        } else if (source.name.Equals("buttonWechat")) {
			UnityControl.SendShare("Wechat","身边一起学车的小伙伴都在使用【考拉驾考】通过驾考，你还在等什么？", "我正在使用考拉驾考", Exchange.AppDownloadHttp);
        }
    }

    /// <summary>
    /// Clears isExit after 2 seconds, ending the double-press window that onKeyCode checks.
    /// </summary>
    private System.Collections.IEnumerator waitExit() {
        UnityControl.Toast("再按一次返回键退出", ToastGravity.ToastGravityBottom);
        yield return new WaitForSeconds(2);
        isExit = false;
    }

    /// <summary>
    /// Uses the same placement as setBanner, but with the height passed in, only while contentUp is
    /// active, and without registering with ADControl. Example: pTop at screen y 1800 with height
    /// 200 puts p2 at the world y of screen y 1600.
    /// </summary>
    public void onChangeBannerHeight(int bannerHeight) {
        if (contentUp.activeSelf) {
			Vector3 wpos1 = Camera.main.WorldToScreenPoint(pTop.transform.position);
			Vector3 wpos2 = Camera.main.ScreenToWorldPoint(new Vector3(0, (int)wpos1.y - bannerHeight , 0));

			p2.transform.position = new Vector3(p2.transform.position.x, wpos2.y, p2.transform.position.z);
			// The banner is 640 wide, and its height is 100 per local unit between adBanner and
			// p2, e.g. a gap of 2.0 gives 200.
			adBanner.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640, (adBanner.transform.localPosition.y - p2.transform.localPosition.y) * 100);

            for (int i = 1; i <= page.Length; i++) {
                if (page [i - 1].activeSelf) {
                    page[i - 1].SendMessage ("RefleshLayout");
                }
            }
        }
    }

    // 设置banner属性
    public void setBanner() {
        int bannerHeight = ADControl.getInstance().BannerHeight;

        Vector3 wpos1 = Camera.main.WorldToScreenPoint(pTop.transform.position);
        Vector3 wpos2 = Camera.main.ScreenToWorldPoint(new Vector3(0, (int)wpos1.y - bannerHeight , 0));

        p2.transform.position = new Vector3(p2.transform.position.x, wpos2.y, p2.transform.position.z);
        adBanner.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640, (adBanner.transform.localPosition.y - p2.transform.localPosition.y) * 100);

        for (int i = 1; i <= page.Length; i++) {
            if (page [i - 1].activeSelf) {
                page[i - 1].SendMessage ("RefleshLayout");
            }
        }

        // Registers this object with ADControl on every call, including the calls from Start and
        // onChangePage.
        ADControl.getInstance().addGameObject(gameObject);
    }

    // 来自native的（Btn-topic 更新）
    public void onChangeTopic(bool isShow) {
        // A missing buttonTopic child is ignored rather than raising an error.
        Transform buttonTopic = buttonRole.transform.FindChild ("buttonTopic");
        if (buttonTopic != null) {
            buttonTopic.gameObject.SetActive (isShow);
        }
    }

    // 来自native的（Btn-topic 更新）
    public void onChangeTopic2D(bool isNewPic) {
        // TopicState decides visibility first. With a new picture, the 3D button loses its
        // collider and renderer, and the child buttonTopic2D shows TopicSprite[0]; index 1 is the
        // pressed image used by onDownTopic.
        onChangeTopic(ADControl.getInstance().TopicState);
        Transform buttonTopic = buttonRole.transform.FindChild ("buttonTopic");
        if (buttonTopic != null && isNewPic) {
            buttonTopic.gameObject.GetComponent<BoxCollider>().enabled = false;
            buttonTopic.gameObject.GetComponent<MeshRenderer> ().enabled = false;

            GameObject buttonTopic2D = buttonTopic.transform.FindChild ("buttonTopic2D").gameObject;
            buttonTopic2D.GetComponent<SpriteRenderer>().sprite = ADControl.getInstance().TopicSprite[0];
            buttonTopic2D.SetActive(true);
        }
    }

    public void onDownTopic(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().TopicSprite [1];
    }

    public void onUpTopic(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().TopicSprite [0];
    }

    // 点击Topic
    public void onClickTopic(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().TopicSprite [0];
        onTopic ();

    }

    // 来自native的
    // 加载/更新page6
    public void onChangePage6(bool isPage6) {
        // If page 6 is showing, the change waits for the next tab switch. Otherwise tab 6 gets the
        // new label and color, its own renderer is hidden and its collider is disabled and zeroed,
        // so taps reach the "pic" child, which calls onClickPage6.
        if (isPage6) {
            if (Exchange.PageNum != 6) {
                buttonDown [5].transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = ADControl.getInstance ().Page6Label;
                buttonDown [5].GetComponent<BoxCollider> ().enabled = false;
                buttonDown [5].GetComponent<MeshRenderer> ().enabled = false;
                buttonDown [5].GetComponent<BoxCollider> ().size = new Vector3 (0, 0, 0);
                buttonDown [5].GetComponent<ColorSave> ().Save = ADControl.getInstance ().Page6LabelColor;
                GameObject pic = buttonDown [5].transform.FindChild ("pic").gameObject;
                pic.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page6Sprite [0];
                pic.SetActive (true);
            } else {
                isReadyToChangePage6 = true;
            }
        }
    }

    public void onDownPage6(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page6Sprite [1];
    }

    public void onUpPage6(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page6Sprite [0];
    }

    public void onClickPage6(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page6Sprite [1];
        // Opens page 6 without a slide: the current page is saved, PageNum is set to 6 and the URL
        // is handed to page 6. The pic collider is disabled so it cannot reopen until onButtonDown
        // re-enables it.
        page6SaveNum = Exchange.PageNum;
        Exchange.PageNum = 6;
        buttonDownActivated (6);
        title.GetComponent<tk2dSprite> ().SetSprite ("main_title");
        page [5].SendMessage ("onNewPage6", ADControl.getInstance ().Page6Url);

        GameObject pic = buttonDown [5].transform.FindChild ("pic").gameObject;
        pic.GetComponent<BoxCollider> ().enabled = false;
    }

    public void page6OnBack() {
        // Web history is stepped back first; when there is none, the saved tab's button goes
        // through onButtonDown, which restores tab 6 and clears page6SaveNum.
        if (page [5].GetComponent<PageMain6> ().isWebviewCanBack ()) {
            page [5].SendMessage ("onPageBack");
        } else {
            onButtonDown (buttonDown [page6SaveNum - 1].GetComponent<tk2dButton>());
        }
    }

    public void page6OnClose() {
        // page6SaveNum must not be -1 here; callers check that before calling.
        onButtonDown (buttonDown [page6SaveNum - 1].GetComponent<tk2dButton>());
    }

    /// <summary>
    /// Same as onChangePage6, but for tab 0 and the Page1 values from ADControl.
    /// </summary>
    public void onChangePage1(bool isPage1) {
        if (isPage1) {
            if (Exchange.PageNum != 1) {
                buttonDown [0].transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = ADControl.getInstance ().Page1Label;
                buttonDown [0].GetComponent<BoxCollider> ().enabled = false;
                buttonDown [0].GetComponent<MeshRenderer> ().enabled = false;
                buttonDown [0].GetComponent<BoxCollider> ().size = new Vector3 (0, 0, 0);
                buttonDown [0].GetComponent<ColorSave> ().Save = ADControl.getInstance ().Page1LabelColor;
                GameObject pic = buttonDown [0].transform.FindChild ("pic").gameObject;
                pic.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page1Sprite [0];
                pic.SetActive (true);
            } else {
                isReadyToChangePage1 = true;
            }
        }
    }

    public void onDownPage1(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page1Sprite [1];
    }

    public void onUpPage1(tk2dUIItem item) {
        item.GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page1Sprite [0];
    }

    public void onClickPage1(tk2dUIItem item) {
        // With the injected page 6 open, a tap on tab 1 first returns to the saved tab and sets
        // isOutPage6ForPage1. Otherwise it opens the topic2 panel.
        if (ADControl.getInstance ().Page6 && page6SaveNum != -1) {
            Exchange.isOutPage6ForPage1 = true;
            onButtonDown (buttonDown [page6SaveNum - 1].GetComponent<tk2dButton> ());
        } else {
            Exchange.isOutPage6ForPage1 = false;
            onTopic2 ();
        }
    }

    public void page1Topic2Close() {
        // Undoes the tab 1 highlight from onTopic2: the current tab is pressed again and tab 1
        // gets its normal image back.
        buttonDown [Exchange.PageNum - 1].GetComponent<tk2dButton> ().setPress (true);
        buttonDownActivated (Exchange.PageNum);
        buttonDown [0].transform.FindChild ("pic").GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page1Sprite [0];
    }

    private void onTopic2() {
        // Tab 1 is only highlighted here; PageNum is not changed, so page1Topic2Close can restore
        // the real tab.
        buttonDownActivated (1);
        buttonDown [0].transform.FindChild ("pic").GetComponent<SpriteRenderer> ().sprite = ADControl.getInstance ().Page1Sprite [1];
        GameObject topic = Instantiate (panelTopic2Instantiate) as GameObject;
    }
}
