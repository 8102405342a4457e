/*
 * Drives one video tile. init picks the preview art, binds the normal control set, and then checks
 * the file system and DownLoadManager to see whether the clip is ready, partly downloaded,
 * downloading or absent. The middle button either starts a download or loads and plays the local
 * file, and the download callbacks move state and fs forward. While the clip plays, Update reads
 * the player position each frame to refresh the time label and the jindu handle; while jindu is
 * dragged, it seeks instead. Full screen is toggled through UnityControl, whose callback reparents
 * the video and controls and rebinds the control references with changeControl.
 */
using UnityEngine;
using DG.Tweening;

public class MyVideo : MonoBehaviour
{
	public GameObject tips;
	public Transform myParent;		//父视频播放区
	public GameObject pTop;
	public GameObject pTopHtml;
	public GameObject video;
	public GameObject percent;
	private GameObject jindu;		//主界面时间标尺
	private GameObject play;
	private GameObject full;
	private tk2dTextMesh currentTime;
	private tk2dTextMesh fullTime;
	private tk2dSlicedSprite progress;
	/// <summary>
	/// jinduLeft and jinduRight are the local x limits of the jindu handle, and progressLength is
	/// the progress bar width at 100%. All three are copied from the active VideoController in
	/// changeControl.
	/// </summary>
	private float jinduLeft;
	private float jinduRight;
	private int progressLength;
	private tk2dTextMesh title;
	public VideoController normalController;
	public VideoController fullController;
	public GameObject buttonTouch;
	public GameObject buttonMiddle;
	public GameObject timer;
	public GameObject controlNormal;
	public GameObject controlFull;
	public GameObject controlCenter;
	public GameObject preview;
	
	private string titleName;
	private int num;
	private string t = string.Empty;
	private string videoName = string.Empty;	
	private string path = string.Empty;
	private string downloadpath;
	/// <summary>
	/// Cached label texts, kept so changeControl can write them into whichever control set becomes
	/// active. Both stay 0:00 until the clip is loaded.
	/// </summary>
	private string fullTimeStr = "0:00";
	private string currentTimeStr = "0:00";
	
	/// <summary>
	/// state tracks playback (Empty, DownLoad, Loading, Stop, Play, Pause) and fs tracks the file
	/// on disk. onButtonMiddle branches on fs first; the other handlers branch on state.
	/// </summary>
	private VideoState state;
	private bool isFullScreen;
	/// <summary>
	/// Clip duration in milliseconds, read in the OnReady handler. It stays zero until then, and
	/// changeControl skips updateJindu while it is zero because updateJindu divides by it.
	/// </summary>
	private int seekLength;
	/// <summary>
	/// True between the jindu press and release. While it is set, Update follows the pointer
	/// instead of the player position.
	/// </summary>
	public bool isTouchJinDu;
	private bool isShowControl;
	private Vector2 v2Save;			//保存主视频位置
	private float fullScreenJinduLength;
	/// <summary>
	/// Last position in milliseconds, either read from the player or derived from a drag.
	/// changeControl reuses it to redraw the handle after switching control sets.
	/// </summary>
	private int currentJindu;
	private int currentSeek;
	
	private WebViewBehavior webView;
	private FileState fs;
	private PointDownLoad pointDownLoad;
										
	/// <summary>
	/// Captured before any full-screen switch, because onToggleFullScreenDone later moves the video
	/// out of myParent and uses this value to put it back. Assigning to a Vector2 drops z, so the
	/// restored position has z 0.
	/// </summary>
	void Start()
	{
  		v2Save = video.transform.localPosition;
    }
	
	void OnEnable()
	{
	}
	
	/// <summary>
	/// Only the currently bound jindu button is unsubscribed here; changeControl unsubscribes the
	/// other set whenever it switches.
	/// </summary>
	void OnDisable()
	{
		jindu.GetComponent<tk2dButton>().ButtonDownEvent -= onJinDuDown ;
		jindu.GetComponent<tk2dButton>().ButtonUpEvent -= onJinDuUp ;
	}
	
