/*
 * Drives a full-screen review page for a list of exam questions. It slides in over a previous
 * panel, shows one question per page through three reusable scroll views, and slides out again,
 * saving the page reached. init must run first: it picks the favourites list and data table for
 * the subject, fills the three views and starts waitTimeTra, which animates the panel in. PageView
 * events and Messenger broadcasts report page changes; the handlers reload a spare view, rotate
 * the left, middle and right references, update the page counter and reset the shared video
 * player. The favourite button changes the shared in-memory list and the database together.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PanelReview : MonoBehaviour {
	
	/// <summary>
	/// Hold the previous (Left), current (Middle) and next (Right) question. The page handlers swap
	/// the references, so the object each field names changes at run time while the field's role
	/// stays the same.
	/// </summary>
	public GameObject scrollHLeft;
	public GameObject scrollHMiddle;
	public GameObject scrollHRight;
	public GameObject scrollW;
	
	public GameObject buttonBack;
	public GameObject buttonFavourite;
	public GameObject buttonSet;
	public GameObject buttonNum;
	
	public GameObject panelSetInstantiate;
	public GameObject panelFavInstantiate;
	public GameObject panelSimulationHomeInstantiate;
	public GameObject video;
	public GameObject banner;
	
	/// <summary>
	/// Short-lived favourite toast, null when none is shown. onBack, onSet, onNum and both page
	/// events kill its tween and destroy it before doing anything else.
	/// </summary>
	GameObject panelFav;
	public GameObject mask;
	
	/// <summary>
	/// Key receiver that was active before this panel; onBack restores it.
	/// </summary>
	GameObject SaveReceiver;
	public GameObject panel_list;
	
	Vector3 touchPoint;		//触摸点
	
	/// <summary>
	/// 1-based page number; the question for page n is arrayInt[n-1].
	/// </summary>
	int currentPageNum=0;		//当前页码
	int type=1;
	int kemu=1;
	bool isFavourite;
	
	GameObject prePanel;
	
	System.Collections.Generic.List<int> FavouriteList;	//收藏列表
	System.Data.DataTable DT;
	
	/// <summary>
	/// 1-based row numbers into DT, one per page, in page order; row r is DT.Rows[r-1].
	/// </summary>
	int[] arrayInt;
	int	examID;
	/// <summary>
	/// Neighbour positions saved by onRetry and put back by onCancel.
	/// </summary>
	Vector3	saveScrollLeft;
	Vector3	saveScrollRight;
	
	void Start ()
	{
		
	}
	private void UIAdjustment(){
		//适配
		if(UIadaptation.getXY().x<=UIadaptation.getXY().y)
		{
			transform.localScale = new Vector3(transform.localScale.x*UIadaptation.getOnly(),transform.localScale.y*UIadaptation.getOnly(),1);
		}
	}
	
	//设置当前receiver
	private void setCurrentGO(){
		// Saved first so that onBack can hand key input back to whichever object had it.
		SaveReceiver = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = this.gameObject;	//设置当前接收者
	}
	
	/// <summary>
	/// obs must hold, in this order: subject, starting page, exam id, the int[] of row numbers, the
	/// list panel and the previous panel (which may be null). The starting page must lie in
	/// 1..arrayInt.Length, or the first loadData index is out of range.
	/// </summary>
	private void init(object[] obs){
		UIAdjustment();
		setCurrentGO();	//设置当前receiver
		setBanner();
		
		type = 21;
		kemu = (int)obs[0];
		currentPageNum = (int)obs[1];
		examID = (int)obs[2];
		arrayInt = obs[3] as int[];
		panel_list = obs[4] as GameObject;
		prePanel = obs[5] as GameObject;

		// Any subject other than 1 uses the subject-4 list and table.
		if(kemu == 1)	//初始化map
		{
			FavouriteList = Exchange.K1_favourite;
			DT = Exchange.DT1;
		}
		else
		{
			FavouriteList = Exchange.K4_favourite;
			DT = Exchange.DT4;
		}
		
		// Starts one screen-width to the side; waitTimeTra later slides it to x = 0.
		transform.localPosition = new Vector3(UIadaptation.getXY().x*6.4f,4.8f*UIadaptation.getXY().y,-2);
		
		
		scrollHMiddle.SendMessage("setInfo",new object[]{3,kemu,arrayInt.Length});
		scrollHLeft.SendMessage("setInfo",new object[]{3,kemu,arrayInt.Length});
		scrollHRight.SendMessage("setInfo",new object[]{3,kemu,arrayInt.Length});
		panel_list.GetComponent<PanelList>().init(arrayInt.Length,type,kemu,currentPageNum);
		
		scrollW.GetComponent<PageView>().currentPageNum = currentPageNum;
		//加载初始数据
		scrollHMiddle.SendMessage("loadData",arrayInt[currentPageNum-1]);
		if(currentPageNum>=2)
			scrollHLeft.SendMessage("loadData",arrayInt[currentPageNum-1-1]);
		if(currentPageNum<=arrayInt.Length-1)
			scrollHRight.SendMessage("loadData",arrayInt[currentPageNum+1-1]);
		scrollW.GetComponent<PageView>().maxPage = arrayInt.Length;
		
		// Parking positions while the panel slides in. waitTimeTra moves Left to -6.4 unless this
		// is page 1, and Right to -12.8 on the last page.
		scrollHLeft.transform.localPosition = new Vector3(6.4f+6.4f,0,0);
		scrollHMiddle.transform.localPosition = new Vector3(0,0,0);
		scrollHRight.transform.localPosition = new Vector3(6.4f,0,0);
		StartCoroutine(waitTimeTra(arrayInt.Length));		
		
		
		setFavourite();	//设置收藏按钮
		setNum();
		
		//设置背景颜色
		setNight();	//设置底色和夜间模式
	}
	/// <summary>
	/// Key handler for the receiver set in setCurrentGO; A and Escape both go back.
	/// </summary>
	private void onKeyCode(KeyCode kc){
		if(kc == KeyCode.A || kc == KeyCode.Escape)
		{
			onBack();
		}
		else if(kc == KeyCode.B)
		{
			ADControl.getInstance().DebugBannerHeight("100");
		}
	}
	private void setFavourite(){
		int current_id = 0;
		// Example: page 3 with arrayInt[2] = 57 reads DT.Rows[56] and checks its ID column against
		// FavouriteList.
		System.Data.DataRow dr = DT.Rows[arrayInt[currentPageNum-1]-1];
		current_id = int.Parse(dr["ID"].ToString());
		
		if(FavouriteList.Contains(current_id))
		{
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav_selected");
		}
		else
		{
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav");
		}
	}
	private void setNum()
	{
		// Shows, for example, "3/20" on the page-number button.
		buttonNum.transform.FindChild("t").GetComponent<tk2dTextMesh>().text = currentPageNum.ToString()+"/"+arrayInt.Length.ToString();
	}
	//设置夜间模式
	private void setNight()
	{
		onNight();
	}
	/// <summary>
	/// Also the handler for the "onNight" broadcast, so a night-mode change made elsewhere
	/// recolours this panel and its views while it is open.
	/// </summary>
	private void onNight(){
		scrollHLeft.SendMessage("onNight");
		scrollHRight.SendMessage("onNight");
		scrollHMiddle.SendMessage("onNight");
		panel_list.SendMessage("onNight");
		ADControl.getInstance().SetBannerMask(Exchange.isNight);
		
		if(Exchange.isNight)
		{
			mask.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightColorBG;
			this.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightColorBG;
			banner.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightADBanner;
		}
		else
		{
			mask.GetComponent<tk2dSlicedSprite>().color = Color.white;
			this.GetComponent<tk2dSlicedSprite>().color = Color.white;
			banner.GetComponent<tk2dSlicedSprite>().color = Color.white;
		}
	}
	/// <summary>
	/// Toggles the current question's favourite state. The sprite, the shared FavouriteList and the
	/// database row change together, then a toast is shown.
	/// </summary>
	private void onFavourite(){
		int intID = 0;							//题目ID
		int RID = arrayInt[currentPageNum-1];	//ID
		System.Data.DataRow dr = DT.Rows[arrayInt[currentPageNum-1]-1];
		intID = int.Parse(dr["ID"].ToString());
		string chapterid = dr["chapterid"].ToString(),strType = dr["strtppe"].ToString();
		
		if(FavouriteList.Contains(intID))
		{
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav");
			FavouriteList.Remove(intID);	//从列表删除
			DataBaseControl.getInstance().updateFavouriteData(intID,kemu,RID,chapterid,strType,"del");	//刷新数据库
			
			if(panelFav==null)
			{
				panelFav = Instantiate(panelFavInstantiate) as GameObject;
			}
			panelFav.transform.FindChild("t").GetComponent<tk2dTextMesh>().text = "取消收藏成功";
			// DOKill stops any earlier countdown, so repeated taps reuse one toast and restart its
			// 1.5 s life. Without it an older tween could destroy the toast early. The Z-scale
			// tween only serves as a timer before Destroy.
			panelFav.transform.DOKill();
			panelFav.transform.DOScaleZ(1f,1.5f).OnComplete(()=>{
				Destroy(panelFav);
			});
		}
		else
		{
			buttonFavourite.GetComponent<tk2dSprite>().SetSprite("exam_fav_selected");
			FavouriteList.Add(intID);	//添加到列表
			DataBaseControl.getInstance().updateFavouriteData(intID,kemu,RID,chapterid,strType,"add");	//刷新数据库
			
			if(panelFav==null)
			{
				panelFav = Instantiate(panelFavInstantiate) as GameObject;
			}
			panelFav.transform.FindChild("t").GetComponent<tk2dTextMesh>().text = "本题收藏成功";
			panelFav.transform.DOKill();
			panelFav.transform.DOScaleZ(1f,1.5f).OnComplete(()=>{
				Destroy(panelFav);
			});
		}
	}
	//返回
	private void onBack(){
		if(panelFav != null)
		{
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		//临时记录结果
		DataBaseControl.getInstance().updateExamResultIndex(examID,currentPageNum);
		
		arrayInt = null;
		
		// Lines both neighbours up beyond the middle view before the slide-out.
		scrollHRight.transform.localPosition = new Vector3(scrollHMiddle.transform.localPosition.x+6.4f,0,0);
		scrollHLeft.transform.localPosition = new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
		
		// Input stays locked until the slide-out completes and unlockAll runs in the callback.
		LockScreen.getInstance().lockAll();
		Messenger.Broadcast<bool>("onChangePage",true);
		if(prePanel != null)
		{
			prePanel.SetActive(true);
			// prePanel is reactivated and told the current page before the slide, so it is already
			// showing underneath.
			prePanel.SendMessage("onReflesh",currentPageNum);
		}
		
		if(prePanel == null)
		{
			ADControl.getInstance().BannerIsShow = true;
		}
		else
		{
			ADControl.getInstance().BannerIsShow = false;
		}
		this.transform.DOLocalMoveX(6.4f*UIadaptation.getXY().x,Exchange.PageMoveTime).OnComplete(()=>{
			ADControl.getInstance().SetBannerMask(false);
			ADControl.getInstance().removeGameObject(this.gameObject);
			LockScreen.getInstance().unlockAll();
			keyMonitor.getInstance().CurrentReceiver = SaveReceiver;	//还原当前接受者
			scrollHMiddle.SendMessage("clear");
			scrollHRight.SendMessage("clear");
			scrollHLeft.SendMessage("clear");
			video.GetComponent<MediaPlayerCtrl>().OnReady = null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
				
			// waitTimeTra made prePanel a child of this panel. Detaching it here keeps Destroy
			// from removing it together with this object.
			if(prePanel != null)
			{
				prePanel.transform.parent = null;
			}
			Destroy(this.gameObject);
			
		});
	}
	
	//设置
	private void onSet(){
		if(panelFav != null)
		{
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		GameObject panelSet = Instantiate(panelSetInstantiate) as GameObject;
		panelSet.SendMessage("init",this.gameObject);
	}
	
	//前往指定页面
	private void onNum(){
		if(panelFav != null)
		{
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		panel_list.SendMessage("show",this.gameObject);
	}
	
	//模拟考试
	private void onRetry(){
		// Both neighbours are stacked on one side of the middle view while the simulation panel is
		// open; onCancel puts them back.
		saveScrollLeft = scrollHLeft.transform.localPosition;
		saveScrollRight = scrollHRight.transform.localPosition;
		
		scrollHRight.transform.localPosition = new Vector3(scrollHMiddle.transform.localPosition.x-6.4f,0,0);
		scrollHLeft.transform.localPosition = new Vector3(scrollHMiddle.transform.localPosition.x-6.4f,0,0);
		GameObject panelSimulationHome = Instantiate(panelSimulationHomeInstantiate) as GameObject;
		panelSimulationHome.SendMessage("initReview",new object[]{kemu,panel_list,this.gameObject,arrayInt});
		LockScreen.getInstance().lockAll();
	}
	
	private void onCancel(){
		ADControl.getInstance().BannerIsShow = true;
		scrollHRight.transform.localPosition = saveScrollRight;
		scrollHLeft.transform.localPosition = saveScrollLeft;
	}
	/// <summary>
	/// Handles a finished swipe by recycling the view that is now two pages away. Example, going
	/// back from page 5 to 4: the old Right (page 6) loads page 3 and moves 6.4 before the old Left
	/// (page 4). The references then rotate, so Middle shows 4, Left 3 and Right 5. Going forward
	/// mirrors this. When no neighbour page exists, the recycled view loads 0.
	/// </summary>
	private void onPageMoveDone (int pageNum,PageView.Direction dir) {
		if(panelFav != null)
		{
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		// Direction None means the swipe snapped back; only the toast is cleared.
		if(dir == PageView.Direction.None)
			return;
		int num = 0;
		if(pageNum != currentPageNum){
			if(currentPageNum>pageNum)
			{
				GameObject tempLeft = scrollHLeft;
				GameObject tempMiddle = scrollHMiddle;
				GameObject tempRight = scrollHRight;
				
				if(pageNum-1>=1)	
				{
					scrollHRight.SendMessage("loadData",arrayInt[pageNum-1-1]);
				}
				else
				{
					scrollHRight.SendMessage("loadData",num);
				}
				
				
				scrollHRight.transform.localPosition = new Vector3(tempLeft.transform.localPosition.x-6.4f,0,0);
				
				scrollHLeft = tempRight;
				scrollHMiddle = tempLeft;
				scrollHRight = tempMiddle;
			}
			else
			{
				GameObject tempLeft = scrollHLeft;
				GameObject tempMiddle = scrollHMiddle;
				GameObject tempRight = scrollHRight;
				
				if(pageNum+1<=arrayInt.Length)	
				{
					scrollHLeft.SendMessage("loadData",arrayInt[pageNum+1-1]);
				}
				else
				{
					scrollHLeft.SendMessage("loadData",num);
				}
				
				
				scrollHLeft.transform.localPosition = new Vector3(tempRight.transform.localPosition.x+6.4f,0,0);
				
				scrollHLeft = tempMiddle;
				scrollHMiddle = tempRight;
				scrollHRight = tempLeft;
			}
			currentPageNum = pageNum;
			
			//如果滚动的是第一页，
			if(currentPageNum==1)
			{
				scrollHLeft.transform.localPosition = new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
			}
			else if(currentPageNum==arrayInt.Length)	//最后一页
			{
				scrollHRight.transform.localPosition = new Vector3(scrollHLeft.transform.localPosition.x-6.4f,0,0);
			}
			
			panel_list.SendMessage("onPageMoveDone",currentPageNum);
			
			// Resets the video on each real page change. The material is detached from the old
			// target, then playback is stopped and unloaded before "setMiddle" hands the player to
			// the new middle view.
			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null)
			{
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
			}
			video.GetComponent<MediaPlayerCtrl>().OnReady = null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
		}
		
		setFavourite();
		setNum();
	}
	
	//滑动最终完成
	private void onPageMoveDoneAny (int pageNum,PageView.Direction dir) {
		if(panelFav != null)
		{
			panelFav.transform.DOKill();
			Destroy(panelFav);
		}
		if(dir == PageView.Direction.None)
			return;
		if(pageNum != currentPageNum){
			if(currentPageNum>pageNum)
			{
				if(pageNum<=arrayInt.Length-1)	
					scrollHRight.SendMessage("loadData",arrayInt[pageNum+1-1]);
			}
			else
			{
				if(pageNum>=2)
					scrollHLeft.SendMessage("loadData",arrayInt[pageNum-1-1]);
			}
			
			currentPageNum = pageNum;
			
			//如果滚动的是第一页，
			if(currentPageNum==1)
			{
				scrollHLeft.transform.localPosition = new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
			}
			else if(currentPageNum==arrayInt.Length)	//最后一页
			{
				scrollHRight.transform.localPosition = new Vector3(scrollHLeft.transform.localPosition.x-6.4f,0,0);
			}
			
			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null)
			{
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
			}
			video.GetComponent<MediaPlayerCtrl>().OnReady = null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
		}
		setFavourite();
		setNum();
	}
	
	//做错
	private void onIncorrect(){
	}
	
	//做对
	private void onCorrect(){
	}
	
	/// <summary>
	/// Paired with OnDisable, so a disabled panel gets no page, list or night events.
	/// </summary>
	void OnEnable(){
		Messenger.AddListener<string>("onChangeList",onChangeList);
		scrollW.GetComponent<PageView>().OnPageMoveDone += onPageMoveDone;
		scrollW.GetComponent<PageView>().OnPageMoveDoneAny += onPageMoveDoneAny;
		Messenger.AddListener("onIncorrect",onIncorrect);
		Messenger.AddListener("onCorrect",onCorrect);
		Messenger.AddListener("onNight",onNight);
	}
	void OnDisable(){
		scrollW.GetComponent<PageView>().OnPageMoveDone -= onPageMoveDone;
		scrollW.GetComponent<PageView>().OnPageMoveDoneAny -= onPageMoveDoneAny;
		Messenger.RemoveListener("onIncorrect",onIncorrect);
		Messenger.RemoveListener("onCorrect",onCorrect);
		Messenger.RemoveListener<string>("onChangeList",onChangeList);
		Messenger.RemoveListener("onNight",onNight);
	}
	
	//改变当前章节目录返回页面
	private void onChangeList(string num){
		int receiveNum = int.Parse(num);
		if(receiveNum != currentPageNum){
			if(currentPageNum>receiveNum)
			{
				GameObject tempLeft = scrollHLeft;
				GameObject tempMiddle = scrollHMiddle;
				GameObject tempRight = scrollHRight;
				
				scrollHLeft.SendMessage("loadData",arrayInt[receiveNum-1]);
				if(receiveNum-1>=1)	
				{
					scrollHRight.SendMessage("loadData",arrayInt[receiveNum-1-1]);
				}
				
				scrollHRight.transform.localPosition = new Vector3(tempLeft.transform.localPosition.x-6.4f,0,0);
				scrollW.GetComponent<PageView>().moveToPage(receiveNum,15);
				
				scrollHLeft = tempRight;
				scrollHMiddle = tempLeft;
				scrollHRight = tempMiddle;
			}
			else
			{
				GameObject tempLeft = scrollHLeft;
				GameObject tempMiddle = scrollHMiddle;
				GameObject tempRight = scrollHRight;
				
				scrollHRight.SendMessage("loadData",arrayInt[receiveNum-1]);
				if(receiveNum+1<=arrayInt.Length)	
				{
					scrollHLeft.SendMessage("loadData",arrayInt[receiveNum+1-1]);
				}
				
				scrollHLeft.transform.localPosition = new Vector3(tempRight.transform.localPosition.x+6.4f,0,0);
				scrollW.GetComponent<PageView>().moveToPage(receiveNum,15);
				scrollHLeft = tempMiddle;
				scrollHMiddle = tempRight;
				scrollHRight = tempLeft;
			}
		}
	}
	
	//清除实例
	private void clear(){
		DataBaseControl.getInstance().updateExamResultIndex(examID,currentPageNum);
		
		arrayInt = null;
		scrollHMiddle.SendMessage("clear");
		scrollHRight.SendMessage("clear");
		scrollHLeft.SendMessage("clear");
		video.GetComponent<MediaPlayerCtrl>().OnReady = null;
		video.GetComponent<MediaPlayerCtrl>().Stop();
		video.GetComponent<MediaPlayerCtrl>().UnLoad();
		
		Destroy(this.gameObject);
	}
	/// <summary>
	/// Locks input, waits 0.3 s, then asks PageView to advance one page.
	/// </summary>
	private IEnumerator waitTime(){
		LockScreen.getInstance().lockAll();
		yield return new WaitForSeconds(0.3f);
		scrollW.GetComponent<PageView>().moveToNextPage(20);
	}
	/// <summary>
	/// Slide-in. After a 0.25 s pause, prePanel is parented under this panel so it moves with it,
	/// and the panel slides to x = 0. On completion the neighbours leave their parking spots, the
	/// video is reset and bound to the middle view, and prePanel is hidden. max is the page count
	/// and identifies the last page.
	/// </summary>
	private IEnumerator waitTimeTra(int max){
		LockScreen.getInstance().lockAll();
		yield return new WaitForSeconds(0.25f);
		if(prePanel != null)//如果有prePanel
		{
			prePanel.transform.parent = this.gameObject.transform;
		}
		this.transform.DOLocalMoveX(0*UIadaptation.getXY().x,Exchange.PageMoveTime).OnComplete(()=>{
			Messenger.Broadcast<bool>("onChangePage",false);
			LockScreen.getInstance().unlockAll();
			if(currentPageNum != 1)
			{
				scrollHLeft.transform.localPosition = new Vector3(-1*6.4f,0,0);
			}
			if(currentPageNum == max)
			{
				scrollHRight.transform.localPosition = new Vector3(-2*6.4f,0,0);
			}
			//如果存在视频播放则停止播放
			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null)
			{
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
			}
			video.GetComponent<MediaPlayerCtrl>().OnReady = null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
			
			if(prePanel != null)
			{
				prePanel.SetActive(false);
			}
			ADControl.getInstance().BannerIsShow = true;
		});
		
		
	}
	
	/// <summary>
	/// Measures bannerHeight screen pixels down from the banner's screen position, converts that
	/// point back into this panel's local space, and sizes the banner to the gap. Example: a banner
	/// at local y 4.8 and a point at 4.3 give a 640x50 banner and place scrollW at y 0.24 (-0.5 +
	/// 0.74).
	/// </summary>
	public void onChangeBannerHeight(int bannerHeight){

		var p = Camera.main.WorldToScreenPoint(banner.transform.position);
		var hitPos = Camera.main.ScreenToWorldPoint(new Vector3(0,(int)p.y-bannerHeight,0));
		var localPos = transform.InverseTransformPoint(hitPos);

		banner.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640,(banner.transform.localPosition.y - localPos.y)*100);

		scrollW.transform.localPosition = new Vector3(0,- (banner.transform.localPosition.y - localPos.y) + 0.74f,0);      //重置view
		
		scrollHLeft.SendMessage("RefleshLayout",localPos.y);
		scrollHRight.SendMessage("RefleshLayout",localPos.y);
		scrollHMiddle.SendMessage("RefleshLayout",localPos.y);
	}

	/// <summary>
	/// Same layout as onChangeBannerHeight, but it uses ADControl's current banner height and sends
	/// "setBanner" to the views. It also registers the panel with ADControl; onBack's completion
	/// removes that registration.
	/// </summary>
	public void setBanner(){

		var height = ADControl.getInstance().BannerHeight;

		var p = Camera.main.WorldToScreenPoint(banner.transform.position);
		var hitPos = Camera.main.ScreenToWorldPoint(new Vector3(0,(int)p.y-height,0));
		var localPos = transform.InverseTransformPoint(hitPos);
		
		banner.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640,(banner.transform.localPosition.y - localPos.y) * 100);
		
		scrollW.transform.localPosition = new Vector3(0,- (banner.transform.localPosition.y - localPos.y) + 0.74f,0);      //重置view
		
		scrollHLeft.SendMessage("setBanner",localPos.y);
		scrollHRight.SendMessage("setBanner",localPos.y);
		scrollHMiddle.SendMessage("setBanner",localPos.y);

		ADControl.getInstance().addGameObject(this.gameObject);
	}
}
