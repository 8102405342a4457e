/*
 * Runs a scrollable page whose buttons, banner sprite (CPA) and external callers each open a
 * WebViewBehavior that slides in from the right edge over the page. Opening adds the component if
 * it is absent, sets margins from the screen positions of pTop or p2/p3, loads a URL and starts a
 * Move; "onMoveInDone" then unlocks input and takes key focus. Closing slides the view out, and
 * "onMoveOutDone" destroys the component and hands key focus back. The Move callbacks are passed
 * by name as strings, so renaming those two methods breaks the open and close paths.
 */
using UnityEngine;

public class PageMain6 : MonoBehaviour {

	public GameObject panelMain;

	public GameObject buttonBack;
	public GameObject buttonRole;
	public GameObject buttonClose;
	public GameObject pTop;
	public GameObject p2,p3;
	public GameObject tUp, tDown;
	public GameObject[] buttons;

	public GameObject htmlBox;

	public Color colorPress;

	private GameObject caller;

	public GameObject CPA;

	public GameObject native;

	public bool isQuit;

	public WebViewBehavior webview;

	bool isNewPage6;

	// Use this for initialization
	void Start () {
		// Start calls the lowercase onEnable, not Unity's OnEnable, so handlers are subscribed
		// here; calling it again would subscribe them a second time.
		onEnable ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	float space = 0.15f;
	//p2为背景上方定位，p3为背景下方定位
	void UIAdjustment(GameObject newP3)
	{
		p3 = newP3;
		if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
			//长型手机处理
		}

		// The height between p2 and p3, in this object's local space, becomes the visible length
		// of the scroll area.
		float height = transform.InverseTransformPoint (p2.transform.position).y - transform.InverseTransformPoint (p3.transform.position).y;
		GetComponent<tk2dUIScrollableArea> ().VisibleAreaLength = height;
		if (Exchange.PageNum != 6)
			gameObject.transform.localPosition = new Vector3 (0f, -20f, 0f);
		
	}

	void setCurrentGO()
	{
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
	}

	void onKeyCode(KeyCode kc)
	{
		if (kc == KeyCode.A || kc == KeyCode.Escape) {
			// When the ADControl Page6 flag is set and the page was opened through onNewPage6, the
			// key is forwarded to panelMain's onBack instead of being handled here.
			if (ADControl.getInstance ().Page6 && isNewPage6) {
				panelMain.SendMessage ("onBack");
			} else {
				onBack ();
			}
		}
	}

	void onOldClose()
	{
		if (webview != null) {
			LockScreen.getInstance ().lockAll ();
			//横屏
			webview.Move (0, Screen.width, 0, 0, (int)(Exchange.PageMoveTime * 1000), gameObject.name, "onMoveOutDone");
			buttonRole.SetActive (true);
			buttonBack.SetActive (false);
			buttonClose.SetActive (false);
			
		}
		// Clearing the reference does not remove the component; onMoveOutDone finds it with
		// GetComponent and destroys it.
		webview = null;
	}

	void onBack()
	{
		if (webview != null) {
			// Web history is walked first, and the view slides out only once no back step is left.
			if(webview.isCanBack()){
				webview.goBack();
			}else{
				LockScreen.getInstance ().lockAll ();
				//横屏
				webview.Move (0, Screen.width, 0, 0, (int)(Exchange.PageMoveTime * 1000), gameObject.name, "onMoveOutDone");
				buttonRole.SetActive (true);
				buttonBack.SetActive (false);
				buttonClose.SetActive (false);
				
				webview = null;
			}
		}

	}

	void onEnable()
	{
		// The index runs from 1 to Length and reads i-1, which covers every element; an empty
		// array subscribes nothing.
		for (int i = 1; i <= buttons.Length; i++) {
			buttons[i-1].GetComponent<tk2dUIItem>().OnClickUIItem += onButtonPress;
			buttons[i-1].GetComponent<tk2dUIItem>().OnUpUIItem += onButtonUp;
			buttons[i-1].GetComponent<tk2dUIItem>().OnDownUIItem += onButtonDown;
		}

		CPA.GetComponent<tk2dUIItem>().OnClickUIItem += onButtonPressCPA;

		// The native ad reports height changes, which re-run the layout of CPA, native ad and
		// scroll length.
		native.GetComponent<NativeAd> ().OnChangeHeight (
			delegate(float h){
				onNaviteHeightCallback (h);
			});
		native.GetComponent<NativeAd>().setReport (false);
		native.GetComponent<NativeAd>().setScroll (false);

		native.GetComponent<NativeAd>().setID ("cpa");
		native.GetComponent<NativeAd>().showNative ();
	}

