/*
 * Receives string callbacks, parses them, stores the results on the ADControl singleton and
 * forwards them by SendMessage to GameObjects registered in seven lists, each list receiving its
 * own message. Awake measures the splash area, hands this GameObject to ADControl.init and picks
 * the title variant for the channel. Several callbacks start coroutines that download images or
 * XML from the web service, storing sprites on ADControl or JSON in PlayerPrefs, and notify
 * listeners once the downloads succeed. The splash objects content, title and white are hidden,
 * shown or destroyed as the splash state changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ADControlInterface : MonoBehaviour {
	/// <summary>
	/// Each list is one broadcast group, and the add methods skip duplicates so an object gets each
	/// message once per broadcast; listTopic has no remove method, so its entries stay until the
	/// component is gone.
	/// </summary>
	private List<GameObject> list = new List<GameObject>();
	private List<GameObject> listBottom = new List<GameObject>();
	private List<GameObject> listTopic = new List<GameObject>();
	private List<GameObject> listNative_select = new List<GameObject>();
	private List<GameObject> listNative_cpa = new List<GameObject>();
	private List<GameObject> listNative_exam = new List<GameObject>();
	private List<GameObject> listLocation = new List<GameObject>();
	
	public GameObject content;
	public GameObject splashP1;
	public GameObject white;
	public GameObject title;

	public GameObject xiaomititle;
	public GameObject commontitle;

	public static int xcx = 0;

	void Awake(){
		// Kept across scene loads so the callbacks still find this object and the registered lists
		// survive.
		DontDestroyOnLoad (this);
		
		content.SetActive (false);
		// Forces the title anchor to place itself now, before splashP1's screen position is read
		// below.
		title.GetComponent<tk2dCameraAnchor> ().ForceUpdateTransform ();
		
		// WorldToScreenPoint gives pixels measured up from the bottom of the screen, and the int
		// cast truncates, so a y of 812.7 is passed as 812.
		Vector3 splashPosition = Camera.main.WorldToScreenPoint (splashP1.transform.position);
		ADControl.getInstance ().SetSplashTop ((int)splashPosition.y);

		ADControl.getInstance ().init (gameObject);


		// Exactly one of the two titles stays active: xiaomititle for the "xiaomi" channel,
		// commontitle for every other channel.
		if(UnityControl.GetUMengChannel().Equals("xiaomi")){
			xiaomititle.SetActive(true);
			commontitle.SetActive(false);
		}else{
			xiaomititle.SetActive(false);
			commontitle.SetActive(true);
		}
	}

	public void addGameObject(GameObject go){
		if (!list.Contains (go)) {
			list.Add (go);
		}
	}
	public void removeGameObject(GameObject go){
		if (list.Contains (go)) {
			list.Remove(go);
		}
	}

	public void addGameObjectBottom(GameObject go){
		if (!listBottom.Contains (go)) {
			listBottom.Add (go);
		}
	}
	public void removeGameObjectBottom(GameObject go){
		if (listBottom.Contains (go)) {
			listBottom.Remove (go);
		}
	}
	
	public void addGameObjectTopic(GameObject go){
		if (!listTopic.Contains (go)) {
			listTopic.Add (go);
		}
	}

	public void addGameObjectNative(GameObject go,string adtype){
		if (adtype.Equals ("select")) {
			if (!listNative_select.Contains (go)) {
				listNative_select.Add (go);
			}
		} else if (adtype.Equals ("cpa")) {
			if (!listNative_cpa.Contains (go)) {
				listNative_cpa.Add (go);
			}
		} else if (adtype.Equals ("exam")) {
			if (!listNative_exam.Contains (go)) {
				listNative_exam.Add (go);
			}
		}
	}
	public void removeGameObjectNative(GameObject go,string adtype){
		if (adtype.Equals ("select")) {
			if (listNative_select.Contains (go)) {
				listNative_select.Remove (go);
			}
		} else if (adtype.Equals ("cpa")) {
			if (listNative_cpa.Contains (go)) {
				listNative_cpa.Remove (go);
			}
		} else if (adtype.Equals ("exam")) {
			if (listNative_exam.Contains (go)) {
				listNative_exam.Remove (go);
			}
		}
	}

	public void destroySplash(){
		if (white != null) {
			Destroy(white);
		}
		if(title != null){
			Destroy(title);
		}
		if(content != null){
			Destroy(content);
		}
	}

	/// <summary>
	/// int.Parse throws on non-numeric text. A zero or an unchanged height is ignored, so listeners
	/// only hear of real changes. With 100 stored, "100" sends nothing, and "150" stores 150 and
	/// sends 150 to each object in list.
	/// </summary>
	public void onChangeBannerHeight(string bannerHeight){
		int bh = int.Parse (bannerHeight);
		
		if (bh == 0) {
			return;
		}
		
		if(bh == ADControl.getInstance ().BannerHeight){
			return;
		}

		ADControl.getInstance ().BannerHeight = bh;

		if (list.Count > 0) {
			for(int i = 0 ; i <= list.Count - 1 ; i ++){
				list[i].SendMessage("onChangeBannerHeight" , bh);
			}
		}
	}

	public void onChangeBannerHeightExtra(string bannerHeight){
		int bh = int.Parse (bannerHeight);
		
		if (bh == 0) {
			return;
		}

		// A negative value resets the stored height to 0 and sends the message with no argument,
		// skipping the unchanged-value check. Sending "-1" twice therefore notifies listeners
		// twice.
		if(bh < 0){
			ADControl.getInstance ().BannerHeightBottom = 0;
			
			if (listBottom.Count > 0) {
				for(int i = 0 ; i <= listBottom.Count - 1 ; i ++){
					listBottom[i].SendMessage("onChangeBannerHeightExtra");
				}
			}
		}else{
			if(bh == ADControl.getInstance ().BannerHeightBottom){
				return;
			}
			
			ADControl.getInstance ().BannerHeightBottom = bh;

			if (listBottom.Count > 0) {
				for(int i = 0 ; i <= listBottom.Count - 1 ; i ++){
					listBottom[i].SendMessage("onChangeBannerHeightExtra" , bh);
				}
			}
		}
	}

	public void onChangeSplashState(string state){
		// The state is stored before any branch, so it is recorded even when none of the cases
		// below match.
		ADControl.getInstance ().SplashState = state;
		// Once Unity is ready, a failed or closed splash removes the splash objects and shows the
		// banner. Before that, a failure reveals content instead, and a close removes the objects
		// without showing the banner.
		if (ADControl.getInstance().UnityIsReady)
		{
			if (state.Equals ("show")) {
				content.SetActive (false);
			}else if (state.Equals("fail") || state.Equals("close")) {
				if (content != null) {
					Destroy(content);
				}
				
				if(title != null){
					Destroy(title);
				}
				if (white != null) {
					Destroy(white);
				}

				ADControl.getInstance().ShowBanner();
			}
		} else {
			if (state.Equals ("show")) {

			} else if (state.Equals ("fail")) {
				content.SetActive (true);
			} else if(state.Equals("close")) {
				if (content != null) {
					Destroy(content);
				}
				
				if(title != null){
					Destroy(title);
				}

				if (white != null) {
					Destroy(white);
				}
			}
		}
	}

	/// <summary>
	/// Any value other than "0" enables the flag and starts a fresh image download on every call.
	/// </summary>
	public void onChangeWTS(string wts){
		if(wts.Equals("0")){
			ADControl.getInstance().WtsState = false;
		}else{
			ADControl.getInstance().WtsState = true;
			StartCoroutine(onGetCPA());
		}
	}
	
	public void onChangeTopic(string topic){
		if (topic.Equals ("0")) {
			ADControl.getInstance().TopicState = false;
		}else{
			ADControl.getInstance().TopicState = true;
			// Started by name, so StopCoroutine with the same string can stop it; repeated calls
			// run overlapping downloads.
			StartCoroutine("getTopicData");
		}

		// Listeners get the current TopicState on every call, including when it was just turned
		// off.
		if (listTopic.Count > 0) {
			for(int i = 0 ; i <= listTopic.Count - 1 ; i ++){
				listTopic[i].SendMessage("onChangeTopic" , ADControl.getInstance().TopicState);
			}
		}
	}

	public void onNativeAdChange_cpa(string json){
		if (listNative_cpa.Count > 0) {
			for(int i = 0 ; i <= listNative_cpa.Count - 1 ; i ++){
				listNative_cpa[i].SendMessage("onChangeNative" , json);
			}
		}
	}

	public void onNativeAdChange_select(string json){
		if (listNative_select.Count > 0) {
			for(int i = 0 ; i <= listNative_select.Count - 1 ; i ++){
				listNative_select[i].SendMessage("onChangeNative" , json);
			}
		}
	}

	public void onNativeAdChange_exam(string json){
		if (listNative_exam.Count > 0) {
			for(int i = 0 ; i <= listNative_exam.Count - 1 ; i ++){
				listNative_exam[i].SendMessage("onChangeNative" , json);
			}
		}
	}

	IEnumerator onGetCPA(){
		WWW www = new WWW(Exchange.WebServiceHttpHead + "KLres/AD/ad-wts/ad-wts.png");
		
		while (!www.isDone) {
			// Yielding the WWW suspends the coroutine until the request finishes; the loop only
			// repeats the wait.
			yield return www;
		}
		
		// On error the previous texture and sprite stay on ADControl, and the error is only
		// logged.
		if (www.error == null) {
			Texture2D t2d = www.texture;
			ADControl.getInstance().Wts2D = t2d;
			// The sprite spans the whole texture with a centred pivot.
			Sprite s = Sprite.Create(t2d,new Rect(0, 0, t2d.width, t2d.height),new Vector2(0.5f,0.5f));
			ADControl.getInstance().WtsSprite = s;
		} else {
			Debug.Log (www.error);
		}
	}

	IEnumerator getTopicData(){
		string url = string.Empty;

		url = Exchange.WebServiceHttpHead + "MobileWP.asmx/GetBaiduAdContent";
		
		WWW www = new WWW (url);
		
		while (!www.isDone) {
			yield return www;
		}
		
		// A failed request leaves any earlier cached "topicData" in PlayerPrefs untouched.
		if (www.error != null) {
			
		} else {
			string xmlString = www.text;
			string json = MyTool.getJsonStringFromXml(xmlString);
			
			PlayerPrefs.SetString ("topicData" , json);
			
			PlayerPrefs.Save();
		}
	}

	public void onChangeCartypeBug(string bug){
		if (bug.Equals ("on")) {
			ADControl.getInstance().CartypeBug = true;
		}else{
			ADControl.getInstance().CartypeBug = false;
		}
	}

	/// <summary>
	/// Expects "url1|url2|title" and throws if there are fewer than three parts. TopicNewPic is 0
	/// when off, 1 while images load and 2 once both are ready, and listeners are told
	/// onChangeTopic false while loading. For "a.png|b.png|Hi", u is {a.png, b.png} and TopicTitle
	/// is "Hi".
	/// </summary>
	public void onChangeTopicPic(string str){
		if (str.Equals ("0")) {
			ADControl.getInstance().TopicNewPic = 0;
		}else{
			ADControl.getInstance().TopicNewPic = 1;

			if (listTopic.Count > 0) {
				for(int i = 0 ; i <= listTopic.Count - 1 ; i ++){
					listTopic[i].SendMessage("onChangeTopic" , false);
				}
			}

			string[] urls = str.Split('|');
			string[] u = {urls[0],urls[1]};
			ADControl.getInstance().TopicTitle = urls[2];
			StartCoroutine(getTopicPic(u));
		}
	}

	/// <summary>
	/// URLs are fetched one after another, and Topic2D and TopicSprite need a slot for each. The
	/// ready state 2 is set only when count reaches urls.Length, which means every download
	/// succeeded. A failure resets TopicNewPic to 0, but the loop continues; if the first fails and
	/// the second succeeds, count ends at 1 and the state stays 0.
	/// </summary>
	IEnumerator getTopicPic(string[] urls){
		int count = 0;

		for (int i = 1; i <= urls.Length; i++) {
			WWW www = new WWW(urls[i - 1]);

			while(!www.isDone){
				yield return www;
			}

			if(www.error == null){
				Texture2D t2d = www.texture;
				ADControl.getInstance().Topic2D[i - 1] = t2d;
				Sprite s = Sprite.Create(t2d,new Rect(0, 0, t2d.width, t2d.height),new Vector2(0.5f,0.5f));
				ADControl.getInstance().TopicSprite[i - 1] = s;
				count++;

				if(count == urls.Length){
					ADControl.getInstance().TopicNewPic = 2;
					
					if (listTopic.Count > 0) {
						for(int j = 0 ; j <= listTopic.Count - 1 ; j ++){
							listTopic[j].SendMessage("onChangeTopic2D" , true);
						}
					}
				}
			}else{
				ADControl.getInstance().TopicNewPic = 0;

				if (listTopic.Count > 0) {
					for(int j = 0 ; j <= listTopic.Count - 1 ; j ++){
						listTopic[j].SendMessage("onChangeTopic" , ADControl.getInstance().TopicState);
					}
				}
			}
		}
	}

	public void onChangePage6(string str){
		if (str.Equals ("0")) {
			
		}else{
			string[] urls = str.Split('|');
			StartCoroutine(getPage6Pic(urls));
		}
	}
	
	/// <summary>
	/// Expects at least five parts: two image URLs, then Page6Url, the label and a colour "r_g_b"
	/// with channels in 0–255. "255_128_0" becomes roughly (1, 0.502, 0, 1). If either image fails,
	/// nothing past the download is set and no listener is told.
	/// </summary>
	IEnumerator getPage6Pic(string[] urls){
		int count = 0;
		
		for (int i = 1; i <= 2; i++) {
			WWW www = new WWW(urls[i - 1]);
			
			while(!www.isDone){
				yield return www;
			}
			
			if(www.error == null){
				Texture2D t2d = www.texture;
				ADControl.getInstance().Page62D[i - 1] = t2d;
				Sprite s = Sprite.Create(t2d,new Rect(0, 0, t2d.width, t2d.height),new Vector2(0.5f,0.5f));
				ADControl.getInstance().Page6Sprite[i - 1] = s;
				count++;

				if(count == 2){
					ADControl.getInstance().Page6Url = urls[2];
					ADControl.getInstance().Page6Label = urls[3];
                    string[] colorString = urls[4].Split('_');
                    ADControl.getInstance().Page6LabelColor = new Color(float.Parse(colorString[0]) / 255f, float.Parse(colorString[1]) / 255f, float.Parse(colorString[2]) / 255f, 1f);
                    ADControl.getInstance().Page6 = true;

                    for (int j = 0; j <= listTopic.Count - 1; j++)
                    {
						listTopic[j].SendMessage("onChangePage6" , true);
					}
				}
			}
		}
	}

	public void onWebviewButtonClose(string on){
		if (on.Equals ("1")) {
			ADControl.getInstance().WebviewCanClose = true;
		}else{
			ADControl.getInstance().WebviewCanClose = false;
		}
	}

	public void onChangePage1(string str){
		if (str.Equals ("0")) {
			
		}else{
			string[] urls = str.Split('|');
			StartCoroutine(getPage1Pic(urls));
			// The feeds download starts alongside the images and does not depend on them
			// succeeding.
			StartCoroutine("getTopic2Data");
		}
	}
	
	IEnumerator getPage1Pic(string[] urls){
		int count = 0;
		
		for (int i = 1; i <= 2; i++) {
			WWW www = new WWW(urls[i - 1]);
			
			while(!www.isDone){
				yield return www;
			}
			
			if(www.error == null){
				Texture2D t2d = www.texture;
				ADControl.getInstance().Page12D[i - 1] = t2d;
				Sprite s = Sprite.Create(t2d,new Rect(0, 0, t2d.width, t2d.height),new Vector2(0.5f,0.5f));
				ADControl.getInstance().Page1Sprite[i - 1] = s;
				count++;
				
				if(count == 2){
					// Page1 uses a different order from Page6: urls[2] is the label, urls[3] the
					// colour and urls[4] the title.
					ADControl.getInstance().Page1Title = urls[4];

					ADControl.getInstance().Page1Label = urls[2];
                    string[] colorString = urls[3].Split('_');
                    ADControl.getInstance().Page1LabelColor = new Color(float.Parse(colorString[0]) / 255f, float.Parse(colorString[1]) / 255f, float.Parse(colorString[2]) / 255f, 1f);
                    ADControl.getInstance().Page1 = true;
					
					for(int j = 0 ; j <= listTopic.Count - 1 ; j ++){
						listTopic[j].SendMessage("onChangePage1" , true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Works like getTopicData but uses the feeds endpoint and caches under "topic2Data".
	/// </summary>
	IEnumerator getTopic2Data(){
		string url = string.Empty;
		
		url = Exchange.WebServiceHttpHead + "MobileWP.asmx/GetBaiduAdContentFeeds";
		
		WWW www = new WWW (url);
		
		while (!www.isDone) {
			yield return www;
		}
		
		if (www.error != null) {
			
		} else {
			string xmlString = www.text;
			string json = MyTool.getJsonStringFromXml(xmlString);
			
			PlayerPrefs.SetString ("topic2Data" , json);
			
			PlayerPrefs.Save();
		}
	}

	public void onLocation(string city){
		// Every occurrence of that character is removed from the city string before it is sent to
		// the location listeners.
		string realcity = city.Replace ("市", string.Empty);

		if (listLocation.Count > 0) {
			for(int i = 0 ; i <= listLocation.Count - 1 ; i ++){
				listLocation[i].SendMessage("onGetLocation" , realcity);
			}
		}
	}
	
	public void addGameObjectLocation(GameObject go){
		if (!listLocation.Contains (go)) {
			listLocation.Add (go);
		}
	}

	public void removeGameObjectLocation(GameObject go){
		if (listLocation.Contains (go)) {
			listLocation.Remove(go);
		}
	}

	/// <summary>
	/// xcx is static, so other classes read it without a reference to this component. Only the
	/// exact text "xcx" sets it to 1; anything else sets it to 0.
	/// </summary>
	public void onChangeTopicType(string t){
		if (t.Equals("xcx")) {
			xcx = 1;
		}else{
			xcx = 0;
		}
	}
}
