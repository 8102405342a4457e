/*
 * Shows two tabbed pages of sound buttons, type 1 (panelLight) and type 2 (panelVoice), and plays
 * a clip when a button is clicked. init picks the tab, takes keyboard input through keyMonitor and
 * slides the page in under a screen lock; the tab buttons slide the pages sideways. All presses
 * share one playVoice object and one currentButton, so a single button is shown as playing. A
 * DOScaleZ tween, lasting as long as the value AudioManagerScript.play returns, restores that
 * button. onBack stops audio and tweens, slides out and destroys the page.
 */
using UnityEngine;
using DG.Tweening;
public class PanelVoice : MonoBehaviour {
	/// <summary>
	/// Receiver that was current before this page, restored in onBack.
	/// </summary>
	GameObject caller;
	/// <summary>
	/// 1 means panelLight is in front, 2 means panelVoice; it also decides which parent playVoice
	/// is placed under.
	/// </summary>
	int type=2;
	public GameObject panelLight,panelVoice,pTop;
	public GameObject buttonLight,buttonVoice;
	public GameObject[] buttonLights,buttonVoices;
	public GameObject playVoiceInstantiate;
	/// <summary>
	/// Created on the first press and reused; shown over the button that is playing.
	/// </summary>
	GameObject playVoice;
	public Color buttonPress;
	/// <summary>
	/// The button child of the item now playing, or null when nothing plays.
	/// </summary>
	GameObject currentButton;
	void Start () {
		ADControl.getInstance().BannerIsShow=false;
	}
	/// <summary>
	/// Same scaling rule as the video page; the scroll height is pTop's local y minus the
	/// panelVoice-local y of the world point at -4.8 * getXY().y.
	/// </summary>
	void UIAdjustment(){
		if(UIadaptation.getXY().x<=UIadaptation.getXY().y){
			this.gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(),1);
		}else{
		}
		this.transform.localPosition = new Vector3(6.4f,UIadaptation.getXY().y*4.8f,-2f);
		float vLength = pTop.transform.localPosition.y - this.panelVoice.transform.InverseTransformPoint(new Vector3(0,-4.8f*UIadaptation.getXY().y,0)).y;
		this.panelVoice.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = vLength;
	}
	/// <summary>
	/// caller must be read before the receiver is replaced so that onBack can restore it.
	/// </summary>
	void setCurrentGO() {
		caller = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = this.gameObject;
	}
	void onKeyCode(KeyCode kc){
		if (kc.Equals (KeyCode.A)|| kc.Equals (KeyCode.Escape)) {
			onBack ();
		}
	}
	/// <summary>
	/// type 1 shows panelLight and any other value shows panelVoice, with the other page at x =
	/// 6.4; the page slides from 6.4 to 0 and unlocks when it lands.
	/// </summary>
	void init(int type){
		this.type = type;
		LockScreen.getInstance().lockAll();
		setCurrentGO ();
		UIAdjustment ();
		if(this.type==1){
			buttonLight.GetComponent<tk2dSprite>().SetSprite ("title1_selected");
			panelLight.transform.localPosition = Vector3.zero;
			panelVoice.transform.localPosition = new Vector3 (6.4f,panelVoice.transform.localPosition.y,0);
		}else{
			buttonVoice.GetComponent<tk2dSprite>().SetSprite ("title2_selected");
			panelVoice.transform.localPosition = new Vector3 (0,panelVoice.transform.localPosition.y,0);
			panelLight.transform.localPosition = new Vector3 (6.4f,0,0);
		}
		this.transform.localPosition = new Vector3 (6.4f,UIadaptation.getXY().y*4.8f,-2f);
		transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{
			LockScreen.getInstance().unlockAll();
		});
	}
	/// <summary>
	/// OnDisable removes these same delegates, so each enable leaves exactly one handler set per
	/// button.
	/// </summary>
	void OnEnable(){
		for(int i=0;i<=buttonLights.Length-1;i++){
			buttonLights[i].GetComponent<tk2dUIItem>().OnDownUIItem += onButtonDown;
			buttonLights[i].GetComponent<tk2dUIItem>().OnUpUIItem += onButtonUp;
			buttonLights[i].GetComponent<tk2dUIItem>().OnClickUIItem += onButtonPress;
		}
		for(int i=0;i<=buttonVoices.Length-1;i++){
			buttonVoices [i].GetComponent<tk2dUIItem> ().OnDownUIItem += onButtonDown;
			buttonVoices [i].GetComponent<tk2dUIItem> ().OnUpUIItem += onButtonUp;
			buttonVoices [i].GetComponent<tk2dUIItem> ().OnClickUIItem += onButtonPress;
		}
	}
	void OnDisable(){
		for(int i=0;i<=buttonLights.Length-1;i++){
			buttonLights[i].GetComponent<tk2dUIItem>().OnDownUIItem -= onButtonDown;
			buttonLights[i].GetComponent<tk2dUIItem>().OnUpUIItem -= onButtonUp;
			buttonLights[i].GetComponent<tk2dUIItem>().OnClickUIItem -= onButtonPress;
		}
		for(int i=0;i<=buttonVoices.Length-1;i++){
			buttonVoices [i].GetComponent<tk2dUIItem> ().OnDownUIItem -= onButtonDown;
			buttonVoices [i].GetComponent<tk2dUIItem> ().OnUpUIItem -= onButtonUp;
			buttonVoices [i].GetComponent<tk2dUIItem> ().OnClickUIItem -= onButtonPress;
		}
	}
	/// <summary>
	/// Down tints the item's sliced sprite with buttonPress; up resets it to white.
	/// </summary>
	void onButtonDown(tk2dUIItem source){
		source.GetComponent<tk2dSlicedSprite> ().color = buttonPress;
	}
	void onButtonUp(tk2dUIItem source){
		source.GetComponent<tk2dSlicedSprite> ().color = Color.white;
	}
	/// <summary>
	/// Three cases: with nothing playing, this button starts; pressing the playing button stops it;
	/// pressing another button replaces the one playing.
	/// </summary>
	void onButtonPress(tk2dUIItem source){
		GameObject button = source.transform.FindChild ("button").gameObject;
		GameObject t = source.transform.FindChild ("t").gameObject;
		if (currentButton == null) {
			currentButton = button;
			if (playVoice == null) {
				playVoice = Instantiate (playVoiceInstantiate) as GameObject;
			}
			playVoice.SetActive (true);
			button.GetComponent<MeshRenderer> ().enabled = false;
			t.SetActive (false);
			// The DOScaleZ tween below serves as a timer of length time; its OnComplete restores
			// the button and clears currentButton.
			float time = AudioManagerScript.getInstance ().play (source.name);
			// playVoice takes the parent the pressed button lives under, so copying its
			// localPosition puts playVoice over it; on the voice page that is contentContainer, so
			// it scrolls with the buttons.
			if (type == 1) {
				playVoice.transform.parent = panelLight.transform;
			} else {
				playVoice.transform.parent = panelVoice.GetComponent<tk2dUIScrollableArea> ().contentContainer.transform;
			}
			playVoice.transform.localPosition = source.transform.localPosition;
			playVoice.GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (1);
			playVoice.transform.DOScaleZ (1,time).OnComplete (() => {
				button.GetComponent<MeshRenderer> ().enabled = true;
				t.SetActive (true);
				playVoice.SetActive(false);
				currentButton = null;
			});
		} else if(currentButton.Equals(button)) {
			AudioManagerScript.getInstance ().stop ();
			button.GetComponent<MeshRenderer> ().enabled = true;
			t.SetActive (true);
			playVoice.SetActive(false);
			playVoice.transform.DOKill(false);
			currentButton = null;
		}else {
			if (playVoice == null) {
				playVoice = Instantiate (playVoiceInstantiate) as GameObject;
			}
			// DOKill(true) completes the old tween, so its OnComplete restores the previous
			// button, hides playVoice and sets currentButton to null. It must run before
			// currentButton is set, or that callback would wipe the new value.
			playVoice.transform.DOKill(true);
			currentButton = button;
			playVoice.SetActive (true);
			button.GetComponent<MeshRenderer> ().enabled = false;
			t.SetActive (false);
			float time = AudioManagerScript.getInstance ().play (source.name);
			if (type == 1) {
				playVoice.transform.parent = panelLight.transform;
			} else {
				playVoice.transform.parent = panelVoice.GetComponent<tk2dUIScrollableArea> ().contentContainer.transform;
			}
			playVoice.transform.localPosition = source.transform.localPosition;
			playVoice.GetComponent<tk2dSpriteAnimator> ().PlayFromFrame (1);
			playVoice.transform.DOScaleZ (1,time).OnComplete (() => {
				button.GetComponent<MeshRenderer> ().enabled = true;
				t.SetActive (true);
				playVoice.SetActive(false);
				currentButton = null;
			});
		}
	}
	/// <summary>
	/// Light enters from x = -6.4 while Voice leaves to 6.4; returns at once if type is already 1.
	/// </summary>
	void onButtonLight(){
		if(this.type==1){
			return;
		}else{
			this.type = 1;
			buttonLight.GetComponent<tk2dSprite>().SetSprite ("title1_selected");
			buttonVoice.GetComponent<tk2dSprite>().SetSprite ("title2");
		}
		LockScreen.getInstance().lockAll();
		panelLight.transform.localPosition = new Vector3 (-6.4f,0,0);
		panelLight.transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{
			LockScreen.getInstance().unlockAll();
		});
		panelVoice.transform.DOLocalMoveX(6.4f,Exchange.PageMoveTime);
	}
	/// <summary>
	/// Voice slides to 0 from wherever onButtonLight left it, Light leaves to -6.4, and the lock
	/// lifts when Voice lands.
	/// </summary>
	void onButtonVoice(){
		if(this.type==2){
			return;
		}else{
			this.type = 2;
			buttonVoice.GetComponent<tk2dSprite>().SetSprite ("title2_selected");
			buttonLight.GetComponent<tk2dSprite>().SetSprite ("title1");
		}
		LockScreen.getInstance().lockAll();
		panelVoice.transform.DOLocalMoveX(0,Exchange.PageMoveTime).OnComplete(()=>{
			LockScreen.getInstance().unlockAll();
		});
		panelLight.transform.DOLocalMoveX(-6.4f,Exchange.PageMoveTime);
	}
	void onBack(){
		// Audio, the playVoice timer and its animation are stopped before the slide, without
		// running the timer's OnComplete.
		AudioManagerScript.getInstance ().stop ();
		if (playVoice != null) {
			playVoice.transform.DOKill (false);
			playVoice.GetComponent<tk2dSpriteAnimator> ().Stop ();
		}
		LockScreen.getInstance().lockAll();
		if(type==2){
			panelLight.transform.localPosition = new Vector3 (6.4f,0,0);
		}
		// Banner on, input back to caller, unlock and Destroy all run after the slide.
		transform.DOLocalMoveX (6.4f*UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete (() => {
			ADControl.getInstance().BannerIsShow=true;
			keyMonitor.getInstance().CurrentReceiver = caller;
			LockScreen.getInstance().unlockAll();
			Destroy (this.gameObject);
		}); 
	}
}
