/*
 * A page with HTML topic buttons and video buttons whose content depends on the user's license
 * type. An HTML button adds a WebViewBehavior to this object, loads a local main.html placed below
 * pTop, and slides it in. onMoveInDone and onMoveOutDone then unlock the screen, show or hide
 * htmlBox, and hand key input between this page and the previous receiver, which is kept in
 * caller. A video button instantiates a video panel instead, and isVideo tells onBack which of the
 * two to close. onChangeLicenseTypes runs at start and on the "changeLicenseTypes" message,
 * relabelling and showing the video buttons.
 */
using UnityEngine;

public class PageMain3 : MonoBehaviour {

	public GameObject buttonBack;
	public GameObject buttonRole;

	public GameObject p2;
	public GameObject p3;

	public GameObject pDownTop;

	public GameObject pTop;
	public GameObject tUp;
	public GameObject tDown;
	public GameObject htmlBox;

	public GameObject[] htmlButtons;
	public GameObject[] videoButtons;

	private GameObject caller;
	
	public WebViewBehavior webview;

	public GameObject panelVideoInstantiate;
	public GameObject panelVideoDownloadInstantiate;
	public GameObject panelVideoDownload2Instantiate;
	public GameObject panelVideoDownload3Instantiate;

	GameObject panel_video;
	GameObject panel_VideoDownload;

	bool isVideo = false;

	float space = 0.15f;

	string t = "2000";
	
	void Start () {
		onEnable();
	}

	/// <summary>
	/// Measures in the parent's space from pDownTop down to the new p3, and applies the result to
	/// tDown's scroll area rather than this object's. When Exchange.PageNum is not 3, the page
	/// moves to local (0, -20, 0).
	/// </summary>
	private void UIAdjustment(GameObject newP3){
		p3 = newP3;
		float yUpDown = this.transform.parent.InverseTransformPoint(pDownTop.transform.position).y;
		float yDown = this.transform.parent.InverseTransformPoint(p3.transform.position).y;
		float height = yUpDown - yDown;

		tDown.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = height;

		if(Exchange.PageNum != 3){
			this.gameObject.transform.localPosition = new Vector3(0, -20,0);
		}
	}

	private void setCurrentGO(){
		keyMonitor.getInstance().CurrentReceiver = this.gameObject;
	}

	private void onKeyCode(KeyCode kc){
		if(kc == KeyCode.Menu || kc == KeyCode.Escape){
			onBack();
		}
	}

	/// <summary>
	/// webview is cleared at once, so a second back press during the slide-out does nothing. The
	/// component itself is destroyed later, in onMoveOutDone. The duration is PageMoveTime
	/// converted to milliseconds, so 0.3 becomes 300.
	/// </summary>
	private void onBack(){
		if(!isVideo){
			if(webview != null){
				LockScreen.getInstance().lockAll();
				// Passes this object's name and "onMoveOutDone", the handler below that unlocks
				// the screen and restores the key receiver.
				webview.Move(0, Screen.width, 0, 0, (int)(Exchange.PageMoveTime*1000), gameObject.name, "onMoveOutDone");
				buttonRole.SetActive(true);
				buttonBack.SetActive(false);
			}
			webview = null;
		}else if(panel_video != null){
			LockScreen.getInstance().lockAll();
			panel_video.SendMessage("onBack");
			panel_video = null;
		}
	}

	/// <summary>
	/// Only license types 1, 2 and 3 create a download panel; any other value creates none.
	/// </summary>
	private void onMore(){
		
		if(UserData.getInstance().LicenseTypes == 1){
			panel_VideoDownload = (GameObject)MonoBehaviour.Instantiate(panelVideoDownloadInstantiate);
			panel_VideoDownload.SendMessage("init", 2);
		}else if(UserData.getInstance().LicenseTypes == 2){
			panel_VideoDownload = (GameObject)MonoBehaviour.Instantiate(panelVideoDownload2Instantiate);
			panel_VideoDownload.SendMessage("init", 2);
		}else if(UserData.getInstance().LicenseTypes == 3){
			panel_VideoDownload = (GameObject)MonoBehaviour.Instantiate(panelVideoDownload3Instantiate);
			panel_VideoDownload.SendMessage("init", 2);
		}
	}

	private void onButton(tk2dButton source){
		isVideo = false;
		
		LockScreen.getInstance().lockAll();
		
		// Reuses the existing component if one is present, so repeated presses do not stack web
		// views.
		if(webview == null){
			webview = gameObject.AddComponent<WebViewBehavior>();
		}

		Vector3 pos = Camera.main.WorldToScreenPoint(pTop.transform.position);
		Debug.Log(pos);
		// Screen points count y from the bottom, so this turns pTop's height into a distance from
		// the top. On a 1280-pixel-high screen with pTop at y 1100, the margin is 180.
		int h = Screen.height- (int)pos.y;
		webview.SetMargins(0,h , 0, 0);

		// License type 1 loads <name>/main.html, and every other type loads
		// <name>/other/main.html.
		if(UserData.getInstance().LicenseTypes == 1)
			webview.LoadURL("file://" + Application.persistentDataPath + "/data/p3/" + source.name + "/main.html");
		else
			webview.LoadURL("file://" + Application.persistentDataPath + "/data/p3/" + source.name + "/other/main.html");
		webview.SetVisibility(true);
		webview.Move(Screen.width, 0, 0, 0, (int)(Exchange.PageMoveTime*1000), gameObject.name, "onMoveInDone");
		buttonRole.SetActive(false);
		buttonBack.SetActive(true);
	}

