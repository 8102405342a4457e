/*
 * Drives the licence-type and city selection page, used both at first launch and, when isReSelect
 * is set, as a page slid in over another page. On first launch, init opens the SQLite database and
 * loads favourites, wrong answers and answer records for the current licence into Exchange. Later,
 * onButtonIN fills Exchange.DT1/DT4 with the chosen question bank and loads the main scene. When
 * reselecting, the page takes key input from its caller and slides in. On exit it either slides
 * out unchanged, or clears Exchange's shared collections and reloads them through LoadData before
 * notifying the caller. onButtonGO shows a summary popup, and onButtonIN confirms it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Data;
using DG.Tweening;

public class PageSelect : MonoBehaviour {
	public GameObject native;
	public GameObject contentUp;
	public GameObject contentDown;
	public GameObject text;
	/// <summary>
	/// 1, 2 or 3 for buttons b1–b3; init turns any other stored value into 1.
	/// </summary>
	private int licenseType=0;
	public GameObject bg;
	public GameObject small;
	public GameObject t1;
	public GameObject t2;
	public GameObject t3;
	public GameObject t4;
	public GameObject b1;
	public GameObject b2;
	public GameObject b3;
	/// <summary>
	/// True while the summary popup is visible, so the back key closes the popup before doing
	/// anything else.
	/// </summary>
	private bool isShowSmall=false;

	/// <summary>
	/// Must be set before Start runs, because setCurrentGO, init, onKeyCode and onButtonIN all
	/// branch on it.
	/// </summary>
	public bool isReSelect = false;

	private DbAccess db;
	/// <summary>
	/// These readers hold open web_note query results between loadDBTable and unLoadDBTable.
	/// </summary>
	private Mono.Data.Sqlite.SqliteDataReader sqReaderKemu1;
	private Mono.Data.Sqlite.SqliteDataReader sqReaderKemu4;
	/// <summary>
	/// Only captured when reselecting; it receives "onRight" and gets key input back when this page
	/// leaves.
	/// </summary>
	private GameObject caller;

	public GameObject city;
	public GameObject location;
	public GameObject panelLocationInstantiate;
	/// <summary>
	/// True once a real city is shown; it changes how onLocationBack treats later results.
	/// </summary>
	private bool isLocationSuccess=false;
	
	void Start () {
		// Runs first so that caller is read before this page replaces it as the key receiver.
		setCurrentGO ();
		UIAdjustment ();
		init ();
	}
	
	void setCurrentGO(){
		if (isReSelect) {
			// In reselect mode the current receiver is the page underneath; it is saved so the
			// exit paths can hand key input back.
			caller = keyMonitor.getInstance().CurrentReceiver;
		}
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}
	
	void UIAdjustment(){
		// When getXY().x <= getXY().y both panels are multiplied by getOnly(); otherwise their
		// scale is kept, with z forced to 1.
		if(UIadaptation.getXY().x <= UIadaptation.getXY().y){
			contentUp.transform.localScale = new Vector3(contentUp.transform.localScale.x * UIadaptation.getOnly(),
			                                             contentUp.transform.localScale.y * UIadaptation.getOnly(),
			                                             1);
			contentDown.transform.localScale = new Vector3(contentDown.transform.localScale.x * UIadaptation.getOnly(),
			                                               contentDown.transform.localScale.y * UIadaptation.getOnly(),
			                                               1);
		}else{
			contentUp.transform.localScale = new Vector3(contentUp.transform.localScale.x,
			                                             contentUp.transform.localScale.y,
			                                             1);
			contentDown.transform.localScale = new Vector3(contentDown.transform.localScale.x,
			                                               contentDown.transform.localScale.y,
			                                               1);
		}
		// Panels sit 4.8*getXY().y above and below centre, e.g. y = 1 gives +4.8 and -4.8; the
		// background becomes 640*getXY().x by 960.
		contentUp.transform.localPosition = new Vector3(0,4.8f * UIadaptation.getXY().y,0);
		contentDown.transform.localPosition = new Vector3(0,-4.8f * UIadaptation.getXY().y,0);
		bg.GetComponent<tk2dSlicedSprite> ().dimensions = new Vector2 (640 * UIadaptation.getXY ().x, 960);
	}
	
	void onKeyCode(KeyCode kc){
		if (kc == KeyCode.A || kc == KeyCode.Escape) {
			// An open popup is closed first, and the "blue" child gets its grey colour back.
			if (isShowSmall) {
				isShowSmall = false;
				small.SetActive (false);
				contentDown.transform.FindChild("blue").GetComponent<tk2dSprite>().color=new Color(0.9137255f,0.9137255f,0.9137255f);
			} else {
				// With no popup, a first-launch page quits the app, while a reselect page closes
				// db, removes the native ad and returns to caller.
				if(!isReSelect){
					Application.Quit();
				}else{
					if(db!=null){
						db.CloseSqlConnection();
						db=null;
					}

					native.GetComponent<NativeAd>().destroy();
					caller.SendMessage("onRight");
					LockScreen.getInstance().lockAll();
					// Input stays locked for the PageMoveTime slide to the right; OnComplete
					// unlocks it, gives keys back to caller and destroys this object only after
					// the animation ends.
					this.transform.DOLocalMoveX(6.4f * UIadaptation.getXY().x,Exchange.PageMoveTime)
						.OnComplete(delegate {
						keyMonitor.getInstance().CurrentReceiver = caller;
						LockScreen.getInstance().unlockAll();
						Destroy(this.gameObject);});

					// This runs immediately, not after the tween.
					ADControl.getInstance().removeGameObjectLocation(this.gameObject);
				}
			}
		}
	}
	
	void init(){
		// The update-date label always shows today's date.
		string year = System.DateTime.Now.Year.ToString();
		string month = System.DateTime.Now.Month.ToString();
		string day = System.DateTime.Now.Day.ToString();
		text.GetComponent<tk2dTextMesh> ().text = "题库更新日期:"+year+"年"+month+"月"+day+"日";
		// A stored 1–3 selects the matching button. Any other value, including a missing key
		// (default 0), selects b1, saves 1 and resets the stored city to the nationwide string,
		// which also forces the location request below.
		int lt = PlayerPrefs.GetInt ("LicenseTypes", 0);
		licenseType = lt;
		if (lt == 1) {
			b1.GetComponent<tk2dButton>().setPressColor(true);
			b1.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = true;
			b2.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
			b3.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
		} else if (lt == 2) {
			b2.GetComponent<tk2dButton>().setPressColor(true);
			b1.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
			b2.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = true;
			b3.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
		} else if (lt == 3) {
			b3.GetComponent<tk2dButton>().setPressColor(true);
			b1.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
			b2.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
			b3.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = true;
		} else {
			b1.GetComponent<tk2dButton>().setPressColor(true);
			b1.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = true;
			b2.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
			b3.transform.FindChild("select").GetComponent<MeshRenderer>().enabled = false;
			licenseType = 1;
			PlayerPrefs.SetInt ("LicenseTypes", 1);
			PlayerPrefs.SetString("LocationCity","全国通用");
		}
		// Down and pressed events set the pressed colour and up clears it, for each of the three
		// buttons.
		b1.GetComponent<tk2dButton> ().ButtonUpEvent += onButtonUp;
		b2.GetComponent<tk2dButton> ().ButtonUpEvent += onButtonUp;
		b3.GetComponent<tk2dButton> ().ButtonUpEvent += onButtonUp;
		b1.GetComponent<tk2dButton> ().ButtonDownEvent += onButtonDown;
		b2.GetComponent<tk2dButton> ().ButtonDownEvent += onButtonDown;
		b3.GetComponent<tk2dButton> ().ButtonDownEvent += onButtonDown;
		b1.GetComponent<tk2dButton> ().ButtonPressedEvent += onButtonPress;
		b2.GetComponent<tk2dButton> ().ButtonPressedEvent += onButtonPress;
		b3.GetComponent<tk2dButton> ().ButtonPressedEvent += onButtonPress;

		// First launch: tells ADControl Unity is ready, checks the splash, opens db at
		// DataBaseControl.DBPath, and creates empty DT1/DT4 for onButtonIN to fill. db stays open
		// for onButtonGO and onButtonIN.
		if (!isReSelect) {
			ADControl.getInstance().UnityIsReady = true;
			ADControl.getInstance().checkSplash();
			string tmpPath = DataBaseControl.DBPath;
			db = new DbAccess("URI=file:" + tmpPath);
			Exchange.DT1 = new DataTable();
			Exchange.DT4 = new DataTable();
			loadFavourite();
			loadIncorrect();
			loadDetail();
		} else {
			// Reselect: the page starts 6.4*getXY().x to the right at z -2 and slides to x 0 with
			// input locked until the tween completes.
			LockScreen.getInstance ().lockAll ();
			this.transform.localPosition = new Vector3(6.4f * UIadaptation.getXY().x,0,-2);

			this.transform.DOLocalMoveX(0,Exchange.PageMoveTime)
				.OnComplete(delegate {
				LockScreen.getInstance().unlockAll();});
		}
		native.GetComponent<NativeAd>().setID ("select");
		native.GetComponent<NativeAd>().showNative();
		string tmpLocaleString = PlayerPrefs.GetString("LocationCity","全国通用");
		// An empty or nationwide stored city starts a location request; any other stored city is
		// shown directly and counts as a successful location.
		if(tmpLocaleString.Equals("全国通用") || tmpLocaleString.Equals(string.Empty)){
			isLocationSuccess = false;
			ADControl.getInstance().addGameObjectLocation(this.gameObject);
			UnityControl.getLocationCity();
		}else{
			isLocationSuccess = true;
			city.GetComponent<tk2dTextMesh>().text = tmpLocaleString;
			location.GetComponent<tk2dTextMesh>().text = string.Empty;
		}

		// For the "maiapi" native type, the blue bar, its button text and the line pieces get
		// sorting orders 15/16, and blue is moved 2 units along -z.
		if(ADControl.getInstance().getNativeType ("select").Equals ("maiapi")){
			contentDown.transform.Find("blue").transform.localPosition += new Vector3(0,0,-2);
			contentDown.transform.Find("blue").GetComponent<tk2dSprite>().SortingOrder = 15;
			tk2dTextMesh cbb=contentDown.transform.FindChild("blue/button").GetComponent<tk2dTextMesh>();
			cbb.SortingOrder = 16;
			tk2dSprite cl=contentDown.transform.FindChild("line").GetComponent<tk2dSprite>();
			cl.SortingOrder = 16;
			contentDown.transform.Find("line/line").GetComponent<SpriteRenderer>().sortingOrder = 16;
		}
	}

	/// <summary>
	/// Reads table L{n}_incorrect, where n is UserData's LicenseTypes (e.g. 2 → L2_incorrect). Rows
	/// with kemu "1" go to K1_incorrect and all others to K4_incorrect. Lists are replaced, not
	/// appended; a non-numeric id makes int.Parse throw.
	/// </summary>
	private void loadIncorrect(){
		Exchange.K1_incorrect = new System.Collections.Generic.List<int>();
		Exchange.K4_incorrect = new System.Collections.Generic.List<int>();
		int multiLicense = UserData.getInstance().LicenseTypes;
		Mono.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("select * from L"+multiLicense+"_incorrect");
		while (reader.Read()) {
			string tmpKemu=reader.GetString(reader.GetOrdinal("kemu"));
			if(tmpKemu.Equals("1")){
				Exchange.K1_incorrect.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))));
			}else{
				Exchange.K4_incorrect.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))));
			}
		}
		reader.Close ();
		reader = null;
	}

	/// <summary>
	/// Same split as loadIncorrect, over L{n}_favourite.
	/// </summary>
	private void loadFavourite(){
		Exchange.K1_favourite = new System.Collections.Generic.List<int>();
		Exchange.K4_favourite = new System.Collections.Generic.List<int>();
		int multiLicense = UserData.getInstance().LicenseTypes;
		Mono.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("select * from L"+multiLicense+"_favourite");
		while (reader.Read()) {
			string tmpKemu=reader.GetString(reader.GetOrdinal("kemu"));
			if(tmpKemu.Equals("1")){
				Exchange.K1_favourite.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))));
			}else{
				Exchange.K4_favourite.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))));
			}
		}
		reader.Close ();
		reader = null;
	}

	/// <summary>
	/// Maps id to its state string per kemu; a repeated id within one kemu makes Dictionary.Add
	/// throw ArgumentException.
	/// </summary>
	private void loadDetail(){
		Exchange.K1_detail = new System.Collections.Generic.Dictionary<int,string>();
		Exchange.K4_detail = new System.Collections.Generic.Dictionary<int,string>();
		int multiLicense = UserData.getInstance().LicenseTypes;
		Mono.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("select * from L"+multiLicense+"_detail");
		while (reader.Read()) {
			string tmpKemu=reader.GetString(reader.GetOrdinal("kemu"));
			if(tmpKemu.Equals("1")){
				Exchange.K1_detail.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))),reader.GetString(reader.GetOrdinal("state")));
			}else{
				Exchange.K4_detail.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))),reader.GetString(reader.GetOrdinal("state")));
			}
		}
		reader.Close ();
		reader = null;
	}
	
	/// <summary>
	/// Requires both readers to have been opened by loadDBTable for kemu 1 and 4; they are closed
	/// so the connection can be closed afterwards.
	/// </summary>
	void unLoadDBTable(){
		sqReaderKemu1.Close ();
		sqReaderKemu1 = null;
		sqReaderKemu4.Close ();
		sqReaderKemu4 = null;
	}
	
	/// <summary>
	/// Type 2 → '%A2%B2%', 3 → '%A1%A3%B1%', and 1 or any other value → '%C1C2C3%'. kemu 1 counts
	/// kemu=1 rows and anything else counts kemu=4 rows. E.g. (2, 4) counts rows whose licenseType
	/// is like '%A2%B2%' with kemu=4.
	/// </summary>
	int calculateDataNum(int type,int kemu){
		int num=0;
		string clm="'%C1C2C3%'";
		if (type == 1) {
			clm = "'%C1C2C3%'";
		} else if (type == 2) {
			clm = "'%A2%B2%'";
		} else if (type == 3) {
			clm = "'%A1%A3%B1%'";
		}
		if (kemu == 1) {
			object obj=db.ExecuteScalar("select count(*) from web_note where licenseType like "+clm+" and kemu=1 order by ID");
			int count=int.Parse(obj.ToString());
			obj=null;
			return count;
		} else {
			object obj=db.ExecuteScalar("select count(*) from web_note where licenseType like "+clm+" and kemu=4 order by ID");
			int count=int.Parse(obj.ToString());
			obj=null;
			return count;
		}
	}
	
	/// <summary>
	/// Uses the same pattern mapping as calculateDataNum, but leaves the reader open in a field for
	/// onButtonIN to consume and unLoadDBTable to close.
	/// </summary>
	void loadDBTable(int type,int kemu){
		int num=0;
		string clm="'%C1C2C3%'";
		if (type == 1) {
			clm = "'%C1C2C3%'";
		} else if (type == 2) {
			clm = "'%A2%B2%'";
		} else if (type == 3) {
			clm = "'%A1%A3%B1%'";
		}
		if (kemu == 1) {
			sqReaderKemu1 = db.ExecuteQuery("select * from web_note where licenseType like "+clm+" and kemu=1 order by ID");
		} else {
			sqReaderKemu4 = db.ExecuteQuery("select * from web_note where licenseType like "+clm+" and kemu=4 order by ID");
		}
	}
	
	void onButtonUp(tk2dButton button){
		button.setPressColor (false);
	}
	
	void onButtonDown(tk2dButton button){
		button.setPressColor (true);
	}

	void onButtonPress(tk2dButton button){
		button.setPressColor (true);
	}

	/// <summary>
	/// T1–T3 act as radio buttons: pressed colour and "select" marker go only to the chosen button.
	/// Only the field changes here; onButtonIN applies it.
	/// </summary>
	void onButtonT1(){
		b1.GetComponent<tk2dButton> ().setPressColor (true);
		b2.GetComponent<tk2dButton> ().setPressColor (false);
		b3.GetComponent<tk2dButton> ().setPressColor (false);
		licenseType = 1;
		b1.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = true;
		b2.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = false;
		b3.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = false;
	}
	
	void onButtonT2(){
		b1.GetComponent<tk2dButton> ().setPressColor (false);
		b2.GetComponent<tk2dButton> ().setPressColor (true);
		b3.GetComponent<tk2dButton> ().setPressColor (false);
		licenseType = 2;
		b1.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = false;
		b2.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = true;
		b3.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = false;
	}

	void onButtonT3(){
		b1.GetComponent<tk2dButton> ().setPressColor (false);
		b2.GetComponent<tk2dButton> ().setPressColor (false);
		b3.GetComponent<tk2dButton> ().setPressColor (true);
		licenseType = 3;
		b1.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = false;
		b2.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = false;
		b3.transform.FindChild ("select").GetComponent<MeshRenderer>().enabled = true;
	}
	
	void onButtonGO(){
		if (licenseType == 0) {
			return;
		}
		// The placeholder city is set by a failed location lookup; GO stays blocked until a city
		// is chosen.
		if (city.GetComponent<tk2dTextMesh>().text.Equals("请选择城市")) {
			UnityControl.Toast("请选择城市", ToastGravity.ToastGravityBottom);
			return;
		}
		
		string count1;
		string count4;
		string year = System.DateTime.Now.Year.ToString();
		string month = System.DateTime.Now.Month.ToString();

		if(!isReSelect){

		}else{
			// In reselect mode init opens no connection, so the first GO opens one and later GOs
			// reuse it.
			if(db==null){
				string tmpPath = DataBaseControl.DBPath;
				db = new DbAccess("URI=file:" + tmpPath);
			}
		}

		count1=calculateDataNum(licenseType, 1).ToString();
		count4=calculateDataNum(licenseType, 4).ToString();
		
		// maxChars is raised before the text is assigned, so the city name fits in the label.
		t1.GetComponent<tk2dTextMesh> ().maxChars=32;
		if (licenseType == 1) {
			t1.GetComponent<tk2dTextMesh>().text = "您选择的题库是:  " + city.GetComponent<tk2dTextMesh>().text + "  小车";
		} else if (licenseType == 2) {
			t1.GetComponent<tk2dTextMesh>().text = "您选择的题库是:  " + city.GetComponent<tk2dTextMesh>().text + "  货车";
		} else if(licenseType == 3) {
			t1.GetComponent<tk2dTextMesh>().text = "您选择的题库是:  " + city.GetComponent<tk2dTextMesh>().text + "  客车";
		}
		
		// The ^c markers switch colour inside the text mesh so the count stands out.
		t2.GetComponent<tk2dTextMesh>().text = "^c000f科目一共^c08ef" + count1 + "^c000f道题";
		t3.GetComponent<tk2dTextMesh>().text = "^c000f科目四共^c08ef" + count4 + "^c000f道题";
		// The last line says nationwide or local depending on whether the city text is the
		// nationwide string.
		if(city.GetComponent<tk2dTextMesh>().text.Equals("全国通用")){
			t4.GetComponent<tk2dTextMesh>().text="已更新至"+year+"年"+month+"月最新题库, 全国通用";
		}else{
			t4.GetComponent<tk2dTextMesh>().text="已更新至"+year+"年"+month+"月最新题库, 地方专用";
		}
		
		small.SetActive (true);
		isShowSmall = true;
	}
	
	void onButtonIN(){
		// The city text is stored on every path, including the placeholder or a located city.
		PlayerPrefs.SetString("LocationCity",city.GetComponent<tk2dTextMesh>().text);
		if (!isReSelect) {
			// Order matters: readers open, LicenseTypes is updated, the tables are filled, the
			// readers close, and then the connection closes before pageMain loads.
			loadDBTable(licenseType, 1);		//加载配置对应的题库
			loadDBTable(licenseType, 4);
			UserData.getInstance().LicenseTypes = licenseType;
			AndroidTools.DataReaderFillDatatable(sqReaderKemu1,Exchange.DT1);
			AndroidTools.DataReaderFillDatatable(sqReaderKemu4,Exchange.DT4);
			unLoadDBTable();	//卸载题库
			db.CloseSqlConnection ();
			db=null;
			native.GetComponent<NativeAd>().destroy();
			ADControl.getInstance().removeGameObjectLocation(this.gameObject);
			Application.LoadLevel ("pageMain");
		} else {
			// Same licence: nothing is reloaded; db is closed and the page slides out.
			if (UserData.getInstance().LicenseTypes == licenseType) {
				if(db!=null){
					db.CloseSqlConnection();
					db=null;
				}
				native.GetComponent<NativeAd>().destroy();
				caller.SendMessage("onRight");
				LockScreen.getInstance().lockAll();
				this.transform.DOLocalMoveX(6.4f * UIadaptation.getXY().x,Exchange.PageMoveTime)
					.OnComplete(delegate {
					keyMonitor.getInstance().CurrentReceiver = caller;
					LockScreen.getInstance().unlockAll();
					Destroy(this.gameObject);});

			} else {
			
				// New licence: every shared Exchange collection is cleared and nulled and the
				// random indices reset to -1 before LoadData.Load rebuilds them. Clear on a null
				// entry would throw, so these entries must already have been filled earlier.
				if(db!=null){
					db.CloseSqlConnection();
					db=null;
				}
				UserData.getInstance().LicenseTypes = licenseType;
				Exchange.DT1.Clear ();
				Exchange.DT1 = null;
				Exchange.DT4.Clear ();
				Exchange.DT4 = null;
				Exchange.K1_favourite.Clear();
				Exchange.K1_favourite = null;
				Exchange.K4_favourite.Clear();
				Exchange.K4_favourite = null;
				Exchange.K1_incorrect.Clear();
				Exchange.K1_incorrect = null;
				Exchange.K4_incorrect.Clear();
				Exchange.K4_incorrect = null;
				Exchange.K1_arrayInt = null;
				Exchange.K4_arrayInt = null;

				Exchange.K1_detail.Clear();
				Exchange.K1_detail = null;
				Exchange.K4_detail.Clear();
				Exchange.K4_detail = null;

				Exchange.K1_suiji_index = -1;
				Exchange.K4_suiji_index = -1;

				// After reloading, caller gets "onRight", "changeLicenseTypes" is broadcast, and
				// the page slides out like the other exits.
				LoadData.Load (licenseType);
				caller.SendMessage ("onRight");
				Messenger.Broadcast("changeLicenseTypes");
				LockScreen.getInstance ().lockAll ();
				native.GetComponent<NativeAd>().destroy();
				this.transform.DOLocalMoveX(6.4f * UIadaptation.getXY().x,Exchange.PageMoveTime)
					.OnComplete(delegate {
					keyMonitor.getInstance().CurrentReceiver = caller;
					LockScreen.getInstance().unlockAll();
					Destroy(this.gameObject);});
			}

			// Both reselect branches unregister here, immediately rather than after the tween.
			ADControl.getInstance().removeGameObjectLocation(this.gameObject);
		}
	}

	/// <summary>
	/// Unregisters from ADControl and opens a new location panel; the instance reference is not
	/// kept.
	/// </summary>
	void onButtonLocation(){
		ADControl.getInstance().removeGameObjectLocation(this.gameObject);
		GameObject tmpPanelLocationInstantiate = (GameObject)Instantiate(panelLocationInstantiate);
	}

	void onGetLocation(string cityS){
		onLocationBack(cityS);
	}

	/// <summary>
	/// Before any success, "fail" shows the placeholder city and a failure label, and a non-empty
	/// name shows it with a success label. After success, "fail" is ignored and a non-empty name
	/// replaces the city and clears the label. An empty name changes nothing in either state.
	/// </summary>
	void onLocationBack(string cityN){
		if (isLocationSuccess) {
			string tmpCity=string.Empty;
			if(cityN.Equals("fail")){

			}else if(!cityN.Equals(string.Empty)){
				tmpCity=cityN;
				isLocationSuccess = true;
				location.GetComponent<tk2dTextMesh>().text=string.Empty;
				city.GetComponent<tk2dTextMesh>().text=tmpCity;
			}
		} else {
			string tmpCity=string.Empty;
			if(cityN.Equals("fail")){
				tmpCity="请选择城市";
				isLocationSuccess = false;
				location.GetComponent<tk2dTextMesh>().text="定位失败";
				city.GetComponent<tk2dTextMesh>().text=tmpCity;
			}else if(!cityN.Equals(string.Empty)){
				tmpCity=cityN;
				isLocationSuccess = true;
				location.GetComponent<tk2dTextMesh>().text="定位成功";
				city.GetComponent<tk2dTextMesh>().text=tmpCity;
			}
		}
	}
	
}