	void OnDisable()
	{
		onDisableNative ();
	}

	void onButtonPressCPA(tk2dUIItem source)
	{
		string UMengChannel = UnityControl.GetUMengChannel ();
		UnityControl.SendUMengClick ("AD_CLICK",UMengChannel);

		LockScreen.getInstance ().lockAll ();
		if (webview == null) {
			webview = gameObject.AddComponent <WebViewBehavior>();
		}
		//横屏
		Vector3 webViewPosition = Camera.main.WorldToScreenPoint (pTop.transform.position);
		// Screen y counts from the bottom while the margin counts from the top. For example, with
		// a 1920-pixel screen and pTop at y 1700, the top margin is 220.
		int top = Screen.height - (int)webViewPosition.y;

		webview.SetMargins (0, top, 0, 0);
		webview.LoadURL ("https://service.example/KLres/AD/ad-wts/");
		webview.SetVisibility (true);
		// The view starts at x = Screen.width and moves to 0. The duration is PageMoveTime seconds
		// converted to milliseconds.
		webview.Move (Screen.width, 0, 0, 0, (int)(Exchange.PageMoveTime * 1000), gameObject.name, "onMoveInDone");

		buttonRole.SetActive (false);
		buttonBack.SetActive (true);
		buttonClose.SetActive (ADControl.getInstance ().WebviewCanClose);
	}

	void onButtonPress(tk2dUIItem source)
	{
		LockScreen.getInstance ().lockAll ();
		if (webview == null) {
			webview = gameObject.AddComponent <WebViewBehavior>();
		}
		//横屏
		Vector3 webViewPosition = Camera.main.WorldToScreenPoint (pTop.transform.position);
		int top = Screen.height - (int)webViewPosition.y;
		
		webview.SetMargins (0, top, 0, 0);
		// Each button opens its own local page, chosen by the button object's name under
		// persistentDataPath/data/p6/.
		webview.LoadURL ("file://" + Application.persistentDataPath + "/data/p6/" + source.name + "/main.html");
		webview.SetVisibility (true);
		webview.Move (Screen.width, 0, 0, 0, (int)(Exchange.PageMoveTime * 1000), gameObject.name, "onMoveInDone");
		
		buttonRole.SetActive (false);
		buttonBack.SetActive (true);
	}

	void onButtonUp(tk2dUIItem source)
	{
		source.gameObject.GetComponent<tk2dSlicedSprite>().color = Color.white;
	}

	void onButtonDown(tk2dUIItem source)
	{
		source.gameObject.GetComponent<tk2dSlicedSprite>().color = colorPress;
	}

