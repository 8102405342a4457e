/*
 * Shows a full-screen question pager with one question at a time, which the user can swipe, jump
 * through from a list, answer, favourite and remove from. Three page GameObjects form a rotating
 * carousel. After each move the fields scrollHLeft, scrollHMiddle and scrollHRight are reassigned,
 * and the recycled slot is reloaded and placed 6.4 units past its new neighbour. The mode (type 1
 * to 7) and subject (kemu) decide what a page maps to: types 1 and 3 map straight to DT rows,
 * while type 2 maps through arrayInt and types 4 to 7 through Exchange.special, both of which hold
 * 1-based row numbers. initNew must run first: it fills the fields and calls init, which slides
 * the panel in through waitTimeTra, while onBack saves progress, slides the panel out and destroys
 * it. Favourite, incorrect and answer-mark state lives in collections shared with Exchange and is
 * mirrored to DataBaseControl.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Most handlers here are private, and several (initNew, onFavourite, onSet, onNum, onRemove,
/// onExplain) have no caller inside this class, so their exact names are how other objects reach
/// them.
/// </summary>
public class PanelExam : MonoBehaviour
{
		/// <summary>
		/// Mode from 1 to 7, set by initNew and tested by nearly every method. Types 1 and 3 page
		/// DT rows in order, type 2 pages the arrayInt order, and types 4 to 7 page
		/// Exchange.special. Any other value matches no branch.
		/// </summary>
		int type = 1;
		/// <summary>
		/// A value of 1 makes init take the K1 data sets from Exchange; any other value takes the
		/// K4 sets. The value is also passed to the slots, the list, UserData and DataBaseControl.
		/// </summary>
		int kemu = 1;

		public GameObject native;

		/// <summary>
		/// The three page slots. The field names follow the role, not the object: the move, delete
		/// and list-jump handlers swap which GameObject each field refers to, so after every update
		/// Left is the slot for the previous question, Middle for the shown one and Right for the
		/// next.
		/// </summary>
		public GameObject scrollHLeft;
		public GameObject scrollHMiddle;
		public GameObject scrollHRight;
		/// <summary>
		/// Carries the PageView whose maxPage and currentPageNum are kept in step with this panel,
		/// and whose move events drive onPageMoveDone and onPageMoveDoneAny.
		/// </summary>
		public GameObject scrollW;
		public GameObject buttonBack;
		public GameObject buttonFavourite;
		public GameObject buttonSet;
		public GameObject buttonDel;
		public GameObject buttonNum;

		/// <summary>
		/// Prefab for the settings panel, instantiated anew on each onSet.
		/// </summary>
		public GameObject panelSetInstantiate;
		/// <summary>
		/// Prefab for the short message toast; panelFav holds the one live copy.
		/// </summary>
		public GameObject panelFavInstantiate;

		/// <summary>
		/// Carries the MediaPlayerCtrl that is stopped, unloaded and passed on to the current
		/// middle slot through the setMiddle broadcast whenever the shown page changes.
		/// </summary>
		public GameObject video;
		public GameObject banner;

		/// <summary>
		/// The live toast, created on demand. Its own tween destroys it, after which Unity's
		/// overloaded null test reports true, so the next message creates a fresh one.
		/// </summary>
		GameObject panelFav = null;
		public GameObject mask;
		/// <summary>
		/// keyMonitor's receiver from before this panel took over; onBack restores it once the
		/// slide-out ends.
		/// </summary>
		GameObject SaveReceiver;
		/// <summary>
		/// Replaced by initNew's third argument before init uses it.
		/// </summary>
		public GameObject panel_list;

		/// <summary>
		/// Used only by type 6: it comes from initNew's fifth argument and keys the saved progress
		/// in UserData.
		/// </summary>
		int zhuanXiangIndex = 0;

		Vector3 touchPoint;
		/// <summary>
		/// 1-based position of the shown question in the list being paged. It equals the DT row
		/// number only for types 1 and 3.
		/// </summary>
		int currentPageNum;
		bool isFavourite;
		/// <summary>
		/// Panel this one was opened from, if initNew got one. It is parented under this panel
		/// during the slide-in, hidden once the slide-in ends, and shown again and unparented by
		/// onBack.
		/// </summary>
		GameObject prePanel;
	
		/// <summary>
		/// These collections are taken from Exchange by reference, so adding or removing here
		/// changes the collections other code reads through Exchange.
		/// </summary>
		List<int> FavouriteList;
		List<int> IncorrectList;
		DataTable DT;
		/// <summary>
		/// Maps a question ID to its latest answer mark, "w" or "r", as written by onIncorrect and
		/// onCorrect.
		/// </summary>
		Dictionary<int,string> detailList;

		/// <summary>
		/// Order used by type 2: each entry is a 1-based DT row number, so page p shows row
		/// arrayInt[p-1].
		/// </summary>
		int[] arrayInt;
		/// <summary>
		/// 0-based type 2 position that onBack stores in Exchange. A value of -1 means nothing is
		/// stored, and init then opens on page 1.
		/// </summary>
		int arrayIndex;
		void Start ()
		{

		}

		/// <summary>
		/// When getXY's x is not greater than its y, multiplies the panel's x and y scale by
		/// getOnly(); otherwise the scale is left alone. It runs once, from init.
		/// </summary>
		void UIAdjustment ()
		{
				Vector2 xy = UIadaptation.getXY ();
				if (xy.x <= xy.y) {
						gameObject.transform.localScale = new Vector3 (gameObject.transform.localScale.x * UIadaptation.getOnly (), gameObject.transform.localScale.y * UIadaptation.getOnly (), 1);
				} else {

				}
		}

		void setCurrentGO ()
		{
				// Keeps the previous receiver before taking over, so that onBack can hand input
				// back to it.
				SaveReceiver = keyMonitor.getInstance ().CurrentReceiver;
				keyMonitor.getInstance ().CurrentReceiver = gameObject;
		}
		/// <summary>
		/// Builds the panel for the type and kemu set by initNew. It picks the data sets, restores
		/// the saved page, gives every slot its setInfo, prepares the list and PageView, loads the
		/// shown page and its neighbours, and starts waitTimeTra for the slide-in. The calls at the
		/// end then sync the favourite icon, the counter, the night colours and the native ad.
		/// </summary>
		void init ()
		{
				// setBanner runs before any page data, so every slot has its banner bottom before
				// it receives setInfo and loadData.
				UIAdjustment ();
				setCurrentGO ();		
				setBanner ();
		
				if (kemu == 1) {
						FavouriteList = Exchange.K1_favourite;
						IncorrectList = Exchange.K1_incorrect;
						DT = Exchange.DT1;
						detailList = Exchange.K1_detail;
						// Only the references are taken; arrayIndex is a copy of Exchange's int,
						// so onBack writes the new index back to Exchange directly.
						arrayInt = Exchange.K1_arrayInt;
						arrayIndex = Exchange.K1_suiji_index;
				} else {
						FavouriteList = Exchange.K4_favourite;
						IncorrectList = Exchange.K4_incorrect;
						DT = Exchange.DT4;
						detailList = Exchange.K4_detail;
						arrayInt = Exchange.K4_arrayInt;
						arrayIndex = Exchange.K4_suiji_index;
				}

				int pageNum = 0;


				// Starts off to the right at 6.4 times getXY().x, with z -2. waitTimeTra slides x
				// to 0, and onBack slides back to this x before destroying the panel.
				transform.localPosition = new Vector3 (UIadaptation.getXY ().x * 6.4f, 4.8f * UIadaptation.getXY ().y, -2f);
				if (type == 1) {
						// UserData returns -1 when nothing is saved, and the first page is used in
						// that case.
						int shunxuPageNum = UserData.getInstance ().GetValueSingle (kemu, UserData.Type.ShunXu, 0);
						if (shunxuPageNum == -1)
								shunxuPageNum = 1;

				
						// Every slot learns the mode, subject and total count before it is asked
						// to load anything.
						scrollHMiddle.SendMessage ("setInfo", new object[]{type,kemu,DT.Rows.Count});
						scrollHLeft.SendMessage ("setInfo", new object[]{type,kemu,DT.Rows.Count});
						scrollHRight.SendMessage ("setInfo", new object[]{type,kemu,DT.Rows.Count});
						// The list, PageView and currentPageNum all start on the same page, and
						// later handlers keep all three aligned.
						panel_list.GetComponent<PanelList> ().init (DT.Rows.Count, type, kemu, shunxuPageNum);
						scrollW.GetComponent<PageView> ().maxPage = DT.Rows.Count;
						scrollW.GetComponent<PageView> ().currentPageNum = shunxuPageNum;
						currentPageNum = shunxuPageNum;
				
						// For types 1 and 3 the page number is also the row number, so the
						// neighbours are simply one less and one more. On page 1 the left slot is
						// asked for 0, and on the last page the right slot for count+1; those
						// slots then stay parked (see waitTimeTra).
						scrollHMiddle.SendMessage ("loadData", shunxuPageNum);
						scrollHLeft.SendMessage ("loadData", shunxuPageNum - 1);
						scrollHRight.SendMessage ("loadData", shunxuPageNum + 1);

						// Starting layout: middle at 0, right one slot along at 6.4, and left
						// parked two slots along at 12.8, past the right. waitTimeTra brings the
						// left slot to -6.4 after the slide-in unless page 1 is shown.
						scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
						scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
						scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);

						// Passes the page count so that waitTimeTra can park the right slot when
						// the last page is shown.
						StartCoroutine (waitTimeTra (DT.Rows.Count));

				} else if (type == 2) {
				
						// Type 2 counts pages by arrayInt.Length, not by the DT row count.
						scrollHMiddle.SendMessage ("setInfo", new object[]{type,kemu,arrayInt.Length});
						scrollHLeft.SendMessage ("setInfo", new object[]{type,kemu,arrayInt.Length});
						scrollHRight.SendMessage ("setInfo", new object[]{type,kemu,arrayInt.Length});


						// With no stored position, type 2 opens on page 1: the left slot is not
						// loaded and the right slot gets the second entry.
						if (arrayIndex == -1) {
								panel_list.GetComponent<PanelList> ().init (arrayInt.Length, type, kemu, 1);
								scrollW.GetComponent<PageView> ().currentPageNum = 1;
								currentPageNum = 1;
								scrollHMiddle.SendMessage ("loadData", arrayInt [0]);
								scrollHRight.SendMessage ("loadData", arrayInt [1]);
						} else {
								// arrayIndex is 0-based and pages are 1-based. A stored index of 4
								// resumes on page 5, showing row arrayInt[4], with arrayInt[3] on
								// the left and arrayInt[5] on the right when those entries exist.
								panel_list.GetComponent<PanelList> ().init (arrayInt.Length, type, kemu, arrayIndex + 1);
								scrollW.GetComponent<PageView> ().currentPageNum = arrayIndex + 1;
								currentPageNum = arrayIndex + 1;
								scrollHMiddle.SendMessage ("loadData", arrayInt [arrayIndex]);
								if (arrayIndex >= 1) {
										scrollHLeft.SendMessage ("loadData", arrayInt [arrayIndex - 1]);
								}
								if (arrayIndex <= arrayInt.Length - 2) {
										scrollHRight.SendMessage ("loadData", arrayInt [arrayIndex + 1]);
								}
						}
						scrollW.GetComponent<PageView> ().maxPage = arrayInt.Length;
				
						scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
						scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
						scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);

						// Same slide-in as types 1 and 3, with the arrayInt length as the last
						// page.
						StartCoroutine (waitTimeTra (arrayInt.Length));

				} else if (type == 3) {
						// Type 3 restores its own saved page under the BeiTi key, defaulting to 1
						// when UserData returns -1.
						int pageNumBeiTi = UserData.getInstance ().GetValueSingle (kemu, UserData.Type.BeiTi, 0);
						if (pageNumBeiTi == -1)
								pageNumBeiTi = 1;
				
						scrollHMiddle.SendMessage ("setInfo", new object[]{type,kemu,DT.Rows.Count});
						scrollHLeft.SendMessage ("setInfo", new object[]{type,kemu,DT.Rows.Count});
						scrollHRight.SendMessage ("setInfo", new object[]{type,kemu,DT.Rows.Count});
						panel_list.GetComponent<PanelList> ().init (DT.Rows.Count, type, kemu, pageNumBeiTi);
						scrollW.GetComponent<PageView> ().maxPage = DT.Rows.Count;
						scrollW.GetComponent<PageView> ().currentPageNum = pageNumBeiTi;
						currentPageNum = pageNumBeiTi;
				
						scrollHMiddle.SendMessage ("loadData", pageNumBeiTi);
						scrollHLeft.SendMessage ("loadData", pageNumBeiTi - 1);
						scrollHRight.SendMessage ("loadData", pageNumBeiTi + 1);

			
						scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
						scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
						scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);
						StartCoroutine (waitTimeTra (DT.Rows.Count));

				} else if (type == 4) {
						// Types 4 and 5 always open on page 1; onBack does not save their
						// position.
						pageNum = 1;
		
				
						scrollHMiddle.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHLeft.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHRight.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						// Types 4 to 7 all size the list and PageView from Exchange.special, which
						// the caller fills before this panel opens.
						panel_list.GetComponent<PanelList> ().init (Exchange.special.Count, type, kemu, pageNum);
						scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;
						scrollW.GetComponent<PageView> ().currentPageNum = pageNum;
						currentPageNum = pageNum;
				
						// special holds 1-based row numbers and pages are 1-based, hence the -1:
						// page p shows special[p-1]. The neighbours are loaded only when those
						// positions exist.
						scrollHMiddle.SendMessage ("loadData", Exchange.special[pageNum-1]);
						if (pageNum >= 2) {
								scrollHLeft.SendMessage ("loadData", Exchange.special[pageNum - 1 - 1]);
						}
						if (pageNum <= Exchange.special.Count - 1) {
								scrollHRight.SendMessage ("loadData", Exchange.special[pageNum + 1 - 1]);
						}
				
						scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
						scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
						scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);
				
						StartCoroutine (waitTimeTra (Exchange.special.Count));

				} else if (type == 5) {
						pageNum = 1;
			
				
						scrollHMiddle.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHLeft.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHRight.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						panel_list.GetComponent<PanelList> ().init (Exchange.special.Count, type, kemu, pageNum);
						scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;
						scrollW.GetComponent<PageView> ().currentPageNum = pageNum;
						currentPageNum = pageNum;
				
						scrollHMiddle.SendMessage ("loadData", Exchange.special[pageNum-1]);
						if (pageNum >= 2) {
								scrollHLeft.SendMessage ("loadData", Exchange.special[pageNum - 1 - 1]);
						}
						if (pageNum <= Exchange.special.Count - 1) {
								scrollHRight.SendMessage ("loadData", Exchange.special[pageNum + 1 - 1]);
						}
				
						scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
						scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
						scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);

						StartCoroutine (waitTimeTra (Exchange.special.Count));

				} else if (type == 6) {
						// Type 6 progress is stored per zhuanXiangIndex, so each one resumes on
						// its own page.
						int pageNumZhuanXiang = UserData.getInstance ().GetValueZhuanXiang (kemu, zhuanXiangIndex, 0);
						if (pageNumZhuanXiang == -1)
								pageNumZhuanXiang = 1;



						scrollHMiddle.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHLeft.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHRight.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						panel_list.GetComponent<PanelList> ().init (Exchange.special.Count, type, kemu, pageNumZhuanXiang);
						scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;
						scrollW.GetComponent<PageView> ().currentPageNum = pageNumZhuanXiang;
						currentPageNum = pageNumZhuanXiang;
			
						// A saved page of 1 leaves the left slot unloaded, and a saved page equal
						// to the count leaves the right slot unloaded.
						scrollHMiddle.SendMessage ("loadData", Exchange.special[pageNumZhuanXiang-1]);
						if (pageNumZhuanXiang >= 2) {
								scrollHLeft.SendMessage ("loadData", Exchange.special[pageNumZhuanXiang - 1 - 1]);
						}
						if (pageNumZhuanXiang <= Exchange.special.Count - 1) {
								scrollHRight.SendMessage ("loadData", Exchange.special[pageNumZhuanXiang + 1 - 1]);
						}
			
						scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
						scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
						scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);
			
						StartCoroutine (waitTimeTra (Exchange.special.Count));

				} else if (type == 7) {
						// Type 7 resumes from the NanTi key but pages through Exchange.special
						// like types 4 to 6.
						int pageNumNanTi = UserData.getInstance ().GetValueSingle (kemu, UserData.Type.NanTi, 0);
						if (pageNumNanTi == -1)
								pageNumNanTi = 1;
				
				
				
						scrollHMiddle.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHLeft.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						scrollHRight.SendMessage ("setInfo", new object[]{type,kemu,Exchange.special.Count});
						panel_list.GetComponent<PanelList> ().init (Exchange.special.Count, type, kemu, pageNumNanTi);
						scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;
						scrollW.GetComponent<PageView> ().currentPageNum = pageNumNanTi;
						currentPageNum = pageNumNanTi;
				
						scrollHMiddle.SendMessage ("loadData", Exchange.special[pageNumNanTi-1]);
						if (pageNumNanTi >= 2) {
								scrollHLeft.SendMessage ("loadData", Exchange.special[pageNumNanTi - 1 - 1]);
						}
						if (pageNumNanTi <= Exchange.special.Count - 1) {
								scrollHRight.SendMessage ("loadData", Exchange.special[pageNumNanTi + 1 - 1]);
						}
				
						scrollHLeft.transform.localPosition = new Vector3 (12.8f, 0, 0);
						scrollHMiddle.transform.localPosition = new Vector3 (0, 0, 0);
						scrollHRight.transform.localPosition = new Vector3 (6.4f, 0, 0);
			
						StartCoroutine (waitTimeTra (Exchange.special.Count));
				}
				 
				// These calls read currentPageNum and the mode's list, so they must come after the
				// branch above has set them.
				setFavourite ();
				setNum ();
				setNight ();
				// The native ad is set up with the "exam" ID; onBack destroys it as soon as the
				// slide-out starts.
				native.GetComponent<NativeAdExam> ().setID ("exam");
				native.GetComponent<NativeAdExam> ().showNative ();
		}

		/// <summary>
		/// Entry point that receives everything in one array: [0] type, [1] kemu, [2] the list
		/// panel and [3] an optional previous panel. Type 6 also reads [4], the zhuanXiangIndex,
		/// and reads [3] and [4] without checking the length. The int casts throw if those elements
		/// are not boxed ints. init runs last, so every field it needs is set before that call.
		/// </summary>
		void initNew (object[] obs)
		{
				type = (int)obs [0];
				kemu = (int)obs [1];
				panel_list = obs [2] as GameObject;
				if (type == 6) {
						prePanel = obs [3] as GameObject;
						zhuanXiangIndex = (int)obs [4];
				} else if (obs.Length >= 4) {
						prePanel = obs [3] as GameObject;
				}
				init ();
		}

		/// <summary>
		/// A or Escape leaves the panel as the back button does; B asks ADControl for a debug
		/// banner height of "100".
		/// </summary>
		void onKeyCode (KeyCode kc)
		{
				if (kc == KeyCode.A || kc == KeyCode.Escape) {
						onBack ();		
				} else if (kc == KeyCode.B) {
						ADControl.getInstance ().DebugBannerHeight ("100");
				}
		}

		/// <summary>
		/// Finds the shown question's ID and shows the filled or empty favourite icon depending on
		/// FavouriteList. Type 4 returns without touching the icon, and a type outside 1 to 7 tests
		/// ID 0.
		/// </summary>
		void setFavourite ()
		{
				int id = 0;
		
				if (type == 1) {
						// The row index is page-1 for the in-order types and the mapped row number
						// minus 1 for the others. For example, type 2 on page 3 with arrayInt[2] =
						// 40 reads DT.Rows[39].
						DataRow dr = DT.Rows [currentPageNum - 1];
						id = int.Parse (dr ["ID"].ToString ());
				} else if (type == 2) {
						DataRow dr = DT.Rows [arrayInt [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
				} else if (type == 3) {
						DataRow dr = DT.Rows [currentPageNum - 1];
						id = int.Parse (dr ["ID"].ToString ());
				} else if (type == 4) {
						return;
				} else if (type == 5) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
				} else if (type == 6) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
				} else if (type == 7) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
				}



		
				// The ID column is parsed with int.Parse, which throws if the value is not an
				// integer.
				if (FavouriteList.Contains (id) == true) {
						buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav_selected");
				} else {
						buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav");
				}
		
		}

		/// <summary>
		/// Writes "current/total" into buttonNum's child named "t", for example 7/120. The total
		/// comes from the list the current type pages through.
		/// </summary>
		void setNum ()
		{
				if (type == 1) {
						buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum.ToString () + "/" + DT.Rows.Count.ToString ();
				} else if (type == 2) {
						buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum.ToString () + "/" + arrayInt.Length.ToString ();
				} else if (type == 3) {
						buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum.ToString () + "/" + DT.Rows.Count.ToString ();
				} else if (type == 4) {
						buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum.ToString () + "/" + Exchange.special.Count.ToString ();
				} else if (type == 5) {
						buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum.ToString () + "/" + Exchange.special.Count.ToString ();
				} else if (type == 6) {
						buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum.ToString () + "/" + Exchange.special.Count.ToString ();
				} else if (type == 7) {
						buttonNum.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = currentPageNum.ToString () + "/" + Exchange.special.Count.ToString ();
				}

		}

		/// <summary>
		/// Kept as a separate entry so that init applies the scheme in force when the panel opens.
		/// </summary>
		void setNight ()
		{
				onNight ();

		}

		/// <summary>
		/// Applies the day or night colours according to Exchange.isNight and forwards onNight to
		/// all three slots and the list, so off-screen slots already match when they come into
		/// view. OnEnable also registers it for the onNight Messenger event.
		/// </summary>
		void onNight ()
		{
				scrollHLeft.SendMessage ("onNight");
				scrollHRight.SendMessage ("onNight");
				scrollHMiddle.SendMessage ("onNight");
				panel_list.SendMessage ("onNight");
				// The banner mask follows the night flag here and is turned off again when onBack
				// finishes.
				ADControl.getInstance ().SetBannerMask (Exchange.isNight);
				if (Exchange.isNight == false) {
						mask.GetComponent<tk2dSlicedSprite> ().color = Color.white;
						GetComponent<tk2dSlicedSprite> ().color = Color.white;
						banner.GetComponent<tk2dSlicedSprite> ().color = Color.white;
				} else {
						mask.GetComponent<tk2dSlicedSprite> ().color = StaticValues.nightColorBG;
						GetComponent<tk2dSlicedSprite> ().color = StaticValues.nightColorBG;
						banner.GetComponent<tk2dSlicedSprite> ().color = StaticValues.nightADBanner;
				}
		}

		/// <summary>
		/// Toggles the shown question in FavouriteList, updates the icon, and saves the change with
		/// the ID, kemu, 1-based row number (dtNum), chapterid and strtppe, then shows the toast.
		/// Type 4 returns at once, so favouriting has no effect in that mode.
		/// </summary>
		void onFavourite ()
		{
				int id = 0;
				int dtNum = 0;
				string chapterNum = string.Empty;
				string tppeNum = string.Empty;
				if (type == 1) {
						dtNum = currentPageNum;
						DataRow dr = DT.Rows [currentPageNum - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 2) {
						// For mapped types, dtNum is the row number from the order list, not the
						// page number. For example, page 3 with arrayInt[2] = 40 gives dtNum 40.
						dtNum = arrayInt [currentPageNum - 1];
						DataRow dr = DT.Rows [arrayInt [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 3) {
						dtNum = currentPageNum;
						DataRow dr = DT.Rows [currentPageNum - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 4) {
						return;
				} else if (type == 5) {
						dtNum = Exchange.special [currentPageNum - 1];
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 6) {
						dtNum = Exchange.special [currentPageNum - 1];
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 7) {
						dtNum = Exchange.special [currentPageNum - 1];
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				}


				// The in-memory list changes first and the database second, so a failing database
				// call would leave the two out of step.
				if (FavouriteList.Contains (id) == true) {
						buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav");
						FavouriteList.Remove (id);
						DataBaseControl.getInstance ().updateFavouriteData (id, kemu, dtNum, chapterNum, tppeNum, "del");

						// Reuses a live toast or creates one. DOKill stops the earlier 1.5 s
						// tween, so its completion cannot destroy the toast while it shows the new
						// text; the new tween's completion destroys it 1.5 s later.
						if (panelFav == null) {
								panelFav = (GameObject)Instantiate (panelFavInstantiate);
						}
						panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "取消收藏成功";
						panelFav.transform.DOKill ();
						panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (() => {
								Destroy (panelFav);
						});
				} else {
						buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav_selected");
						FavouriteList.Add (id);		
						DataBaseControl.getInstance ().updateFavouriteData (id, kemu, dtNum, chapterNum, tppeNum, "add");
							
						// Same toast handling as the removal branch, with the other message text.
						if (panelFav == null) {
								panelFav = (GameObject)Instantiate (panelFavInstantiate);
						}
						panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "本题收藏成功";
						panelFav.transform.DOKill ();
						panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (() => {
								Destroy (panelFav);
						});
				}
		}

		/// <summary>
		/// Leaves the panel: clears any toast, saves the position for the mode, shows the previous
		/// panel again and slides out over Exchange.PageMoveTime with input locked. Only when the
		/// slide ends are the receiver restored, the slots cleared, the video released and the
		/// panel destroyed; the native ad is destroyed at once. onKeyCode calls it, and so does
		/// onDelete when the only item is removed.
		/// </summary>
		void onBack ()
		{
				if (panelFav != null) {
						panelFav.transform.DOKill ();
						Destroy (panelFav);
				}
		
				if (type == 1) {
						UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.ShunXu, 0);
				} else if (type == 2) {
						
						// Type 2 stores the 0-based index in Exchange for the next init (as
						// arrayIndex), and saves the shown row number, not the page number, in
						// UserData.
						if (kemu == 1) {
								Exchange.K1_suiji_index = currentPageNum - 1;
						} else {
								Exchange.K4_suiji_index = currentPageNum - 1;
						}
						UserData.getInstance ().SetValueSingle (arrayInt [currentPageNum - 1], kemu, UserData.Type.SuiJi, 0);
				} else if (type == 3) {
						UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.BeiTi, 0);
				} else if (type == 4) {
						
				} else if (type == 5) {
			
				} else if (type == 6) {
						// Types 4 and 5 store nothing; type 6 saves under its zhuanXiangIndex.
						UserData.getInstance ().SetValueZhuanXiang (currentPageNum, kemu, zhuanXiangIndex, 0);
				} else if (type == 7) {
						UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.NanTi, 0);
				}




		
				// Places both neighbours to the right of the middle, at 6.4 and 12.8, before the
				// slide-out.
				scrollHRight.transform.localPosition = new Vector3 (scrollHMiddle.transform.localPosition.x + 6.4f, 0, 0);
				scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
				// Locks input for the whole slide-out; the completion callback unlocks it.
				LockScreen.getInstance ().lockAll ();
				// Counterpart of the false broadcast that waitTimeTra sends when the slide-in
				// ends.
				Messenger.Broadcast ("onChangePage", true);
				if (prePanel != null) {
						prePanel.SetActive (true);
						// Only types 4 and 5 can remove items (through onRemove), so only they ask
						// the previous panel to refresh.
						if ((type == 4) || (type == 5)) {
								prePanel.SendMessage("onReflesh");
						}
				}

				// The banner is shown only when there is no previous panel to return to.
				if (prePanel == null) {
						ADControl.getInstance ().BannerIsShow = true;
				} else {
						ADControl.getInstance ().BannerIsShow = false;
				}
		
				transform.DOLocalMoveX (6.4f * UIadaptation.getXY ().x, Exchange.PageMoveTime).OnComplete (() => {
						ADControl.getInstance ().SetBannerMask (false);
						ADControl.getInstance ().removeGameObject (gameObject);
						LockScreen.getInstance ().unlockAll ();
						// Hands key input back to the receiver that setCurrentGO saved.
						keyMonitor.getInstance ().CurrentReceiver = SaveReceiver;
						scrollHMiddle.SendMessage ("clear");
						scrollHRight.SendMessage ("clear");
						scrollHLeft.SendMessage ("clear");
						
						// Releases the video before the panel and its slots are destroyed.
						video.GetComponent<MediaPlayerCtrl>().OnReady = null;
						video.GetComponent<MediaPlayerCtrl>().Stop ();
						video.GetComponent<MediaPlayerCtrl>().UnLoad ();
						
						// waitTimeTra parented prePanel under this panel. Unparenting it first
						// stops Destroy, which also destroys children, from taking prePanel with
						// it.
						if (prePanel != null) {
								prePanel.transform.parent = null;
							
						}
						Destroy (gameObject);
				});



				native.GetComponent<NativeAdExam> ().destroy ();
		}

		/// <summary>
		/// Drops any toast and opens a new settings panel, passing this panel in its init message.
		/// </summary>
		void onSet ()
		{
				if (panelFav != null) {
						panelFav.transform.DOKill ();
						Destroy (panelFav);
				}
				
				GameObject panelSet = (GameObject)Instantiate (panelSetInstantiate);
				panelSet.SendMessage ("init", gameObject);
		}

		/// <summary>
		/// Drops any toast and asks the list panel to show itself, passing this panel along.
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
		/// Only types 4 and 5 offer removal. This method collects the shown item's ID, 1-based row
		/// number, chapterid and strtppe and passes them to onDelete; other types do nothing.
		/// </summary>
		void onRemove ()
		{
				int id = 0;
				int dtNum = 0;
				string chapterNum = string.Empty;
				string tppeNum = string.Empty;
				if (type == 4) {
						dtNum = Exchange.special [currentPageNum - 1];
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
						onDelete (dtNum, id, chapterNum, tppeNum);
				} else if (type == 5) {
						dtNum = Exchange.special [currentPageNum - 1];
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
						onDelete (dtNum, id, chapterNum, tppeNum);
				}

		}

		/// <summary>
		/// Removes the shown item from the type 4 favourites or the type 5 incorrect list and
		/// closes the gap with an animation. Input stays locked until the 0.3 s slide ends, while
		/// the middle slot drops downward over 0.2 s. Deleting the last page slides the previous
		/// page in and steps back one page. Deleting any other page slides the next page in and
		/// keeps the page number, because the list shifts down by one. Removing the only item
		/// leaves through onBack.
		/// </summary>
		void onDelete (int dtNum, int id, string chapterNum, string tppeNum)
		{
				if (type == 4) {
						LockScreen.getInstance ().lockAll ();
						
						// These hold the pre-move slot objects, because the tween callback
						// reassigns the fields.
						GameObject tempL = scrollHLeft;
						GameObject tempM = scrollHMiddle;
						GameObject tempR = scrollHRight;
						
						// Deleting the last page: for example, with 4 items on page 4, the view
						// ends with 3 items on page 3.
						if (currentPageNum == Exchange.special.Count) {
								FavouriteList.Remove (id);
								DataBaseControl.getInstance ().updateFavouriteData (id, kemu, dtNum, chapterNum, tppeNum, "del");
								
								// With a single item there is nothing left to show, so the panel
								// closes through onBack and returns before any slide.
								if (Exchange.special.Count == 1) {
										buttonFavourite.GetComponent<tk2dSprite> ().SetSprite ("exam_fav");
										onBack ();
										return;
								}
								
								// List.Remove drops the first entry equal to dtNum, which is a row
								// number, not a position.
								Exchange.special.Remove (dtNum);
								if (panelFav == null) {
										panelFav = (GameObject)Instantiate (panelFavInstantiate);
								}
								panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "取消收藏成功";
								panelFav.transform.DOKill ();
								panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (() => {
										Destroy (panelFav);
								});
								
								// The previous page, in the left slot, slides to the middle's x
								// over 0.3 s; the completion then rebuilds the carousel around it.
								scrollHLeft.transform.DOLocalMoveX (scrollHMiddle.transform.localPosition.x, 0.3f).OnComplete (() => {
										LockScreen.getInstance ().unlockAll ();
										
										// With three or more pages before the delete, the new page
										// has a predecessor. The old right slot moves one slot
										// left of the slid-in left slot and loads
										// special[currentPageNum-3], and the old middle is parked
										// one slot beyond that. For example, deleting page 5 of 5
										// leaves page 4, and special[2] (page 3) is loaded.
										// Setting y to 0 also undoes the middle's drop.
										if (currentPageNum >= 3) {
												scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
												scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x - 6.4f, 0, 0);
												scrollHRight.SendMessage ("loadData", Exchange.special [currentPageNum - 2 - 1]);
												// Old right becomes the new left, old left the new
												// middle, and old middle the new right.
												scrollHLeft = tempR;
												scrollHMiddle = tempL;
												scrollHRight = tempM;
												
										} else {
												scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x - 6.4f, 0, 0);
												scrollHRight.transform.localPosition = scrollHMiddle.transform.localPosition;
												
												scrollHLeft = tempR;
												scrollHMiddle = tempL;
												scrollHRight = tempM;
										}
										// The list receives the new count and page before
										// currentPageNum is decremented.
										panel_list.GetComponent<PanelList> ().onDelete (Exchange.special.Count, type, kemu, currentPageNum - 1);
										currentPageNum--;
										// PageView must learn the reduced count here, or it would
										// still allow swiping to the removed page.
										scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;
										scrollW.GetComponent<PageView> ().currentPageNum = currentPageNum;
										
										setNum ();
										
										// Releases the video from the old middle: clears the
										// material it drew to, drops the ready callback, then
										// stops and unloads it. setMiddle then passes the player
										// and the new middle slot to its listeners.
										if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
										}
										video.GetComponent<MediaPlayerCtrl>().OnReady = null;
										video.GetComponent<MediaPlayerCtrl>().Stop ();
										video.GetComponent<MediaPlayerCtrl>().UnLoad ();
										Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
								});
								
								// Runs alongside the left slide: the deleted middle moves down in
								// world space over 0.2 s.
								scrollHMiddle.transform.DOMoveY (-4.8f * UIadaptation.getXY ().y, 0.2f);
						} else {
								FavouriteList.Remove (id);
								DataBaseControl.getInstance ().updateFavouriteData (id, kemu, dtNum, chapterNum, tppeNum, "del");
						
								Exchange.special.Remove (dtNum);
								if (panelFav == null) {
										panelFav = (GameObject)Instantiate (panelFavInstantiate);
								}
								panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "取消收藏成功";
								panelFav.transform.DOKill ();
								panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (() => {
										Destroy (panelFav);
								});
								// Called now because the page number does not change; the total
								// already reflects the removal.
								setNum ();
								
								// The next page, in the right slot, slides to the middle's x.
								scrollHRight.transform.DOLocalMoveX (scrollHMiddle.transform.localPosition.x, 0.3f).OnComplete (() => {
										LockScreen.getInstance ().unlockAll ();
										// If the kept page is now the last, no successor is
										// loaded. With one item left, the old middle goes 12.8
										// left of the slid-in slot and the left slot 12.8 right of
										// it. Otherwise the old middle takes the usual last-page
										// parking spot, one slot left of the left slot.
										if (currentPageNum == Exchange.special.Count) {
												if (currentPageNum == 1) {
														scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x - 12.8f, 0, 0);
														scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 12.8f, 0, 0);
												} else {
														scrollHMiddle.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
												}
										} else {
												// Otherwise the old middle becomes the new right,
												// one slot past the slid-in page, and loads
												// special[currentPageNum], the new successor. For
												// example, page 2 of 4 after the removal loads
												// special[2], page 3.
												scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
												scrollHMiddle.SendMessage ("loadData", Exchange.special [currentPageNum + 1 - 1]);
										}
										
										// Every case rotates the same way: old right to middle,
										// old middle to right, left unchanged.
										if (currentPageNum == Exchange.special.Count) {
												if (currentPageNum == 1) {
														scrollHLeft = tempL;
														scrollHMiddle = tempR;
														scrollHRight = tempM;
												} else {
														scrollHLeft = tempL;
														scrollHMiddle = tempR;
														scrollHRight = tempM;
												}
										} else {
												scrollHLeft = tempL;
												scrollHMiddle = tempR;
												scrollHRight = tempM;
										}
										// PageView and the list get the new count together with
										// the unchanged page number.
										scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;							
										scrollW.GetComponent<PageView> ().currentPageNum = currentPageNum;
										panel_list.GetComponent<PanelList> ().onDelete (Exchange.special.Count, type, kemu, currentPageNum);
										
										if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
										}
										video.GetComponent<MediaPlayerCtrl>().OnReady = null;
										video.GetComponent<MediaPlayerCtrl>().Stop ();
										video.GetComponent<MediaPlayerCtrl>().UnLoad ();
										Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
								});
								scrollHMiddle.transform.DOMoveY (-4.8f * UIadaptation.getXY ().y, 0.2f);
						}

				} else if (type == 5) {
						// Same flow as type 4, but against IncorrectList and updateIncorrectData
						// with its own toast text. Its single-item path closes without touching
						// the favourite icon.
						LockScreen.getInstance ().lockAll ();
						
						GameObject tempL = scrollHLeft;
						GameObject tempM = scrollHMiddle;
						GameObject tempR = scrollHRight;
						
						if (currentPageNum == Exchange.special.Count) {
								IncorrectList.Remove (id);
								DataBaseControl.getInstance ().updateIncorrectData (id, kemu, dtNum, chapterNum, tppeNum, "del");
								if (Exchange.special.Count == 1) {
										onBack ();
										return;
								}
								// Removed from the shared list only after the single-item check,
								// since that path returns without it.
								Exchange.special.Remove (dtNum);
								if (panelFav == null) {
										panelFav = (GameObject)Instantiate (panelFavInstantiate);
								}
								panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "移除错题成功";
								panelFav.transform.DOKill ();
								panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (() => {
										Destroy (panelFav);
								});
								
								// Same re-layout as the type 4 last-page case; the predecessor
								// loaded is special[currentPageNum-3].
								scrollHLeft.transform.DOLocalMoveX (scrollHMiddle.transform.localPosition.x, 0.3f).OnComplete (() => {
										LockScreen.getInstance ().unlockAll ();
										
										if (currentPageNum >= 3) {
												scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
												scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x - 6.4f, 0, 0);
												scrollHRight.SendMessage ("loadData", Exchange.special [currentPageNum - 2 - 1]);
												scrollHLeft = tempR;
												scrollHMiddle = tempL;
												scrollHRight = tempM;
												
										} else {
												scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x - 6.4f, 0, 0);
												scrollHRight.transform.localPosition = scrollHMiddle.transform.localPosition;
												
												scrollHLeft = tempR;
												scrollHMiddle = tempL;
												scrollHRight = tempM;
										}
										// As in type 4, the list is told before the decrement and
										// PageView after it.
										panel_list.GetComponent<PanelList> ().onDelete (Exchange.special.Count, type, kemu, currentPageNum - 1);
										currentPageNum--;
										scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;							
										scrollW.GetComponent<PageView> ().currentPageNum = currentPageNum;
										
										setNum ();
										
										if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
										}
										video.GetComponent<MediaPlayerCtrl>().OnReady = null;
										video.GetComponent<MediaPlayerCtrl>().Stop ();
										video.GetComponent<MediaPlayerCtrl>().UnLoad ();
										Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
								});
								
								scrollHMiddle.transform.DOMoveY (-4.8f * UIadaptation.getXY ().y, 0.2f);
						} else {
								IncorrectList.Remove (id);
								DataBaseControl.getInstance ().updateIncorrectData (id, kemu, dtNum, chapterNum, tppeNum, "del");
								// Removing the row number shifts the following entries down, so
								// the current page number now refers to the next item.
								Exchange.special.Remove (dtNum);
								if (panelFav == null) {
										panelFav = (GameObject)Instantiate (panelFavInstantiate);
								}
								panelFav.transform.FindChild ("t").GetComponent<tk2dTextMesh> ().text = "移除错题成功";
								panelFav.transform.DOKill ();
								panelFav.transform.DOScaleZ (1, 1.5f).OnComplete (() => {
										Destroy (panelFav);
								});
								setNum ();
								
								scrollHRight.transform.DOLocalMoveX (scrollHMiddle.transform.localPosition.x, 0.3f).OnComplete (() => {
										LockScreen.getInstance ().unlockAll ();
										
										// Same three cases as type 4, except that here each case
										// sets the rotation itself.
										if (currentPageNum == Exchange.special.Count) {
												if (currentPageNum == 1) {
														scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x - 12.8f, 0, 0);
														scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 12.8f, 0, 0);
														scrollHLeft = tempL;
														scrollHMiddle = tempR;
														scrollHRight = tempM;
												} else {
														scrollHMiddle.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
														scrollHLeft = tempL;
														scrollHMiddle = tempR;
														scrollHRight = tempM;
												}
										} else {
												scrollHMiddle.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
												scrollHMiddle.SendMessage ("loadData", Exchange.special [currentPageNum + 1 - 1]);
												scrollHLeft = tempL;
												scrollHMiddle = tempR;
												scrollHRight = tempM;
										}
										
										
										scrollW.GetComponent<PageView> ().maxPage = Exchange.special.Count;							
										scrollW.GetComponent<PageView> ().currentPageNum = currentPageNum;
										panel_list.GetComponent<PanelList> ().onDelete (Exchange.special.Count, type, kemu, currentPageNum);
										
										if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
												video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
										}
										video.GetComponent<MediaPlayerCtrl>().OnReady = null;
										video.GetComponent<MediaPlayerCtrl>().Stop ();
										video.GetComponent<MediaPlayerCtrl>().UnLoad ();
										Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
								});
								scrollHMiddle.transform.DOMoveY (-4.8f * UIadaptation.getXY ().y, 0.2f);
						}
				}
		}

		/// <summary>
		/// Forwards the explain request to the middle slot for each type from 1 to 7; any other
		/// type does nothing.
		/// </summary>
		void onExplain ()
		{
				if (type == 1) {
						scrollHMiddle.SendMessage ("onButtonExplain");
				} else if (type == 2) {
						scrollHMiddle.SendMessage ("onButtonExplain");
				} else if (type == 3) {
						scrollHMiddle.SendMessage ("onButtonExplain");
				} else if (type == 4) {
						scrollHMiddle.SendMessage ("onButtonExplain");
				} else if (type == 5) {
						scrollHMiddle.SendMessage ("onButtonExplain");
				} else if (type == 6) {
						scrollHMiddle.SendMessage ("onButtonExplain");
				} else if (type == 7) {
						scrollHMiddle.SendMessage ("onButtonExplain");
				}
		}

		/// <summary>
		/// Handles the end of a swipe reported by PageView. It rotates the slot references toward
		/// the move, reloads the recycled slot with the page beyond the new one, saves progress,
		/// parks the missing neighbour at the first and last page, tells the list, and hands the
		/// video to the new middle. Direction None returns right after dropping the toast. An
		/// unchanged page skips the rotation but still refreshes the icon and the counter.
		/// </summary>
		void onPageMoveDone (int pageNum, PageView.Direction dir)
		{
				if (panelFav != null) {
						panelFav.transform.DOKill ();
						Destroy (panelFav);
				}

				if (dir == PageView.Direction.None)
						return;

				// For mapped lists, passed to loadData when the recycled slot would fall beyond
				// either end.
				int lastID = 0;

				if (type == 1) {
						if (pageNum != currentPageNum) {
								// Moved back. For example, from 6 to 5: the old right, which
								// showed 7, loads 4 and goes one slot left of the old left (5).
								// Then left is that slot (4), middle the old left (5) and right
								// the old middle (6).
								if (currentPageNum > pageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHRight.SendMessage ("loadData", pageNum - 1);
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
										
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHLeft.SendMessage ("loadData", pageNum + 1);
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
										
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
								currentPageNum = pageNum;
								// Progress is saved after every completed move, not only when
								// leaving the panel.
								UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.ShunXu, 0);
								
								// Edge parking: on page 1 the left slot goes one slot past the
								// right, and on the last page the right slot goes one slot past
								// the left, so the missing neighbour sits beyond the far side.
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == DT.Rows.Count) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								// Keeps the list's highlighted page in step with swipes.
								panel_list.SendMessage ("onPageMoveDone", currentPageNum);
						
						
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				} else if (type == 2) {
						if (pageNum != currentPageNum) {
								if (currentPageNum > pageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										// Guarded because arrayInt has no entry before page 1;
										// lastID (0) is loaded in its place.
										if (pageNum - 1 >= 1) {
												scrollHRight.SendMessage ("loadData", arrayInt [pageNum - 1 - 1]);
										} else {
												scrollHRight.SendMessage ("loadData", lastID);
										}
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
				
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										if (pageNum + 1 <= arrayInt.Length) {
												scrollHLeft.SendMessage ("loadData", arrayInt [pageNum + 1 - 1]);
										} else {
												scrollHLeft.SendMessage ("loadData", lastID);
										}
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
				
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
								currentPageNum = pageNum;
								// Type 2 saves the shown row number, as onBack does.
								UserData.getInstance ().SetValueSingle (arrayInt [currentPageNum - 1], kemu, UserData.Type.SuiJi, 0);
								
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == arrayInt.Length) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								panel_list.SendMessage ("onPageMoveDone", currentPageNum);
						
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				} else if (type == 3) {
						if (pageNum != currentPageNum) {
								if (currentPageNum > pageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										// Types 1 and 3 pass page numbers unguarded, so 0 or
										// count+1 can be requested at the ends, and edge parking
										// then keeps that slot out of view.
										scrollHRight.SendMessage ("loadData", pageNum - 1);
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
				
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHLeft.SendMessage ("loadData", pageNum + 1);
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
				
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
								currentPageNum = pageNum;
								UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.BeiTi, 0);
								
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == DT.Rows.Count) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								panel_list.SendMessage ("onPageMoveDone", currentPageNum);
						
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				} else if (type == 4 || type == 5 || type == 6 || type == 7) {
			
			
						if (pageNum != currentPageNum) {
								if (currentPageNum > pageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										if (pageNum - 1 >= 1) {
												scrollHRight.SendMessage ("loadData", Exchange.special [pageNum - 1 - 1]);
										} else {
												scrollHRight.SendMessage ("loadData", lastID);
										}
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
				
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										// Beyond the last entry of special, lastID (0) is loaded
										// into the recycled slot.
										if (pageNum + 1 <= Exchange.special.Count) {
												scrollHLeft.SendMessage ("loadData", Exchange.special [pageNum + 1 - 1]);
										} else {
												scrollHLeft.SendMessage ("loadData", lastID);
										}
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
				
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
								currentPageNum = pageNum;
								if (type == 6) {
										UserData.getInstance ().SetValueZhuanXiang (currentPageNum, kemu, zhuanXiangIndex, 0);
								} else if (type == 7) {
										UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.NanTi, 0);
								}
								
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == Exchange.special.Count) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								panel_list.SendMessage ("onPageMoveDone", currentPageNum);
						
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				}

				// Runs for every non-None direction, including when the page did not change.
				setFavourite ();
				setNum ();
		}

		/// <summary>
		/// Alternative completion handler that leaves the slot references as they are. After a
		/// backward move it reloads the right slot with the page after the new one; after a forward
		/// move, the left slot with the page before it. onChangeList leaves the old middle, still
		/// holding the page shown before the jump, in exactly that slot. Progress saving, edge
		/// parking and video handoff match onPageMoveDone, but the list is not notified.
		/// </summary>
		void onPageMoveDoneAny (int pageNum, PageView.Direction dir)
		{
				if (panelFav != null) {
						panelFav.transform.DOKill ();
						Destroy (panelFav);
				}

				if (dir == PageView.Direction.None)
						return;



				if (type == 1) {
						if (pageNum != currentPageNum) {
								if (currentPageNum > pageNum) {

										// For example, after a list jump from 10 to 4, the right
										// slot is given 5 in place of the stale 10.
										scrollHRight.SendMessage ("loadData", pageNum + 1);
								} else {

										scrollHLeft.SendMessage ("loadData", pageNum - 1);
								}
								currentPageNum = pageNum;
								UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.ShunXu, 0);
								
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == DT.Rows.Count) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				} else if (type == 2) {
						if (pageNum != currentPageNum) {
								if (currentPageNum > pageNum) {
										// For mapped lists, an out-of-range neighbour is not
										// reloaded at all, unlike onPageMoveDone, which loads
										// lastID.
										if (pageNum <= arrayInt.Length - 1) {
												scrollHRight.SendMessage ("loadData", arrayInt [pageNum + 1 - 1]);
										}
								} else {
										if (pageNum >= 2) {
												scrollHLeft.SendMessage ("loadData", arrayInt [pageNum - 1 - 1]);
										}
								}
								currentPageNum = pageNum;
								// As with swipes, type 2 saves the shown row number.
								UserData.getInstance ().SetValueSingle (arrayInt [currentPageNum - 1], kemu, UserData.Type.SuiJi, 0);
								
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == arrayInt.Length) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				} else if (type == 3) {
						if (pageNum != currentPageNum) {
								if (currentPageNum > pageNum) {

										scrollHRight.SendMessage ("loadData", pageNum + 1);
								} else {

										scrollHLeft.SendMessage ("loadData", pageNum - 1);
								}
								currentPageNum = pageNum;
								UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.BeiTi, 0);
								
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == DT.Rows.Count) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				} else if (type == 4 || type == 5 || type == 6 || type == 7) {
						if (pageNum != currentPageNum) {
								if (currentPageNum > pageNum) {
										if (pageNum <= Exchange.special.Count - 1) {
												scrollHRight.SendMessage ("loadData", Exchange.special [pageNum + 1 - 1]);
										}
								} else {
										if (pageNum >= 2) {
												scrollHLeft.SendMessage ("loadData", Exchange.special [pageNum - 1 - 1]);
										}
								}
								currentPageNum = pageNum;

								// Only types 6 and 7 save progress after a jump.
								if (type == 6) {
										UserData.getInstance ().SetValueZhuanXiang (currentPageNum, kemu, zhuanXiangIndex, 0);
								} else if (type == 7) {
										UserData.getInstance ().SetValueSingle (currentPageNum, kemu, UserData.Type.NanTi, 0);
								}
								
								if (currentPageNum == 1) {
										scrollHLeft.transform.localPosition = new Vector3 (scrollHRight.transform.localPosition.x + 6.4f, 0, 0);
								} else if (currentPageNum == Exchange.special.Count) {
										scrollHRight.transform.localPosition = new Vector3 (scrollHLeft.transform.localPosition.x - 6.4f, 0, 0);
								}
								
								if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
										video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
								}
								video.GetComponent<MediaPlayerCtrl>().OnReady = null;
								video.GetComponent<MediaPlayerCtrl>().Stop ();
								video.GetComponent<MediaPlayerCtrl>().UnLoad ();
								Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
						}
				}
				// Runs for every non-None direction, so the icon and counter follow the new page.
				setFavourite ();
				setNum ();
		}

		/// <summary>
		/// Records a wrong answer for the shown question. It marks the ID "w" in detailList and in
		/// the database (an update if the ID is known, an add if it is new), tells the list, and
		/// adds the ID to IncorrectList unless the type is 5 or the ID is already listed. Type 3
		/// returns before recording anything. OnEnable registers it for the onIncorrect Messenger
		/// event.
		/// </summary>
		void onIncorrect ()
		{
				int id = 0;
				int dtNum = 0;

				string chapterNum = string.Empty;
				string tppeNum = string.Empty;
				if (type == 1) {
						DataRow dr = DT.Rows [currentPageNum - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = currentPageNum;
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 2) {
						DataRow dr = DT.Rows [arrayInt [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = arrayInt [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 3) {
						return;
				} else if (type == 4) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 5) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						// tppeNum stays empty for type 5; it reaches the database only in the
						// IncorrectList branch, which type 5 skips.
						chapterNum = dr ["chapterid"].ToString ();
				} else if (type == 6) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 7) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				}

		
				// Update for an ID already marked, add for a new one, so each ID has one answer
				// mark.
				if (detailList.ContainsKey (id) == true) {
						detailList [id] = "w";
						DataBaseControl.getInstance ().updateDetailData (id, kemu, "w", "update");
				} else {
						detailList.Add (id, "w");
						DataBaseControl.getInstance ().updateDetailData (id, kemu, "w", "add");
				}

				// The list receives the page number, not the ID, to mark the answer.
				panel_list.SendMessage ("onIncorrect", currentPageNum);

				if (type == 5) {
				
				} else {
						// The Contains check keeps IncorrectList free of duplicate IDs and avoids
						// a repeated database add.
						if (IncorrectList.Contains (id) == false) {
								IncorrectList.Add (id);
								DataBaseControl.getInstance ().updateIncorrectData (id, kemu, dtNum, chapterNum, tppeNum, "add");
						}
				}
		}

		/// <summary>
		/// Records a right answer the same way, with "r". Outside type 5 it removes the question
		/// from IncorrectList only when Exchange.isAutoRemoveIncorrect is set. When
		/// Exchange.isAutoNext is set, it starts waitTime to turn the page. Type 3 returns first.
		/// </summary>
		void onCorrect ()
		{
				int id = 0;
				int dtNum = 0;

				string chapterNum = string.Empty;
				string tppeNum = string.Empty;
				if (type == 1) {
						DataRow dr = DT.Rows [currentPageNum - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = currentPageNum;
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 2) {
						DataRow dr = DT.Rows [arrayInt [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = arrayInt [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 3) {
						return;
				} else if (type == 4) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 5) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
				} else if (type == 6) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				} else if (type == 7) {
						DataRow dr = DT.Rows [Exchange.special [currentPageNum - 1] - 1];
						id = int.Parse (dr ["ID"].ToString ());
						dtNum = Exchange.special [currentPageNum - 1];
						chapterNum = dr ["chapterid"].ToString ();
						tppeNum = dr ["strtppe"].ToString ();
				}

		
		
				if (detailList.ContainsKey (id) == true) {
						detailList [id] = "r";
						DataBaseControl.getInstance ().updateDetailData (id, kemu, "r", "update");
				} else {
						detailList.Add (id, "r");
						DataBaseControl.getInstance ().updateDetailData (id, kemu, "r", "add");
				}
		
				panel_list.SendMessage ("onCorrect", currentPageNum);

				if (type == 5) {
				
				} else {
						if (IncorrectList.Contains (id) == true) {
								// Without the auto-remove setting, a question answered correctly
								// stays in the incorrect list.
								if (Exchange.isAutoRemoveIncorrect == true) {
										IncorrectList.Remove (id);
										DataBaseControl.getInstance ().updateIncorrectData (id, kemu, dtNum, chapterNum, tppeNum, "del");
								}
						}
				}



				// Type 3 has already returned, so this covers every type that reaches here from 1
				// to 7.
				if (type == 1 || type == 2 || type == 4 || type == 5 || type == 6 || type == 7) {
						if (Exchange.isAutoNext == true) {
								StartCoroutine (waitTime ());
						}
				}
		}


		/// <summary>
		/// Subscribes to the Messenger events and the PageView move events. OnDisable removes
		/// exactly the same set, so any handler added here needs a matching removal there, or it
		/// stays attached after the panel is disabled.
		/// </summary>
		void OnEnable ()
		{
				Messenger.AddListener<string> ("onChangeList", onChangeList);
				scrollW.GetComponent<PageView> ().OnPageMoveDone += onPageMoveDone;
				scrollW.GetComponent<PageView>().OnPageMoveDoneAny += onPageMoveDoneAny;
				Messenger.AddListener ("onIncorrect", onIncorrect);
				Messenger.AddListener ("onCorrect", onCorrect);
				Messenger.AddListener ("onNight", onNight);
		}

		void OnDisable ()
		{
				scrollW.GetComponent<PageView> ().OnPageMoveDone -= onPageMoveDone;
				scrollW.GetComponent<PageView> ().OnPageMoveDoneAny -= onPageMoveDoneAny;
				Messenger.RemoveListener ("onIncorrect", onIncorrect);
				Messenger.RemoveListener ("onCorrect", onCorrect);
				Messenger.RemoveListener<string> ("onChangeList", onChangeList);
				Messenger.RemoveListener ("onNight", onNight);
		}

		/// <summary>
		/// Jumps to a page chosen in the list; num is a 1-based page number as text, and int.Parse
		/// throws on anything else. The target is loaded into the neighbour on the side of the
		/// jump, the target's own neighbour goes into the recycled slot, and the references rotate
		/// before PageView is asked to move to selectPageNum with 15 as the second argument.
		/// currentPageNum is not changed here, because the move handlers compare PageView's
		/// reported page against it.
		/// </summary>
		void onChangeList (string num)
		{
				int selectPageNum = int.Parse (num);

				if (type == 1) {
						if (selectPageNum != currentPageNum) {
								// Backward jump, for example from 10 to 4: left loads 4 and
								// becomes the middle, the old right loads 3 and goes one slot left
								// of it as the new left, and the old middle, still showing 10,
								// becomes the right.
								if (currentPageNum > selectPageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHLeft.SendMessage ("loadData", selectPageNum);
										scrollHRight.SendMessage ("loadData", selectPageNum - 1);
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHRight.SendMessage ("loadData", selectPageNum);
										scrollHLeft.SendMessage ("loadData", selectPageNum + 1);
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
						}
				} else if (type == 2) {
						if (selectPageNum != currentPageNum) {
								if (currentPageNum > selectPageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										// For mapped lists the target is special or arrayInt at
										// selectPageNum-1; its neighbour is loaded only when it
										// exists.
										scrollHLeft.SendMessage ("loadData", arrayInt [selectPageNum - 1]);
										if (selectPageNum - 1 >= 1) {
												scrollHRight.SendMessage ("loadData", arrayInt [selectPageNum - 1 - 1]);
										}
				
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHRight.SendMessage ("loadData", arrayInt [selectPageNum - 1]);
										if (selectPageNum + 1 <= arrayInt.Length) {
												scrollHLeft.SendMessage ("loadData", arrayInt [selectPageNum + 1 - 1]);
										}
				
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
						}
				} else if (type == 3) {
						if (selectPageNum != currentPageNum) {
								if (currentPageNum > selectPageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHLeft.SendMessage ("loadData", selectPageNum);
										scrollHRight.SendMessage ("loadData", selectPageNum - 1);
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
				
										scrollHRight.SendMessage ("loadData", selectPageNum);
										scrollHLeft.SendMessage ("loadData", selectPageNum + 1);
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
						}
				} else if (type == 4 || type == 5 || type == 6 || type == 7) {
						if (selectPageNum != currentPageNum) {
								if (currentPageNum > selectPageNum) {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
					
										scrollHLeft.SendMessage ("loadData", Exchange.special [selectPageNum - 1]);
										if (selectPageNum - 1 >= 1) {
												scrollHRight.SendMessage ("loadData", Exchange.special [selectPageNum - 1 - 1]);
										}
					
										scrollHRight.transform.localPosition = new Vector3 (tempL.transform.localPosition.x - 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempR;
										scrollHMiddle = tempL;
										scrollHRight = tempM;
								} else {
										GameObject tempL = scrollHLeft;
										GameObject tempM = scrollHMiddle;
										GameObject tempR = scrollHRight;
					
										scrollHRight.SendMessage ("loadData", Exchange.special [selectPageNum - 1]);
										if (selectPageNum + 1 <= Exchange.special.Count) {
												scrollHLeft.SendMessage ("loadData", Exchange.special [selectPageNum + 1 - 1]);
										}
					
										scrollHLeft.transform.localPosition = new Vector3 (tempR.transform.localPosition.x + 6.4f, 0, 0);
										scrollW.GetComponent<PageView>().moveToPage(selectPageNum,15);
										scrollHLeft = tempM;
										scrollHMiddle = tempR;
										scrollHRight = tempL;
								}
						}
				}
		}

		/// <summary>
		/// Auto-advance after a correct answer: locks input, waits 0.3 s, then asks PageView for
		/// the next page with 20 as its argument. The lock is not released here.
		/// </summary>
		IEnumerator waitTime ()
		{
				LockScreen.getInstance ().lockAll ();
				yield return new WaitForSeconds (0.3f);
				scrollW.GetComponent<PageView> ().moveToNextPage (20);
		}


		/// <summary>
		/// Slide-in, run once from init. It locks input, waits 0.25 s, parents prePanel under this
		/// panel so it moves with it, then slides to x 0 over Exchange.PageMoveTime. On completion
		/// it unlocks, brings the left slot from its 12.8 park to -6.4 unless page 1 is shown,
		/// parks the right slot at -12.8 when page max is shown, hands the video to the middle,
		/// hides prePanel and shows the banner.
		/// </summary>
		IEnumerator waitTimeTra (int max)
		{
				LockScreen.getInstance ().lockAll ();
				yield return new WaitForSeconds (0.25f);

				if (prePanel != null) {
						prePanel.transform.parent = gameObject.transform;
				}
				transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (() => {
						// Counterpart of onBack's true broadcast, sent once the panel is fully in.
						Messenger.Broadcast ("onChangePage", false);
						LockScreen.getInstance ().unlockAll ();
						// Page 1 has no predecessor, so the left slot stays at 12.8.
						if (currentPageNum != 1) {
								scrollHLeft.transform.localPosition = new Vector3 (-6.4f, 0, 0);
						}
						// On the last page the right slot is parked at -12.8, one slot past the
						// left.
						if (currentPageNum == max)
								scrollHRight.transform.localPosition = new Vector3 (-12.8f, 0, 0);
						if (video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial != null) {
								video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial.GetComponent<MeshRenderer>().renderer.material = null;
								video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = null;
						}
						video.GetComponent<MediaPlayerCtrl>().OnReady = null;
						video.GetComponent<MediaPlayerCtrl>().Stop ();
						video.GetComponent<MediaPlayerCtrl>().UnLoad ();
						Messenger.Broadcast ("setMiddle", scrollHMiddle, video);
			
						if (prePanel != null) {
								// The previous panel is hidden only after it has been covered, and
								// onBack shows it again.
								prePanel.SetActive (false);						
						}
						ADControl.getInstance().BannerIsShow = true;
				});
		}

		/// <summary>
		/// Re-lays out the panel for a new banner height in screen pixels. It converts the banner
		/// to screen space, moves bannerHeight pixels down, converts back, and takes that point's y
		/// in this panel's space as bottomY. The banner sprite becomes 640 wide by (banner y -
		/// bottomY) * 100, and scrollW moves down by the same gap, offset by 0.74. For example,
		/// banner y 4.8 and bottomY 3.8 give a height of 100 and a scrollW y of -0.26. The slots
		/// receive bottomY through RefleshLayout.
		/// </summary>
		public void onChangeBannerHeight (int bannerHeight)
		{
				Vector3 bannerScreen = Camera.main.WorldToScreenPoint (banner.transform.position);
				Vector3 bannerBottom = Camera.main.ScreenToWorldPoint (new Vector3 (0, (int)bannerScreen.y - bannerHeight, 0));
				float bottomY = transform.InverseTransformPoint (bannerBottom).y;
				banner.GetComponent<tk2dSlicedSprite> ().dimensions = new Vector2 (640, (banner.transform.localPosition.y - bottomY) * 100);
				scrollW.transform.localPosition = new Vector3 (0, -(banner.transform.localPosition.y - bottomY) + 0.74f, 0);
				scrollHLeft.SendMessage ("RefleshLayout", bottomY);
				scrollHRight.SendMessage ("RefleshLayout", bottomY);
				scrollHMiddle.SendMessage ("RefleshLayout", bottomY);
		}

		/// <summary>
		/// Same layout as onChangeBannerHeight, but it uses ADControl's current BannerHeight and
		/// gives the slots setBanner instead of RefleshLayout. init calls it before any page is
		/// loaded.
		/// </summary>
		public void setBanner ()
		{
				int bannerHeight = ADControl.getInstance ().BannerHeight;
				Vector3 bannerScreen = Camera.main.WorldToScreenPoint (banner.transform.position);
				Vector3 bannerBottom = Camera.main.ScreenToWorldPoint (new Vector3 (0, (int)bannerScreen.y - bannerHeight, 0));
				float bottomY = transform.InverseTransformPoint (bannerBottom).y;
				banner.GetComponent<tk2dSlicedSprite> ().dimensions = new Vector2 (640, (banner.transform.localPosition.y - bottomY) * 100);
				scrollW.transform.localPosition = new Vector3 (0, -(banner.transform.localPosition.y - bottomY) + 0.74f, 0);
				scrollHLeft.SendMessage ("setBanner", bottomY);
				scrollHRight.SendMessage ("setBanner", bottomY);
				scrollHMiddle.SendMessage ("setBanner", bottomY);


				// Registers the panel with ADControl; onBack removes it again when the slide-out
				// ends.
				ADControl.getInstance ().addGameObject (gameObject);
		}
}
