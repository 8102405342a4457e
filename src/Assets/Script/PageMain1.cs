/*
 * A page of buttons, each opening a local HTML page in a web view that slides in from the right;
 * back slides the view out and destroys it. While the page is open, this object takes key input
 * from keyMonitor and afterwards hands it back to the previous receiver.
 */
using UnityEngine;
using DG.Tweening;

public class PageMain1 : MonoBehaviour
{
	public GameObject buttonBack;
	public GameObject buttonRole;
	public GameObject pTop;
	public GameObject p2;
	public GameObject p3;
	public GameObject htmlBox;
	public GameObject tUp;
	public GameObject tDown;
	public GameObject[] buttons;
	private GameObject caller;
	public WebViewBehavior webview;
	private float space = 0.15f;
	
	void Start()
	{
		// Calls the lowercase onEnable, which Unity does not invoke itself, so the button handlers
		// are subscribed here at start.
		onEnable();
	}

	private void UIAdjustment (GameObject newP3)
	{
		p3 = newP3;
		
		// The visible length is the vertical gap between p2 and p3 in this object's local space.
		float h = this.transform.InverseTransformPoint (p2.transform.position).y - this.transform.InverseTransformPoint (p3.transform.position).y;
		this.GetComponent<tk2dUIScrollableArea> ().VisibleAreaLength = h;
		if(Exchange.PageNum!=1){
			gameObject.transform.localPosition = new Vector3(0,-20,0);
		}
	}
	
	private void setCurrentGO()
	{
		keyMonitor.getInstance().CurrentReceiver = gameObject;
	}
	
	private void onKeyCode(KeyCode kc)
	{
		if(kc == KeyCode.Escape || kc == KeyCode.A)
		{
			onBack();
		}
	}
	
	private void onBack()
	{
		if(webview!=null)
		{
			LockScreen.getInstance().lockAll();
			// Slides the view off to the right over PageMoveTime converted to milliseconds;
			// onMoveOutDone is named by string as the callback.
			webview.Move(0, Screen.width, 0, 0, (int)(Exchange.PageMoveTime*1000), gameObject.name, "onMoveOutDone");
			buttonRole.SetActive(true);
			buttonBack.SetActive(false);
		}
		webview=null;
	}
	
	private void onButton(tk2dUIItem source)
	{
		LockScreen.getInstance().lockAll();
		if(webview==null)
		{
			webview = gameObject.AddComponent<WebViewBehavior>();
		}
		
		Vector3 topP = Camera.main.WorldToScreenPoint(pTop.transform.position);
		
		// Screen y grows upward, so this is pTop's distance from the top edge, used as the web
		// view's top margin.
		int distanceFromTop = Screen.height - (int)topP.y;
		webview.SetMargins(0,distanceFromTop,0,0);
		// The page folder is the clicked button's name.
		webview.LoadURL("file://"+Application.persistentDataPath+"/data/p1/"+source.name+"/main.html");
		webview.SetVisibility(true);//显示界面
		
		webview.Move(Screen.width, 0, 0, 0, (int)(Exchange.PageMoveTime*1000), gameObject.name, "onMoveInDone");
		
		buttonRole.SetActive(false);
		buttonBack.SetActive(true);
	}
	
	private void onMoveInDone(string state)
	{
		LockScreen.getInstance().unlockAll();
		htmlBox.SetActive(true);
		// Saves the previous key receiver before taking focus, so onMoveOutDone can restore it.
		caller  = keyMonitor.getInstance().CurrentReceiver;
	setCurrentGO();
	}
	
	private void onMoveOutDone(string state)
	{
		Destroy(GetComponent<WebViewBehavior>());
		ADControl.getInstance().BannerIsShow = true;
		LockScreen.getInstance().unlockAll();
		htmlBox.SetActive(false);
		keyMonitor.getInstance().CurrentReceiver = caller;
	}

	private void onEnable()
	{
		for(int i=0;i<=buttons.Length-1;i++)
		{
			buttons[i].GetComponent<tk2dUIItem>().OnClickUIItem+= onButton ;
		}
	}
	
	private void OnDisable()
	{
	}
	
	public void RefleshLayout()
	{
		float h = this.transform.InverseTransformPoint (p2.transform.position).y - this.transform.InverseTransformPoint (p3.transform.position).y;
		this.GetComponent<tk2dUIScrollableArea> ().VisibleAreaLength = h;
	}
}
