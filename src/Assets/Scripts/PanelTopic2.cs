/*
 * Shows the feed variant of the sliding web-view panel: a native web view above a scrollable row
 * of labels, each tied to one page URL. Start runs init, which sends a show event, parks the panel
 * at the x closing returns to, takes keyboard focus and starts waitTimeTra; after the slide-in the
 * web view is attached and onData rebuilds labels from JSON cached under its own PlayerPrefs key
 * or shows a local error page while getTopic2Data fetches it. isRun and isGetData gate refreshes,
 * and onLoadStart re-highlights a label after back navigation. The close button also notifies
 * caller before sliding out, restoring banner, focus and input, and destroying the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Kogarasi.WebView;

/// <summary>
/// 百度百科界面相关类(Feed)
/// </summary>
public class PanelTopic2 : MonoBehaviour, IWebViewCallback
{
	/// <summary>
	/// 被按下时标签字体颜色
	/// </summary>
	public Color pressDown;
	/// <summary>
	/// 被抬起时标签字体颜色
	/// </summary>
	public Color pressUp;

	/// <summary>
	/// Its ContentLength is set by analysisJson from the total label width.
	/// </summary>
	public tk2dUIScrollableArea scroll;
	/// <summary>
	/// 选项实例化
	/// </summary>
    public GameObject labelInstantiate;
	/// <summary>
	/// 调用者
	/// </summary>
	GameObject caller;
	/// <summary>
	/// GQ内容物
	/// </summary>
	public GameObject content;
	/// <summary>
	/// 广告Banner
	/// </summary>
	public GameObject banner;
	/// <summary>
	/// WebView
	/// </summary>
	public WebViewBehavior webview;
	/// <summary>
	/// Top高度
	/// </summary>
	public GameObject pTop;
	/// <summary>
	/// WebView距离顶端高度
	/// </summary>
	int WebViewTop=0;
	/// <summary>
	/// WebView距离底端高度
	/// </summary>
	int WebViewBottom=0;
	/// <summary>
	/// 是否正在获取话题
	/// </summary>
	bool isRun=false;
	public string data=string.Empty;
	/// <summary>
	/// 选项数量
	/// </summary>
	int labelNum = 0;
	/// <summary>
	/// Web页面字典
	/// </summary>
	Dictionary<int,TopicLabelInfoBlock> list = new Dictionary<int,TopicLabelInfoBlock> ();
	/// <summary>
	/// 是否获取数据
	/// </summary>
	bool isGetData=false;
	/// <summary>
	/// 是否点击WebviewBack
	/// </summary>
	bool isChangeTitle=false;
	/// <summary>
	/// 关闭按钮GO
	/// </summary>
	public GameObject buttonClose;

	#region  基本

	/// <summary>
	/// The banner is hidden while the panel is open and shown again by both close paths.
	/// </summary>
	void Start () 
	{
		//关闭Banner
		ADControl.getInstance ().BannerIsShow = false;
		init ();
	}
	/// <summary>
	/// UI适配
	/// </summary>
	void UIAdjustment()
	{
		// Scaling by getOnly happens only when getXY's x is at most its y.
		if(UIadaptation.getXY().x<=UIadaptation.getXY().y)
		{
			gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(),1);
		}
		else
		{

		}

	}
	/// <summary>
	/// 设置监听
	/// </summary>
	void setCurrentGO()
	{
		//设置调用者GameObject
		caller = keyMonitor.getInstance().CurrentReceiver;
		// caller holds the previous receiver so closing can give focus back to it.
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
	}
	/// <summary>
	/// 键盘监听
	/// </summary>
	/// <param name="kc">KeyCode.</param>
	void onKeyCode(KeyCode kc)
	{	
		// A and Escape behave like the on-screen back button.
		if(kc == KeyCode.A || kc == KeyCode.Escape)
		{
			onBack();
		}
	}
		
	/// <summary>
	/// 初始化
	/// </summary>
	void init()
	{


		//Umeng统计
		string channel = UnityControl.GetUMengChannel ();
		// The show event is sent once per opening, before any layout or loading.
		UnityControl.SendUMengClick ("PAGE1_SHOW",channel);


		// Closing tweens back to this x, so waitTimeTra's move to 0 slides the panel in from the
		// same place.
		transform.localPosition = new Vector3 (6.4f * UIadaptation.getXY().x, UIadaptation.getXY().y * 4.8f, -2);
		LockScreen.getInstance ().lockAll ();
		setCurrentGO ();
		UIAdjustment ();
		setBanner ();
		StartCoroutine (waitTimeTra ());
		// Without WebviewCanClose the panel is left only by back navigation or onWebviewBack.
		if (!ADControl.getInstance ().WebviewCanClose) { 
			buttonClose.SetActive (false);
		}
		transform.Find ("contentUp/titleS").GetComponent<tk2dTextMesh> ().text = ADControl.getInstance ().Page1Title;
	}

	/// <summary>
	/// 关闭按钮点击事件
	/// </summary>
	void onButtonClose()
	{
		// Only this close path notifies caller; closing through onWebviewBack sends no such
		// message.
		caller.SendMessage ("page1Topic2Close");
		// The string form of StopCoroutine matches the string-started getTopic2Data, so a pending
		// fetch cannot parse into a panel that is closing.
		StopCoroutine ("getTopic2Data");
		if (webview != null) {
			webview.SetVisibility (false);
		}
		// Input is unlocked only in the tween callback, after focus is returned and just before
		// the panel is destroyed.
		LockScreen.getInstance ().lockAll ();
		transform.DOLocalMoveX (6.4f * UIadaptation.getXY().x, Exchange.PageMoveTime,false).OnComplete (delegate()
			{
				ADControl.getInstance().BannerIsShow = true;
				keyMonitor.getInstance ().CurrentReceiver = caller;
				LockScreen.getInstance ().unlockAll ();
				Destroy (gameObject); });
	}

	/// <summary>
	/// 返回按钮点击事件
	/// </summary>
	void onButtonBack()
	{
		if(webview!=null)
		{
			// History in the web view is used up first; with none left the panel closes, and
			// isChangeTitle tells onLoadStart to re-highlight the label of the page returned to.
			if(webview.isCanBack())
			{
				isChangeTitle=true;
				webview.goBack();
			}
			else
			{
				onButtonClose();
			}
		}
	}

	/// <summary>
	/// 物理返回键监听
	/// </summary>
	void onBack()
	{
		onButtonBack();
	}
		
	#endregion

	#region  Banner
	/// <summary>
	/// Computes the top margin from the banner sprite's height over 100 below pTop instead of from
	/// bannerHeight, taken through world to screen space and subtracted from Screen.height because
	/// screen y grows upward. Example: Screen.height 1920 and a point at screen y 1700 give a
	/// margin of 220.
	/// </summary>
	public void onChangeBannerHeight(int bannerHeight)
	{	
		float tempBannertoTop = pTop.transform.localPosition.y - (banner.GetComponent<tk2dSlicedSprite> ().dimensions.y/100f);
		float theWorldbPosY = transform.TransformPoint (new Vector3 (0f, tempBannertoTop, 0f)).y;
		WebViewTop = Screen.height - (int)Camera.main.WorldToScreenPoint(new Vector3(0f,theWorldbPosY,0f)).y;
		if (webview != null) {
			webview.SetMargins (0, WebViewTop, 0, WebViewBottom);
		}
	}

	public void onChangeBannerHeightExtra(int bannerHeight)
	{
		// Stored even without a web view so onData can apply it later.
		WebViewBottom=bannerHeight;
		if (webview != null) {
			webview.SetMargins (0, WebViewTop, 0, WebViewBottom);
		}
	}



	public void setBanner()
	{
		// First top margin from pTop's world y, flipped from bottom-up screen y like
		// onChangeBannerHeight.
		WebViewTop = Screen.height - (int)Camera.main.WorldToScreenPoint(new Vector3(0f,pTop.transform.position.y,0f)).y;
	}
	#endregion

	/// <summary>
	/// 动画
	/// </summary>
	/// <returns>The t.</returns>
	IEnumerator waitTimeTra()
	{
		LockScreen.getInstance ().lockAll ();
		yield return new WaitForSeconds (0.1f);
		// The web view is added, or the inspector one reused, only after the slide-in, and gets
		// its callback before onData runs.
		transform.DOLocalMoveX (0, Exchange.PageMoveTime, false).OnComplete (delegate {
			LockScreen.getInstance().unlockAll();
			if(webview==null)
			{
				webview=gameObject.AddComponent<WebViewBehavior>();
			}
			webview.setCallback(this);
			onData();
		});
	}

	/// <summary>
	/// 获取话题数据
	/// </summary>
	/// <returns>The topic data.</returns>
	IEnumerator getTopic2Data()
	{
		string url=string.Empty;
		// Fetches the feed list from its own endpoint, separate from the other panel.
		url = Exchange.WebServiceHttpHead + "MobileWP.asmx/GetBaiduAdContentFeeds";
		WWW www = new WWW (url);
		while(!www.isDone)
		{
			// The coroutine waits here until the download completes.
			yield return www;
		}
		// A failed request caches nothing and leaves isGetData false, so onReflesh will retry.
		if(www.error!=null)
		{

		}
		else
		{
			// The JSON pulled from the XML reply is cached under topic2Data and parsed into
			// labels; no page loads here, so the error page stays until a label tap or refresh.
			string json = MyTool.getJsonStringFromXml(www.text);
			PlayerPrefs.SetString("topic2Data",json);
			analysisJson(json);
			isGetData=true;
		}
		// Reset on success and failure alike so refreshes are accepted again.
		isRun = false;
	}

	/// <summary>
	/// 获取话题数据
	/// </summary>
	void onData()
	{
		// "null" is the fallback when the key is absent and means no data has been cached yet.
		string str = PlayerPrefs.GetString ("topic2Data", "null");
		if (str.Equals ("null")) {
			isGetData=false;
			webview.SetMargins (0, WebViewTop, 0, WebViewBottom);
			webview.LoadURL ("file:///android_asset/webview/webviewError.html");
			webview.SetVisibility (true);
			// Marked running before the start so concurrent refreshes are skipped.
			isRun = true;	
			StartCoroutine ("getTopic2Data");
			
		} else {
			isGetData=true;
			analysisJson (str);
			webview.SetMargins (0, WebViewTop, 0, WebViewBottom);
			// Opens the page with Sequence 1, the same label analysisJson highlights.
			webview.LoadURL (list [1].url);
			webview.SetVisibility (true);
		}
	}


	/// <summary>
	/// WebView返回回调
	/// </summary>
	/// <param name="str">String.</param>
	public void onWebviewBack(string str)
	{
		// Only "true" leaves the panel open; any other value closes it without notifying caller.
		if (str.Equals ("true")) {
			
		} else {
			StopCoroutine ("getTopic2Data");
			webview.SetVisibility (false);
			LockScreen.getInstance ().lockAll ();
			transform.DOLocalMoveX (6.4f * UIadaptation.getXY().x, Exchange.PageMoveTime,false).OnComplete (delegate()
				{
					ADControl.getInstance().BannerIsShow = true;
					keyMonitor.getInstance ().CurrentReceiver = caller;
					LockScreen.getInstance ().unlockAll ();
					Destroy (gameObject); });
		}
	}

	/// <summary>
	/// WebView开始加载页面
	/// </summary>
	/// <param name="url">URL.</param>
	public void onLoadStart(string url)
	{
		// Handles just the first load-start after goBack, clearing the flag either way; a URL
		// matching no label leaves the colors untouched.
		if (isChangeTitle) {
			string str = string.Empty;
			isChangeTitle = false;
			foreach (TopicLabelInfoBlock t in list.Values) {
				if (t.url.Equals (url)) {
					str = t.name;
					break;
				}
			}
			if (!str.Equals (string.Empty)) {
				foreach (TopicLabelInfoBlock t in list.Values) {
					if (t.name.Equals (str)) {
						t.label.GetComponent<tk2dTextMesh> ().color = pressDown;
					} else {
						t.label.GetComponent<tk2dTextMesh> ().color = pressUp;
					}
				}
			}
		}
	}

	/// <summary>
	/// WebView页面加载完成
	/// </summary>
	/// <param name="url">URL.</param>
	public void onLoadFinish(string url)
	{
	}

	/// <summary>
	/// WebView出现问题
	/// </summary>
	/// <param name="url">URL.</param>
	public void onLoadFail(string url)
	{
	}

	/// <summary>
	/// 页面刷新
	/// </summary>
	/// <param name="url">URL.</param>
	public void onReflesh(string url)
	{
		// While a fetch runs nothing happens; with data, an empty url reloads the cached list's
		// Sequence 1 page and a non-empty url loads as given; without data a fetch starts.
		if (isRun) {
			
		} else {
			if (isGetData) {
				if(url.Equals(string.Empty))
				{
					string str = PlayerPrefs.GetString ("topic2Data", "null");
					analysisJson (str);
					webview.SetMargins (0, WebViewTop, 0, WebViewBottom);
					webview.LoadURL (list [1].url);
					webview.SetVisibility (true);
				}
				else{
					webview.LoadURL(url);
				}
			} else {
				isRun=true;
				StartCoroutine ("getTopic2Data");
			}
		}


	}




	/// <summary>
	/// 解析每一个网页字段
	/// </summary>
	/// <param name="str">String.</param>
	void analysisJson(string str)
	{
		// Clearing first makes every parse replace the label row.
		clearList ();
		// The array is wrapped under a data key so the parser reads it as an object whose data
		// entry is the list.
		string bufferJosn = "{\"data\":" + str + "}";

		MyJson.JsonNode_Object jsonObj = MyJson.MyJson.Parse (bufferJosn) as MyJson.JsonNode_Object;
		IList<MyJson.IJsonNode> array = jsonObj["data"].AsList();
		labelNum = array.Count;
		//初始化每一个选项
		for (int i = 1; i <= labelNum; i++)
		{
			IDictionary<string, MyJson.IJsonNode> item = array[i-1].asDict();
			TopicLabelInfoBlock tli = new TopicLabelInfoBlock();
			tli.name = item["ConShortName"].ToString();
			tli.url = item["ConURL"].ToString();
			tli.seq = int.Parse(item["Sequence"].ToString());
			GameObject gotemp = (GameObject)GameObject.Instantiate(labelInstantiate);
			gotemp.GetComponent<tk2dTextMesh>().text = tli.name;
			tli.width = gotemp.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(tli.name).size.x;
			gotemp.GetComponent<tk2dUIItem>().OnClickUIItem+=onButtonLabel;
			tli.label = gotemp;

			// Keys are Sequence values; a duplicate throws from Add, and layout below reads keys 1
			// through labelNum, so they must be exactly that range.
			list.Add(tli.seq,tli);

		}

		
		//初始化第一层的选项
		float beginTextMeshPointX = -2.97f;
		float labelInterval = 0.3f;


		// Each label is centred at the running x plus half its width, then x advances by width
		// plus 0.3. From -2.97, widths 0.6 and 1.2 give centres -2.67 and -1.17 and end x 0.63.
		for (int i = 1; i <= labelNum; i++)
		{
			if(i==1)
			{
				list[i].label.GetComponent<tk2dTextMesh>().color = pressDown;
			}
			list[i].label.transform.parent=content.transform;
			list[i].label.transform.localScale=Vector3.one;
			list[i].label.transform.localPosition=new Vector3(beginTextMeshPointX+list[i].width/2,-0.32f,0f);
			beginTextMeshPointX=beginTextMeshPointX+list[i].width+labelInterval;
		}
		// Length from -3.2 to the end x: 0.63 + 3.2 = 3.83 in that example.
		scroll.ContentLength = beginTextMeshPointX - ( -3.2f);
	
	}

	/// <summary>
	/// 点击选项事件
	/// </summary>
	/// <param name="label">Label.</param>
	void onButtonLabel(tk2dUIItem label)
	{
		// Equality of GameObjects picks the tapped label, which turns pressDown and loads its URL.
		foreach (TopicLabelInfoBlock ba in list.Values) {
			if (ba.label.Equals (label.gameObject)) {
				ba.label.GetComponent<tk2dTextMesh> ().color = pressDown;
				webview.LoadURL (ba.url);
			} else {
				ba.label.GetComponent<tk2dTextMesh> ().color = pressUp;
			}
		}
	}

	/// <summary>
	/// 清理列表
	/// </summary>
	void clearList()
	{
		if (list != null && list.Count > 0) {
			foreach (TopicLabelInfoBlock ba in list.Values) {
				Destroy (ba.label);
				ba.label=null;
			}
			// Emptied after the loop because changing the dictionary during enumeration of Values
			// would throw.
			list.Clear ();
		}
	}
}
