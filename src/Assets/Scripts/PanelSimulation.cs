/*
 * Runs a timed mock exam over randomly drawn or supplied question rows, reusing three question
 * panels that rotate as the user pages through. init or initReview receives kemu, the list panel,
 * the previous key receiver and the home panel, builds the page-to-row order, loads the first
 * pages and starts a one-second countdown. Answers arrive as onCorrect and onIncorrect messages,
 * fill arrayInfo, and either advance the page or open the commit dialog. onFinish scores the
 * attempt, stores it through DataBaseControl and shows the result panel, which offers retry,
 * wrong-answer review, share and upload. The timer, the dialogs, picture zoom and the back key all
 * share the isPause flag, and each slide-in dialog locks the screen until its tween completes.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System.Data;

public class PanelSimulation : MonoBehaviour
{

	public GameObject scrollHLeft;
	public GameObject scrollHMiddle;
	public GameObject scrollHRight;
	public GameObject scrollW;
	public GameObject buttonBack;
	public GameObject buttonFavourite;
	public GameObject buttonSet;
	public GameObject buttonTimer;
	public GameObject buttonNum;
	public GameObject panelSetInstantiate;
	public GameObject panelFavInstantiate;
	public GameObject panelLoginInstantiate;
	public GameObject panelSimWrongInstantiate;
	/// <summary>
	/// Dimming layer behind the pause panel. onTimer fades it between from and to over 0.2 s and
	/// hides it when the pause ends.
	/// </summary>
	public tk2dSlicedSprite maskPause;
	public GameObject panelDown;
	public GameObject panelPause;
	public GameObject panelCommit;
	public GameObject panelCommitBG;
	public GameObject panelCommitAuto;
	public GameObject panelCommitAutoBG;
	public GameObject panelAbandon;
	public GameObject panelAbandonBG;
	public GameObject panelFinish;
	public GameObject buttonShareMiddle;
	public GameObject buttonShareLeft;
	public GameObject buttonUpload;
	public GameObject buttonWrong;
	public GameObject buttonRetry;
	public tk2dTextMesh score;
	public tk2dTextMesh useTime;
	public tk2dTextMesh rightText;
	public tk2dTextMesh wrongText;
	public tk2dSprite role;
	public tk2dTextMesh schoolName;
	public tk2dSpriteAnimator an;
	public GameObject video;
	public GameObject banner;

	/// <summary>
	/// Start and end colours for every mask fade. Dialogs fade from→to when they open and to→from
	/// when they close.
	/// </summary>
	public Color from;
	public Color to;

	/// <summary>
	/// Pressed and released tints used only for the three finish-screen buttons that onButtonDown
	/// and onButtonUp match by name.
	/// </summary>
	public Color finishPress;
	public Color finishUp;

	public tk2dSlicedSprite maskCommit;
	public tk2dSlicedSprite maskCommitAuto;
	public tk2dSlicedSprite maskAbandon;

	public tk2dTextMesh timerText;

	public tk2dTextMesh commitText;
	public tk2dTextMesh commitAutoText;
	public tk2dTextMesh abandonText;

	GameObject panelFav;

	/// <summary>
	/// Recorded answers, keyed by question row number (the value stored in array), not by page. Its
	/// Count is the number of answered questions. Dictionary.Add throws if the same row is recorded
	/// twice.
	/// </summary>
	Dictionary<int,SaveState> arrayInfo=new Dictionary<int, SaveState> ();
	/// <summary>
	/// Filled in onFinish with every recorded answer whose Correct is false, then handed to the
	/// wrong-answer panel.
	/// </summary>
	List<SaveState> wrongList=new List<SaveState>();

	public Color buttonDownColor;

	public GameObject mask;

	/// <summary>
	/// Key receiver restored on keyMonitor when this view is dismissed.
	/// </summary>
	GameObject SaveReceiver;

	/// <summary>
	/// Selects the bank. 1 gives 100 questions and 45 minutes; any other value gives 50 questions
	/// and 30 minutes.
	/// </summary>
	int kemu=1;

	public GameObject panel_list;

	Vector3 touchPoint;

	/// <summary>
	/// Built in onFinish and reused by onShare for the elapsed-time part of the share text.
	/// </summary>
	string useTimeStr=string.Empty;

	/// <summary>
	/// Received in init and parented under this object until the slide-in ends. It is then detached
	/// and hidden, and the retry button activates it again.
	/// </summary>
	GameObject panelHome;

	GameObject panelSimWrong;
	public GameObject progress;


	/// <summary>
	/// True while the uploadData coroutine runs. It blocks a second upload and tells the exit paths
	/// to stop the upload.
	/// </summary>
	bool isReflesh;
	void Start ()
	{
	
	}



	/// <summary>
	/// Where getXY().x &lt;= getXY().y the whole panel is scaled by getOnly(). In either case the
	/// bottom bar is pinned at -4.8 times getXY().y.
	/// </summary>
	void UIAdjustment ()
	{
		if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
			transform.localScale = new Vector3 (transform.localScale.x * UIadaptation.getOnly (), transform.localScale.y * UIadaptation.getOnly (), 1);
				
		} else {
			
		}
		panelDown.transform.position=new Vector3(panelDown.transform.position.x,-4.8f*UIadaptation.getXY().y,panelDown.transform.position.z);

	}
	/// <summary>
	/// Expects obs[0] as the int kemu, obs[1] as the list panel, obs[2] as the previous key
	/// receiver and obs[3] as the home panel. The question order is drawn randomly by setArray().
	/// </summary>
	void init (object[] obs)
	{
		// Starts off to the right at x = 6.4 * getXY().x so that waitTimeTra can slide it to 0.
		transform.localPosition=new Vector3(UIadaptation.getXY().x*6.4f,4.8f*UIadaptation.getXY().y,-2);

		UIAdjustment ();
		setBanner();

		kemu = (int)obs [0];
		panel_list = obs [1] as GameObject;
		SaveReceiver = obs [2] as GameObject;
		// Must run after kemu is set, because the bank size and the row count both depend on it.
		setArray();
		
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
		

		if (kemu == 1) {
			FavouriteList=Exchange.K1_favourite;
			DT=Exchange.DT1;
			IncorrectList=Exchange.K1_incorrect;
		} else {
			FavouriteList=Exchange.K4_favourite;
			DT=Exchange.DT4;
			IncorrectList=Exchange.K4_incorrect;
		}

		// Exam length and limit: 2700 s shows 45:00 and 1800 s shows 30:00. The label is set here
		// because runTimer first writes it only after half a second.
		if (kemu == 1) {
			max = 100;
			time=2700;
			timerText.text="45:00";
		} else {
			max = 50;
			time=1800;
			timerText.text="30:00";
		}
		int tempCurrentPage = 0;
		



		// The home panel becomes a child so it moves with this view during the slide-in.
		panelHome = obs [3] as GameObject;
		panelHome.transform.parent=gameObject.transform;

		scrollHMiddle.SendMessage ("setInfo", new object[] {
			tempCurrentPage,
			kemu,
			max,
			panelDownHeight
		});
		scrollHLeft.SendMessage ("setInfo", new object[] {
			tempCurrentPage,
			kemu,
			max,
			panelDownHeight
		});
		scrollHRight.SendMessage ("setInfo", new object[] {
			tempCurrentPage,
			kemu,
			max,
			panelDownHeight
		});
		// The list panel is initialised with the same max as the page view, so both count the same
		// pages.
		panel_list.GetComponent<PanelList> ().init (max, 0, kemu, 1);

		scrollW.GetComponent<PageView> ().maxPage = max;
		scrollW.GetComponent<PageView> ().currentPageNum = 1;
		currentPageNum = 1;
		// Middle shows the first question and Right the second. Left gets 0 because page 1 has no
		// previous question.
		scrollHMiddle.SendMessage ("loadData", array [0]);
		scrollHLeft.SendMessage ("loadData", tempCurrentPage);
		scrollHRight.SendMessage ("loadData", array [1]);


		// Left is parked at 12.8, beyond Right at 6.4, so on page 1 no panel sits to the left of
		// the middle one.
		scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
		scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
		scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);

	
		setFavourite ();
		setNum ();
		setNight ();

		// The first tick comes after 0.5 s and then one each second. runTimer skips ticks while
		// isPause is true instead of being cancelled.
		InvokeRepeating("runTimer",0.5f,1);



		StartCoroutine(waitTimeTra());
		
	}


	//拥有排序的专项练习
	void initReview (object[] obs)
	{
		// Same setup as init, except that the page order comes from obs[4] as an int[] of 1-based
		// row numbers. max and the time limit still follow kemu.
		transform.localPosition=new Vector3(UIadaptation.getXY().x*6.4f,4.8f*UIadaptation.getXY().y,-2);

		UIAdjustment ();
		setBanner();
		
		kemu = (int)obs [0];
		panel_list = obs [1] as GameObject;
		SaveReceiver = obs [2] as GameObject;
		// The supplied order is stored unchanged, so its sequence is kept and setNum reports its
		// length.
		setArray(obs[4] as int[]);
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
		if (kemu == 1) {
			FavouriteList=Exchange.K1_favourite;
			IncorrectList=Exchange.K1_incorrect;
			DT=Exchange.DT1;
		} else {
			FavouriteList=Exchange.K4_favourite;
			IncorrectList=Exchange.K4_incorrect;
			DT=Exchange.DT4;
		}

		if (kemu == 1) {
			max = 100;
			time=2700;
			timerText.text="45:00";
		} else {
			max = 50;
			time=1800;
			timerText.text="30:00";
		}
		int tempCurrentPage = 0;
		




		panelHome = obs [3] as GameObject;
		panelHome.transform.parent=gameObject.transform;
		scrollHMiddle.SendMessage ("setInfo", new object[] {
			tempCurrentPage,
			kemu,
			max,
			panelDownHeight
		});
		scrollHLeft.SendMessage ("setInfo", new object[] {
			tempCurrentPage,
			kemu,
			max,
			panelDownHeight
		});
		scrollHRight.SendMessage ("setInfo", new object[] {
			tempCurrentPage,
			kemu,
			max,
			panelDownHeight
		});
		panel_list.GetComponent<PanelList> ().init (max, 0, kemu, 1);
		
		scrollW.GetComponent<PageView> ().maxPage = max;
		scrollW.GetComponent<PageView> ().currentPageNum = 1;
		currentPageNum = 1;
		scrollHMiddle.SendMessage ("loadData", array [0]);
		scrollHLeft.SendMessage ("loadData", tempCurrentPage);
		scrollHRight.SendMessage ("loadData", array [1]);
		
		
		scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
		scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
		scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);
		
		

		setFavourite ();
		setNum ();
		setNight ();

		InvokeRepeating("runTimer",0.5f,1);

		StartCoroutine(waitTimeTra());
		
	}
	
	
	
	/// <summary>
	/// Counts down one second per call. On reaching 0 it pauses, cancels its own repeat and slides
	/// up the auto-commit dialog, whose buttonFail handler finishes the exam. Otherwise it prints
	/// mm:ss; for example 125 s left gives "02:05".
	/// </summary>
	void runTimer ()
	{
		if (isPause==true)return;

		time--;
		if (time <= 0) {
			isPause=true;

			CancelInvoke("runTimer");

			colorTime=0;

			maskCommitAuto.color = from;

			panelCommitAuto.SetActive (true);
			LockScreen.getInstance ().lockAll ();
			
			
			// The dialog background starts at the bottom edge and moves up 3.56 units relative to
			// there, while the mask fades in over the same 0.2 s.
			panelCommitAutoBG.transform.position=new Vector3(0,-4.8f*UIadaptation.getXY().y,-4);

			commitAutoText.text="考试时间已到，系统将自动交卷";
			
			
			panelCommitAutoBG.transform.DOLocalMoveY (3.56f, 0.2f, false).SetRelative ().OnComplete (delegate() {
				LockScreen.getInstance ().unlockAll ();
			}).OnUpdate (delegate() {
				colorTime += Time.deltaTime;
				maskCommitAuto.color = Color.Lerp (from, to, colorTime / 0.2f);
			});
			


			timerText.text = "00:00";

		} 
		else {

			int minute = time / 60;
			int second = time % 60;


			timerText.text =minute.ToString("d2")+":"+ second.ToString("d2");

		}
	}

	/// <summary>
	/// A and Escape both act as back. B passes a fixed "100" to ADControl's DebugBannerHeight.
	/// </summary>
	void onKeyCode (KeyCode kc)
	{
		if (kc == KeyCode.A || kc == KeyCode.Escape) {
			onBack ();
		}

		else if (kc == KeyCode.B) {
			ADControl.getInstance().DebugBannerHeight("100");
		}
	}


	/// <summary>
	/// Keeps the caller's order as given. Its entries must be 1-based row numbers of DT.
	/// </summary>
	void setArray (int[] sourceArray)
	{
		array = sourceArray;
	}


	/// <summary>
	/// Picks pageCount distinct rows without repeats. Each draw takes a random index into the
	/// remaining list 1..rowCount and removes that entry. For example, with rows 1..5 and draws of
	/// index 2 then 0, array starts [3, 1]. It needs at least pageCount rows, or an index into an
	/// empty list fails.
	/// </summary>
	void setArray ()
	{

		
		int dataRowCount=0;
		int pageCount=0;
		if (kemu == 1) {
			dataRowCount = Exchange.DT1.Rows.Count;
			pageCount=100;
		} else {
			dataRowCount = Exchange.DT4.Rows.Count;
			pageCount=50;
		}
		List<int> orderList = new List<int> ();
		array = new int[pageCount];
		for (int i=1; i<=dataRowCount; i++) {
			orderList.Add (i);
		}
		for (int j=1; j<=pageCount; j++) {
			// The int overload of Random.Range excludes the upper bound, so index always falls
			// within orderList.
			int index = Random.Range (0, orderList.Count);
			array [j - 1] = orderList [index];
			orderList.RemoveAt (index);
		}
		
		orderList.Clear ();
		orderList = null;



	}


	//数据库用
	DataTable DT;




	/// <summary>
	/// Sets the favourite icon for the current page through two 1-based conversions: page number to
	/// array index, then row number to DataRow index. For example, page 3 with array[2] = 57 reads
	/// DT.Rows[56].
	/// </summary>
	void setFavourite ()
	{
		int ID = 0;

		DataRow dr = DT.Rows [array [currentPageNum - 1]-1];
		ID=int.Parse (dr ["ID"].ToString ());

		if (FavouriteList.Contains (ID)) {
			buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav_selected");
			
		} else {
			buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav");
		}



	}
	void setNum ()
	{
		// Shows "current/total", for example "7/100". The total is array.Length, which initReview
		// takes from the supplied order.
		buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum + "/" + array.Length;
	}

	void setNight ()
	{
		onNight ();
	}





	/// <summary>
	/// Passes the night switch to all three question panels and the list. It then recolours the
	/// bottom bar, the mask, this panel and the banner from Exchange.isNight.
	/// </summary>
	void onNight ()
	{
		scrollHLeft.SendMessage ("onNight");
		scrollHRight.SendMessage ("onNight");

		scrollHMiddle.SendMessage ("onNight");
		panel_list.SendMessage ("onNight");



		ADControl.getInstance ().SetBannerMask (Exchange.isNight);
		if (Exchange.isNight) {
			
			panelDown.transform.FindChild("bg").GetComponent<tk2dSlicedSprite>().color=StaticValues.nightButtonDownColor;

			mask.GetComponent<tk2dSlicedSprite>().color=StaticValues.nightColorBG;
			
			
			GetComponent<tk2dSlicedSprite>().color=StaticValues.nightColorBG;
			
			banner.GetComponent<tk2dSlicedSprite>().color=StaticValues.nightADBanner;
			

		} else {
			panelDown.transform.FindChild("bg").GetComponent<tk2dSlicedSprite>().color=StaticValues.dayButtonDownColor;

			mask.GetComponent<tk2dSlicedSprite>().color=Color.white;
			
			GetComponent<tk2dSlicedSprite>().color=Color.white;

			banner.GetComponent<tk2dSlicedSprite>().color=Color.white;

		}
		
	}





	/// <summary>
	/// Toggles the favourite flag for the current question. It updates the icon, the in-memory
	/// FavouriteList and the stored data through updateFavouriteData with "del" or "add", then
	/// shows a short notice panel.
	/// </summary>
	void onFavourite ()
	{
		int ID = 0;

		DataRow dr = DT.Rows [array [currentPageNum - 1] - 1];
		// exposeID is the row number itself, passed alongside the value of the ID column.
		int exposeID= array [currentPageNum - 1] ;

		ID = int.Parse (dr ["ID"].ToString ());
		string chapterId=   dr ["chapterid"].ToString ();
		string strtppe= dr ["strtppe"].ToString ();

		if (FavouriteList.Contains (ID)) {
			buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav");

			FavouriteList.Remove (ID);

			DataBaseControl.getInstance().updateFavouriteData(ID,kemu,exposeID,chapterId,strtppe,"del");

			// A live notice panel is reused. DOKill drops its pending destroy tween before a new
			// one starts.
			if (panelFav == null) {
				panelFav = Instantiate (panelFavInstantiate)as GameObject;

			}

			panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "取消收藏成功";
			panelFav.transform.DOKill ();

			// The DOScaleZ to 1 serves as a 1.5 s timer; the panel is destroyed when it completes.
			panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (delegate() {
				Destroy (panelFav);
			});

		} else {
			buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav_selected");

			FavouriteList.Add (ID);

			DataBaseControl.getInstance().updateFavouriteData (ID,kemu,exposeID,chapterId,strtppe, "add");

			if (panelFav == null) {
				panelFav = Instantiate (panelFavInstantiate)as GameObject;

			}
		
			panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "本题收藏成功";
			panelFav.transform.DOKill ();
			
			panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (delegate() {
				Destroy (panelFav);
			});

		}
	}

	/// <summary>
	/// Back does nothing while isPause is set (paused, a dialog open, or a picture zoomed). Before
	/// the exam finishes it asks to abandon; after it finishes, it slides this view out and tears
	/// it down.
	/// </summary>
	void onBack ()
	{

		// The favourite notice is removed before the isPause check, so it goes away even when back
		// is ignored.
		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}


		

		if (isPause==true)return;

		if (!isFinish) {

			onAbandon ();
		} else {

			// The home panel is destroyed because the user is leaving rather than retrying.
			Destroy(panelHome);

			// Right and Left are lined up after Middle so all three sit in a row while the view
			// slides out.
			scrollHRight.transform.localPosition=new Vector3(scrollHMiddle.transform.localPosition.x+6.4f,0,0);
			scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
		
			LockScreen.getInstance().lockAll();
		
			// onChangePage true goes out before the slide-out; waitTimeTra sends false once its
			// slide-in has ended.
			Messenger.Broadcast<bool>("onChangePage",true);
			transform.DOLocalMoveX (6.4f*UIadaptation.getXY().x, Exchange.PageMoveTime,false).OnComplete (delegate() {

				ADControl.getInstance().SetBannerMask(false);


				LockScreen.getInstance().unlockAll();

				// Key handling returns to the receiver passed in init.
				keyMonitor.getInstance().CurrentReceiver = SaveReceiver;
				
				scrollHMiddle.SendMessage("clear");
				
				
				scrollHRight.SendMessage("clear");
				

				
				scrollHLeft.SendMessage("clear");
				
				
				
				

				
				
				video.GetComponent<MediaPlayerCtrl>().OnReady=null;
				video.GetComponent<MediaPlayerCtrl>().Stop();
				video.GetComponent<MediaPlayerCtrl>().UnLoad();

				// array is released and arrayInfo and wrongList are nulled here, so no handler
				// that reads them may run on this object after this point.
				array = null;

			
				foreach(SaveState ss in arrayInfo.Values)
				{
					ss.clear();
				}
				arrayInfo.Clear ();
				arrayInfo = null;
				wrongList.Clear();
				wrongList=null;

			
				
				if(panelSimWrong!=null){
					panelSimWrong.SendMessage("clear");
				}
				ADControl.getInstance().BannerIsShow=true;

				Destroy (gameObject);
			});


			// uploadData was started by its name string, which is what lets StopCoroutine stop it
			// by name here.
			if(isReflesh){
				StopCoroutine("uploadData");
			}
			
			
			
		}

	}

	/// <summary>
	/// The same teardown as the end of onBack and buttonQuit, but immediate. It has no slide-out,
	/// no key receiver change and no banner change.
	/// </summary>
	void clear(){
		
		
		scrollHMiddle.SendMessage("clear");
		
		
		scrollHRight.SendMessage("clear");
		
		
		
		scrollHLeft.SendMessage("clear");
		
		
		
		
		
		
		video.GetComponent<MediaPlayerCtrl>().OnReady=null;
		video.GetComponent<MediaPlayerCtrl>().Stop();
		video.GetComponent<MediaPlayerCtrl>().UnLoad();
		
		array = null;
		
		
		foreach(SaveState ss in arrayInfo.Values)
		{
			ss.clear();
		}
		arrayInfo.Clear ();
		arrayInfo = null;
		wrongList.Clear();
		wrongList=null;
		
		
		
		if(panelSimWrong!=null){
			panelSimWrong.SendMessage("clear");
		}

		Destroy (gameObject);
	}



	/// <summary>
	/// Opens a new settings panel and passes this object so the panel can send messages back.
	/// </summary>
	void onSet ()
	{
		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}
		GameObject o = Instantiate (panelSetInstantiate)as GameObject;

		o.SendMessage ("init", gameObject);

	}

	/// <summary>
	/// Opens the question list panel with this object as the caller.
	/// </summary>
	void onNum ()
	{
		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}
		panel_list.SendMessage ("show", gameObject);
	}



	/// <summary>
	/// Toggles pause. Resuming clears isPause at once, slides the pause panel to y=6 while the mask
	/// fades out, then hides the mask. Pausing sets isPause, shows the mask and slides the panel to
	/// y=0. The timer keeps being invoked and only skips ticks.
	/// </summary>
	void onTimer ()
	{
		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}
		if (isPause == true) {
			LockScreen.getInstance().lockAll();
			colorTime = 0;
			maskPause.color = to;
			
			isPause = false;
			panelPause.transform.DOMoveY (6f, 0.2f, false).OnComplete (delegate() {
				LockScreen.getInstance().unlockAll();
				maskPause.gameObject.SetActive (false);
			}).OnUpdate (delegate() {
				colorTime += Time.deltaTime;
				maskPause.color = Color.Lerp (to, from, colorTime / 0.2f);
			});
			
		} else {
			LockScreen.getInstance().lockAll();
			colorTime = 0;
			maskPause.color = from;
			isPause = true;
			maskPause.gameObject.SetActive (true);
			
			panelPause.transform.DOMoveY (0f, 0.2f, false).OnComplete (delegate() {
				LockScreen.getInstance().unlockAll();
			}).OnUpdate (delegate() {
				colorTime += Time.deltaTime;
				maskPause.color = Color.Lerp (from, to, colorTime / 0.2f);
			});
			
		}
	}

	/// <summary>
	/// Shows the abandon dialog only while at least one question is unanswered; with all answered
	/// it does nothing. Unanswered is the bank size minus arrayInfo.Count, for example 100 - 37 =
	/// 63.
	/// </summary>
	void onAbandon ()
	{
		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}

		int tempCount;
		if (kemu == 1) {
			tempCount = 100;
		} else {
			tempCount = 50;
		}
		tempCount -= arrayInfo.Count;

		if (tempCount > 0) {



			colorTime = 0;
			
			maskAbandon.color = from;
			
			panelAbandon.SetActive (true);
			
			LockScreen.getInstance ().lockAll ();
			
			
			isPause = true;
			
			panelAbandonBG.transform.position=new Vector3(0,-4.8f*UIadaptation.getXY().y,-4);
			
			abandonText.text="还有"+tempCount+"道题没做，确定退出？";
			
			
			panelAbandonBG.transform.DOLocalMoveY (3.56f, 0.2f, false).SetRelative ().OnComplete (delegate() {
				LockScreen.getInstance ().unlockAll ();
			}).OnUpdate (delegate() {
				colorTime += Time.deltaTime;
				maskAbandon.color = Color.Lerp (from, to, colorTime / 0.2f);
			});
		}
	}

	/// <summary>
	/// Shows the commit dialog whenever tempCount &gt;= 0. Its text names the count of unanswered
	/// questions, or a finished message when the count is 0. Confirmation comes back as
	/// buttonCommit in onButtonClick.
	/// </summary>
	void onCommit ()
	{

		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}
		int tempCount;
		if (kemu == 1) {
			tempCount = 100;
		} else {
			tempCount = 50;
		}
		tempCount -= arrayInfo.Count;

		if (tempCount >= 0) {
			colorTime = 0;
			
			maskCommit.color = from;
			
			panelCommit.SetActive (true);
			
			LockScreen.getInstance ().lockAll ();
			
			
			isPause = true;
			
			panelCommitBG.transform.position=new Vector3(0,-4.8f*UIadaptation.getXY().y,-4);
			if (tempCount > 0) {
				commitText.text="还有"+tempCount+"道题没做，确定交卷？";

			} else {
				commitText.text="已经做完所有题，确定交卷？";
			}



			
			
			panelCommitBG.transform.DOLocalMoveY (3.56f, 0.2f, false).SetRelative ().OnComplete (delegate() {
				LockScreen.getInstance ().unlockAll ();
			}).OnUpdate (delegate() {
				colorTime += Time.deltaTime;
				maskCommit.color = Color.Lerp (from, to, colorTime / 0.2f);
			});
		}
	}

	/// <summary>
	/// Ends the exam. It stops banner tracking, sets isFinish, unregisters onChangeList, builds the
	/// answer log, scores and stores the result, gathers wrong answers and slides in the result
	/// panel.
	/// </summary>
	void onFinish ()
	{
		ADControl.getInstance().removeGameObject(gameObject);
		ADControl.getInstance().BannerIsShow=false;
		isFinish = true;
		LockScreen.getInstance ().lockAll ();
		// onChangeList is removed here, which is why OnDisable checks isFinish before removing it.
		Messenger.RemoveListener<string> ("onChangeList", new Callback<string> (onChangeList));

		// A non-empty UserID selects the second role sprite and the school-name label; otherwise a
		// fixed label and the first sprite are used.
		if (Exchange.UserID != string.Empty) {
			schoolName.text=Exchange.UserSchoolName+"学员";

			role.SetSprite("simulationRole2");


		}
		else {
			
			schoolName.text="驾校宝典学员";
			role.SetSprite("simulationRole1");
		}

		string finishTime=System.DateTime.Now.ToString("yyyy.MM.dd HH:mm");
		int usedTime=0;
		int useMinute=0;
		int useSecond=0;

		// answerLog lists every page in order as row:state joined by "|". The state is r, w, or n
		// for unanswered, for example "57:r|12:w|88:n". The first entry is written before the loop
		// so no leading separator appears, which requires array to hold at least one entry.
		string answerLog = string.Empty;
		string answerSingle = string.Empty; 
		if(arrayInfo.ContainsKey(array[0])){
			if(arrayInfo[array[0]].Correct){
				answerSingle="r";
			}else{
				answerSingle="w";
			}
		}else{
			answerSingle="n";
		}
		answerLog=array[0]+":"+answerSingle;

		for (int i = 1; i < array.Length; i++) {

			if(arrayInfo.ContainsKey(array[i])){
				if(arrayInfo[array[i]].Correct){
					answerSingle="r";
				}else{
					answerSingle="w";
				}
			}else{
				answerSingle="n";
			}
			answerLog+="|"+array[i]+":"+answerSingle;

		}
	
		// kemu 1 scores one point per correct answer and passes at 90. Other values score two
		// points each and pass at 45 correct, which is also 90 points. Used time is the limit
		// minus what remains; for example 2700 - 1500 = 1200 s gives 20 min 00 s.
		if (kemu == 1) {
			score.text = "分数:" + right + "分";

			usedTime = 2700 - time;
			useMinute = usedTime / 60;
			useSecond = usedTime % 60;

			useTimeStr=useMinute.ToString ("d2")+"分"+useSecond.ToString("d2")+"秒";

			useTime.text = "用时:" + useTimeStr;
			// A pass shows the left share and upload buttons; a fail hides upload and shows the
			// centred share button.
			if (right >= 90) {
				an.Play ("pass");

				buttonShareLeft.SetActive (true);

				buttonUpload.SetActive (true);	

				buttonShareMiddle.SetActive (false);

				
			} else {

				an.Play ("fail");


				buttonShareLeft.SetActive (false);
				
				
				buttonUpload.SetActive (false);	
				
				buttonShareMiddle.SetActive (true);

			}

			// The stored duration uses "mm:ss", while the screen uses the minute/second text built
			// above.
			DataBaseControl.getInstance().updateExamResult(UserData.getInstance().LicenseTypes.ToString(),kemu.ToString(),right.ToString(),
			                               useMinute.ToString("d2")+":"+useSecond.ToString("d2")
			                               ,finishTime,answerLog);
		} else {
			score.text = "分数:" + right * 2 + "分";

			usedTime = 1800 - time;
			useMinute = usedTime / 60;
			useSecond = usedTime % 60;
			
			useTimeStr=useMinute.ToString ("d2")+"分"+useSecond.ToString("d2")+"秒";
			
			useTime.text = "用时:" + useTimeStr;

			if (right >= 45) {
				an.Play ("pass");



				buttonShareLeft.SetActive (true);
				
				
				buttonUpload.SetActive (true);	
				
				buttonShareMiddle.SetActive (false);

			} else {

				an.Play ("fail");

				buttonShareLeft.SetActive (false);
				
				
				buttonUpload.SetActive (false);	

				buttonShareMiddle.SetActive (true);

			}
			DataBaseControl.getInstance().updateExamResult(UserData.getInstance().LicenseTypes.ToString(),kemu.ToString(),(right*2).ToString(),
			                               useMinute.ToString("d2")+":"+useSecond.ToString("d2")
			                               ,finishTime,answerLog);

		}
		

		// Counts only answered, incorrect questions. Unanswered ones are not in arrayInfo, so they
		// never reach wrongList.
		foreach(KeyValuePair<int,SaveState> kv in arrayInfo){

			if(kv.Value.Correct==false){
				wrongList.Add(kv.Value);
			}

		}
		// With no wrong answers, the wrong button is hidden and the retry button is centred and
		// widened to 640x90 to fill the row.
		if (wrongList.Count > 0) {
			buttonWrong.SetActive (true);
		} else {
			buttonWrong.SetActive (false);

			buttonRetry.transform.localPosition=new Vector3(0,0,0);
			buttonRetry.GetComponent<tk2dSlicedSprite>().dimensions=new Vector2(640f,90f);
		}

		panelFinish.SetActive (true);
		GameObject downFinish=panelFinish.transform.FindChild("Down").gameObject;
		
		// The bottom part of the result panel is pinned to the screen bottom, and the animation is
		// centred and scaled by 1/getXY().x.
		downFinish.transform.position=new Vector3(downFinish.transform.position.x,-4.8f*UIadaptation.getXY().y,-4);

		an.transform.position=new Vector3(an.transform.position.x,0,-4);

		an.gameObject.transform.localScale=new Vector3(1/UIadaptation.getXY().x,1/UIadaptation.getXY().x,1);

		// Input stays locked until the result panel reaches x=0; the question video is released
		// then.
		panelFinish.transform.DOLocalMoveX (0, Exchange.PageMoveTime, false).OnComplete (delegate() {
			LockScreen.getInstance ().unlockAll ();
			
			
			video.GetComponent<MediaPlayerCtrl>().OnReady=null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();

		});

	}





	/// <summary>
	/// The share text follows the same score and pass rules as onFinish and uses the time string it
	/// built.
	/// </summary>
	void onShare(){
	
		if (kemu == 1) {
			if (right >= 90) {
				UnityControl.SendShare ("All", "我在考拉驾考上用" + useTimeStr + "考了" + right + "分，获得“驾考标兵”的称号，一起来练习吧！", "考拉驾考", Exchange.AppDownloadHttp);

			} else {
				UnityControl.SendShare ("All", "我在考拉驾考上用" + useTimeStr + "考了" + right + "分，获得“马路杀手”的称号，一起来练习吧！", "考拉驾考", Exchange.AppDownloadHttp);


			}
		} else {
			if (right >= 45) {
				UnityControl.SendShare ("All", "我在考拉驾考上用" + useTimeStr + "考了" + right * 2 + "分，获得“驾考标兵”的称号，一起来练习吧！", "考拉驾考", Exchange.AppDownloadHttp);
				
			} else {
				UnityControl.SendShare ("All", "我在考拉驾考上用" + useTimeStr + "考了" + right * 2 + "分，获得“马路杀手”的称号，一起来练习吧！", "考拉驾考", Exchange.AppDownloadHttp);
	
				
			}
		}


	}



	/// <summary>
	/// The close button behaves exactly like back.
	/// </summary>
	void onClose ()
	{
		onBack ();

	}

	/// <summary>
	/// Opens the question list, as the number button does.
	/// </summary>
	void onUp ()
	{
		onNum ();
	}

	void onRole ()
	{
		Instantiate (panelLoginInstantiate);
	}


	/// <summary>
	/// Refreshes the role sprite and label with the same test as onChangeRole.
	/// </summary>
	void onRight ()
	{



		if (Exchange.UserID != string.Empty) {
			schoolName.text=Exchange.UserSchoolName+"学员";
			
			role.SetSprite("simulationRole2");
			
		}
		else {
			
			schoolName.text="驾校宝典学员";
			role.SetSprite("simulationRole1");
		}
	}


	/// <summary>
	/// Finish-screen buttons, matched by GameObject name, take their own pressed tint; all others
	/// take buttonDownColor.
	/// </summary>
	void onButtonDown (tk2dUIItem uitiem)
	{

		if (uitiem.gameObject.name.Equals ("buttonShareLeft")||
		    uitiem.gameObject.name.Equals("buttonShareMiddle")||
		    uitiem.gameObject.name.Equals ("buttonUpload")) {

			uitiem.GetComponent<tk2dSlicedSprite>().color=finishPress;
			
		} else {
			uitiem.GetComponent<tk2dSlicedSprite> ().color = buttonDownColor;
			
		}
	}

	void onButtonUp (tk2dUIItem uitiem)
	{

		if (uitiem.gameObject.name.Equals ("buttonShareLeft")||
		    uitiem.gameObject.name.Equals("buttonShareMiddle")||
		    uitiem.gameObject.name.Equals ("buttonUpload")) {
			uitiem.GetComponent<tk2dSlicedSprite>().color=finishUp;
		} else {
			
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;
		}
	}

	/// <summary>
	/// Dispatches on the clicked GameObject's name. Confirm commit, quit and the auto-commit
	/// acknowledgement cancel the timer. Cancel and continue only clear isPause, so the
	/// still-invoked timer resumes counting.
	/// </summary>
	void onButtonClick (tk2dUIItem uitiem)
	{
		 
		uitiem.GetComponent<tk2dSlicedSprite> ().color = buttonDownColor;


		// Confirm commit slides the dialog out, then runs onFinish and hides the dialog.
		if (uitiem.gameObject.name.Equals ("buttonCommit")) {
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;


			colorTime=0;

			maskCommit.color=to;

			// The repeat is cancelled before isPause is cleared, so no further tick runs during or
			// after finishing.
			CancelInvoke("runTimer");

			isPause=false;

			panelCommitBG.transform.DOLocalMoveY(-3.56f,0.2f,false).SetRelative().OnComplete(delegate() {

				onFinish();
				panelCommit.SetActive(false);
				
			}).OnUpdate(delegate() {
				
				colorTime += Time.deltaTime;
				maskCommit.color = Color.Lerp (to,from, colorTime / 0.2f);
				
			});


			
		} else if (uitiem.gameObject.name.Equals ("buttonQuit")) {
			// Quit stops the timer, slides the abandon dialog out, and then runs the same
			// slide-out teardown as onBack.
			ADControl.getInstance().removeGameObject(gameObject);
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;
			colorTime=0;

			maskAbandon.color=to;

			CancelInvoke("runTimer");
			
			isPause=false;
			
			panelAbandonBG.transform.DOLocalMoveY(-3.56f,0.2f,false).SetRelative().OnComplete(delegate() {
				
				
			
				
				panelAbandon.SetActive(false);
				
				Destroy(panelHome);
				
				scrollHRight.transform.localPosition=new Vector3(scrollHMiddle.transform.localPosition.x+6.4f,0,0);
				scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
				
				LockScreen.getInstance().lockAll();
				
				// Same ordering as onBack: the broadcast goes out before the view moves.
				Messenger.Broadcast<bool>("onChangePage",true);
				
				transform.DOLocalMoveX (6.4f*UIadaptation.getXY().x, Exchange.PageMoveTime,false).OnComplete (delegate() {

					ADControl.getInstance().SetBannerMask(false);

					LockScreen.getInstance().unlockAll();
					
					keyMonitor.getInstance().CurrentReceiver = SaveReceiver;
					
					scrollHMiddle.SendMessage("clear");
					
					
					scrollHRight.SendMessage("clear");




					
					scrollHLeft.SendMessage("clear");
					
					
					
					
					
					
					video.GetComponent<MediaPlayerCtrl>().OnReady=null;
					video.GetComponent<MediaPlayerCtrl>().Stop();
					video.GetComponent<MediaPlayerCtrl>().UnLoad();
					
					array = null;
					
					
					foreach(SaveState ss in arrayInfo.Values)
					{
						ss.clear();
					}
					arrayInfo.Clear ();
					arrayInfo = null;
					wrongList.Clear();
					wrongList=null;
					
					
					
					if(panelSimWrong!=null){
						panelSimWrong.SendMessage("clear");
					}

					ADControl.getInstance().BannerIsShow=true;

					Destroy (gameObject);
				});
				
				
				
				// Stops an upload that is still running, since the object is about to be
				// destroyed.
				if(isReflesh){
					StopCoroutine("uploadData");
				}
				

			}).OnUpdate(delegate() {
				
				colorTime += Time.deltaTime;
				maskAbandon.color = Color.Lerp (to,from, colorTime / 0.2f);
				
			});

		} else if(uitiem.gameObject.name.Equals("buttonFail")){
			// Acknowledges the auto-commit, whether from time running out or too many wrong
			// answers, and finishes the exam.
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;
			colorTime=0;
			
			maskCommitAuto.color=to;
			
			CancelInvoke("runTimer");
			
			isPause=false;
			panelCommitAutoBG.transform.DOLocalMoveY(-3.56f,0.2f,false).SetRelative().OnComplete(delegate() {
				onFinish();
				panelCommitAuto.SetActive(false);
				
			}).OnUpdate(delegate() {
				
				colorTime += Time.deltaTime;
				maskCommitAuto.color = Color.Lerp (to,from, colorTime / 0.2f);
				
			});
			
		
		} else if (uitiem.gameObject.name.Equals ("buttonCancel")) {
			// Cancel commit locks input, slides the dialog away and resumes timing by clearing
			// isPause.
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;
			colorTime=0;
			
			maskCommit.color=to;
			LockScreen.getInstance().lockAll();

			isPause=false;

			panelCommitBG.transform.DOLocalMoveY(-3.56f,0.2f,false).SetRelative().OnComplete(delegate() {
				LockScreen.getInstance().unlockAll();
				panelCommit.SetActive(false);
				
			}).OnUpdate(delegate() {
				
				colorTime += Time.deltaTime;
				maskCommit.color = Color.Lerp (to,from, colorTime / 0.2f);
				
			});
			
		} else if (uitiem.gameObject.name.Equals ("buttonContinute")) {
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;
			colorTime=0;
			
			maskAbandon.color=to;

			LockScreen.getInstance().lockAll();

			isPause=false;

			panelAbandonBG.transform.DOLocalMoveY(-3.56f,0.2f,false).SetRelative().OnComplete(delegate() {
				LockScreen.getInstance().unlockAll();
				panelAbandon.SetActive(false);


				
			}).OnUpdate(delegate() {
				
				colorTime += Time.deltaTime;
				maskAbandon.color = Color.Lerp (to,from, colorTime / 0.2f);
				
			});
			
		}
		else if(uitiem.gameObject.name.Equals("buttonRetry")){
			// Retry puts the side panels to the left of Middle, reactivates the home panel and
			// hands it this object through onRetry.
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;
			scrollHRight.transform.localPosition=new Vector3(scrollHMiddle.transform.localPosition.x-6.4f,0,0);
			scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x-6.4f,0,0);
			
		
			panelHome.SetActive(true);
			panelHome.SendMessage("onRetry",gameObject);
		}else if(uitiem.gameObject.name.Equals("buttonWrong")){
			// Wrong-answer review builds its panel once, passing kemu, the list, this object and
			// wrongList; later clicks only send show. With an empty wrongList nothing happens.
			uitiem.GetComponent<tk2dSlicedSprite>().color=Color.white;
			
			if(wrongList.Count>0){
			
			
			scrollHRight.transform.localPosition=new Vector3(scrollHMiddle.transform.localPosition.x-6.4f,0,0);
			scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x-6.4f,0,0);
			
			if(panelSimWrong==null){
			panelSimWrong=Instantiate(panelSimWrongInstantiate)as GameObject;
			
			
			panelSimWrong.SendMessage("init",new object[]{kemu,panel_list,gameObject,wrongList,gameObject});
			}else{
			panelSimWrong.SendMessage("show",gameObject);

			}
			}
		} else if (uitiem.gameObject.name.Equals ("buttonShareLeft")||uitiem.gameObject.name.Equals("buttonShareMiddle")) {

			uitiem.GetComponent<tk2dSlicedSprite>().color=finishUp;
			//分享
			onShare();
			
		} else if (uitiem.gameObject.name.Equals ("buttonUpload")) {

			// Upload needs a non-empty UserID; otherwise the login panel opens. isReflesh prevents
			// a second upload from starting while one is running.
			uitiem.GetComponent<tk2dSlicedSprite>().color=finishUp;
			if(Exchange.UserID!=string.Empty){
				
				//上传成绩
				if(!isReflesh){
					StartCoroutine("uploadData");
				}
				
			}else{


				Instantiate (panelLoginInstantiate);
			}
		}
	}


	/// <summary>
	/// Runs after a swipe. Direction None, or landing on the same page, only refreshes the icon and
	/// counter. Otherwise the three panel references rotate. Going back, old Right is loaded with
	/// the previous page, moved 6.4 left of old Left and becomes Left; old Left becomes Middle and
	/// old Middle becomes Right. Going forward mirrors this; for example, from page 5 to 6, old
	/// Left gets page 7, moves past old Right and becomes Right.
	/// </summary>
	void onPageMoveDone (int pageNum, PageView.Direction dir)
	{
		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}
		if (dir == PageView.Direction.None) {
		
			return;
		}
		if (pageNum !=currentPageNum) {
			
			if (currentPageNum >pageNum) {
				GameObject tempLeft=scrollHLeft;
				GameObject tempMiddle=scrollHMiddle;
				GameObject tempRight=scrollHRight;
				
				if(pageNum-1>=1){

					// The stored SaveState goes with the row so the panel can show the earlier
					// answer. null marks an unanswered question.
					if(arrayInfo.ContainsKey(array[pageNum-1-1])){
						scrollHRight.SendMessage("loadDataObject",new object[]{array[pageNum-1-1],arrayInfo[array[pageNum-1-1]]});
					}else{
						scrollHRight.SendMessage("loadDataObject",new object[]{array[pageNum-1-1],null});
					}

				
				}
				
				scrollHRight.transform.localPosition=new Vector3(tempLeft.transform.localPosition.x-6.4f,0,0);
				
				
				
				scrollHLeft=tempRight;
				scrollHMiddle=tempLeft;
				scrollHRight=tempMiddle;
				
			} else {
				GameObject tempLeft=scrollHLeft;
				GameObject tempMiddle=scrollHMiddle;
				GameObject tempRight=scrollHRight;
				
				if(pageNum+1<=array.Length){

					if(arrayInfo.ContainsKey(array[pageNum+1-1])){
						scrollHLeft.SendMessage("loadDataObject",new object[]{array[pageNum+1-1],arrayInfo[array[pageNum+1-1]]});
					}else{
						scrollHLeft.SendMessage("loadDataObject",new object[]{array[pageNum+1-1],null});
					}
				}
				
				scrollHLeft.transform.localPosition=new Vector3(tempRight.transform.localPosition.x+6.4f,0,0);
				
				scrollHLeft=tempMiddle;
				scrollHMiddle=tempRight;
				scrollHRight=tempLeft;
				
			}
			
			
			currentPageNum = pageNum;
			
			// On the first page the unused Left panel is parked after Right; on the last page the
			// unused Right panel is parked before Left.
			if(currentPageNum==1){
				scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
			}
			else if(currentPageNum==array.Length){
				scrollHRight.transform.localPosition=new Vector3(scrollHLeft.transform.localPosition.x-6.4f,0,0);
				
			}

			
			// Keeps the list panel's current page in step with the swipe.
			panel_list.SendMessage("onPageMoveDone",currentPageNum);
			
			
			// The old middle panel's video material is cleared and playback stopped before
			// setMiddle hands the video to the new middle panel.
			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null){
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material=null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial=null;

			}
			video.GetComponent<MediaPlayerCtrl>().OnReady=null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();

			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
			
		}
		setFavourite ();
		setNum ();
	}


	/// <summary>
	/// Unlike onPageMoveDone, it does not rotate the panel references. It reloads one neighbour
	/// only: going back, Right gets page pageNum+1; going forward, Left gets page pageNum-1.
	/// onChangeList performs its own rotation for list jumps.
	/// </summary>
	void onPageMoveDoneAny (int pageNum, PageView.Direction dir)
	{

		if (panelFav != null) {
			panelFav.transform.DOKill ();
			Destroy (panelFav);
		}
		if (dir == PageView.Direction.None) {
			
			return;
		}
		if (pageNum !=currentPageNum) {

			
			if (currentPageNum >pageNum) {
				if(pageNum+1<=array.Length){
					if(arrayInfo.ContainsKey(array[pageNum+1-1])){
						scrollHRight.SendMessage("loadDataObject",new object[]{array[pageNum+1-1],arrayInfo[array[pageNum+1-1]]});
					}else{
						scrollHRight.SendMessage("loadDataObject",new object[]{array[pageNum+1-1],null});
					}
				}
				
			} else {
				if(pageNum-1>=1){
					if(arrayInfo.ContainsKey(array[pageNum-1-1])){
						scrollHLeft.SendMessage("loadDataObject",new object[]{array[pageNum-1-1],arrayInfo[array[pageNum-1-1]]});
					}else{
						scrollHLeft.SendMessage("loadDataObject",new object[]{array[pageNum-1-1],null});
					}
				}
				
			}
			

			currentPageNum = pageNum;

			if(currentPageNum==1){
				scrollHLeft.transform.localPosition=new Vector3(scrollHRight.transform.localPosition.x+6.4f,0,0);
			}
			else if(currentPageNum==array.Length){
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
		setFavourite ();
		setNum ();


	}






	/// <summary>
	/// Records a wrong answer for the current page with the panel's SaveState and updates the
	/// counter and the list. It then auto-commits at 11 wrong for kemu 1 or 6 otherwise, opens
	/// commit once every question is answered, or else moves on after 0.3 s. Finally it adds the
	/// question to IncorrectList and storage if it is not already there.
	/// </summary>
	void onIncorrect (SaveState ss)
	{

		wrong++;
		wrongText.text="错误  "+wrong;

		if (kemu == 1) {
			panel_list.SendMessage("onIncorrect",currentPageNum);
			// The key is the current page's row number, so a second answer on the same page would
			// throw in Dictionary.Add.
			arrayInfo.Add (array [currentPageNum - 1], ss);

			// Triggers at 11, meaning more than 10 wrong; with exactly 10 wrong the exam
			// continues.
			if(wrong>=11){
				colorTime=0;
				
				maskCommitAuto.color = from;

				isPause=true;
				panelCommitAuto.SetActive (true);
				LockScreen.getInstance ().lockAll ();
				
				
				
				
				panelCommitAutoBG.transform.position=new Vector3(0,-4.8f*UIadaptation.getXY().y,-4);
				
				commitAutoText.text="错题超过10个，自动提交试卷";
				
				
				panelCommitAutoBG.transform.DOLocalMoveY (3.56f, 0.2f, false).SetRelative ().OnComplete (delegate() {
					LockScreen.getInstance ().unlockAll ();
				}).OnUpdate (delegate() {
					colorTime += Time.deltaTime;
					maskCommitAuto.color = Color.Lerp (from, to, colorTime / 0.2f);
				});
				

				
			}else{
				
				// The sum reaching the bank size means every page is answered, for example 92
				// right + 8 wrong = 100.
				if(wrong+right==100){
					onCommit();
				}else{
					StartCoroutine(waitTime());
				}
			}
		} else {
			panel_list.SendMessage("onIncorrect",currentPageNum);
			arrayInfo.Add (array [currentPageNum - 1], ss);


			if(wrong>=6){
				

				colorTime=0;
				
				maskCommitAuto.color = from;
				
				isPause=true;
				panelCommitAuto.SetActive (true);
				LockScreen.getInstance ().lockAll ();
				
				
				
				
				panelCommitAutoBG.transform.position=new Vector3(0,-4.8f*UIadaptation.getXY().y,-4);
				
				commitAutoText.text="错题超过5个，自动提交试卷";
				
				
				panelCommitAutoBG.transform.DOLocalMoveY (3.56f, 0.2f, false).SetRelative ().OnComplete (delegate() {
					LockScreen.getInstance ().unlockAll ();
				}).OnUpdate (delegate() {
					colorTime += Time.deltaTime;
					maskCommitAuto.color = Color.Lerp (from, to, colorTime / 0.2f);
				});
				

				
			}else{

				
				if(wrong+right==50){
					onCommit();
				}else{
					StartCoroutine(waitTime());
				}
			}
		}

		int ID = 0;
		
		DataRow dr = DT.Rows [array [currentPageNum - 1] - 1];

		int exposeID= array [currentPageNum - 1] ;
		
		ID = int.Parse (dr ["ID"].ToString ());
		string chapterId=   dr ["chapterid"].ToString ();
		string strtppe= dr ["strtppe"].ToString ();
		
		// IDs already present are skipped, so each ID is added at most once.
		if (IncorrectList.Contains (ID)) {

		} else {
			IncorrectList.Add(ID);

			DataBaseControl.getInstance().updateIncorrectData(ID,kemu,exposeID,chapterId,strtppe,"add");
		}

	}

	/// <summary>
	/// Records a correct answer as a new SaveState(true) and updates the counter and the list. When
	/// Exchange.isAutoRemoveIncorrect is set, it also removes the question from the stored
	/// incorrect list. It then commits or advances the same way onIncorrect does.
	/// </summary>
	void onCorrect ()
	{
		right++;
		rightText.text="正确  "+right;
		arrayInfo.Add (array [currentPageNum - 1], new SaveState (true));


		panel_list.SendMessage("onCorrect",currentPageNum);


		int ID = 0;

		DataRow dr = DT.Rows [array [currentPageNum - 1] - 1];

		int exposeID= array [currentPageNum - 1] ;
		
		ID = int.Parse (dr ["ID"].ToString ());
		string chapterId=   dr ["chapterid"].ToString ();
		string strtppe= dr ["strtppe"].ToString ();
		
		if (IncorrectList.Contains (ID)) {
			if(Exchange.isAutoRemoveIncorrect){
				
				IncorrectList.Remove(ID);
				DataBaseControl.getInstance().updateIncorrectData(ID,kemu,exposeID,chapterId,strtppe,"del");
				
			}
		} else {
			//not in the list
			
		}
		if (kemu == 1) {
			
			if(right+wrong==100){
				onCommit();
			}else{
				StartCoroutine(waitTime());
			}
		} else {
			
			if(right+wrong==50){
				onCommit();
			}else{
				StartCoroutine(waitTime());
			}
		}
		

	}



	/// <summary>
	/// Picture zoom reuses isPause, so zooming both stops the countdown and blocks back.
	/// </summary>
	void onScalePic (bool isScale)
	{

		isPause = isScale;
	}

	 

	/// <summary>
	/// Subscribes to the page view and messenger events while enabled. OnDisable removes the same
	/// set.
	/// </summary>
	void OnEnable ()
	{
		Messenger.AddListener<string> ("onChangeList", new Callback<string> (onChangeList));
		
		
		
		scrollW.GetComponent<PageView> ().OnPageMoveDone += onPageMoveDone;
		
		scrollW.GetComponent<PageView> ().OnPageMoveDoneAny += onPageMoveDoneAny;
		
		
		Messenger.AddListener<SaveState> ("onIncorrect", new Callback<SaveState> (onIncorrect));
		
		Messenger.AddListener ("onCorrect", new Callback (onCorrect));
		
		Messenger.AddListener ("onNight", new Callback (onNight));
		
		Messenger.AddListener ("onChangeRole", new Callback (onChangeRole));
		
		Messenger.AddListener<bool>("onScalePic",new Callback<bool>(onScalePic));
		
		
		
		
		
	}
	/// <summary>
	/// onChangeList is removed here only when onFinish has not already removed it.
	/// </summary>
	void OnDisable ()
	{
		scrollW.GetComponent<PageView> ().OnPageMoveDone -= onPageMoveDone;
		
		scrollW.GetComponent<PageView> ().OnPageMoveDoneAny -= onPageMoveDoneAny;
		
		
		Messenger.RemoveListener<SaveState> ("onIncorrect", new Callback<SaveState> (onIncorrect));
		
		Messenger.RemoveListener ("onCorrect", new Callback (onCorrect));


		if(!isFinish){
			Messenger.RemoveListener<string> ("onChangeList", new Callback<string> (onChangeList));
		}

		Messenger.RemoveListener ("onNight", new Callback (onNight));

		Messenger.RemoveListener ("onChangeRole", new Callback (onChangeRole));



		Messenger.RemoveListener<bool>("onScalePic",new Callback<bool>(onScalePic));
		
	}
	void onChangeRole(){
		
		
		if (Exchange.UserID != string.Empty) {
			schoolName.text=Exchange.UserSchoolName+"学员";
			
			role.SetSprite("simulationRole2");


		}
		else {
	
			schoolName.text="驾校宝典学员";
			role.SetSprite("simulationRole1");
		}
	}

	
	/// <summary>
	/// Jumps from the list to page num. The target goes into the side panel facing the direction of
	/// travel, and the page beyond it into the other side panel, which is placed next to it.
	/// moveToPage is requested with 15, and the references rotate right after. For example, from
	/// page 10 to 3: Left gets page 3 and Right gets page 2 to the left of it; then Left becomes
	/// old Right, Middle becomes old Left and Right becomes old Middle.
	/// </summary>
	void onChangeList (string num)
	{
		
		// int.Parse throws on non-numeric text.
		int tempNum = int.Parse (num);
	if(tempNum!=currentPageNum){
			if (currentPageNum >tempNum) {
				GameObject tempLeft=scrollHLeft;
				GameObject tempMiddle=scrollHMiddle;
				GameObject tempRight=scrollHRight;
				
				
				if(arrayInfo.ContainsKey(array[tempNum-1])){
					scrollHLeft.SendMessage("loadDataObject",new object[]{array[tempNum-1],arrayInfo[array[tempNum-1]]});
				}else{
					scrollHLeft.SendMessage("loadDataObject",new object[]{array[tempNum-1],null});
				}
				
				if(tempNum-1>=1){
					
					if(arrayInfo.ContainsKey(array[tempNum-1-1])){
						scrollHRight.SendMessage("loadDataObject",new object[]{array[tempNum-1-1],arrayInfo[array[tempNum-1-1]]});
					}else{
						scrollHRight.SendMessage("loadDataObject",new object[]{array[tempNum-1-1],null});
					}

					
				}
				
				scrollHRight.transform.localPosition=new Vector3(tempLeft.transform.localPosition.x-6.4f,0,0);
				
				
				
				scrollW.GetComponent<PageView>().moveToPage(tempNum,15);
				
				scrollHLeft=tempRight;
				scrollHMiddle=tempLeft;
				scrollHRight=tempMiddle;
				
			} else {
				GameObject tempLeft=scrollHLeft;
				GameObject tempMiddle=scrollHMiddle;
				GameObject tempRight=scrollHRight;
				
				if(arrayInfo.ContainsKey(array[tempNum-1])){
					scrollHRight.SendMessage("loadDataObject",new object[]{array[tempNum-1],arrayInfo[array[tempNum-1]]});
				}else{
					scrollHRight.SendMessage("loadDataObject",new object[]{array[tempNum-1],null});
				}
				

				if(tempNum+1<=array.Length){
					
					if(arrayInfo.ContainsKey(array[tempNum+1-1])){
						scrollHLeft.SendMessage("loadDataObject",new object[]{array[tempNum+1-1],arrayInfo[array[tempNum+1-1]]});
					}else{
						scrollHLeft.SendMessage("loadDataObject",new object[]{array[tempNum+1-1],null});
					}

				}
				
				scrollHLeft.transform.localPosition=new Vector3(tempRight.transform.localPosition.x+6.4f,0,0);
				
				scrollW.GetComponent<PageView>().moveToPage(tempNum,15);
				
				scrollHLeft=tempMiddle;
				scrollHMiddle=tempRight;
				scrollHRight=tempLeft;
				
			}
			
		}
		
		
		
	}








	/// <summary>
	/// Uploads the score. It shows a spinning progress icon, builds a request with UserID, score,
	/// school ID and a label for kemu, URL-encodes it and waits. A response whose
	/// getJsonStringFromXml text starts with "0" counts as success and swaps the upload and share
	/// buttons. Any other response, or a network error, restores the button text and shows a toast.
	/// </summary>
	IEnumerator uploadData ()
	{
		
		buttonUpload.transform.FindChild("t").GetComponent<tk2dTextMesh>().text="上传中";

		progress.SetActive (true);
		
		progress.transform.DOKill ();
		// Spins -360° per second with endless loops (-1) until the object is hidden.
		progress.transform.DOLocalRotate (new Vector3 (0, 0, -360), 1, RotateMode.FastBeyond360).SetLoops (-1);
		isReflesh = true;
		
		
		
		string score=string.Empty;
		
		string kemuChinese=string.Empty;
		if(kemu==1){

			score=right+"";
			kemuChinese="科目一";
		}else{
			score=(right*2)+"";
			kemuChinese="科目四";
		}
		string str=Exchange.WebServiceHttpHead+"DrivingTestWS.asmx/UploadExamResult?sSFZMHM="+Exchange.UserID+"&Score="+score+"&jxid="+Exchange.UserSchoolID+"&kemu="+kemuChinese;
		

		
		str = MyTool.getUrlEncode (str);
		
		WWW www = new WWW (str);
		
		
		
		while (!www.isDone) {
			yield return www;
		}
		
		
		if (www.error == null) {
			if (MyTool.getJsonStringFromXml (www.text).StartsWith ("0")) {
				
				buttonShareLeft.SetActive (false);
				
				
				buttonUpload.SetActive (false);	
				
				buttonShareMiddle.SetActive (true);

				UnityControl.Toast("上传成功",ToastGravity.ToastGravityBottom);


				
			} else {
				UnityControl.Toast("上传失败,请尝试注销后重新登录",ToastGravity.ToastGravityBottom);
				buttonUpload.transform.FindChild("t").GetComponent<tk2dTextMesh>().text="上传预考成绩";
			}
			

			


			
		} else {
			
			UnityControl.Toast("上传失败,请检测网络连接",ToastGravity.ToastGravityBottom);

			buttonUpload.transform.FindChild("t").GetComponent<tk2dTextMesh>().text="上传预考成绩";

		}
		

		progress.SetActive (false);
		isReflesh =false;
		
		
		
		
	}



	/// <summary>
	/// Locks input, then turns to the next page 0.3 s after an answer, leaving the marked result
	/// visible meanwhile.
	/// </summary>
	IEnumerator waitTime(){
		LockScreen.getInstance().lockAll();
		
		yield return new WaitForSeconds(0.3f);
		
		scrollW.GetComponent<PageView> ().moveToNextPage (20);
		
	}



	/// <summary>
	/// Slides the view in after 0.2 s. It then places the side panels, hands the video to the
	/// middle panel, detaches and hides the home panel, and re-enables the banner.
	/// </summary>
	IEnumerator waitTimeTra(){
		LockScreen.getInstance().lockAll();

		yield return new WaitForSeconds(0.2f);
		
		transform.DOLocalMoveX (0, Exchange.PageMoveTime,false).OnComplete (delegate() {

			Messenger.Broadcast<bool>("onChangePage",false);
			
			LockScreen.getInstance().unlockAll();
			
			// On page 1 Left stays parked at 12.8. When currentPageNum equals max, Right moves to
			// -12.8.
			if(currentPageNum!=1){
				scrollHLeft.transform.localPosition=new Vector3(-6.4f,0,0);
			}
			if(currentPageNum==max){
				scrollHRight.transform.localPosition=new Vector3(-12.8f,0,0);
				
			}

			if(video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial!=null){
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material=null;
				video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial=null;
			}
			video.GetComponent<MediaPlayerCtrl>().OnReady=null;
			video.GetComponent<MediaPlayerCtrl>().Stop();
			video.GetComponent<MediaPlayerCtrl>().UnLoad();
			Messenger.Broadcast<GameObject,GameObject>("setMiddle",scrollHMiddle,video);
			
			panelHome.transform.parent=null;
			panelHome.SetActive(false);
			ADControl.getInstance().BannerIsShow=true;
			
		});
		
		
		
	}


	/// <summary>
	/// Same geometry as setBanner, for a new banner height in pixels, except the panels receive
	/// RefleshLayout instead of setBanner.
	/// </summary>
	public void onChangeBannerHeight (int bannerHeight)
	{
		// The banner position is converted to screen space, lowered by the pixel height, converted
		// back, and expressed as this panel's local y. For example, a banner at local 4.8 with its
		// bottom at 3.8 gives a 640x100 sprite and scrollW at y = -1 + 0.74 = -0.26.
		Vector3 bannerScreen = Camera.main.WorldToScreenPoint (banner.transform.position);
		Vector3 bannerBottom = Camera.main.ScreenToWorldPoint (new Vector3 (0, (int)bannerScreen.y - bannerHeight, 0));
		float bottomY = transform.InverseTransformPoint (bannerBottom).y;

		banner.GetComponent<tk2dSlicedSprite> ().dimensions = new Vector2 (640f, (banner.transform.localPosition.y - bottomY) * 100f);
		scrollW.transform.localPosition = new Vector3 (0, -(banner.transform.localPosition.y - bottomY) + 0.74f, 0);

		scrollHLeft.SendMessage ("RefleshLayout", bottomY);
		scrollHRight.SendMessage ("RefleshLayout", bottomY);
		scrollHMiddle.SendMessage ("RefleshLayout", bottomY);
	}

	public void setBanner ()
	{
		int bannerHeight = ADControl.getInstance ().BannerHeight;
		Vector3 bannerScreen = Camera.main.WorldToScreenPoint (banner.transform.position);
		Vector3 bannerBottom = Camera.main.ScreenToWorldPoint (new Vector3 (0, (int)bannerScreen.y - bannerHeight, 0));
		float bottomY = transform.InverseTransformPoint (bannerBottom).y;

		banner.GetComponent<tk2dSlicedSprite> ().dimensions = new Vector2 (640f, (banner.transform.localPosition.y - bottomY) * 100f);
		scrollW.transform.localPosition = new Vector3 (0, -(banner.transform.localPosition.y - bottomY) + 0.74f, 0);

		scrollHLeft.SendMessage ("setBanner", bottomY);
		scrollHRight.SendMessage ("setBanner", bottomY);
		scrollHMiddle.SendMessage ("setBanner", bottomY);

		// Registers this object with ADControl; onFinish and buttonQuit remove it again.
		ADControl.getInstance ().addGameObject (gameObject);
	}


	/// <summary>
	/// Sent to every question panel in setInfo.
	/// </summary>
	float panelDownHeight = 0.5f;
	
	/// <summary>
	/// 1-based page index into array. It must be set before setFavourite and setNum run.
	/// </summary>
	int currentPageNum;
	/// <summary>
	/// Elapsed time shared by all 0.2 s mask fades. It is reset to 0 before each fade so the Lerp
	/// factor runs from 0 to 1.
	/// </summary>
	float colorTime = 0;

	bool isFavourite;
	bool isPause = false;
	bool isFinish = false;
	/// <summary>
	/// Seconds left, set to the limit in init.
	/// </summary>
	int time = 0;
	/// <summary>
	/// Wrong and right counts. Their sum is compared with the bank size to detect that every
	/// question is answered.
	/// </summary>
	int wrong = 0;
	int right = 0;


	int max;


	/// <summary>
	/// These point at Exchange's shared lists for the current kemu, so adds and removes here change
	/// those lists too.
	/// </summary>
	List<int> FavouriteList;
	List<int> IncorrectList;


	/// <summary>
	/// Page order: array[p-1] is the 1-based DT row number shown on page p.
	/// </summary>
	int[] array;

}
