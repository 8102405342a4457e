/*
 * Shows a practice page that groups questions by special type and by chapter, then opens an exam
 * panel on the chosen group. init positions the page off to the right and locks input. It takes
 * over key input, counts questions per type (cached on Exchange), writes those counts into the
 * button labels and queries the database for chapter counts. waitTimeTra then slides the page in.
 * pageNum 1 shows the type list and 2 the chapter list. A tap fills Exchange.special with 1-based
 * row indices of matching questions before the exam panel is created with initNew. onBack returns
 * to the type list or slides out and destroys the page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Data;

public class PanelSpecial : MonoBehaviour {

		public GameObject panelChapter;
		public GameObject panelType;
	
		public GameObject title;
		public Color buttonPress;
	
		GameObject caller;
		GameObject panelList;
	
		public GameObject[] buttons,buttonsChapter;
		public GameObject buttonOnly;
	
		public GameObject panelExamInstantiate;

		/// <summary>
		/// Set after setChapter runs so that opening the chapter page does not query the database
		/// again.
		/// </summary>
		bool isSetChapter = false;

		/// <summary>
		/// 1 while the type list is shown, 2 while the chapter list is shown; onBack reads it.
		/// </summary>
		int pageNum = 1;
		int kemu = 1;

		void Start ()
		{
				ADControl.getInstance ().BannerIsShow = false;
		}
		
		void UIAdjustment ()
		{
				// On screens where x is not larger than y the page is scaled uniformly by getOnly.
				if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
						gameObject.transform.localScale = new Vector3 (UIadaptation.getOnly (),UIadaptation.getOnly (),1);		
				} else {

				}
		}

		void setCurrentGO ()
		{
				caller = keyMonitor.getInstance ().CurrentReceiver;
				keyMonitor.getInstance ().CurrentReceiver = gameObject;
		}

		void onKeyCode (KeyCode kc)
		{
				if (kc == KeyCode.A || kc == KeyCode.Escape) {
						onBack ();
				}
		}

		/// <summary>
		/// Order matters: caller is saved before the receiver swap, and loadSpecial must run before
		/// setType, which reads the counts it builds.
		/// </summary>
		void init (object[] obs)
		{
				transform.localPosition = new Vector3 (6.4f * UIadaptation.getXY ().x,UIadaptation.getXY ().y * 4.8f,-2.0f);

				kemu = (int)obs [0];
				panelList = obs [1] as GameObject;
			
				LockScreen.getInstance ().lockAll ();
				setCurrentGO ();
				UIAdjustment ();
				loadSpecial ();
				setType ();
				setChapter ();
				isSetChapter = true;
				StartCoroutine (waitTimeTra ());
		}

		/// <summary>
		/// Counts are built once per subject and kept on Exchange; a non-null list returns early.
		/// Slot k counts rows whose comma-separated moretypes has an entry exactly equal to button
		/// k's label text, e.g. "X,Y" adds one to the buttons labelled X and Y.
		/// </summary>
		void loadSpecial ()
		{
				DataTable DT;
				List<int> list;

				if (kemu == 1) {
						if (Exchange.K1_special != null)
								return;
			
						Exchange.K1_special = new List<int> ();
						DT = Exchange.DT1;
						list = Exchange.K1_special;
				} else {
						if (Exchange.K4_special != null)
								return;
			
						Exchange.K4_special = new List<int> ();
						DT = Exchange.DT4;
						list = Exchange.K4_special;
				}
		
				for (int i = 0; i <= buttons.Length - 1; i++) {
						list.Add (0);
				}
	
				for (int i = 1; i <= DT.Rows.Count; i++) {
						DataRow dr = DT.Rows [i - 1];
						string str = dr ["moretypes"].ToString ();
						if (str == null)
								continue;

						string[] strs = str.Split (new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);

						if (strs == null)
								continue;
			
						for (int j = 0; j <= strs.Length - 1; j++) {
								for (int k = 0; k <= buttons.Length - 1; k++) {
										if (buttons [k].transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text.Equals (strs [j])) {
												list [k] ++;
										}
								}
						}
				}
		}

		/// <summary>
		/// Labels get 1-based numbers and a count suffix, e.g. "X" with 12 rows becomes "X题[12]";
		/// onButtonPress later cuts the text back at "题".
		/// </summary>
		void setType ()
		{
				if (kemu == 1) {
						for (int i = 0; i <= buttons.Length - 1; i++) {
								buttons [i].transform.FindChild ("num").GetComponent<tk2dTextMesh> ().text = (i + 1).ToString ();
								buttons [i].transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text += ("题[" + Exchange.K1_special [i].ToString () + "]");
						}
				} else {
						for (int i = 0; i <= buttons.Length - 1; i++) {
								buttons [i].transform.FindChild ("num").GetComponent<tk2dTextMesh> ().text = (i + 1).ToString ();
								buttons [i].transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text += ("题[" + Exchange.K4_special [i].ToString () + "]");
						}
				}
		}

		void setChapter ()
		{
				int licenseType = UserData.getInstance ().LicenseTypes;

				// License types 2 and 3 have their own LIKE patterns; any other value keeps the
				// C1C2C3 default.
				string typesCondition = "'%C1C2C3%'";

				if (licenseType == 1) {
						typesCondition = "'%C1C2C3%'";
				} else if (licenseType == 2) {
						typesCondition = "'%A2%B2%'";
				} else if (licenseType == 3) {
						typesCondition = "'%A1%A3%B1%'";
				}

				string dbPath = DataBaseControl.DBPath;
		
				DbAccess dbAccess = new DbAccess ("URI=file:" + dbPath);

				// One count query per chapter button: subject 1 matches chapterid = i, other
				// subjects match strtppe '0'+i, e.g. button 3 matches '03'.
				for (int i = 1; i <= buttonsChapter.Length; i++) {
						if (kemu == 1) {
								object objCount = dbAccess.ExecuteScalar ("select count(*) from web_note where licenseType like " + typesCondition + " and kemu=" + kemu.ToString () + " and chapterid=" + i.ToString ());
								string count = objCount.ToString ();
								objCount = null;
								buttonsChapter [i - 1].transform.FindChild ("num").GetComponent<tk2dTextMesh> ().text = count + "题";
						} else {
								object objCount = dbAccess.ExecuteScalar ("select count(*) from web_note where licenseType like " + typesCondition + " and kemu=" + kemu.ToString () + " and strtppe='0" + i.ToString () + "'");
								string count = objCount.ToString ();
								objCount = null;
								buttonsChapter [i - 1].transform.FindChild ("num").GetComponent<tk2dTextMesh> ().text = count + "题";
						}
				}

				// Subject 4 leaves buttonOnly as it is; for subject 1, license 1 hides it, 2 shows
				// truck-only questions and any other value bus-only ones.
				if (kemu == 4) {

				} else {

						if (licenseType == 1) {
								buttonOnly.SetActive (false);
						} else if (licenseType == 2) {
								buttonOnly.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "货车专用知识";

								object result = dbAccess.ExecuteScalar ("select count(*) from web_note where licenseType in ('A2B2NP','A2B2')");
								string value = result.ToString ();
								result = null;
								buttonOnly.transform.FindChild ("num").GetComponent<tk2dTextMesh> ().text = value + "题";
						} else {
								buttonOnly.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "客车专用知识";

								object result = dbAccess.ExecuteScalar ("select count(*) from web_note where licenseType in ('A1A3B1NP','A1A3B1')");
								string value = result.ToString ();
								result = null;
								buttonOnly.transform.FindChild ("num").GetComponent<tk2dTextMesh> ().text = value + "题";
						}
				}
		
				dbAccess.CloseSqlConnection ();
				dbAccess = null;

				isSetChapter = true;
		}

		void onBack ()
		{
				LockScreen.getInstance ().lockAll ();
				// From the type list the page slides out and is destroyed, giving keys back to
				// caller; from the chapter list it only slides the two lists back.
				if (pageNum == 1) {
						panelChapter.SetActive (false);
						transform.DOLocalMoveX (6.4f * UIadaptation.getXY ().x, Exchange.PageMoveTime).OnComplete (delegate() {
								ADControl.getInstance ().BannerIsShow = true;
								keyMonitor.getInstance ().CurrentReceiver = caller;
								LockScreen.getInstance ().unlockAll ();
								Destroy (gameObject);
						});
				} else {
						title.GetComponent<tk2dSprite> ().SetSprite ("special_title1");
					
						pageNum = 1;
	
						panelType.transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
								LockScreen.getInstance ().unlockAll ();
						});
						panelChapter.transform.DOLocalMoveX (6.4f, Exchange.PageMoveTime);
				}
		}

		void onButtonDown (tk2dUIItem source)
		{
				source.GetComponent<tk2dSlicedSprite> ().color = buttonPress;
		}
	
		void onButtonUp (tk2dUIItem source)
		{
				source.GetComponent<tk2dSlicedSprite> ().color = Color.white;
		}
	
		void onButtonPress (tk2dUIItem source)
		{
				LockScreen.getInstance ().lockAll ();
		
				// Buttons are told apart by object name: "Chapter" plus a number, parsed from
				// character 7, e.g. "Chapter3" gives 3 and opens the exam with id 103.
				if (source.gameObject.name.StartsWith ("Chapter")) {
						int num = int.Parse (source.gameObject.name.Substring (7));
						createListChapter (num.ToString ());
						GameObject go = Instantiate (panelExamInstantiate) as GameObject;
						go.SendMessage ("initNew", new object[] {6,kemu,panelList,gameObject,num + 100});
				} else {
						//特殊题库
						int num = int.Parse (source.gameObject.name);
						if (num == 0) {
								LockScreen.getInstance ().lockAll ();
			
								pageNum = 2;
			
								title.GetComponent<tk2dSprite> ().SetSprite ("special_title2");
							
								if (!isSetChapter)
										setChapter ();
			
								panelChapter.transform.localPosition = new Vector3 (6.4f,panelChapter.transform.localPosition.y,0);

								panelChapter.transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
										LockScreen.getInstance ().unlockAll ();
								});

								panelType.transform.DOLocalMoveX (-6.4f, Exchange.PageMoveTime);
						} else {
								string typeName = source.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text;
								string typeNamestring = typeName.Substring (0, typeName.IndexOf ("题"));
								Debug.Log (typeNamestring);
								createListType (typeNamestring);
								panelChapter.transform.localPosition = new Vector3 (-6.4f,panelChapter.transform.localPosition.y,0);
								GameObject go = Instantiate (panelExamInstantiate) as GameObject;
								go.SendMessage ("initNew", new object[] {6,kemu,panelList,gameObject,num});
						}
				}
		}

		/// <summary>
		/// Replaces Exchange.special with 1-based indices of matching rows. For subject 1, chapter
		/// "0" means license-only rows: truck codes for license 2, bus codes for any other; subject
		/// 4 matches strtppe "0"+chapter.
		/// </summary>
		void createListChapter (string chapterNum)
		{
				if (Exchange.special != null) {	
						Exchange.special.Clear ();	
						Exchange.special = null;
				}
		
				Exchange.special = new List<int> ();

				if (kemu == 1) {
						if (!chapterNum.Equals ("0")) {
								for (int i = 1; i <= Exchange.DT1.Rows.Count; i++) {
										DataRow dr = Exchange.DT1.Rows [i - 1];
										string value = dr ["chapterid"].ToString ();
					
										if (value.Equals (chapterNum)) {
												Exchange.special.Add (i);
										}
								}
						} else {
								int licenseType = UserData.getInstance ().LicenseTypes;
								string typesCondition = string.Empty;
								string typesConditionNo = string.Empty;

								if (licenseType == 2) {
										typesCondition = "A2B2NP";
										typesConditionNo = "A2B2";
								} else {
										typesCondition = "A1A3B1NP";
										typesConditionNo = "A1A3B1";
								}

								for (int i = 1; i <= Exchange.DT1.Rows.Count; i++) {
					
										DataRow dr = Exchange.DT1.Rows [i - 1];
										string value = dr ["licenseType"].ToString ();

										if (value.Equals (typesCondition) || value.Equals (typesConditionNo)) {
												Exchange.special.Add (i);
										}
								}
						}
				} else {
						for (int i = 1; i <= Exchange.DT4.Rows.Count; i++) {
								DataRow dr = Exchange.DT4.Rows [i - 1];
								string value = dr ["strtppe"].ToString ();

								if (value.Equals ("0" + chapterNum)) {
										Exchange.special.Add (i);
								}
						}
				}
		}

		/// <summary>
		/// Adds every row whose moretypes text contains the type name anywhere, using the DT1 or
		/// DT4 table chosen by subject.
		/// </summary>
		void createListType (string type)
		{
				if (Exchange.special != null) {	
						Exchange.special.Clear ();	
						Exchange.special = null;
				}
		
				Exchange.special = new List<int> ();
	
				if (kemu == 1) {
						for (int i = 1; i <= Exchange.DT1.Rows.Count; i++) {
								DataRow dr = Exchange.DT1.Rows [i - 1];
								string change = dr ["moretypes"].ToString ();
								if (change != null && change.Contains (type)) {
										Exchange.special.Add (i);
								}
						}
				} else {
						for (int i = 1; i <= Exchange.DT4.Rows.Count; i++) {
								DataRow dr = Exchange.DT4.Rows [i - 1];
								string change = dr ["moretypes"].ToString ();
								if (change != null && change.Contains (type)) {
										Exchange.special.Add (i);
								}
						}
				}
		}

	
		/// <summary>
		/// Waits 0.2 s with input locked before sliding the page to X 0; the lock is released when
		/// the tween completes.
		/// </summary>
		IEnumerator waitTimeTra ()
		{
				LockScreen.getInstance ().lockAll ();
		
				yield return new WaitForSeconds (0.2f);
				transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
						LockScreen.getInstance ().unlockAll ();
				});
		}
	
}
