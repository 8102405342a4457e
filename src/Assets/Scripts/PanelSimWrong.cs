/*
 * Shows a list of SaveState entries as swipeable pages by reusing three page views (left, middle,
 * right), which are reloaded and repositioned as the user moves between pages. init receives its
 * data through an object array and picks the favourite list and DataTable for the subject. It
 * fills the first two views, then waitTimeTra slides the panel in. Page changes arrive from
 * PageView events or an "onChangeList" message; onPageMoveDone and onChangeList also swap the
 * three view references. Favourite toggles write to the shared list and the database, and onBack
 * slides the panel out and hands key input back to SaveReceiver.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System.Data;
using System;

public class PanelSimWrong : MonoBehaviour {

	/// <summary>
	/// The three page views. These references are swapped among themselves on page changes, so each
	/// field names a role (previous, current, next page), not a fixed object. Pages are 6.4 units
	/// apart, and later pages sit at larger x.
	/// </summary>
	public GameObject scrollHLeft;
	public GameObject scrollHMiddle;
	public GameObject scrollHRight;
	/// <summary>
	/// Gets key input back when onBack finishes its slide; set by init.
	/// </summary>
	private GameObject SaveReceiver;
	
	public GameObject panel_list;
	
	public GameObject scrollW;
	
	public GameObject buttonBack;
	public GameObject buttonFavourite;
	public GameObject buttonSet;
	public GameObject buttonNum;
	
	
	public GameObject panelSetInstantiate;
	public GameObject panelFavInstantiate;
	
	/// <summary>
	/// Toast that shows the favourite result. It is created on demand and destroyed after its 1.5
	/// second tween, or earlier when the user acts elsewhere.
	/// </summary>
	private GameObject panelFav;
	
	public GameObject mask;
	
	public GameObject video;
	public GameObject banner;
	
	public Color from;
	public Color to;
	
	private Vector3 touchPoint;
	
	/// <summary>
	/// Entries shown as pages: page p shows list[p-1]. Each entry's RealNum is a 1-based row index
	/// into DT.
	/// </summary>
	private List<SaveState> list ;
	
	/// <summary>
	/// 1-based number of the page held by the middle view.
	/// </summary>
	private int currentPageNum;
	
	/// <summary>
	/// 1 selects Exchange.K1_favourite and DT1; any other value selects the K4 list and DT4.
	/// </summary>
	private int kemu=1;
	
	private float colorTime;
	
	private bool isFavourite;
	
	private int max;
	
	private GameObject panelSim;

	/// <summary>
	/// Holds the same list object as the chosen Exchange favourite list, so Add and Remove here
	/// change that shared list too.
	/// </summary>
	private List<int> FavouriteList;
	
	private DataTable DT;
	
	void Start () {
	}
	
	/// <summary>
	/// Multiplies the x and y scale by UIadaptation.getOnly only when the adaptation x is not
	/// greater than its y; otherwise the scale is left as set.
	/// </summary>
	private void UIAdjustment(){
		if(UIadaptation.getXY().x<=UIadaptation.getXY().y){
			transform.localScale=new  Vector3(transform.localScale.x*UIadaptation.getOnly(),transform.localScale.y*UIadaptation.getOnly(),1);
		}
	}
	
	
	/// <summary>
	/// obs must hold, in this order, the subject int, the list panel, the receiver to restore on
	/// back, the List&lt;SaveState&gt; and the panelSim object. The list needs at least one entry,
	/// because list[0] is read unconditionally.
	/// </summary>
	private void init(object[] obs){
		LockScreen.getInstance().lockAll();
		// Starts off to the right of the screen; waitTimeTra later slides the panel to x=0.
		transform.localPosition=new Vector3(UIadaptation.getXY().x*6.4f,4.8f*UIadaptation.getXY().y,-2);
		
		kemu=(int)obs[0];
		panel_list=obs[1] as GameObject;
		SaveReceiver = obs[2] as GameObject;
		list=obs[3] as List<SaveState>;
		panelSim=obs[4] as GameObject;
		keyMonitor.getInstance().CurrentReceiver=gameObject;
		


		UIAdjustment();
		setBanner();
		 

		
		if(kemu==1){
			FavouriteList = Exchange.K1_favourite;
			DT=Exchange.DT1;
		}else{
			FavouriteList = Exchange.K4_favourite;
			DT=Exchange.DT4;
		}
		max=list.Count;
		
		int a=0;

		
		scrollHMiddle.SendMessage("setInfo",new object[]{11,kemu,list.Count});
		scrollHLeft.SendMessage("setInfo",new object[]{11,kemu,list.Count});
		scrollHRight.SendMessage("setInfo",new object[]{11,kemu,list.Count});
		
		// The list panel and PageView both use the entry count as the page count and start at page
		// 1.
		panel_list.GetComponent<PanelList>().init(list.Count, 11, kemu,1);
		scrollW.GetComponent<PageView>().maxPage=list.Count;
		scrollW.GetComponent<PageView>().currentPageNum=1;
		currentPageNum=1;
		
		// Page 1 has no previous page, so the left view gets an empty load (0, null).
		scrollHMiddle.SendMessage("loadDataObject",new object[]{list[1-1].RealNum,list[1-1]});
		scrollHLeft.SendMessage("loadDataObject",new object[]{0,null});
		// With a single entry the right view is not loaded and keeps whatever it held.
		if(list.Count>=2){
			scrollHRight.SendMessage("loadDataObject",new object[]{list[1].RealNum,list[1]});
		}
		
		
		// The unused left view is parked at 12.8, beyond the right view at 6.4.
		scrollHLeft.transform.localPosition=new Vector3(12.8f,0,0);
		scrollHMiddle.transform.localPosition=new Vector3(0,0,0);
		scrollHRight.transform.localPosition=new Vector3(6.4f,0,0);
		

		

		setFavourite();
		setNum();
		setNight();

		
		StartCoroutine(waitTimeTra());
	}
	
	

	/// <summary>
	/// Reattaches the given panelSim and slides this panel back in. On arrival it parks the spare
	/// views: on page 1 right goes to +6.4 and left to +12.8; on the last page left goes to -6.4
	/// and right to -12.8; otherwise they sit at ±6.4. A single-page list overrides this with
	/// ±12.8.
	/// </summary>
	private void show(GameObject go ){
		keyMonitor.getInstance().CurrentReceiver=gameObject;
		panelSim=go;
		panelSim.transform.parent=gameObject.transform;
		
		
		LockScreen.getInstance().lockAll();
		transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{
			ADControl.getInstance().BannerIsShow=true;
			LockScreen.getInstance().unlockAll();
			if(currentPageNum==1){
				scrollHRight.transform.localPosition=new  Vector3(scrollHMiddle.transform.localPosition.x+6.4f,0,0);
				scrollHLeft.transform.localPosition=new  Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
			}else if(currentPageNum==max){
				scrollHLeft.transform.localPosition=new  Vector3(scrollHMiddle.transform.localPosition.x-6.4f,0,0);
				scrollHRight.transform.localPosition=new  Vector3(scrollHLeft.transform.localPosition.x-6.4f,0,0);
			}else{
				scrollHLeft.transform.localPosition=new  Vector3(scrollHMiddle.transform.localPosition.x-6.4f,0,0);
				scrollHRight.transform.localPosition=new  Vector3(scrollHMiddle.transform.localPosition.x+6.4f,0,0);
			}
			
			
			if(max==1){
				scrollHLeft.transform.localPosition=new  Vector3(scrollHMiddle.transform.localPosition.x-12.8f,0,0);
				scrollHRight.transform.localPosition=new  Vector3(scrollHMiddle.transform.localPosition.x+12.8f,0,0);
			}
		});
	}
	
	
	
	
	/// <summary>
	/// A and Escape both act as back; B sets a debug banner height of "100".
	/// </summary>
	private void onKeyCode(KeyCode kc){
		if(kc==KeyCode.A || kc==KeyCode.Escape){
			onBack();
		}else if(kc==KeyCode.B){
			ADControl.getInstance().DebugBannerHeight("100");
		}
	}
	
	/// <summary>
	/// Reads the current entry's DT row and shows the selected sprite when that row's ID is in
	/// FavouriteList. Example: page 3 with list[2].RealNum 17 reads DT.Rows[16].
	/// </summary>
	private void setFavourite(){
		int num=0;
		DataRow thisQuestion=DT.Rows[list[currentPageNum-1].RealNum-1];
		num=int.Parse(thisQuestion["ID"].ToString());
		
		if(FavouriteList.Contains(num) ){
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav_selected");
		}else{
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav");
		}
	}
	
	/// <summary>
	/// Writes the counter as "current/total", for example "3/10".
	/// </summary>
	private void setNum(){
		buttonNum.transform.FindChild("t").GetComponent<tk2dTextMesh>().text=currentPageNum.ToString()+"/"+list.Count.ToString();
	}
	
	private void setNight(){
		onNight();
	}
	
	/// <summary>
	/// Also runs on the "onNight" message. It forwards the message to the three views and the list
	/// panel, then tints the mask, the background and the banner according to Exchange.isNight.
	/// </summary>
	private void onNight(){
		scrollHLeft.SendMessage("onNight");
		scrollHRight.SendMessage("onNight");
		scrollHMiddle.SendMessage("onNight");
		panel_list.SendMessage("onNight");
		ADControl.getInstance().SetBannerMask(Exchange.isNight);
			
		if(Exchange.isNight){
			mask.GetComponent<tk2dSlicedSprite>().color=StaticValues.nightColorBG;
			GetComponent<tk2dSlicedSprite>().color=StaticValues.nightColorBG;
			banner.GetComponent<tk2dSlicedSprite>().color=StaticValues.nightADBanner;
		}else{
			mask.GetComponent<tk2dSlicedSprite>().color=Color.white;
			GetComponent<tk2dSlicedSprite>().color=Color.white;
			banner.GetComponent<tk2dSlicedSprite>().color=Color.white;
		}
	}
	
	
	/// <summary>
	/// Toggles the current entry's favourite by its ID column. It updates the button sprite,
	/// FavouriteList and the database, passing the realNum, chapterid and strtppe values, then
	/// shows the toast with a removal or an added message.
	/// </summary>
	private void onFavourite(){

		int num=0;
		DataRow thisQuestion=DT.Rows[list[currentPageNum-1].RealNum-1];
		int realNum=list[currentPageNum-1].RealNum;
		num=int.Parse(thisQuestion["ID"].ToString());
		string chapterid = thisQuestion["chapterid"].ToString();
		string strtpe = thisQuestion["strtppe"].ToString();
		
		
		if(FavouriteList.Contains(num) ){
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav");
			FavouriteList.Remove(num);
			//remove database
			DataBaseControl.getInstance().updateFavouriteData(num,kemu,realNum,chapterid,strtpe,"del");
			// Unity compares a destroyed object as equal to null, so a toast already destroyed by
			// its timer is instantiated again here.
			if(panelFav==null){
				panelFav=Instantiate(panelFavInstantiate) as GameObject;
			}
			panelFav.transform.FindChild("t").GetComponent<tk2dTextMesh>().text="取消收藏成功";
			// DOKill cancels the pending tween, so an earlier OnComplete cannot destroy the toast
			// being reused. The Z-scale tween over 1.5 seconds serves only as the display timer.
			panelFav.transform.DOKill();
			panelFav.transform.DOScaleZ(1,1.5f).OnComplete(()=>{
				Destroy(panelFav);
			});
		}else{
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav_selected");
			FavouriteList.Add(num);
			//add database
			DataBaseControl.getInstance().updateFavouriteData(num,kemu,realNum,chapterid,strtpe,"add");
			if(panelFav==null){
				panelFav=Instantiate(panelFavInstantiate) as GameObject;
			}
			panelFav.transform.FindChild("t").GetComponent<tk2dTextMesh>().text="本题收藏成功";
			panelFav.transform.DOKill();
			panelFav.transform.DOScaleZ(1,1.5f).OnComplete(()=>{
				Destroy(panelFav);
			});	
		}
	}
	
	
	private void onExplain(){

		// Only the middle view handles the explain action.
		scrollHMiddle.SendMessage("onButtonExplain");
	}
	
	/// <summary>
	/// Parks both spare views to the right of the middle, then slides the panel off-screen with
	/// input locked. When the slide ends, it detaches panelSim and returns key input to
	/// SaveReceiver.
	/// </summary>
	private void onBack(){
		ADControl.getInstance().BannerIsShow=false;
		if(panelFav!=null){
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		scrollHRight.transform.localPosition=new  Vector3(scrollHMiddle.transform.localPosition.x+6.4f,0,0);
		scrollHLeft.transform.localPosition=new  Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
		
		
		LockScreen.getInstance().lockAll();
		transform.DOLocalMoveX(6.4f*UIadaptation.getXY().x,Exchange.PageMoveTime).OnComplete(()=>{
			ADControl.getInstance().SetBannerMask(false);
			panelSim.transform.parent=null;
			
			LockScreen.getInstance().unlockAll();
			keyMonitor.getInstance().CurrentReceiver=SaveReceiver;
		});
	}
	
	/// <summary>
	/// Removes the toast and opens a settings panel, sending this object to the new panel's init.
	/// </summary>
	private void onSet(){
		if(panelFav!=null){
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		GameObject panelSet=Instantiate(panelSetInstantiate) as GameObject;
		panelSet.SendMessage("init",gameObject);
	}
	
	/// <summary>
	/// Removes the toast and tells the list panel to show, passing this object.
	/// </summary>
	private void onNum(){
		if(panelFav!=null){
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		panel_list.SendMessage("show",gameObject);
	}
	
	/// <summary>
	/// Runs when PageView finishes a swipe. Direction None only clears the toast. Moving back, the
	/// right view loads the page before the new page and moves left of the old left view. The roles
	/// then rotate: old left becomes middle, old middle becomes right, and old right becomes left.
	/// Moving forward mirrors this. Example: swiping from page 5 to 4 loads list[2], which is page
	/// 3, into the right view.
	/// </summary>
	private void onPageMoveDone(int pageNum,PageView.Direction dir){
		if(panelFav!=null){
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		if(dir==PageView.Direction.None){
			return;
		}
		
		if(pageNum!=currentPageNum){
			if(currentPageNum>pageNum){
				
				GameObject gol=scrollHLeft;
				GameObject gom=scrollHMiddle;
				GameObject gor=scrollHRight;
				// On page 1 there is nothing before it, so the view that becomes left keeps its
				// old content.
				if(pageNum-1>=1){
					scrollHRight.SendMessage("loadDataObject",new object[]{list[pageNum-1-1].RealNum,list[pageNum-1-1]});
				}
				
				scrollHRight.transform.localPosition=new Vector3(gol.transform.localPosition.x-6.4f,0,0);
				
				scrollHLeft=gor;
				scrollHMiddle=gol;
				scrollHRight=gom;
			}else{
				GameObject gol=scrollHLeft;
				GameObject gom=scrollHMiddle;
				GameObject gor=scrollHRight;
				if(pageNum+1<=list.Count){
					scrollHLeft.SendMessage("loadDataObject",new object[]{list[pageNum+1-1].RealNum,list[pageNum+1-1]});
				}
				
				scrollHLeft.transform.localPosition=new Vector3(gor.transform.localPosition.x+6.4f,0,0);
				scrollHLeft=gom;
				scrollHMiddle=gor;
				scrollHRight=gol;
			}
			currentPageNum=pageNum;
			
			
			// At either end one neighbour does not exist, so that spare view is parked two slots
			// away on the other side: on page 1 left goes beyond right, and on the last page right
			// goes before left.
			if(currentPageNum==1){
				scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
			}else if(currentPageNum==list.Count){
				scrollHRight.transform.localPosition=new Vector3(scrollHLeft.transform.localPosition.x-6.4f,0,0);
			}
			
			// Keeps the list panel's selection in step with the new page.
			panel_list.SendMessage("onPageMoveDone",currentPageNum);
			// The shared video player is detached from the old material, stopped and unloaded.
			// Only then does "setMiddle" pass it to the new middle view.
			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null){
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material=null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial=null;
			}
			video.GetComponent<MediaPlayerCtrl>().OnReady=null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
		}
		setFavourite();
		setNum();
	}
	
	/// <summary>
	/// Like onPageMoveDone, but it only reloads a neighbour and never swaps the view references or
	/// notifies the list panel. Moving back loads page pageNum+1 into the right view; moving
	/// forward loads page pageNum-1 into the left view.
	/// </summary>
	private void onPageMoveDoneAny(int pageNum,PageView.Direction dir){
		if(panelFav!=null){
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		if(dir==PageView.Direction.None){
			return;
		}
		
		if(pageNum!=currentPageNum){
			if(currentPageNum>pageNum){
				
				if(pageNum+1<=list.Count){
					scrollHRight.SendMessage("loadDataObject",new object[]{list[pageNum+1-1].RealNum,list[pageNum+1-1]});
				}
				
			}else{
				
				if(pageNum-1>=1){
					scrollHLeft.SendMessage("loadDataObject",new object[]{list[pageNum-1-1].RealNum,list[pageNum-1-1]});
				}
				
			}
			currentPageNum=pageNum;
			
			
			if(currentPageNum==1){
				scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
			}else if(currentPageNum==list.Count){
				scrollHRight.transform.localPosition=new Vector3(scrollHLeft.transform.localPosition.x-6.4f,0,0);
			}
			
			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null){
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material=null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial=null;
			}
			video.GetComponent<MediaPlayerCtrl>().OnReady=null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
		}
		setFavourite();
		setNum();
	}
	
	/// <summary>
	/// Each subscription made here is removed in OnDisable, so events and messages reach this panel
	/// only while it is enabled.
	/// </summary>
	void OnEnable () {
		Messenger.AddListener<string>("onChangeList",onChangeList);
		scrollW.GetComponent<PageView>().OnPageMoveDone+=onPageMoveDone;
		scrollW.GetComponent<PageView>().OnPageMoveDoneAny+=onPageMoveDoneAny;
		Messenger.AddListener("onNight",onNight);
	}
	
	void OnDisable(){
		scrollW.GetComponent<PageView>().OnPageMoveDone-=onPageMoveDone;
		scrollW.GetComponent<PageView>().OnPageMoveDoneAny-=onPageMoveDoneAny;
		Messenger.RemoveListener<string>("onChangeList",onChangeList);
		Messenger.RemoveListener("onNight",onNight);
	}
	
	
	
	/// <summary>
	/// Jumps to the page in num; non-numeric text makes int.Parse throw. Going back, the left view
	/// loads the target and the right view loads the page before it. The right view moves left of
	/// the left view, PageView moves there with 15, and the roles rotate as in onPageMoveDone.
	/// Going forward mirrors this. currentPageNum is not changed here.
	/// </summary>
	private void onChangeList( string num){
		int numm=int.Parse(num);
		if(numm!=currentPageNum){
			if(currentPageNum>numm){
				GameObject gol=scrollHLeft;
				GameObject gom=scrollHMiddle;
				GameObject gor=scrollHRight;
				
				scrollHLeft.SendMessage("loadDataObject",new object[]{list[numm-1].RealNum,list[numm-1]});
				if(numm-1>=1){
					scrollHRight.SendMessage("loadDataObject",new object[]{list[numm-1-1].RealNum,list[numm-1-1]});
				}
				
				
				scrollHRight.transform.localPosition=new Vector3(gol.transform.localPosition.x-6.4f,0,0);
				scrollW.GetComponent<PageView>().moveToPage(numm,15);
				scrollHLeft=gor;
				scrollHMiddle=gol;
				scrollHRight=gom;
			}else{
				GameObject gol=scrollHLeft;
				GameObject gom=scrollHMiddle;
				GameObject gor=scrollHRight;
				
				scrollHRight.SendMessage("loadDataObject",new object[]{list[numm-1].RealNum,list[numm-1]});
				if(numm+1<=list.Count){
					scrollHLeft.SendMessage("loadDataObject",new object[]{list[numm+1-1].RealNum,list[numm+1-1]});
				}
				scrollHLeft.transform.localPosition=new Vector3(gor.transform.localPosition.x+6.4f,0,0);
				scrollW.GetComponent<PageView>().moveToPage(numm,15);
				scrollHLeft=gom;
				scrollHMiddle=gor;
				scrollHRight=gol;
			}
		}
	}
	
	
	/// <summary>
	/// Unregisters from ADControl, clears the three views, stops and unloads the video, drops the
	/// list and destroys this panel.
	/// </summary>
	private void clear(){
		ADControl.getInstance().removeGameObject(gameObject);
		scrollHMiddle.SendMessage("clear");
		scrollHRight.SendMessage("clear");
		scrollHLeft.SendMessage("clear");
		video.GetComponent<MediaPlayerCtrl>().OnReady=null;
		video.GetComponent<MediaPlayerCtrl>().Stop();
		video.GetComponent<MediaPlayerCtrl>().UnLoad();
		list=null;
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Locks input, waits 0.3 seconds, then asks PageView to advance one page with 20.
	/// </summary>
	IEnumerator waitTime(){
		LockScreen.getInstance().lockAll();
		yield return new WaitForSeconds(0.3f);
		scrollW.GetComponent<PageView>().moveToNextPage(20);
	}
	
	
	/// <summary>
	/// Waits 0.15 seconds with input locked, attaches panelSim, then slides in. On arrival it
	/// unlocks input, parks the spare views for the end pages, resets the video for the middle view
	/// and shows the banner. With one entry currentPageNum equals max, so right goes to -12.8 while
	/// left stays at 12.8.
	/// </summary>
	IEnumerator waitTimeTra(){
		LockScreen.getInstance().lockAll();
		
		
		
		yield return new WaitForSeconds(0.15f);
		panelSim.transform.parent=gameObject.transform;

		transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{

			LockScreen.getInstance().unlockAll();
			if(currentPageNum!=1){
				scrollHLeft.transform.localPosition=new  Vector3(-6.4f,0,0);
			}
			if(currentPageNum==max){
				scrollHRight.transform.localPosition=new  Vector3(-12.8f,0,0);
			}
			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null){
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material=null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial=null;
			}
			video.GetComponent<MediaPlayerCtrl>().OnReady=null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
			ADControl.getInstance().BannerIsShow=true;
		});
	}

	
	/// <summary>
	/// Takes the banner's screen y, moves bannerHeight pixels down and maps that point back to a
	/// local y. The banner height becomes the gap times 100, and scrollW moves down by the gap plus
	/// the 0.74 offset. Example: banner y 4.0 and finalPosy 3.0 give a 640×100 banner and scrollW y
	/// -0.26.
	/// </summary>
	public void onChangeBannerHeight(int bannerHeight)
	{
		Vector3 tagScreen=Camera.main.WorldToScreenPoint(banner.transform.position);
		Vector3 finalPos=Camera.main.ScreenToWorldPoint(new Vector3(0,(int)tagScreen.y-bannerHeight,0));
		float finalPosy = transform.InverseTransformPoint(finalPos).y;
		banner.GetComponent<tk2dSlicedSprite>().dimensions=new Vector2(640,(banner.transform.localPosition.y-finalPosy)*100);
		scrollW.transform.localPosition=new Vector3(0,-(banner.transform.localPosition.y-finalPosy)+0.74f,0);
		scrollHLeft.SendMessage("RefleshLayout",finalPosy);
		scrollHRight.SendMessage("RefleshLayout",finalPosy);
		scrollHMiddle.SendMessage("RefleshLayout",finalPosy);
	}
	
	/// <summary>
	/// Does the same layout as onChangeBannerHeight using ADControl's current height. The views
	/// receive "setBanner" instead of "RefleshLayout", and this object is registered with
	/// ADControl, which clear undoes.
	/// </summary>
	public void setBanner(){
		int bannerHeight = ADControl.getInstance().BannerHeight;
		Vector3 tagScreen=Camera.main.WorldToScreenPoint(banner.transform.position);
		Vector3 finalPos=Camera.main.ScreenToWorldPoint(new Vector3(0,(int)tagScreen.y-bannerHeight,0));
		float finalPosy = transform.InverseTransformPoint(finalPos).y;
		banner.GetComponent<tk2dSlicedSprite>().dimensions=new Vector2(640,(banner.transform.localPosition.y-finalPosy)*100);
		scrollW.transform.localPosition=new Vector3(0,-(banner.transform.localPosition.y-finalPosy)+0.74f,0);
		scrollHLeft.SendMessage("setBanner",finalPosy);
		scrollHRight.SendMessage("setBanner",finalPosy);
		scrollHMiddle.SendMessage("setBanner",finalPosy);
		ADControl.getInstance().addGameObject(gameObject);

	}
	
}
