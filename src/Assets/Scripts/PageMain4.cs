/*
 * Drives the fourth main page, which has HTML, video and sound buttons. It opens local HTML pages
 * in a web view that slides in from the right, spawns video and voice panels from prefabs, and
 * rebuilds the video list when the license type changes. Start subscribes the button handlers and
 * runs the license refresh once, and the "changeLicenseTypes" message reruns it later. While the
 * web view is open, the back button replaces the role button and this page takes key input,
 * handing it back when the web view slides out. isVideo decides whether a back press closes the
 * web view or goes to the open video panel.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class PageMain4 : MonoBehaviour {

	public GameObject buttonBack ;
	public GameObject buttonRole ;
	public GameObject p2 ,p3;
	public GameObject panelVoiceInstantiate;
	public GameObject pDownTop;
	public GameObject pTop;
	public GameObject tUp;
	public GameObject tDown;
	
	public GameObject htmlBox;
	public GameObject[] htmlButtons;
	public GameObject[] videoButtons;
	public GameObject[] buttons;

	/// <summary>
	/// Key receiver that was active before the web view slid in; onMoveOutDone hands input back to
	/// it.
	/// </summary>
	private GameObject caller ;
	public WebViewBehavior webview ;
	
	private float space = 0.15f;
	
	

	private GameObject panel_video;
	private GameObject panel_VideoDownload;

	public GameObject panelVideoInstantiate;
	public GameObject panelVideoDownloadInstantiate;
	public GameObject panelVideoDownload2Instantiate;
	public GameObject panelVideoDownload3Instantiate;
	/// <summary>
	/// onButton sets this to false and onVideo sets it to true, so onBack knows which kind of
	/// overlay to close.
	/// </summary>
	private bool isVideo = false;
	public GameObject s1;
	public GameObject s2;
	public Color c;
	//========================================================================
	// Use this for initialization
	void Start () {
		// Subscribes the handlers and applies the current license layout when the page first
		// starts.
		onEnable();
	}



	//---------------page-----------------------------------------------------
	//layout调整
	private void UIAdjustment (GameObject newP3) {
		p3 = newP3;
		float p3_y = transform.parent.InverseTransformPoint(p3.transform.position).y;
		// The scroll window spans from pDownTop down to p3, both measured in the parent's space;
		// e.g. pDownTop at y 3 and p3 at y -5 give a visible length of 8.
		tDown.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = transform.parent.InverseTransformPoint(pDownTop.transform.position).y - p3_y;
		//开始初始化,需要复位
		if(Exchange.PageNum != 4){
			// Any page other than the current one is parked at local y -20.
			gameObject.transform.localPosition = new Vector3(0,-20,0);
		}
	}

	private void setCurrentGO(){
		//设置返回键的gameommector
		keyMonitor.getInstance().CurrentReceiver=gameObject;
	}
	
	private void onKeyCode(KeyCode kc){
		// Both A and Escape count as a back press.
		if(kc == KeyCode.A || kc == KeyCode.Escape){
			//点击了返回键
			onBack();
		}
	}
	
	private void onBack(){
		if(false == isVideo){
			if(webview != null){
				LockScreen.getInstance().lockAll();
				// Slides the web view out to the right edge over PageMoveTime seconds, converted
				// to milliseconds. When the move ends, onMoveOutDone is called on the object with
				// this name, and the screen stays locked until then.
				webview.Move(0, Screen.width, 0, 0,(int)(Exchange.PageMoveTime*1000),gameObject.name,"onMoveOutDone");
				buttonRole.SetActive(true);
				buttonBack.SetActive(false);
			}
			// Cleared even when no web view existed, so the next onButton adds a fresh component.
			webview=null;
		}else{
			if(panel_video != null){
				LockScreen.getInstance().lockAll();
				// Closing is left to the video panel; this page only drops its reference.
				panel_video.SendMessage("onBack");
				panel_video = null;
			}
		}
	}

	private void onMore(){
		
		// License types 1 to 3 each have their own download panel prefab; any other value opens
		// nothing.
		if(UserData.getInstance().LicenseTypes == 1){
			panel_VideoDownload = (GameObject)Instantiate(panelVideoDownloadInstantiate);
			panel_VideoDownload.SendMessage("init",3);
		}else if(UserData.getInstance().LicenseTypes == 2){
			panel_VideoDownload = (GameObject)Instantiate(panelVideoDownload2Instantiate);
			panel_VideoDownload.SendMessage("init",3);
		}else if(UserData.getInstance().LicenseTypes == 3){
			panel_VideoDownload = (GameObject)Instantiate(panelVideoDownload3Instantiate);
			panel_VideoDownload.SendMessage("init",3);
		}
	}
	

	//---------------page-----------------------------------------------------
	

	//点击htmls
	private void onButton(tk2dButton source){
		isVideo = false;
		LockScreen.getInstance().lockAll();
		if(null == webview){
			webview = gameObject.AddComponent<WebViewBehavior>();
		}

		// Screen y starts at the bottom, so the top margin is the screen height minus pTop's y.
		// For example, a 1920-pixel-high screen with pTop at y 1700 leaves a 220-pixel margin
		// above the web view.
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(pTop.transform.position);
		Debug.Log(screenPosition);
		int topY =  Screen.height - (int)screenPosition.y;
		webview.SetMargins(0,topY,0,0);

		// License 1 loads each button's own main.html; the other license types use the "other"
		// subfolder for b2 only.
		if(UserData.getInstance().LicenseTypes == 1){
			webview.LoadURL("file://"+Application.persistentDataPath+"/data/p4/"+source.name+"/main.html");
		}else{
			if(source.name.Equals("b2")){
				webview.LoadURL("file://"+Application.persistentDataPath+"/data/p4/"+source.name+"/other/main.html");
			}else{
				webview.LoadURL("file://"+Application.persistentDataPath+"/data/p4/"+source.name+"/main.html");
			}
		}
		
		webview.SetVisibility(true);
		// Slides in from the right edge to x 0; onMoveInDone unlocks the screen when the move
		// ends.
		webview.Move(Screen.width, 0, 0, 0,(int)(Exchange.PageMoveTime*1000),gameObject.name,"onMoveInDone");
		buttonRole.SetActive(false);
		buttonBack.SetActive(true);
	}
	//点击video
	private void onVideo(tk2dUIItem source){
		isVideo = true;
		panel_video = (GameObject)Instantiate(panelVideoInstantiate);

		// Each license type reads files from its own folder and looks up video info under a
		// matching key ("p4/", "p4_t2/" or "p4_t3/" plus the button name); a key absent from
		// videoInfoDic makes the indexer throw.
		int licenseType = UserData.getInstance().LicenseTypes;
		if(licenseType == 1){
			// Arguments go as one positional object array: top anchor, back and role buttons,
			// video path, page path, video name, download path and a transition name.
			panel_video.SendMessage("init",new object[]{pTop,buttonBack,buttonRole,
				Application.persistentDataPath+"/data/p4/"+source.name+"/v.mp4",
				Application.persistentDataPath+"/data/p4/"+source.name+"/main.html",
				Exchange.videoInfoDic["p4/"+source.name].video_name,
				Exchange.videoInfoDic["p4/"+source.name].video_downloadpath,
				"slide"
			});
		}else if(licenseType == 2){
			panel_video.SendMessage("init",new object[]{pTop,buttonBack,buttonRole,
				Application.persistentDataPath+"/data/p4/t2/"+source.name+"/v.mp4",
				Application.persistentDataPath+"/data/p4/t2/"+source.name+"/main.html",
				Exchange.videoInfoDic["p4_t2/"+source.name].video_name,
				Exchange.videoInfoDic["p4_t2/"+source.name].video_downloadpath,
				"slide"
			});
		}else if(licenseType == 3){
			panel_video.SendMessage("init",new object[]{pTop,buttonBack,buttonRole,
				Application.persistentDataPath+"/data/p4/t3/"+source.name+"/v.mp4",
				Application.persistentDataPath+"/data/p4/t3/"+source.name+"/main.html",
				Exchange.videoInfoDic["p4_t3/"+source.name].video_name,
				Exchange.videoInfoDic["p4_t3/"+source.name].video_downloadpath,
				"slide"
			});
		}


		buttonRole.SetActive(false);
		buttonBack.SetActive(true);
	}
	
	private void onMoveInDone(string state){
		LockScreen.getInstance().unlockAll();
		// The current receiver is saved before setCurrentGO replaces it; swapping these two lines
		// would store this page as its own caller and lose the way back.
		caller = keyMonitor.getInstance().CurrentReceiver;
		htmlBox.SetActive(true);
		setCurrentGO();
	}
	
	private void onMoveOutDone(string state){
		// Removing the component lets onButton add a new one the next time a page opens.
		Destroy(GetComponent<WebViewBehavior>());
		ADControl.getInstance().BannerIsShow = true;
		LockScreen.getInstance().unlockAll();
		keyMonitor.getInstance().CurrentReceiver = caller;
		htmlBox.SetActive(false);
	}

	private void onEnable(){
		// Listens for license changes so the video list is rebuilt when the license type changes.
		Messenger.AddListener("changeLicenseTypes",onChangeLicenseTypes);


		//html按钮
		foreach(GameObject button in htmlButtons){
			button.GetComponent<tk2dButton>().ButtonPressedEvent +=onButton;
		}
		//video按钮
		foreach(GameObject button in videoButtons){
			button.GetComponent<tk2dUIItem>().OnClickUIItem += onVideo;
		}


		//声音按钮
		for(int i=1;i<=buttons.Length;i++){
			GameObject button = buttons[i-1];
			button.GetComponent<tk2dButton>().ButtonPressedEvent += onButtonPress;
			button.GetComponent<tk2dButton>().ButtonUpEvent  += onButtonUp;
			button.GetComponent<tk2dButton>().ButtonDownEvent += onButtonDown;
		}

		//first调用
		onChangeLicenseTypes();
	}
	
	void OnDisable() {
	}

//-------------------------声音-------------start-----------------------------
	
	private void onButtonPress(tk2dButton soucre){
		GameObject panelVoice =  (GameObject)Instantiate(panelVoiceInstantiate);
		// The button's name must be an integer; it is parsed and passed as the voice panel's init
		// value, and int.Parse throws on any other name.
		panelVoice.SendMessage("init",int.Parse(soucre.name));
	}
	
	private void onButtonUp(tk2dButton soucre){
		soucre.gameObject.GetComponent<tk2dSlicedSprite>().color = Color.white;
		// Button "1" drives the s1 icon; any other number drives s2.
		if(int.Parse(soucre.gameObject.name) == 1){
			s1.GetComponent<tk2dSprite>().SetSprite("main_sub3_light");
		}else{
			s2.GetComponent<tk2dSprite>().SetSprite("main_sub3_voice");
		}
		
	}
	
	private void onButtonDown(tk2dButton soucre){
		soucre.gameObject.GetComponent<tk2dSlicedSprite>().color = c;
		if(int.Parse(soucre.gameObject.name) == 1){
			s1.GetComponent<tk2dSprite>().SetSprite("main_sub3_light_selected");
		}else{
			s2.GetComponent<tk2dSprite>().SetSprite("main_sub3_voice_selected");
		}
	}
	//-------------------------声音-----------END-----------------------------


	public void RefleshLayout(){
		// Same measurement as UIAdjustment, using the stored p3, for recalculating layout without
		// a new anchor.
		float p3_y = transform.parent.InverseTransformPoint(p3.transform.position).y;
		tDown.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = transform.parent.InverseTransformPoint(pDownTop.transform.position).y - p3_y;
	}



	void onChangeLicenseTypes(){
		int licenseType = UserData.getInstance().LicenseTypes;
		// License 1 shows the first nine video buttons (indexes 0 to 8), so videoButtons needs at
		// least nine entries; later entries are left as they are.
		if(licenseType == 1){
			//video按钮
			for(int i=0;i<=8;i++){
				videoButtons[i].SetActive(true);
				videoButtons[i].transform.FindChild("t").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p4/"+videoButtons[i].name].video_name;
				videoButtons[i].GetComponent<tk2dSprite>().SetSprite("p4_v"+(i+1).ToString());
			}


			// Content length is sized for nine entries, and scrolling is reset to the top without
			// raising scroll events.
			tDown.GetComponent<tk2dUIScrollableArea>().ContentLength = 11.1f;
			tDown.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0f);
			
		}else if(licenseType == 2){
			//video按钮
			for(int i=0;i<=0;i++){
				videoButtons[i].SetActive(true);
				videoButtons[i].transform.FindChild("t").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p4_t2/"+videoButtons[i].name].video_name;
				videoButtons[i].GetComponent<tk2dSprite>().SetSprite("p4_v"+(i+1).ToString()+"_t2");
			}

			// License 2 keeps only the first button and hides every one after it, with a content
			// length of 2.
			for(int i=1;i<=videoButtons.Length -1;i++){
				videoButtons[i].SetActive(false);
			}

			tDown.GetComponent<tk2dUIScrollableArea>().ContentLength = 2;
			tDown.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0f);
		}else if(licenseType == 3){
			//video按钮
			for(int i=0;i<=1;i++){
				videoButtons[i].SetActive(true);
				videoButtons[i].transform.FindChild("t").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p4_t3/"+videoButtons[i].name].video_name;
				videoButtons[i].GetComponent<tk2dSprite>().SetSprite("p4_v"+(i+1).ToString()+"_t3");
			}

			// License 3 keeps the first two buttons and hides the rest.
			for(int i=2;i<=videoButtons.Length -1;i++){
				videoButtons[i].SetActive(false);
			}
			tDown.GetComponent<tk2dUIScrollableArea>().ContentLength = 2;
			tDown.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0f);
		}
	}
}
