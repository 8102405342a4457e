/*
 * Shows a paged list of video tiles with two tabs, kemu 2 (panelKM2) and kemu 3 (panelKM3), that
 * slides in from the right. init fills the tiles from Exchange.videoInfoDic by
 * UserData.LicenseTypes, takes keyboard input through keyMonitor and tweens the page in. The tab
 * buttons swap the two lists sideways. A tile click spawns a video panel and sends it file paths
 * through initFromDownload. isVideo then sends back presses to that panel until onBackFromVideo
 * restores the list. onBack slides the page out, gives input back to caller and destroys it.
 */
using System;
using UnityEngine;
using DG.Tweening;
public class PanelVideoDownload:MonoBehaviour {
	/// <summary>
	/// Receiver that was current before this page, saved by setCurrentGO and restored on close; it
	/// also gets onRight and is moved along in full screen when isFromRole is set.
	/// </summary>
	GameObject caller;
	public GameObject panelKM2,panelKM3,pTop;
	public GameObject buttonKM2,buttonKM3;
	public GameObject videoTitle;
	public Transform[] tileKM2,tileKM3;
	public GameObject panelVideoInstantiate;
	GameObject panel_video;
	bool isFromRole;
	/// <summary>
	/// 0 while a list is showing; 2 or 3 while a video panel opened from that list is up.
	/// </summary>
	int isVideo;
	int kemu=2;//默认科目二
	GameObject currentTile;//current tile
	void Start () {
		ADControl.getInstance().BannerIsShow=false;
	}
	//ui自适应
	void UIAdjustment(){
		this.transform.localPosition = new Vector3(7.77f,UIadaptation.getXY().y*4.8f,-2f);
		if(UIadaptation.getXY().x<=UIadaptation.getXY().y){
			// The scale is set to getOnly on x and y only when getXY().x <= getXY().y; otherwise
			// it is left as it is.
			this.gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(),1);
		}else{
		}
		// Height from pTop down to the world point at y = -4.8 * getXY().y, both measured in
		// panelKM2's local space; both scroll areas get this one length.
		float vLength = this.panelKM2.transform.InverseTransformPoint(pTop.transform.position).y - this.panelKM2.transform.InverseTransformPoint(new Vector3(0,-4.8f*UIadaptation.getXY().y,0)).y;
		this.panelKM2.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = vLength;
		this.panelKM3.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = vLength;
	}
	//set as current gameobject
	void setCurrentGO() {
		// The previous receiver must be read before it is replaced, or onBack would hand input
		// back to this page itself.
		caller = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = this.gameObject;
	}
	//key control
	void onKeyCode(KeyCode kc){
		if (kc.Equals (KeyCode.A)|| kc.Equals (KeyCode.Escape)) {
			onBack ();
		}
	}
	/// <summary>
	/// A kemu of -1 sets isFromRole and shows list 2; any other value is stored as given.
	/// </summary>
	void init(int kemu){
		setInfo ();			
		if(kemu==-1){
			isFromRole=true;
			this.kemu = 2;
		}else{
			this.kemu = kemu;
		} 
		// The lock is released only in the OnComplete of the slide at the end of init.
		LockScreen.getInstance().lockAll();
		setCurrentGO ();
		UIAdjustment ();
		// The front list goes to x = 0 and the other waits at x = 6.4; any kemu other than 2 puts
		// list 3 in front.
		if(this.kemu==2){
			buttonKM2.GetComponent<tk2dSprite>().SetSprite ("videos_km2_selected");
			panelKM2.transform.localPosition = new Vector3 (0,panelKM2.transform.localPosition.y,0);
			panelKM3.transform.localPosition = new Vector3 (6.4f,panelKM3.transform.localPosition.y,0);
		}else{
			buttonKM3.GetComponent<tk2dSprite>().SetSprite ("videos_km3_selected");
			panelKM3.transform.localPosition = new Vector3 (0,panelKM3.transform.localPosition.y,0);
			panelKM2.transform.localPosition = new Vector3 (6.4f,panelKM2.transform.localPosition.y,0);
		}
		this.transform.localPosition = new Vector3 (6.4f,UIadaptation.getXY().y*4.8f,-2f);
		transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{
			LockScreen.getInstance().unlockAll();
		});
	}
	//set info
	void setInfo() {
		// Keys are 1-based while the array is 0-based: with LicenseTypes 2, tileKM2[0] reads
		// p3_t2/v1 and gets data/p3/t2/v1/v.mp4, and tileKM3[0] reads p4_t2/v1. A LicenseTypes
		// outside 1–3 only wires the click handler. video_size must parse as a float.
		int lt = UserData.getInstance ().LicenseTypes;
		//科目二
		for (int i=1; i<=tileKM2.Length; i++) {
			// The handler sits on the tile's v1 child, so in onVideoKM2 source.transform.parent is
			// the tile itself.
			tileKM2 [i - 1].FindChild ("v1").GetComponent<tk2dUIItem> ().OnClickUIItem += onVideoKM2;
			if (lt == 1) {
				tileKM2 [i - 1].FindChild ("name").GetComponent<tk2dTextMesh> ().text = Exchange.videoInfoDic ["p3/v" + i].video_name;
				tileKM2 [i-1].GetComponent<TileVideo> ().init("data/p3/v"+i+"/v.mp4",float.Parse(Exchange.videoInfoDic["p3/v"+i].video_size),Exchange.videoInfoDic["p3/v"+i].video_length,Exchange.videoInfoDic["p3/v"+i].video_downloadpath);
			} else if (lt == 2) {
				tileKM2[i-1].FindChild("name").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p3_t2/v"+i].video_name;
				tileKM2[i-1].GetComponent<TileVideo>().init ("data/p3/t2/v"+i+"/v.mp4",float.Parse(Exchange.videoInfoDic["p3_t2/v"+i].video_size),Exchange.videoInfoDic["p3_t2/v"+i].video_length,Exchange.videoInfoDic["p3_t2/v"+i].video_downloadpath);
			}else if (lt == 3) {
				tileKM2[i-1].FindChild("name").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p3_t3/v"+i].video_name;
				tileKM2[i-1].GetComponent<TileVideo>().init ("data/p3/t3/v"+i+"/v.mp4",float.Parse(Exchange.videoInfoDic["p3_t3/v"+i].video_size),Exchange.videoInfoDic["p3_t3/v"+i].video_length,Exchange.videoInfoDic["p3_t3/v"+i].video_downloadpath);
			}
		}
		//科目三
		for (int i=1; i<=tileKM3.Length; i++) {
			tileKM3 [i - 1].FindChild ("v1").GetComponent<tk2dUIItem> ().OnClickUIItem += onVideoKM3;
			if (lt == 1) {
				tileKM3 [i - 1].FindChild ("name").GetComponent<tk2dTextMesh> ().text = Exchange.videoInfoDic ["p4/v" + i].video_name;
				tileKM3 [i-1].GetComponent<TileVideo> ().init("data/p4/v"+i+"/v.mp4",float.Parse(Exchange.videoInfoDic["p4/v"+i].video_size),Exchange.videoInfoDic["p4/v"+i].video_length,Exchange.videoInfoDic["p4/v"+i].video_downloadpath);
			} else if (lt == 2) {
				tileKM3[i-1].FindChild("name").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p4_t2/v"+i].video_name;
				tileKM3[i-1].GetComponent<TileVideo>().init ("data/p4/t2/v"+i+"/v.mp4",float.Parse(Exchange.videoInfoDic["p4_t2/v"+i].video_size),Exchange.videoInfoDic["p4_t2/v"+i].video_length,Exchange.videoInfoDic["p4_t2/v"+i].video_downloadpath);
			}else if (lt == 3) {
				tileKM3[i-1].FindChild("name").GetComponent<tk2dTextMesh>().text = Exchange.videoInfoDic["p4_t3/v"+i].video_name;
				tileKM3[i-1].GetComponent<TileVideo>().init ("data/p4/t3/v"+i+"/v.mp4",float.Parse(Exchange.videoInfoDic["p4_t3/v"+i].video_size),Exchange.videoInfoDic["p4_t3/v"+i].video_length,Exchange.videoInfoDic["p4_t3/v"+i].video_downloadpath);
			}
		}
	}
	//科目二按钮
	void onButtonKM2(){
		// Already on list 2: nothing to do. Otherwise list 2 is placed at x = -6.4 and slides in
		// from the left while list 3 leaves to 6.4.
		if(this.kemu==2){
			return;
		}else{
			this.kemu = 2;
			buttonKM2.GetComponent<tk2dSprite>().SetSprite ("videos_km2_selected");
			buttonKM3.GetComponent<tk2dSprite>().SetSprite ("videos_km3");
		}
		LockScreen.getInstance().lockAll();
		panelKM2.transform.localPosition = new Vector3 (-6.4f,panelKM2.transform.localPosition.y,0);
		panelKM2.transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{
			LockScreen.getInstance().unlockAll();
		});
		panelKM3.transform.DOLocalMoveX(6.4f,Exchange.PageMoveTime);
	}
	//科目三按钮
	void onButtonKM3(){
		// Mirror of onButtonKM2: list 3 comes in from x = 6.4 and list 2 leaves to -6.4.
		if(this.kemu==3){
			return;
		}else{
			this.kemu = 3;
			buttonKM3.GetComponent<tk2dSprite>().SetSprite ("videos_km3_selected");
			buttonKM2.GetComponent<tk2dSprite>().SetSprite ("videos_km2");
		}
		LockScreen.getInstance().lockAll();
		panelKM3.transform.localPosition = new Vector3 (6.4f,panelKM3.transform.localPosition.y,0);
		panelKM3.transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{
			LockScreen.getInstance().unlockAll();
		});
		panelKM2.transform.DOLocalMoveX(-6.4f,Exchange.PageMoveTime);
	}
	//科目二视频
	void onVideoKM2(tk2dUIItem source){
		// The tile's name is the key suffix. With LicenseTypes 1, a tile named v3 opens
		// persistentDataPath/data/p3/v3/v.mp4 with info p3/v3, so tile names must match the
		// v+index keys used in setInfo.
		currentTile = source.transform.parent.gameObject;
		// The tabs hide and the title shows while the video panel is up; onBackFromVideo reverses
		// this.
		buttonKM3.SetActive (false);
		buttonKM2.SetActive (false);
		videoTitle.GetComponent<tk2dSprite>().SetSprite ("main_title_sub2");
		videoTitle.SetActive (true);
		isVideo = 2;
		string str_num = source.transform.parent.name;
		panel_video = Instantiate (panelVideoInstantiate) as GameObject;
		int lt = UserData.getInstance ().LicenseTypes;
		if (lt == 1) {
			// SendMessage carries one value, so all six travel as one object[]: pTop, video path,
			// html path, name, download path and the string slide.
			panel_video.SendMessage ("initFromDownload",new object[]{pTop,Application.persistentDataPath +"/data/p3/"+str_num+"/v.mp4",Application.persistentDataPath+"/data/p3/"+str_num+"/main.html",Exchange.videoInfoDic["p3/"+str_num].video_name,Exchange.videoInfoDic["p3/"+str_num].video_downloadpath,"slide"});
		}else if (lt == 2) {
			panel_video.SendMessage ("initFromDownload",new object[]{pTop,Application.persistentDataPath +"/data/p3/t2/"+str_num+"/v.mp4",Application.persistentDataPath+"/data/p3/t2/"+str_num+"/main.html",Exchange.videoInfoDic["p3_t2/"+str_num].video_name,Exchange.videoInfoDic["p3_t2/"+str_num].video_downloadpath,"slide"});
		}else if (lt == 3) {
			panel_video.SendMessage ("initFromDownload",new object[]{pTop,Application.persistentDataPath +"/data/p3/t3/"+str_num+"/v.mp4",Application.persistentDataPath+"/data/p3/t3/"+str_num+"/main.html",Exchange.videoInfoDic["p3_t3/"+str_num].video_name,Exchange.videoInfoDic["p3_t3/"+str_num].video_downloadpath,"slide"});
		}
		
		// List 2 slides off to -6.4; onBackFromVideo brings it back to 0.
		panelKM2.transform.DOLocalMoveX(-6.4f,Exchange.PageMoveTime);
	}
	//科目三视频
	void onVideoKM3(tk2dUIItem source){
		currentTile = source.transform.parent.gameObject;
		buttonKM3.SetActive (false);
		buttonKM2.SetActive (false);
		videoTitle.GetComponent<tk2dSprite>().SetSprite ("main_title_sub3");
		videoTitle.SetActive (true);
		isVideo = 3;
		string str_num = source.transform.parent.name;
		panel_video = Instantiate (panelVideoInstantiate) as GameObject;
		int lt = UserData.getInstance ().LicenseTypes;
		if (lt == 1) {
			panel_video.SendMessage ("initFromDownload",new object[]{pTop,Application.persistentDataPath +"/data/p4/"+str_num+"/v.mp4",Application.persistentDataPath+"/data/p4/"+str_num+"/main.html",Exchange.videoInfoDic["p4/"+str_num].video_name,Exchange.videoInfoDic["p4/"+str_num].video_downloadpath,"slide"});
		}else if(lt==2){
			panel_video.SendMessage ("initFromDownload",new object[]{pTop,Application.persistentDataPath +"/data/p4/t2/"+str_num+"/v.mp4",Application.persistentDataPath+"/data/p4/t2/"+str_num+"/main.html",Exchange.videoInfoDic["p4_t2/"+str_num].video_name,Exchange.videoInfoDic["p4_t2/"+str_num].video_downloadpath,"slide"});
		}else if(lt==3){
			panel_video.SendMessage ("initFromDownload",new object[]{pTop,Application.persistentDataPath +"/data/p4/t3/"+str_num+"/v.mp4",Application.persistentDataPath+"/data/p4/t3/"+str_num+"/main.html",Exchange.videoInfoDic["p4_t3/"+str_num].video_name,Exchange.videoInfoDic["p4_t3/"+str_num].video_downloadpath,"slide"});
		}
		panelKM3.transform.DOLocalMoveX(-6.4f,Exchange.PageMoveTime);
	}
	//返回
	void onBack(){
		// With no video open the page closes; otherwise the back press goes only to the video
		// panel.
		if(isVideo==0){
			if(isFromRole){
				caller.SendMessage ("onRight");
			}
			LockScreen.getInstance().lockAll();
			// onButtonKM3 can leave list 2 at -6.4, so it is set to 6.4 before the page slides
			// away.
			if(kemu==3){
				panelKM2.transform.localPosition = new Vector3 (6.4f,panelKM2.transform.localPosition.y,0);
			}
			// The banner, input hand-back, unlock and Destroy all wait for the slide to 6.4 *
			// getXY().x to finish; the banner comes back only when isFromRole is false.
			transform.DOLocalMoveX (6.4f*UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete (() => {
				if(!isFromRole){
					ADControl.getInstance().BannerIsShow=true;
				}
				keyMonitor.getInstance().CurrentReceiver = caller;
				LockScreen.getInstance().unlockAll();
				Destroy (this.gameObject);
			}); 
		} else {
			panel_video.SendMessage ("onBack");
		}
	}
	//返回自视频页面
	void onBackFromVideo(){
		// Undoes onVideoKM2 or onVideoKM3. Any isVideo other than 2 slides list 3 back. Resetting
		// isVideo to 0 makes the next onBack close the page, and reflesh then runs on the tile
		// that was opened.
		buttonKM3.SetActive (true);
		buttonKM2.SetActive (true);
		videoTitle.SetActive (false);
		panel_video = null;
		if (isVideo == 2) {
			panelKM2.transform.DOLocalMoveX (0f, Exchange.PageMoveTime);
		} else {
			panelKM3.transform.DOLocalMoveX (0f, Exchange.PageMoveTime);
		}
		isVideo = 0;
		currentTile.GetComponent<TileVideo> ().reflesh ();
	}
	//视频全屏或退出全屏
	void onVideoFullCallBack(bool isFull){
		// Full screen moves this page, and caller too when isFromRole, to x = -100; leaving it
		// puts both back at x = 0, with y and z kept.
		if(isFull){
			this.transform.localPosition = new Vector3(-100,this.transform.localPosition.y,this.transform.localPosition.z);
			if(isFromRole){
				caller.transform.localPosition = new Vector3 (-100, caller.transform.localPosition.y, caller.transform.localPosition.z);
			}
		}else{
			this.transform.localPosition = new Vector3(0,this.transform.localPosition.y,this.transform.localPosition.z);
			if(isFromRole){
				caller.transform.localPosition = new Vector3 (0, caller.transform.localPosition.y, caller.transform.localPosition.z);
			}
		}
	}
}