	void onMoveInDone(string state)
	{
		LockScreen.getInstance ().unlockAll ();
		htmlBox.SetActive (true);
		// The previous key receiver is saved before focus is taken, so onMoveOutDone can give it
		// back.
		caller = keyMonitor.getInstance ().CurrentReceiver;
		setCurrentGO ();
		if (isNewPage6) {
			//式样六计算布局
			float height = p2.transform.position.y - p3.transform.position.y;
			float position = (p2.transform.position.y + p3.transform.position.y) / 2;
			htmlBox.transform.position = new Vector3 (0f, position, htmlBox.transform.position.z);
			if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
				//长型手机处理
				htmlBox.GetComponent<BoxCollider> ().size = new Vector3 (6.4f, height / UIadaptation.getOnly (), 0.1f);
			} else
				htmlBox.GetComponent<BoxCollider> ().size = new Vector3 (6.4f, height, 0.1f);
		}
	}

	void onMoveOutDone(string state)
	{
		Destroy (GetComponent<WebViewBehavior> ());
		// The exit-to-page-1 path clears its flag and sends onTopic2 to panelMain. It does not
		// unlock input or set BannerIsShow here, unlike the other branch.
		if (Exchange.isOutPage6ForPage1) {
			Exchange.isOutPage6ForPage1 = false;
			htmlBox.SetActive (false);
			keyMonitor.getInstance ().CurrentReceiver = caller;
			//重新布局
			if (isNewPage6) {
				htmlBox.transform.localPosition = new Vector3 (0f, htmlBox.transform.localPosition.y, htmlBox.transform.localPosition.z);
			}
			panelMain.SendMessage ("onTopic2");

		} else {
			ADControl.getInstance().BannerIsShow = true;
			LockScreen.getInstance ().unlockAll ();
			htmlBox.SetActive (false);
			keyMonitor.getInstance ().CurrentReceiver = caller;
			//重新布局
			if (isNewPage6) {
				htmlBox.transform.localPosition = new Vector3 (0f, htmlBox.transform.localPosition.y, htmlBox.transform.localPosition.z);
			}
		}
	}

	void onCheckCPA()
	{
		// The sprite == null check makes the shift and the content growth happen only on the first
		// assignment; later calls just report AD_SHOW.
		if (ADControl.getInstance().WtsState && ADControl.getInstance().WtsSprite != null && CPA.GetComponent<SpriteRenderer>().sprite == null)
		{
			Sprite sprite = ADControl.getInstance().WtsSprite;
			CPA.GetComponent<SpriteRenderer>().sprite = sprite;
			// Pixel height divided by 100 gives world units. A 200-pixel texture moves CPA down 1
			// unit, gets a 2-unit collider and adds 2 to the content length.
			CPA.transform.localPosition += new Vector3 (0f, - sprite.texture.height / 100f / 2, 0f);
			CPA.GetComponent<BoxCollider> ().enabled = true;
			CPA.GetComponent<BoxCollider> ().size = new Vector3 (6.4f, sprite.texture.height / 100f, 0);
			//告诉滚动区域,长度变长
			GetComponent<tk2dUIScrollableArea>().ContentLength += sprite.texture.height / 100f;
		}
		if (CPA.GetComponent<SpriteRenderer>().sprite != null) {
			string UMengChannel = UnityControl.GetUMengChannel ();
			UnityControl.SendUMengClick ("AD_SHOW",UMengChannel);
		}
	}

	void onCheckNativeAndCPA()
	{
		native.GetComponent<NativeAd>().setReport (true);
		native.GetComponent<NativeAd>().setScroll (true);
		native.GetComponent<NativeAd>().showNative ();

		// This path neither shifts CPA nor grows the content. The onNaviteHeightCallback call at
		// the end sets positions and length absolutely instead.
		if (ADControl.getInstance().WtsState && ADControl.getInstance().WtsSprite != null && CPA.GetComponent<SpriteRenderer>().sprite == null)
		{
			Sprite sprite = ADControl.getInstance().WtsSprite;
			CPA.GetComponent<SpriteRenderer>().sprite = sprite;
			CPA.GetComponent<BoxCollider> ().enabled = true;
			CPA.GetComponent<BoxCollider> ().size = new Vector3 (6.4f, sprite.texture.height / 100f, 0);
		}
		if (CPA.GetComponent<SpriteRenderer>().sprite != null) {
			string UMengChannel = UnityControl.GetUMengChannel ();
			UnityControl.SendUMengClick ("AD_SHOW",UMengChannel);
		}

		onNaviteHeightCallback (native.GetComponent<NativeAd>().Height ());
	}

	void onQuitApp()
	{
		isQuit = true;
	}

	void onDisableNative()
	{
		// isQuit is set by onQuitApp, and it stops the native ad from being reconfigured while the
		// app quits.
		if (!isQuit) {
			native.GetComponent<NativeAd> ().setReport (false);
			native.GetComponent<NativeAd> ().setScroll (false);
		}
	}

	void onNaviteHeightCallback(float h)
	{
		Debug.Log("onNaviteHeightCallback : " + h);
		//滚动区域的基本高度为4.4
		if (CPA.GetComponent<SpriteRenderer>().sprite == null) {
			if (h == 0) {
				//CPA没有出现，Native也没有出现
				GetComponent<tk2dUIScrollableArea> ().ContentLength = 4.4f;
			} else {
				native.transform.localPosition = new Vector3(0f, - 2.472f, 0f);
				GetComponent<tk2dUIScrollableArea> ().ContentLength = 4.4f + h + 0.12f;
			}
		} else {
			if(h == 0){
				CPA.transform.localPosition = new Vector3(0f, -2.472f - CPA.GetComponent<SpriteRenderer>().sprite.texture.height / 100f / 2, 0f);
				GetComponent<tk2dUIScrollableArea> ().ContentLength = 4.4f + CPA.GetComponent<SpriteRenderer>().sprite.texture.height / 100f + 0.12f;
			}else{
				// Worked case: with a 300-pixel CPA texture (3 units) and h = 1.5, CPA's y is
				// -2.472 - 1.5 = -3.972. The native ad's y is -3.972 - 1.5 - 0.12 = -5.592, and
				// the content length is 4.4 + 3 + 0.12 + 1.5 = 9.02.
				CPA.transform.localPosition = new Vector3(0f, -2.472f - CPA.GetComponent<SpriteRenderer>().sprite.texture.height / 100f / 2, 0f);
				native.transform.localPosition = new Vector3 (0f, CPA.transform.localPosition.y - CPA.GetComponent<SpriteRenderer>().sprite.texture.height / 200f - 0.12f, 0f);
				GetComponent<tk2dUIScrollableArea> ().ContentLength = 4.4f + CPA.GetComponent<SpriteRenderer>().sprite.texture.height / 100f + 0.12f + h;
			}
		}
	}

	/// <summary>
	/// Recomputes the same visible length as UIAdjustment, without moving the page.
	/// </summary>
	public void RefleshLayout()
	{
		float height = transform.InverseTransformPoint (p2.transform.position).y - transform.InverseTransformPoint (p3.transform.position).y;
		GetComponent<tk2dUIScrollableArea> ().VisibleAreaLength = height;
	}

	//外部调用方法
	public void onNewPage6(string url)
	{
		//统计展示广告
		string UMengChannel = UnityControl.GetUMengChannel ();
		UnityControl.SendUMengClick ("PAGE6_SHOW",UMengChannel);

		// This flag switches onMoveInDone to the p2/p3 htmlBox layout and routes back keys to
		// panelMain.
		isNewPage6 = true;

		LockScreen.getInstance ().lockAll ();
		if (webview == null) {
			webview = gameObject.AddComponent <WebViewBehavior>();
		}
		Vector3 webViewPositionTop = Camera.main.WorldToScreenPoint (p2.transform.position);
		int top = Screen.height - (int)webViewPositionTop.y;
		Vector3 webViewPositionBottom = Camera.main.WorldToScreenPoint (p3.transform.position);
		// The bottom margin is p3's screen y as it stands, because screen y already counts up from
		// the bottom edge.
		int bottom = (int)webViewPositionBottom.y;
		
		webview.SetMargins (0, top, 0, bottom);
		webview.LoadURL (url);
		webview.SetVisibility (true);
		webview.Move (Screen.width, 0, 0, 0, (int)(Exchange.PageMoveTime * 1000), gameObject.name, "onMoveInDone");
		
		buttonRole.SetActive (false);
		buttonBack.SetActive (true);
		// The close button is only turned on here, never hidden, so its earlier state stays when
		// WebviewCanClose is false.
		if (ADControl.getInstance ().WebviewCanClose) {
			buttonClose.SetActive (true);
		}
	}

	public void onNewPage6Out()
	{
		// This does the same slide-out as onOldClose, but clears the reference only when a view
		// was open.
		if (webview != null) {
			LockScreen.getInstance ().lockAll ();
			webview.Move (0, Screen.width, 0, 0, (int)(Exchange.PageMoveTime * 1000), gameObject.name, "onMoveOutDone");
			buttonRole.SetActive (true);
			buttonBack.SetActive (false);
			buttonClose.SetActive (false);
			
			webview = null;
		}
	}

	public void onPageBack()
	{
		if (webview != null) {
			// goBack is called without an isCanBack check; callers can ask isWebviewCanBack first.
			webview.goBack();

		}
	}

	public bool isWebviewCanBack()
	{
		// Returns false when no web view is open.
		if(webview != null){
			return webview.isCanBack();
		}else{
			return false;
		}
	}


}