	void Update()
	{
		if(isTouchJinDu)
		{
			dragJindu();
			updateTime(currentJindu);
		}
		else
		{
			if(state==VideoState.Play)
			{
				currentJindu = video.GetComponent<MediaPlayerCtrl>().GetSeekPosition();
				updateTime(currentJindu);
				updateJindu(currentJindu);
			}
		}
	}
	
	/// <summary>
	/// Returns true when leaving full screen consumed the back press. Otherwise it stops and
	/// unloads the player, or clears a running download, and returns false.
	/// </summary>
	public bool onBack()
	{
		if(isFullScreen)
		{
			onFull();
			return true;
		}
		else
		{
			if(state==VideoState.Play||state==VideoState.Loading||state==VideoState.Pause||state==VideoState.Stop)
			{
				video.GetComponent<MediaPlayerCtrl>().Stop();
				video.GetComponent<MediaPlayerCtrl>().UnLoad();
			}
			else if(state==VideoState.DownLoad)
			{
				pointDownLoad.clear();
			}
			return false;
		}
	}
	
	/// <summary>
	/// Must run before the controls are used: changeControl(false) binds jindu, play and the labels
	/// that Update, OnDisable and the handlers rely on, and initVideo then sets fs and state.
	/// videoName is the text after the last slash, e.g. a/b/clip.mp4 gives clip.mp4; with no slash
	/// it is the whole path.
	/// </summary>
	public void init(string path, string titleName, string downloadpath, WebViewBehavior webView)
	{
		this.webView=webView;
		this.titleName = titleName;
		this.downloadpath = downloadpath;
		videoName = path.Substring(path.LastIndexOf("/")+1);
		this.path = path;
		
		// Only license types 1, 2 and 3 change the preview sprite; any other value keeps the
		// current one.
		int licenseType = UserData.getInstance().LicenseTypes;
		if(licenseType==1)
		{
			preview.GetComponent<tk2dSprite>().SetSprite("bg");
		}
		else if(licenseType==2)
		{
			preview.GetComponent<tk2dSprite>().SetSprite("bg_t2");
		}
		else if(licenseType==3)
		{
			preview.GetComponent<tk2dSprite>().SetSprite("bg_t3");
		}
		changeControl(false);
		initVideo();
	}
	
	private void checkFile()
	{
		if(System.IO.File.Exists(path))	//文件路径已存在
		{
			video.GetComponent<MeshRenderer>().sortingOrder = 11;//显示预览
			buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_play2");
			percent.SetActive(false);
			state = VideoState.Stop;
		}
		else
		{
			video.GetComponent<MeshRenderer>().sortingOrder = 11;//显示预览
			state = VideoState.Empty;
			percent.GetComponent<tk2dTextMesh>().text = "0.0%";
			buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_download");
			percent.SetActive(false);
		}
	}
	
