/*
 * A city picker panel. On start it locks the screen and reads city entries from the "location"
 * text resource. It builds a scrolling list grouped by letter, an A–Z index column, up to three
 * recent-city buttons from PlayerPrefs and a location title, then slides into view. Typed keyboard
 * text is matched by pinyin to scroll to a city. Picking a city updates the recent slots, sends
 * "onLocationBack" with the choice to the previous key receiver, and then slides the panel out and
 * destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NPinyin;
using DG.Tweening;

public class PanelLocation : MonoBehaviour {

	public GameObject letterIndexInstantiate;
	public GameObject letterInstantiate;
	public GameObject citiesInstantiate;
	/// <summary>
	/// Key receiver that was current before this panel took over. It gets "onLocationBack" and
	/// becomes current again when the panel closes.
	/// </summary>
	private GameObject caller;

	public GameObject pTop;

	/// <summary>
	/// Last keyboard text handled, so OnGUI searches only when the text changes.
	/// </summary>
	private string inputText = string.Empty;
	public tk2dTextMesh inputString;

	public GameObject locationTitle;

	public GameObject contentLetter;
	public GameObject contentHot;
	public GameObject contentPreCity;
	public GameObject contentIndex;

	public GameObject content;

	private string keyboardText;
	private TouchScreenKeyboard keyboard;
	/// <summary>
	/// Lower-case letter from each entry's "alpha" field mapped to city names in resource order.
	/// </summary>
	private Dictionary<string, List<string>> list = new Dictionary<string, List<string>> ();

	/// <summary>
	/// Per letter, each entry holds the pinyin initials of the city at the same index in list.
	/// onInput depends on the two lists staying index-aligned.
	/// </summary>
	private Dictionary<string, List<string>> listpy = new Dictionary<string, List<string>> ();
	/// <summary>
	/// City row mapped to "letter_Name_Name2". onInputTouch splits this on '_'.
	/// </summary>
	private Dictionary<GameObject, string> extra = new Dictionary<GameObject, string> ();

	/// <summary>
	/// Y of the next row. It starts at 0 and drops 0.64 per letter header and 0.80 per city row.
	/// </summary>
	private float currentLetterPosY;
	/// <summary>
	/// Fixed height above the letter list, added to the list height to give the scroll length.
	/// </summary>
	private float contentlength = 7.3f;
	private bool isLocationSuccess;

	private string selectCity = string.Empty;

	void Start () {

		ADControl.getInstance ().BannerIsShow = false;

		init ();
	}

	void OnGUI () {
		if (TouchScreenKeyboard.visible == true) {

			// Text of 11 or more characters is cut to its first 10, so 12 typed characters give
			// 10.
			if(keyboard.text.Length >= 11)
				keyboardText = keyboard.text.Substring(0,10);
			else
				keyboardText = keyboard.text;
			inputString.text = keyboardText;

			if (!inputText.Equals(keyboardText)) {
				inputText = keyboardText;
				// A match comes back as "letter_Name", the same name setInfo gives the city row,
				// so Find can locate it.
				string lt = onInput(inputText);
				if(!lt.Equals(string.Empty)){

					Debug.Log(lt);

					Transform tf = contentLetter.transform.Find(lt);

					if(tf != null){
						// World distance from pTop down to the row, converted to local units by
						// the x adaptation factor. The scroll is clamped so it never passes
						// ContentLength minus VisibleAreaLength.
						float temp = pTop.transform.position.y - tf.position.y;
						temp = temp/UIadaptation.getXY().x;
						if(temp+content.transform.localPosition.y
						   > this.transform.GetComponent<tk2dUIScrollableArea>().ContentLength - this.transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength)
							content.transform.localPosition = new Vector3(0, this.transform.GetComponent<tk2dUIScrollableArea>().ContentLength - this.transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength, 0);
						else
							content.transform.localPosition = content.transform.localPosition + new Vector3(0, temp, 0);
					}
				}


			}
		}
	}

	void UIAdjustment() {

		this.transform.localPosition = new Vector3 (7.77f, UIadaptation.getXY().y * 4.8f, -4);

		// Scales uniformly only when the x factor does not exceed the y factor.
		if(UIadaptation.getXY().x <= UIadaptation.getXY().y) {
			this.gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(), 1);
		} else {
		}

		// Visible length is the local distance from pTop down to the screen bottom at -4.8 times
		// the y factor.
		float tempLet = this.transform.InverseTransformPoint(pTop.transform.position).y - this.transform.InverseTransformPoint(new Vector3 (0, -4.8f * UIadaptation.getXY().y, 0)).y;
		this.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = tempLet;
	}

	/// <summary>
	/// Must run before onBack, which hands key input back to the saved caller.
	/// </summary>
	void setCurrentGO () {
		caller = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
	}
	
	void onKeyCode (KeyCode kc) {

		// Closing this way leaves selectCity empty, so the caller receives an empty string.
		if (kc == KeyCode.A || kc == KeyCode.Escape) {
			onBack ();
		}
	}

	void init () {

		// The screen stays locked until waitTram's tween completes.
		LockScreen.getInstance ().lockAll ();

		setInfo ();
		setCurrentGO ();

		UIAdjustment ();
		this.transform.localPosition = new Vector3 (6.4f, UIadaptation.getXY().y * 4.8f, -4f);
		this.transform.DOLocalMoveX (0, 0.5f).OnComplete(()=>{
			StartCoroutine(waitTram());
		});
	}
	

	void setInfo () {

		ADControl.getInstance ().addGameObjectLocation (gameObject);

		// Also called from onAutoLocationCity while isLocationSuccess is false.
		UnityControl.getLocationCity ();

		TextAsset ta = Resources.Load("location") as TextAsset;
		MyJson.JsonNode_Object jo = MyJson.MyJson.Parse (ta.text) as MyJson.JsonNode_Object;

		IList<MyJson.IJsonNode> city = jo ["city"].AsList();

		// Each entry needs "alpha", "Name" and "Name2". A letter's first city also creates a
		// header row named with the upper-case letter, which onIndex finds by that name.
		for(int i = 0; i <= city.Count - 1; i++){

			IDictionary<string, MyJson.IJsonNode> cityNode = city[i].asDict();

			string str = cityNode["alpha"].ToString().ToLower();
			if(list.ContainsKey(str)){
				list[str].Add(cityNode["Name"].ToString());

				GameObject c = (GameObject)Instantiate(citiesInstantiate);
				c.transform.FindChild("city").GetComponent<tk2dTextMesh>().text = cityNode["Name"].ToString();
				c.transform.parent = contentLetter.transform;
				c.transform.localPosition = new Vector3(0, currentLetterPosY, 0);
				currentLetterPosY -= 0.80f;
				c.gameObject.name = str.ToLower() + "_" + cityNode["Name"].ToString();
				c.GetComponent<tk2dUIItem>().OnClickUIItem += onCity;

				string strpy = string.Empty;
				string cp = cityNode["Name"].ToString();
				// Takes the first character of each character's pinyin, so a two-character name
				// read "bei jing" gives "bj".
				for(int k = 1; k <= cp.Length; k++){
					strpy += Pinyin.GetPinyin(cp[k - 1])[0];
				}
				listpy[str].Add(strpy);

				extra.Add(c, str.ToLower() + "_" + cityNode["Name"].ToString() + "_" + cityNode["Name2"].ToString());
			}else{
				List<string> ls = new List<string>();
				ls.Add(cityNode["Name"].ToString());

				list.Add(str, ls);

				GameObject g = (GameObject)Instantiate(letterInstantiate);
				g.transform.FindChild("title").GetComponent<tk2dTextMesh>().text = str.ToUpper();
				g.transform.parent = contentLetter.transform;
				g.transform.localPosition = new Vector3(0, currentLetterPosY, 0);
				currentLetterPosY -= 0.64f;
				g.gameObject.name = str.ToUpper();

				GameObject c = (GameObject)Instantiate(citiesInstantiate);
				c.transform.FindChild("city").GetComponent<tk2dTextMesh>().text = cityNode["Name"].ToString();
				c.transform.parent = contentLetter.transform;
				c.transform.localPosition = new Vector3(0, currentLetterPosY, 0);
				currentLetterPosY -= 0.80f;
				c.gameObject.name = str.ToLower() + "_" + cityNode["Name"].ToString();
				c.GetComponent<tk2dUIItem>().OnClickUIItem += onCity;

				string strpy = string.Empty;
				string cp = cityNode["Name"].ToString();
				for(int k = 1; k <= cp.Length; k++){
					strpy += Pinyin.GetPinyin(cp[k - 1])[0];
				}

				List<string> lspy = new List<string>();
				lspy.Add(strpy);

				listpy.Add(str, lspy);

				extra.Add(c, str.ToLower() + "_" + cityNode["Name"].ToString() + "_" + cityNode["Name2"].ToString());
			}

		}
		city.Clear ();

		// With no recent city, the recent block is hidden, the hot block and letter list move up,
		// and the scroll length shrinks by 1.68.
		if (PlayerPrefs.GetString ("location1",string.Empty).Equals (string.Empty)) {
			contentPreCity.SetActive(false);
			contentHot.transform.localPosition = new Vector3(0, -3.32f, 0);
			this.GetComponent<tk2dUIScrollableArea>().ContentLength = contentlength - currentLetterPosY - 1.68f;
			contentLetter.transform.localPosition = new Vector3(0, -7.35f, 0);
		} else {
			contentPreCity.transform.FindChild("b1/city").GetComponent<tk2dTextMesh>().text = PlayerPrefs.GetString ("location1",string.Empty);
			if(!PlayerPrefs.GetString ("location2",string.Empty).Equals (string.Empty)){
				contentPreCity.transform.FindChild("b2/city").GetComponent<tk2dTextMesh>().text = PlayerPrefs.GetString ("location2",string.Empty);
				if(!PlayerPrefs.GetString ("location3",string.Empty).Equals (string.Empty)){
					contentPreCity.transform.FindChild("b3/city").GetComponent<tk2dTextMesh>().text = PlayerPrefs.GetString ("location3",string.Empty);
				}else{
					contentPreCity.transform.FindChild("b3").gameObject.SetActive(false);
				}
			}else{
				contentPreCity.transform.FindChild("b2").gameObject.SetActive(false);
				contentPreCity.transform.FindChild("b3").gameObject.SetActive(false);
			}
			// currentLetterPosY is negative here. For example, 10 headers and 50 cities give
			// -46.4, so the length is 7.3 + 46.4 = 53.7.
			this.GetComponent<tk2dUIScrollableArea>().ContentLength = contentlength - currentLetterPosY;
		}


		// Index letters A–Z come from char code i+64, spaced 0.25 apart from 6.41, so Z sits at
		// 0.16. A letter with no cities finds no header in onIndex.
		for (int i = 1; i <= 26; i++) {
			GameObject g = (GameObject)Instantiate(letterIndexInstantiate);
			g.GetComponent<tk2dTextMesh>().text = System.Convert.ToChar(i + 64).ToString();
			g.transform.parent = contentIndex.transform;
			g.transform.localPosition = new Vector3(0, 6.41f - (i - 1) * 0.25f, 0);

			g.GetComponent<tk2dUIItem>().OnClickUIItem += onIndex;
		}
	}

	/// <summary>
	/// Converts the input to lower-case pinyin with spaces removed, and its first letter picks the
	/// bucket. Full pinyin of each name is compared first, then initials, so input "bj" matches by
	/// initials. Returns empty if nothing matches.
	/// </summary>
	string onInput(string str) {

		string pinyin = Pinyin.GetPinyin(str).Replace(" ", string.Empty).ToLower();
		if (pinyin.Length == 0)
			return string.Empty;
		string letter = pinyin.Substring(0, 1);

		if (list.ContainsKey (letter)) {
			List<string> ls = list[letter];
			
			for(int i = 1; i <= ls.Count; i++){
				if(Pinyin.GetPinyin(ls[i - 1]).Replace(" ", string.Empty).ToLower().Equals(pinyin)){
					return letter + "_" + ls[i - 1];
				}
			}

			List<string> lspy = listpy[letter];
			
			for(int i = 1; i <= lspy.Count; i++){
				if(lspy[i - 1].Equals(pinyin)){
					return letter + "_" + ls[i - 1];
				}
			}
		}

		return string.Empty;
	}

	void onBack () {
		// list is set to null below, so a second call while sliding out returns here.
		if (list == null) return;
		ADControl.getInstance().removeGameObjectLocation (gameObject);
		caller.SendMessage ("onLocationBack", selectCity);

		// Slides right by 6.4 times the x factor, then restores the key receiver, unlocks the
		// screen and destroys the panel.
		this.transform.DOLocalMoveX (6.4f * UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete(()=>{
			keyMonitor.getInstance ().CurrentReceiver = caller;
			LockScreen.getInstance ().unlockAll ();
			Destroy (gameObject);
		});

		foreach(List<string> ls in list.Values){
			ls.Clear();
		}
		list.Clear ();
		list = null;

		foreach(List<string> ls in listpy.Values){
			ls.Clear();
		}
		listpy.Clear ();
		listpy = null;
	}

	/// <summary>
	/// Before typing, every row is named "letter_Name" and its text is set to the third part
	/// (Name2), which is what onCity then reads.
	/// </summary>
	void onInputTouch() {

		foreach (KeyValuePair<GameObject, string> kvp in extra) {
			kvp.Key.name = kvp.Value.Split('_')[0] + "_" +kvp.Value.Split('_')[1];
			kvp.Key.transform.Find("city").GetComponent<tk2dTextMesh>().text = kvp.Value.Split('_')[2];
		}

		inputString.transform.parent.FindChild ("search").gameObject.GetComponent<MeshRenderer> ().enabled = false;

		inputString.text = string.Empty;
		keyboard = TouchScreenKeyboard.Open (string.Empty, TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
	}

	void onIndex(tk2dUIItem city) {

		string cityname = city.GetComponent<tk2dTextMesh>().text;
		// "#" scrolls to the top. Other entries use the same clamped scroll as OnGUI.
		if (cityname.Equals ("#")) {
			content.transform.localPosition = new Vector3(0, 0, 0);
		} else {
			Transform tf = contentLetter.transform.Find(cityname);
			
			if(tf != null){
				float temp = pTop.transform.position.y - tf.position.y;
				temp = temp/UIadaptation.getXY().x;
				if(temp+content.transform.localPosition.y
				   > this.transform.GetComponent<tk2dUIScrollableArea>().ContentLength - this.transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength)
					content.transform.localPosition = new Vector3(0, this.transform.GetComponent<tk2dUIScrollableArea>().ContentLength - this.transform.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength, 0);
				else
					content.transform.localPosition = content.transform.localPosition + new Vector3(0, temp, 0);
			}
		}
	}

	void onCity(tk2dUIItem city) {
		ADControl.getInstance().removeGameObjectLocation (gameObject);

		string t = city.gameObject.transform.Find ("city").GetComponent<tk2dTextMesh>().text;
		selectCity = t;

		string t1 = PlayerPrefs.GetString ("location1", string.Empty);
		string t2 = PlayerPrefs.GetString ("location2", string.Empty);
		string t3 = PlayerPrefs.GetString ("location3", string.Empty);

		// Keeps a most-recent-first list of three. With slots A,B,C, picking D gives D,A,B (C
		// drops), picking C gives C,A,B, and picking A leaves them unchanged.
		if (!selectCity.Equals(t1) && !selectCity.Equals(t2) && !selectCity.Equals(t3)) {
			t3 = t2;
			t2 = t1;
			t1 = t;
		} else if (selectCity.Equals (t1)) {
			t1 = t;
		} else if (selectCity.Equals (t2)) {
			t2 = t1;
			t1 = t;
		} else if (selectCity.Equals (t3)) {
			t3 = t2;
			t2 = t1;
			t1 = t;
		}

		PlayerPrefs.SetString ("location1", t1);
		PlayerPrefs.SetString ("location2", t2);
		PlayerPrefs.SetString ("location3", t3);

		onBack ();
	}

	void onHotCity(tk2dUIItem city) {
		onCity (city);
	}

	void onPreCity(tk2dUIItem city) {
		onCity (city);
	}

	void onAutoLocationCity(tk2dUIItem city) {
		// Until a location succeeds, a tap shows a "locating" text and requests the location again
		// instead of selecting.
		if (isLocationSuccess) {
			onCity (city);
		} else {
			string vt = "定位中...";
			locationTitle.GetComponent<tk2dTextMesh> ().text = vt;
			// Background width is the estimated text width times 100 plus 45, with a fixed height
			// of 68.7.
			locationTitle.transform.parent.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2 (locationTitle.GetComponent<tk2dTextMesh> ().GetEstimatedMeshBoundsForString (vt).size.x * 100 + 45, 68.7f);

			UnityControl.getLocationCity ();
		}
	}


	void onGetLocation (string city) {
		
		string loc = string.Empty;
		// "fail" shows a message asking for manual selection. Any other string is shown as the
		// city and allows selecting it.
		if (city.Equals ("fail")) {
			loc = "定位失败，请手动选择城市";
			isLocationSuccess = false;
		} else {
			loc = city;
			isLocationSuccess = true;
		}

		locationTitle.GetComponent<tk2dTextMesh> ().text = loc;
		locationTitle.transform.parent.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2 (locationTitle.GetComponent<tk2dTextMesh> ().GetEstimatedMeshBoundsForString (loc).size.x * 100 + 45, 68.7f);
	}

	/// <summary>
	/// Waits one fixed update, tweens x to 0 (where the first tween ended) and unlocks the screen
	/// when done.
	/// </summary>
	IEnumerator waitTram(){

		yield return new WaitForFixedUpdate ();

		this.transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete(()=>{
			LockScreen.getInstance().unlockAll();
		});
	}
}
