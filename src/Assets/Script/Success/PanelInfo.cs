/*
 * Shows an information panel that slides in from the right, displays the app version and a website
 * string, and can open one of three web pages in a WebViewBehavior placed below the pTop marker.
 * On start it takes over keyMonitor's current receiver and keeps the previous one as caller. Each
 * slide is wrapped in LockScreen lockAll and unlockAll around its tween. pageNum records whether
 * the panel itself (1) or a web page (2) is showing. Back input either slides the web page out, or
 * slides the whole panel out, sends "onRight" to the caller and destroys this object.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class PanelInfo : MonoBehaviour {

	/// <summary>
	/// Receiver that was active before this panel; it becomes keyMonitor's receiver again and is
	/// sent onRight when the panel closes.
	/// </summary>
	private GameObject caller;

	public tk2dTextMesh version;
	public tk2dTextMesh website;

	public Color buttonDownColor;

	public WebViewBehavior webview;

	public GameObject title;
	public GameObject pTop;

	public GameObject htmlBox;

	/// <summary>
	/// 1 while the panel's own rows are showing, 2 while a web page is open; onBack branches on it.
	/// </summary>
	private int pageNum = 1;

	// Use this for initialization
	void Start () {
		ADControl.getInstance().BannerIsShow = false;
		init();
	}
	
	private void init(){
		LockScreen.getInstance().lockAll ();
		setCurrentGO();
		UIAdjustment();

		// Starts one scaled screen width to the right (6.4 times getXY().x) and slides to x = 0;
		// input stays locked until the slide completes.
		transform.localPosition = new Vector3 (6.4f * UIadaptation.getXY().x, UIadaptation.getXY().y * 4.8f, -2.0f);
		transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (() => {
			LockScreen.getInstance().unlockAll ();
		});

		version.text = "V"+UnityControl.GetAppVersion();
		website.text = Exchange.Website;
	}

	// 界面适配
	private void UIAdjustment(){
		if (UIadaptation.getXY().x <= UIadaptation.getXY().y) {
			gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(),1);
		}
	}

	private void setCurrentGO(){
		caller = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
	}

	private void onKeyCode(KeyCode kc){
		if (kc == KeyCode.A || kc == KeyCode.Escape) {
			onBack();
		}
	}

	private void onBack(){
		LockScreen.getInstance ().lockAll ();
		if (pageNum == 1) {
			caller.SendMessage("onRight");
			// Slides back out to the starting x, then hands key input back to caller and destroys
			// this panel.
			transform.DOLocalMoveX (6.4f * UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete (() => {
				keyMonitor.getInstance ().CurrentReceiver = caller;
				LockScreen.getInstance ().unlockAll ();
				Destroy(gameObject);
			});
		} else {
			if(webview != null){
				// The web view slides out to Screen.width over PageMoveTime converted to
				// milliseconds; when done it calls onMoveOutDone on this object by name, which
				// unlocks input.
				webview.Move(0,Screen.width,0,0, (int)(Exchange.PageMoveTime*1000), gameObject.name,"onMoveOutDone");
			}
			title.GetComponent<tk2dSprite>().SetSprite("info_title");

			pageNum = 1;
			// Dropping the reference means the next link click attaches another WebViewBehavior
			// rather than reusing this one.
			webview = null;
			htmlBox.SetActive(false);
		}
	}

	private void onButtonDown(tk2dUIItem uiitem){
		uiitem.GetComponent<tk2dSlicedSprite>().color = buttonDownColor;
	}

	private void onButtonUp(tk2dUIItem uiitem){
		uiitem.GetComponent<tk2dSlicedSprite>().color = Color.white;
	}

	private void onButtonClick(tk2dUIItem uiitem){
		uiitem.GetComponent<tk2dSlicedSprite>().color = buttonDownColor;

		// The three link rows differ only in the page they load; each reuses or attaches a
		// WebViewBehavior, slides it in from Screen.width and switches the title and pageNum to
		// the web-page state.
		if (uiitem.gameObject.name.Equals ("line1")) {
			LockScreen.getInstance().lockAll();

			if(webview == null){
				webview = gameObject.AddComponent<WebViewBehavior>();
			}
			
			Vector3 screenPose = Camera.main.WorldToScreenPoint(pTop.transform.position);
			// Screen y counts up from the bottom, so this is pTop's distance from the screen top;
			// for example, height 1920 with pTop at y 1700 gives 220.
			int top = Screen.height - (int)screenPose.y;
			
			webview.SetMargins (0, top, 0, 0);
			
			webview.LoadURL("https://miniapp.example/0-private/VIVO/JXBD/");
			webview.SetVisibility(true);
			webview.Move(Screen.width,0,0,0,(int)(Exchange.PageMoveTime*1000),gameObject.name,"onMoveInDone");
			
			title.GetComponent<tk2dSprite>().SetSprite("info_title2");
			
			pageNum = 2;

			htmlBox.SetActive(true);
		} else if (uiitem.gameObject.name.Equals ("line2")) {
			LockScreen.getInstance().lockAll();
			
			if(webview == null){
				webview = gameObject.AddComponent<WebViewBehavior>();
			}
			
			Vector3 screenPose = Camera.main.WorldToScreenPoint(pTop.transform.position);
			int top = Screen.height - (int)screenPose.y;
			
			webview.SetMargins (0, top, 0, 0);
			
			webview.LoadURL("https://miniapp.example/0-service/");
			webview.SetVisibility(true);
			webview.Move(Screen.width,0,0,0,(int)(Exchange.PageMoveTime*1000),gameObject.name,"onMoveInDone");
			
			title.GetComponent<tk2dSprite>().SetSprite("info_title2");
			
			pageNum = 2;
			
			htmlBox.SetActive(true);
		} else if (uiitem.gameObject.name.Equals ("line2-1")) {
			LockScreen.getInstance().lockAll();
			
			if(webview == null){
				webview = gameObject.AddComponent<WebViewBehavior>();
			}
			
			Vector3 screenPose = Camera.main.WorldToScreenPoint(pTop.transform.position);
			int top = Screen.height - (int)screenPose.y;
			
			webview.SetMargins (0, top, 0, 0);
			
			webview.LoadURL("https://miniapp.example/0-PrivateSetting/VIVO/JXBD/");
			webview.SetVisibility(true);
			webview.Move(Screen.width,0,0,0,(int)(Exchange.PageMoveTime*1000),gameObject.name,"onMoveInDone");
			
			title.GetComponent<tk2dSprite>().SetSprite("info_title2");
			
			pageNum = 2;
			
			htmlBox.SetActive(true);
		}
	}

	private void onMoveInDone(string state){
		LockScreen.getInstance ().unlockAll ();
	}

	private void onMoveOutDone(string state){
		LockScreen.getInstance ().unlockAll ();
	}

}