	/// <summary>
	/// binpath swaps the extension for .bin, e.g. a/b/clip.mp4 gives a/b/clip.bin, so path must
	/// contain a dot or Substring throws. An existing video file wins. Otherwise a registered
	/// download object supplies fs; without one, a leftover .bin file counts as PAUSE.
	/// </summary>
	private void initVideo()
	{
		string binpath = path.Substring(0, path.LastIndexOf("."))+".bin";
		if(System.IO.File.Exists(path))	//文件路径已存在
		{
			fs = FileState.EXIST;
			video.GetComponent<MeshRenderer>().sortingOrder = 11;//显示预览
			buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_play2");
			percent.SetActive(false);
			state = VideoState.Stop;
		}
		else//不存在此路径的文件
		{
			//找该文件的下载对象
			pointDownLoad = DownLoadManager.getInstance().getDownLoadObject(path);
			if(pointDownLoad==null)
			{
				if(System.IO.File.Exists(binpath))
				{
					fs = FileState.PAUSE;
				}
				else
				{
					fs = FileState.UNEXIST;
				}
				video.GetComponent<MeshRenderer>().sortingOrder = 11;//显示预览
				state = VideoState.Empty;
				percent.GetComponent<tk2dTextMesh>().text = string.Empty;
				buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_download");
				percent.SetActive(false);
			}
			else//当前视频已申请下载
			{
				// Only DOWNLOADING and PAUSE update the UI; any other file state only sets fs.
				fs = pointDownLoad.getFileState();
				if(fs==FileState.DOWNLOADING)//显示预览
				{
					video.GetComponent<MeshRenderer>().sortingOrder = 11;
					buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_loading");
					// Spins the middle button 360 degrees every half second with no loop limit.
					// onComplete stops it with DOKill and resets the angle.
					buttonMiddle.transform.DOLocalRotate(new Vector3(0,0,360),0.5f,RotateMode.LocalAxisAdd).SetLoops(-1);
					state = VideoState.DownLoad;
					percent.SetActive(true);
					// Subscribes to the already registered download so its progress and completion
					// keep updating this tile's percent label and state.
					pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
				}
				else if(fs == FileState.PAUSE)
				{
					video.GetComponent<MeshRenderer>().sortingOrder = 11;//显示预览
					state = VideoState.Empty;
					percent.GetComponent<tk2dTextMesh>().text = string.Empty;
					buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_download");
					percent.SetActive(false);
					pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows progress as a whole percent; f0 rounds to no decimals, e.g. 512 of 2048 gives 25%.
	/// </summary>
	private void onUpdateInfo(float currentLength,float fileLength)
	{
		percent.GetComponent<tk2dTextMesh>().text = (currentLength/fileLength*100f).ToString("f0")+"%";
	}
	
	/// <summary>
	/// On success the clip becomes playable from Stop. On failure fs goes back to PAUSE, so the
	/// next middle-button press re-adds the download, and a toast is shown. Both paths kill the
	/// spinner tween and reset its rotation.
	/// </summary>
	private void onComplete(bool isFinish)
	{
		if(isFinish)
		{
			fs = FileState.EXIST;
			state = VideoState.Stop;
			percent.GetComponent<tk2dTextMesh>().text = "100%";
			buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_play2");
			percent.SetActive(false);
			buttonMiddle.transform.DOKill();
			buttonMiddle.transform.localEulerAngles = Vector3.zero;
		}
		else
		{
			fs = FileState.PAUSE;
			percent.GetComponent<tk2dTextMesh>().text = string.Empty;
			UnityControl.Toast("网络连接错误", ToastGravity.ToastGravityBottom);
			state = VideoState.Empty;
			buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_download");
			buttonMiddle.transform.DOKill();
			buttonMiddle.transform.localEulerAngles = Vector3.zero;
		}
	}

	/// <summary>
	/// Starts a drag only while playing or paused, resuming a paused clip first. Pausing the timer
	/// tween keeps the auto-hide from closing the controls mid-drag.
	/// </summary>
	private void onJinDuDown(tk2dButton soucre)
	{
		if(state==VideoState.Pause)
		{
			state = VideoState.Play;
			video.GetComponent<MediaPlayerCtrl>().Play ();
			isTouchJinDu = true;
			float x = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
			timer.transform.DOPause();
		}
		else if(state==VideoState.Play)
		{
			isTouchJinDu = true;
			float x = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
			timer.transform.DOPause();
		}
	}

	/// <summary>
	/// Restarts the auto-hide tween on timer from its beginning.
	/// </summary>
	private void onJinDuUp(tk2dButton soucre)
	{
		isTouchJinDu = false;
		timer.transform.DORestart(true);
	}
	
	/// <summary>
	/// Only Play and Pause toggle; the other states change nothing except restarting the timer
	/// tween.
	/// </summary>
	private void onPlay()
	{
		timer.transform.DORestart(true);
		if(state==VideoState.Stop)
		{
		}
		else if(state==VideoState.Loading)
		{
		}
		else if(state==VideoState.Play)
		{
			state = VideoState.Pause;
			video.GetComponent<MediaPlayerCtrl>().Pause();
			play.GetComponent<tk2dSprite>().SetSprite("video_play");
			controlCenter.SetActive(true);
			buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_play2");
		}
		else if(state==VideoState.Pause)
		{
			state = VideoState.Play;
			video.GetComponent<MediaPlayerCtrl>().Play();
			play.GetComponent<tk2dSprite>().SetSprite("video_pause");
			controlCenter.SetActive(false);
		}
		else if(state==VideoState.DownLoad)
		{	
		}
		else if(state==VideoState.Empty)//视频文件为空
		{	
		}
	}
		
	/// <summary>
	/// Ignored while the clip is Empty, downloading or loading. It flips isFullScreen before asking
	/// UnityControl to rotate, and the rest happens in onToggleFullScreenDone. That method is named
	/// by string as the callback on this gameObject, so renaming it means changing both strings.
	/// </summary>
	private void onFull()
	{
		if(state==VideoState.Empty||state==VideoState.DownLoad||state==VideoState.Loading)
		{			
			return;
		}
		
		timer.transform.DOKill();	//清空计时器
		isShowControl = false;
		if(isFullScreen)		//横变竖
		{
			isFullScreen = false;
			UnityControl.FullScreen(false, gameObject.name, "onToggleFullScreenDone");
		}
		else					//竖变横
		{
			isFullScreen = true;
			UnityControl.FullScreen(true, gameObject.name, "onToggleFullScreenDone");
		}
	}
	
	private void onButtonMiddle()
	{
		if(fs == FileState.EXIST)
		{	
			preview.SetActive(false);
			if(state==VideoState.Stop)
			{
				controlCenter.SetActive(false);
				state = VideoState.Loading;
				play.GetComponent<tk2dSprite>().SetSprite("video_pause");
				// Runs once the player reports the loaded file as ready. The duration comes back
				// in milliseconds and is formatted as m:ss, e.g. 125000 gives seek 125, minute 2,
				// second 5, shown as 2:05.
				video.GetComponent<MediaPlayerCtrl>().OnReady += () =>{
					Debug.Log("OnReady");
					state = VideoState.Play;
					seekLength = video.GetComponent<MediaPlayerCtrl>().GetDuration();
					video.GetComponent<MediaPlayerCtrl>().Play();
					video.GetComponent<MeshRenderer>().sortingOrder = 11;
						
					currentTime.text = "0:00";
					int seek = seekLength/1000;
					if(seek<=59)
					{
						if(seek<=9)
						{
							fullTime.text = "0:0"+seek.ToString();
						}
						else
						{
							fullTime.text = "0:"+seek.ToString();
						}
					}
					else
					{
						int minute = seek/60;
						int second = seek%60;
						if(second<=9)
						{
							fullTime.text = minute.ToString()+":0"+second.ToString();
						}
						else
						{
							fullTime.text = minute.ToString()+":"+second.ToString();
						}
					}
					fullTimeStr = fullTime.text;
					currentTimeStr = currentTime.text;
					
					// Widths other than 640 keep the 6.4 width and scale the height by the clip's
					// aspect, e.g. 1280x720 gives 6.4*720/1280 = 3.6.
					int width = video.GetComponent<MediaPlayerCtrl>().GetVideoWidth();		//视频
					if(width != 640){// 如果视频宽度不是 640
						video.transform.localScale = new Vector3(6.4f, 6.4f*video.GetComponent<MediaPlayerCtrl>().GetVideoHeight()/width, 1);
						Debug.Log(video.transform.localScale.x +" "+ video.transform.localScale.y);
					}
				};
				video.GetComponent<MediaPlayerCtrl>().Load("file://"+path);
			}
			else if(state==VideoState.Pause)
			{
				state = VideoState.Play;
				video.GetComponent<MediaPlayerCtrl>().Play();
				play.GetComponent<tk2dSprite>().SetSprite("video_pause");
				controlCenter.SetActive(false);
			}
		}		
		else
		{
			if(fs == FileState.DOWNLOADING)//显示预览
			{
			}
			else if(fs == FileState.PAUSE)
			{
				// PAUSE and UNEXIST both register a new download with DownLoadManager, passing
				// downloadpath, the final path and its .bin sibling. They then hook the same
				// progress and completion callbacks as initVideo.
				fs = FileState.DOWNLOADING;
				buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_loading");
				buttonMiddle.transform.DOLocalRotate(new Vector3(0,0,360),0.5f,RotateMode.LocalAxisAdd).SetLoops(-1);
				state = VideoState.DownLoad;
				percent.SetActive(true);
				pointDownLoad = DownLoadManager.getInstance().addDownLoadObject(downloadpath, path, path.Substring(0, path.LastIndexOf("."))+".bin");

				pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
			}
			else if(fs == FileState.UNEXIST)
			{
				fs = FileState.DOWNLOADING;
				buttonMiddle.GetComponent<tk2dSprite>().SetSprite("video_loading");
				buttonMiddle.transform.DOLocalRotate(new Vector3(0,0,360),0.5f,RotateMode.LocalAxisAdd).SetLoops(-1);
				state = VideoState.DownLoad;
				percent.SetActive(true);
				pointDownLoad = DownLoadManager.getInstance().addDownLoadObject(downloadpath, path, path.Substring(0, path.LastIndexOf("."))+".bin");

				pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
			}
		}
	}
	
	/// <summary>
	/// Tapping the video toggles the control bar for the current mode. The DOScaleZ tween on timer
	/// acts as a three-second delay whose OnComplete hides the bar again; hiding the bar early
	/// kills that tween.
	/// </summary>
	private void onPressVideo()
	{
		if(state==VideoState.Pause || state == VideoState.Play)
		{
		
			if(isShowControl)
			{
				timer.transform.DOKill();	//清空计时器
				if(!isFullScreen)
				{
					controlNormal.SetActive(false);
				}
				else
				{
					controlFull.SetActive(false);
				}
				isShowControl = false;
			}
			else
			{
				isShowControl = true;
				if(!isFullScreen)
				{
					controlNormal.SetActive(true);
					timer.transform.DOScaleZ(1,3).OnComplete(()=>{
						controlNormal.SetActive(false);
						isShowControl = false;
					});
				}
				else
				{
					controlFull.SetActive(true);
					timer.transform.DOScaleZ(1,3).OnComplete(()=>{
						controlFull.SetActive(false);
						isShowControl = false;
					});			

				}
			}
		}
	}
	
	/// <summary>
	/// Converts milliseconds to m:ss with integer division, e.g. 61999 gives 61 seconds, shown as
	/// 1:01. A negative position leaves the label unchanged, but currentTimeStr is still copied
	/// from it.
	/// </summary>
	private void updateTime(int seek)
	{		
		currentSeek = (seek/1000);
		if(currentSeek>=0)
		{
			if(currentSeek<=59)
			{
				if(currentSeek<=9)
				{
					currentTime.text = "0:0"+currentSeek.ToString();
				}
				else
				{
					currentTime.text = "0:"+currentSeek.ToString();
				}
			}
			else
			{
				int second = currentSeek%60;
				if(second<=9)
				{
					currentTime.text = (currentSeek/60).ToString()+":0"+second.ToString();
				}
				else
				{
					currentTime.text = (currentSeek/60).ToString()+":"+second.ToString();
				}
			}
		}
		currentTimeStr = currentTime.text;
	}
	
	/// <summary>
	/// Maps a position in milliseconds linearly onto the handle range and bar width. For example,
	/// limits -1 and 1 with 30000 of 120000 ms put the handle at -0.5 and the bar at a quarter of
	/// progressLength. seekLength must be nonzero.
	/// </summary>
	private void updateJindu(int seek)
	{
		jindu.transform.localPosition = new Vector3(jinduLeft+(jinduRight-jinduLeft)*seek/seekLength,jindu.transform.localPosition.y,-1);
		progress.dimensions = new Vector2(((float)seek/(float)seekLength)*progressLength,4);
	}
    
	/// <summary>
	/// Called every frame while dragging. The handle follows the pointer's world x and is clamped
	/// to the local limits, and the resulting fraction becomes a millisecond target for SeekTo, so
	/// the player seeks continuously during the drag. The play button shows pause because
	/// onJinDuDown has resumed playback.
	/// </summary>
	private void dragJindu()
	{
		float x = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		jindu.transform.position = new Vector3(x,jindu.transform.position.y,-1);
		
		if(jindu.transform.localPosition.x >= jinduRight)
		{
			jindu.transform.localPosition = new Vector3(jinduRight,jindu.transform.localPosition.y,-1);
		}
		else if((jindu.transform.localPosition.x<=jinduLeft))
		{
			jindu.transform.localPosition = new Vector3(jinduLeft,jindu.transform.localPosition.y,-1);
		}
		
		float jinduPercent = (jindu.transform.localPosition.x-jinduLeft)/(jinduRight-jinduLeft);
		currentJindu = (int)(seekLength*jinduPercent);
		video.GetComponent<MediaPlayerCtrl>().SeekTo(currentJindu);
		progress.dimensions = new Vector2(jinduPercent*progressLength,4);
		controlCenter.SetActive(false);
		play.GetComponent<tk2dSprite>().SetSprite("video_pause");
	}
	
	/// <summary>
	/// Rebinds every control reference to one VideoController and copies the cached label texts
	/// into it. Unsubscribing the previous jindu before rebinding keeps the drag handlers on one
	/// set only. It calls LockScreen lockAll; onToggleFullScreenDone calls unlockAll after its own
	/// changeControl call.
	/// </summary>
	private void changeControl(bool isFull)
	{
		LockScreen.getInstance().lockAll();
		if(isFull)
		{
			if(jindu!=null)
			{
				jindu.GetComponent<tk2dButton>().ButtonDownEvent -= onJinDuDown ;
				jindu.GetComponent<tk2dButton>().ButtonUpEvent -= onJinDuUp ;
			}
			jindu = fullController.ButtonJindu;
			play = fullController.ButtonPlay;
			if(state==VideoState.Play)
			{
				play.GetComponent<tk2dSprite>().SetSprite("video_pause");
			}
			else
			{
				play.GetComponent<tk2dSprite>().SetSprite("video_play");
			}
			full = fullController.ButtonFull;
			currentTime = fullController.CurrentTime;
			fullTime = fullController.FullTime;
			progress = fullController.Progress;
			jinduLeft = fullController.JinduLeft;
			jinduRight = fullController.JinduRight;
			progressLength = fullController.ProgressLength;
			title = fullController.Title;
			title.text = titleName;
			fullTime.text = fullTimeStr;
			currentTime.text = currentTimeStr;
			if(seekLength!=0)
			{
				updateJindu(currentJindu);
			}
			jindu.GetComponent<tk2dButton>().ButtonDownEvent += onJinDuDown ;
			jindu.GetComponent<tk2dButton>().ButtonUpEvent += onJinDuUp ;
			
		}
		else
		{
			if(jindu!=null)
			{
				jindu.GetComponent<tk2dButton>().ButtonDownEvent -= onJinDuDown ;
				jindu.GetComponent<tk2dButton>().ButtonUpEvent -= onJinDuUp ;
			}
			jindu = normalController.ButtonJindu;
			play = normalController.ButtonPlay;
			if(state==VideoState.Play)
			{
				play.GetComponent<tk2dSprite>().SetSprite("video_pause");
			}
			else
			{
				play.GetComponent<tk2dSprite>().SetSprite("video_play");
			}
			full = normalController.ButtonFull;
			currentTime = normalController.CurrentTime;
			fullTime = normalController.FullTime;
			progress = normalController.Progress;
			jinduLeft = normalController.JinduLeft;
			jinduRight = normalController.JinduRight;
			progressLength = normalController.ProgressLength;
			title = normalController.Title;
			title.text = titleName;
			fullTime.text = fullTimeStr;
			currentTime.text = currentTimeStr;
			if(seekLength!=0)
			{
				updateJindu(currentJindu);
			}
			
			jindu.GetComponent<tk2dButton>().ButtonDownEvent += onJinDuDown ;
			jindu.GetComponent<tk2dButton>().ButtonUpEvent += onJinDuUp ;
		}
	}
	
	private void onToggleFullScreenDone(string str)
	{
		if(isFullScreen)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;

			if(webView!=null)
			{
				webView.SetVisibility(false);
			}
			myParent.SendMessage ("onVideoFullCallBack", true);
			
			int width = video.GetComponent<MediaPlayerCtrl>().GetVideoWidth();		//视频
			int height = video.GetComponent<MediaPlayerCtrl>().GetVideoHeight();
			// kScreen is Screen.height plus the status bar over the device width, and kVideo is
			// the clip's width over height. The larger ratio sets the height, e.g. a 1280x720 clip
			// (1.78) with kScreen 2.0 gets height 6.4/2.0 = 3.2.
			float kScreen = ((float)Screen.height+Exchange.DeviceStatusBarHeight)/(float)Exchange.DeviceWidth;
			float kVideo = (float)width/(float)height;
			
			
			myParent.GetComponent<tk2dSlicedSprite>().color = Color.black;
			
			myParent.GetComponent<tk2dSlicedSprite>().scale = new Vector3(2,2,1);
			
			if(tips != null)
			{
				tips.SetActive(false);
			}
			
			// Detaching from myParent places the video, and controlFull below, at the world origin
			// with z -4, independent of the tile's layout. The portrait branch reparents them and
			// restores v2Save.
			video.transform.parent = null;
			video.transform.position = new Vector3(0, 0, -4);

			if(kScreen >= kVideo){
				Debug.Log("kScreen >= kVideo");
				video.transform.localScale = new Vector3(6.4f, 6.4f/kScreen, 1);
				video.GetComponent<MediaPlayerCtrl>().m_ScaleValue = MediaPlayerCtrl.MEDIA_SCALE.SCALE_X_TO_Y;

			}else{
				Debug.Log("kScreen < kVideo");
				video.transform.localScale = new Vector3(6.4f, 6.4f/kVideo, 1);
			}
			
			video.GetComponent<MediaPlayerCtrl>().Resize();
			// Doubles the tap collider to match the enlarged video area.
			buttonTouch.GetComponent<BoxCollider>().size = new Vector3(2f,2f,0.2f);
			
			controlFull.transform.parent = null;
			controlFull.transform.position = new Vector3(0, 0, -4);
			controlFull.transform.localScale = new Vector3(1, 1, 1);
			fullController.setPosition();
			controlNormal.SetActive(false);
			
			changeControl(true);
		}
		else
		{
			
			Screen.orientation = ScreenOrientation.Portrait;
			if(webView!=null)
			{
				webView.SetVisibility(true);
			}
			
			myParent.SendMessage ("onVideoFullCallBack", false);
			
			myParent.GetComponent<tk2dSlicedSprite>().color = Color.white;
			
			myParent.GetComponent<tk2dSlicedSprite>().scale = Vector3.one;
			
			if(tips != null)
			{
				tips.SetActive(true);
			}
			
			video.transform.parent = myParent;
			video.transform.localPosition = v2Save;
			// Restores the fixed 6.4 by 3.6 tile size regardless of the clip's aspect.
			video.transform.localScale = new Vector3(6.4f, 3.6f, 1);
			video.GetComponent<MediaPlayerCtrl>().m_ScaleValue = MediaPlayerCtrl.MEDIA_SCALE.SCALE_X_TO_Y;
			video.GetComponent<MediaPlayerCtrl>().Resize();
			buttonTouch.GetComponent<BoxCollider>().size = new Vector3(1,1,0.2f);
			controlFull.SetActive(false);
			controlFull.transform.parent = transform;
			controlFull.transform.position = new Vector3(0,0,0);
			controlFull.transform.localScale = Vector3.one;
			
			changeControl(false);
		}
		
		// Releases the lock taken by changeControl in either branch.
		LockScreen.getInstance().unlockAll();
	}
}
