/*
 * Runs a two-page login panel: the first page holds an ID typed on the on-screen keyboard and a
 * chosen school, and the second lists schools fetched from a web service and filtered by a search
 * text. init slides the panel in and takes over the key receiver, and Update copies keyboard text
 * into whichever page pageNum marks. getSchools builds one tile per school, and onButtonPress
 * turns a tile into schoolID and slides back. Logging in or out writes the ID and school to
 * Exchange and PlayerPrefs and broadcasts "onChangeRole".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MyJson;
using Mono.Data.Sqlite;

public class PanelLogin : MonoBehaviour {

	/// <summary>
	/// Receiver that held key input before this panel; onBack hands input back to it when the panel
	/// closes.
	/// </summary>
	private GameObject caller;
	public GameObject tileInstantiate;
	public GameObject panelID;
	public GameObject panelSchool;
	public GameObject pTop;
	public GameObject buttonReflesh;
	public GameObject buttonLogin;
	public GameObject title;
	public tk2dTextMesh idText;
	public tk2dTextMesh searchText;
	public tk2dTextMesh selectSchool;
	/// <summary>
	/// Tiles keyed by their position in the fetched list, 0..n-1, so a key also indexes
	/// schollTileName; refleshScrollContent depends on that match.
	/// </summary>
	private Dictionary<int, GameObject> schoolTileAll = new Dictionary<int, GameObject> ();
	private List<string> schollTileName = new List<string> ();
	private string searchTextSave = string.Empty;
	/// <summary>
	/// Tiles that match the current search, in layout order; cleared and rebuilt on every refresh.
	/// </summary>
	private List<GameObject> currentTileSelect = new List<GameObject> ();
	/// <summary>
	/// 1 means the ID page is shown and 2 the school list; Update, onBack and onButtonPress branch
	/// on it.
	/// </summary>
	private int pageNum = 1;
	private string schoolID = string.Empty;
	private string userID = string.Empty;
	/// <summary>
	/// Vertical spacing of tiles in content units: tile i sits at y = -h/2 - i*h, so with 0.8 tile
	/// 2 is at -2.0, and content length is h times the tile count.
	/// </summary>
	private float tileHeigth = 0.8f;
	/// <summary>
	/// True while getSchools runs, so search and refresh presses are ignored and onBack knows to
	/// stop the coroutine.
	/// </summary>
	private bool isReflesh = false;
	private bool isAlreadyReflesh =false;
	/// <summary>
	/// True when init finds a stored user; while true the ID and school buttons do nothing and the
	/// login button logs out instead.
	/// </summary>
	private bool isLogin = false;
	public GameObject progress;
	public Color buttonPress;
	private TouchScreenKeyboard keyboard;
	void Start(){
		ADControl.getInstance ().BannerIsShow = false;
		init ();
	}
	void Update(){
		// Text is copied only while the keyboard is open, and keyboard must already have been
		// opened by onButtonID or onButtonSearch.
		if (TouchScreenKeyboard.visible) {
			if(pageNum==1){
				// Filtered through MyTool, then capped: any result of 20 or more characters, e.g.
				// 25, is cut to its first 19; userID always mirrors the shown text.
				string temp =MyTool.getLetterAndNumberByRegex(keyboard.text);
				if (temp.Length >= 20) {
					idText.text =temp.Substring(0,19);
					userID = idText.text;
				} else {
					idText.text =temp;
					userID = idText.text;
				}
			}else if(pageNum==2){
				// Search text is capped at 14 characters the same way; a non-empty query relays
				// out the list only when it differs from the last refreshed text.
				string temp =MyTool.getChineseByRegex(keyboard.text);
				if (temp.Length >= 15) {
					searchText.text =temp.Substring(0,14);
				} else {
					searchText.text =temp;
				}
				if(searchText.text==string.Empty){
					searchTextSave=searchText.text;
					refleshScrollContent();
				}else if(searchText.text!=searchTextSave){
					searchTextSave=searchText.text;
					refleshScrollContent();
				}
			}
		}
	}
	//UI拉伸
	void UIAdjustment(){
		// On portrait or square screens the whole panel is scaled uniformly by the adaptation
		// factor.
		if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
			this.gameObject.transform.localScale = new Vector3 (UIadaptation.getOnly (), UIadaptation.getOnly (), 1);
		} else {
			
		}
		this.transform.localPosition = new Vector3 (6.4f, UIadaptation.getXY ().y * 4.8f, -2f);
		// Visible scroll height is the distance from the top bar down to the screen bottom,
		// measured in panelSchool's local space so the scale applied above is accounted for.
		float tempHeight = pTop.transform.localPosition.y-panelSchool.transform.InverseTransformPoint (new Vector3 (6.4f, -4.8f*UIadaptation.getXY ().y, 0)).y ;
		panelSchool.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = tempHeight;
	}
	//设置类型为PanelLogin的gameobject
	void setCurrentGO(){
		caller = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}
	//返回键处理
	void onKeyCode(KeyCode kc){
		if (kc == KeyCode.Menu||kc == KeyCode.Escape) {
			onBack ();
		}
	}
	//初始化
	void init(){
		// Input stays locked until the slide-in tween completes.
		LockScreen.getInstance().lockAll();
		setCurrentGO ();
		UIAdjustment ();
		// Placed one page width to the right (x 6.4), then tweened to x 0.
		this.transform.localPosition = new Vector3 (6.4f, UIadaptation.getXY().y*4.8f, -6f);
		transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(delegate () {
			LockScreen.getInstance().unlockAll();
		});
		buttonReflesh.SetActive (false);
		// The spinner rotates forever; getSchools only toggles its visibility.
		progress.transform.DOLocalRotate (new Vector3 (0, 0, -360), 1, RotateMode.WorldAxisAdd).SetLoops (-1);
		progress.SetActive (false);
		// A stored user pre-fills both fields and switches the panel into logout mode.
		if (Exchange.UserID != string.Empty) {
			userID = Exchange.UserID;
			idText.text = Exchange.UserID;
			schoolID = Exchange.UserSchoolID;
			selectSchool.text = Exchange.UserSchoolName;
			buttonLogin.transform.FindChild("t").GetComponent<tk2dTextMesh> ().text = "注销";
			isLogin = true;
		}
	}
	void OnEnable(){
	}
	void OnDisable(){
		// Unhooks and destroys every tile and empties all three collections, so a later fetch
		// starts again from key 0.
		foreach (GameObject tile in schoolTileAll.Values) {
			tile.GetComponent<tk2dUIItem> ().OnDownUIItem -= onButtonDown;
			tile.GetComponent<tk2dUIItem> ().OnUpUIItem -= onButtonUp;
			tile.GetComponent<tk2dUIItem> ().OnClickUIItem -= onButtonPress;
			Destroy (tile);
		}
		schoolTileAll.Clear ();
		currentTileSelect.Clear ();
		schollTileName.Clear ();
	}
	/// <summary>
	/// 按下事件
	/// </summary>
	 void onButtonDown(tk2dUIItem source){
		source.GetComponent<tk2dSlicedSprite> ().color = buttonPress;
	}
	/// <summary>
	/// 取消按下事件
	/// </summary>
	 void onButtonUp(tk2dUIItem source){
		source.GetComponent<tk2dSlicedSprite> ().color = Color.white;
	}
	/// <summary>
	/// 栏位按压事件
	/// </summary>
	void onButtonPress(tk2dUIItem source){
		// Picking a school returns to the ID page; the tile's name holds the school ID set by
		// getSchools and its child "t" holds the shown name.
		pageNum = 1;
		LockScreen.getInstance().lockAll();
		buttonReflesh.SetActive (false);
		title.GetComponent<tk2dSprite> ().SetSprite ("login_title1");
		selectSchool.text = source.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text;
		schoolID = source.name;
		panelID.transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
			LockScreen.getInstance().unlockAll();
		});
		panelSchool.transform.DOLocalMoveX (6.4f, Exchange.PageMoveTime);
	}
	/// <summary>
	/// 按下登录按钮监测
	/// </summary>
	void onButtonLogin(){
		// Logout clears the fields and writes empty strings to Exchange and PlayerPrefs, so the
		// next init finds no user.
		if(isLogin){
		   userID = string.Empty;
		   idText.text = "请输入身份证号码";
		   schoolID = string.Empty;
		   selectSchool.text = "请选择驾校";
		   buttonLogin.transform.FindChild("t").GetComponent<tk2dTextMesh> ().text = "登录";
		   isLogin = false;
		   //注销后置空全局变量
		    Exchange.UserID=string.Empty;
		    Exchange.UserSchoolID=string.Empty;
		    Exchange.UserSchoolName=string.Empty;
		   //保存到本地数据
		    PlayerPrefs.SetString("UserID",Exchange.UserID);
		    PlayerPrefs.SetString("UserSchoolID",Exchange.UserSchoolID);
		    PlayerPrefs.SetString("UserSchoolName",Exchange.UserSchoolName);
		    Messenger.Broadcast("onChangeRole");
			UnityControl.Toast ("注销成功",ToastGravity.ToastGravityBottom);
		} else {
			// Both values must be set; the ID check comes first, so with both empty only the ID
			// message shows.
			if(userID==string.Empty){
				UnityControl.Toast("请输入身份证号码",ToastGravity.ToastGravityBottom);
			}else if(schoolID==string.Empty){
				UnityControl.Toast("请选择驾校",ToastGravity.ToastGravityBottom);
			}else{
				UnityControl.Toast("登录成功",ToastGravity.ToastGravityBottom);
				//登录后保存到全局变量
				Exchange.UserID = idText.text;
				Exchange.UserSchoolID = schoolID;
				Exchange.UserSchoolName = selectSchool.text;
				//保存到本地数据
				PlayerPrefs.SetString("UserID",Exchange.UserID);
				PlayerPrefs.SetString("UserSchoolID",Exchange.UserSchoolID);
				PlayerPrefs.SetString("UserSchoolName",Exchange.UserSchoolName);
				Messenger.Broadcast("onChangeRole");
				this.onBack();
			}
		}
	}
	/// <summary>
	/// 按下选择驾校按钮监测
	/// </summary>
	void onButtonSchool() {
		if(isLogin){
			return;
		}
		pageNum = 2;
		buttonReflesh.SetActive (true);
		title.GetComponent<tk2dSprite> ().SetSprite ("login_title2");
		LockScreen.getInstance ().lockAll ();
		// The list is fetched after the slide only when no tiles exist, so returning to this page
		// keeps the previous list.
		panelID.transform.DOLocalMoveX (-6.4f, Exchange.PageMoveTime).OnComplete (delegate() {
			LockScreen.getInstance ().unlockAll ();
			if (schoolTileAll.Count <= 0) {
				initScrollContent ();
			}
		});
		panelSchool.transform.DOLocalMoveX (0, Exchange.PageMoveTime);
	}
	/// <summary>
	/// 按下身份证输入按钮监测
	/// </summary>
	void onButtonID(){
		if(isLogin){
			return;
		}
		keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);
	}
	/// <summary>
	/// 按下搜索输入按钮监测
	/// </summary>
	void onButtonSearch(){
		if (isReflesh) {
			return;
		}
		// Clearing the search shows all tiles again before the keyboard opens for new text.
		searchText.text =string.Empty;
		searchTextSave =string.Empty;
		refleshScrollContent();
		keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);
	}
	/// <summary>
	/// 按下刷新驾校列表按钮监测
	/// </summary>
	void onButtonReflesh() {
		if (isReflesh) {
			return;
		}
		// Unlike opening the page, refresh always refetches and discards the existing tiles.
		searchText.text = "输入要选择的驾校名称";
		searchTextSave = string.Empty;
		initScrollContent ();
	}
	/// <summary>
	/// 初始化驾校滚动列表
	/// </summary>
	void initScrollContent() {
		progress.SetActive (true);
		// Old tiles are destroyed and the collections cleared before the fetch, so new keys
		// restart at 0 and line up with schollTileName.
		foreach (KeyValuePair<int, GameObject> k in schoolTileAll) {
			Destroy (k.Value);
		}
		schoolTileAll.Clear ();
		currentTileSelect.Clear ();
		schollTileName.Clear ();
		StartCoroutine ("getSchools");
	}
	/// <summary>
	/// 根据搜索情况刷新列表
	/// </summary>
	void refleshScrollContent(){
		currentTileSelect.Clear ();
		// An empty search restores every tile in dictionary order and scrolls to the top;
		// otherwise matches are packed from the top, e.g. two matches sit at -0.4 and -1.2 with
		// content length 1.6.
		if (searchText.text.Equals (string.Empty)) {
			int ij = 0;
			foreach (GameObject go in schoolTileAll.Values) {
				go.SetActive (true);
				go.transform.localPosition = new Vector3 (0, -1*(tileHeigth)/2 - ij * tileHeigth, 0);
				ij++;
			}
			panelSchool.GetComponent<tk2dUIScrollableArea>().ContentLength = tileHeigth*schoolTileAll.Count;
			panelSchool.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0);
		}else{
			foreach (KeyValuePair<int, GameObject> w in schoolTileAll) {
				if(schollTileName[w.Key].Contains(searchText.text)){
					currentTileSelect.Add(w.Value);
					w.Value.SetActive(true);
				}else{
					w.Value.SetActive(false);
				}
			}
			if(currentTileSelect.Count!=0){
				panelSchool.GetComponent<tk2dUIScrollableArea>().ContentLength = tileHeigth*currentTileSelect.Count;
				for(int ij =0; ij <= currentTileSelect.Count-1;ij++){
					currentTileSelect[ij].transform.localPosition = new Vector3 (0, -1*(tileHeigth)/2 - ij * tileHeigth, 0);
				}
			}else{
				panelSchool.GetComponent<tk2dUIScrollableArea>().ContentLength = 0;
			}
		}
	}
	/// <summary>
	/// 加载驾校数据
	/// </summary>
	IEnumerator getSchools() {
		// Closes the keyboard so search typing can't refresh the list while tiles are being
		// rebuilt.
		if (TouchScreenKeyboard.visible) {
			keyboard.active = false;
		}
		isReflesh = true;
		panelSchool.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0);
		string url = Exchange.WebServiceHttpHead+"DrivingTestWS.asmx/GetSchoolList";
		WWW www = new WWW(url);
		// Yielding the WWW suspends the coroutine until the request finishes.
		while (!www.isDone){
			yield return www;
		}
		if(www.error == null)
		{
			string json = MyTool.getJsonStringFromXml(www.text);
			// The JSON taken out of the XML response is wrapped under "data", so it parses as an
			// object whose "data" entry is the school array.
			string jsonData = "{\"data\":"+json+"}";
			JsonNode_Object dic = MyJson.MyJson.Parse (jsonData) as JsonNode_Object;
			IList<IJsonNode> arr = dic ["data"].AsList () ;
			for(int i=0;i<= arr.Count-1;i++){
				GameObject tile =(GameObject) Instantiate(tileInstantiate);
				tile.GetComponent<tk2dUIItem>().OnDownUIItem +=onButtonDown;
				tile.GetComponent<tk2dUIItem>().OnUpUIItem +=onButtonUp;
				tile.GetComponent<tk2dUIItem>().OnClickUIItem+=onButtonPress;
				tile.transform.parent =panelSchool.GetComponent<tk2dUIScrollableArea>().contentContainer.transform;
				tile.transform.localPosition = new Vector3 (0, -1*(tileHeigth)/2 - i * tileHeigth, 0);
				tile.transform.localScale = new Vector3 (1, 1, 1);
				IDictionary<string,IJsonNode> school =  arr [i].asDict ();
				// JXID becomes the tile name and is read back as schoolID in onButtonPress; JXNAME
				// is both the label and the search key.
				tile.name = school ["JXID"].ToString ();
				tile.transform.FindChild("t").GetComponent<tk2dTextMesh>().text =school ["JXNAME"].ToString ();
				schollTileName.Add (school ["JXNAME"].ToString ());
				schoolTileAll.Add(i,tile);
				school=null;
			}
			panelSchool.GetComponent<tk2dUIScrollableArea>().ContentLength = tileHeigth*arr.Count;
			arr.Clear();arr =null;
		} else {
			// On failure no tiles are added and the list height is 0.
			UnityControl.Toast("获取驾校列表失败，请重试",ToastGravity.ToastGravityBottom);
			panelSchool.GetComponent<tk2dUIScrollableArea>().ContentLength = 0;
		}
		progress.SetActive (false);
		isReflesh = false;
	}
	/// <summary>
	/// 返回按钮方法
	/// </summary>
	void onBack(){
		LockScreen.getInstance().lockAll();
		if (TouchScreenKeyboard.visible) {
			keyboard.active = false;
		}
		//在登录页面返回
		if (pageNum == 1) {
			// From the ID page the caller gets "onRight" and any fetch is stopped; after sliding
			// out, the key receiver is restored and the panel destroyed.
			caller.SendMessage ("onRight");
			if(isReflesh){
				// Stopping by name matches the string-started StartCoroutine in initScrollContent.
				StopCoroutine ("getSchools");
			}
			transform.DOLocalMoveX (6.4f*UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete (delegate () {
				keyMonitor.getInstance().CurrentReceiver = caller;
				LockScreen.getInstance().unlockAll();
				Destroy (this.gameObject);
			});
		}
		//在驾校列表界面返回
		else {
			// From the school page only the two sub-panels swap back, and the panel stays open.
			pageNum = 1;
			title.GetComponent<tk2dSprite> ().SetSprite ("login_title1");
			buttonReflesh.SetActive (false);
			panelID.transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
				LockScreen.getInstance().unlockAll();
			});
			panelSchool.transform.DOLocalMoveX (6.4f, Exchange.PageMoveTime);
		}
	}
}