	private void onVideo(tk2dUIItem source){

		isVideo = true;
				
		// Instantiated before the type check, so a license type outside 1 to 3 leaves the panel
		// without init.
		panel_video = (GameObject)MonoBehaviour.Instantiate(panelVideoInstantiate);
		
		int type = UserData.getInstance().LicenseTypes;
		if (type == 1){
			// The Exchange.videoInfoDic indexer throws if the "p3/" + name key is missing, and
			// likewise for the "p3_t2/" and "p3_t3/" keys below.
			panel_video.SendMessage("init", new object[] {
				pTop, 
				buttonBack, 
				buttonRole, 
				@Application.persistentDataPath + "/data/p3/" + source.name + "/v.mp4", 
				@Application.persistentDataPath + "/data/p3/" + source.name + "/main.html",
				Exchange.videoInfoDic["p3/" + source.name].video_name,
				Exchange.videoInfoDic["p3/" + source.name].video_downloadpath,
				"slide"
			});
		} else if (type == 2){
			panel_video.SendMessage("init", new object[] {
				pTop, 
				buttonBack, 
				buttonRole, 
				@Application.persistentDataPath + "/data/p3/t2/" + source.name + "/v.mp4", 
				@Application.persistentDataPath + "/data/p3/t2/" + source.name + "/main.html",
				Exchange.videoInfoDic["p3_t2/" + source.name].video_name,
				Exchange.videoInfoDic["p3_t2/" + source.name].video_downloadpath,
				"slide"
			});
		} else if (type == 3){
			panel_video.SendMessage("init", new object[] {
				pTop, 
				buttonBack, 
				buttonRole, 
				@Application.persistentDataPath + "/data/p3/t3/" + source.name + "/v.mp4", 
				@Application.persistentDataPath + "/data/p3/t3/" + source.name + "/main.html",
				Exchange.videoInfoDic["p3_t3/" + source.name].video_name,
				Exchange.videoInfoDic["p3_t3/" + source.name].video_downloadpath,
				"slide"
			});
		}
		
		buttonRole.SetActive(false);
		buttonBack.SetActive(true);
	}

	private void onMoveInDone(string state){		
		LockScreen.getInstance().unlockAll();
		
		// Saves the current key receiver before taking it over, so onMoveOutDone can hand it back.
		caller = keyMonitor.getInstance().CurrentReceiver;
		
		htmlBox.SetActive(true);
		setCurrentGO();
	}
	
	private void onMoveOutDone(string state){
		// Removes the web view that onBack cleared from the field.
		Destroy(GetComponent<WebViewBehavior>());
		
		ADControl.getInstance().BannerIsShow = true;

		LockScreen.getInstance().unlockAll();
		
		keyMonitor.getInstance().CurrentReceiver = caller;
		htmlBox.SetActive(false);
	}
	
	private void onEnable(){
		// Registered here and so once per Start.
		Messenger.AddListener("changeLicenseTypes", onChangeLicenseTypes);

		for(int i=0; i<=htmlButtons.Length-1; i++){
			htmlButtons[i].GetComponent<tk2dButton>().ButtonPressedEvent += onButton; 
		}
		
		for(int i=0; i<=videoButtons.Length-1; i++){
			videoButtons[i].GetComponent<tk2dUIItem>().OnClickUIItem += onVideo;
		}

		// Applies the current license type straight away, before any change message arrives.
		onChangeLicenseTypes();
	}

	private void OnDisable(){
	}

	/// <summary>
	/// Same measurement as UIAdjustment, but keeps p3 and does not move the page.
	/// </summary>
	public void RefleshLayout(){
			
		float yUpDown = this.transform.parent.InverseTransformPoint(pDownTop.transform.position).y;
		float yDown = this.transform.parent.InverseTransformPoint(p3.transform.position).y;
		float height = yUpDown - yDown;

		tDown.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = height;

	}

	/// <summary>
	/// Types 1 and 3 show buttons 0 to 4, hide the rest and set a content length of 6.6. Type 2
	/// shows buttons 0 to 8 and sets 11.1, but hides none, so it needs at least nine buttons. Each
	/// shown button needs a child "t" with a tk2dTextMesh. Every branch resets the scroll to 0
	/// percent.
	/// </summary>
	private void onChangeLicenseTypes(){
		
		int type = UserData.getInstance().LicenseTypes;
		if(type == 1){
			for(int i=0;i<=4;i++){				
				videoButtons[i].SetActive(true);
				videoButtons[i].transform.FindChild("t").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p3/" + videoButtons[i].name].video_name;
				videoButtons[i].GetComponent<tk2dSprite>().SetSprite("p3_v" + (i+1));
			}
			for(int i=5;i<=videoButtons.Length-1;i++){
				videoButtons[i].SetActive(false);
			}
			tDown.GetComponent<tk2dUIScrollableArea>().ContentLength = 6.6f;
			tDown.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0);
		}else if(type == 2){
			for(int i=0;i<=8;i++){
				videoButtons[i].SetActive(true);
				videoButtons[i].transform.FindChild("t").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p3_t2/" + videoButtons[i].name].video_name;
				videoButtons[i].GetComponent<tk2dSprite>().SetSprite("p3_v" + (i+1) + "_t2");
			}			
			tDown.GetComponent<tk2dUIScrollableArea>().ContentLength = 11.1f;
			tDown.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0);
		}else if(type == 3){
			for(int i=0;i<=4;i++){
				videoButtons[i].SetActive(true);
				videoButtons[i].transform.FindChild("t").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p3_t3/" + videoButtons[i].name].video_name;
				videoButtons[i].GetComponent<tk2dSprite>().SetSprite("p3_v" + (i+1) + "_t3");
			}
			for(int i=5;i<=videoButtons.Length-1;i++){
				videoButtons[i].SetActive(false);
			}
			tDown.GetComponent<tk2dUIScrollableArea>().ContentLength = 6.6f;
			tDown.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0);
		}
	}
}
