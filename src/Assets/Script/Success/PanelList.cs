/*
 * Bottom sheet of numbered tiles, one per question, that marks each tile as right, wrong,
 * unanswered or current and lets the user jump to a question. Start builds 1200 tiles in a
 * six-column grid once. init then shows only the first max tiles, creates more when needed,
 * colours them from answer data chosen by type and kemu, and counts right and wrong answers. show
 * slides the sheet up and fades the mask, while onCorrect, onIncorrect and onPageMoveDone update
 * single tiles later. Choosing a tile slides the sheet down and broadcasts onChangeList with that
 * tile's number one fixed update later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PanelList : MonoBehaviour {

	public GameObject tileInstantiate;
	public GameObject content;
	public GameObject bg;
	public GameObject bgTop;
	public GameObject line;
	public GameObject mask;
	public GameObject buttonClose;

	public tk2dTextMesh	rightText;
	public tk2dTextMesh wrongText;

	public Color colorRight;
	public Color colorWrong;
	public Color colorNone;

	public Color from;
	public Color to;

	/// <summary>
	/// Object reactivated when the sheet closes; it is cleared after each close, so it has to be
	/// set again before every show that needs it.
	/// </summary>
	private GameObject panelDown;

	private GameObject caller;

	/// <summary>
	/// Number of tiles shown by the last init; onNight restyles only this many.
	/// </summary>
	private int currentExamMax = 0;
	/// <summary>
	/// Count of tiles created so far; init raises it when a larger max is requested but never
	/// lowers it, so list.Count always equals it.
	/// </summary>
	private int max = 1200;
	/// <summary>
	/// Columns per row; the tile position, row and content-length formulas all divide by it.
	/// </summary>
	private int each = 6;
	private float tileTopDown = -0.5f;
	private float tileHeight = 0.7f;
	private float tileWidth = 0.7f;

	/// <summary>
	/// Seconds elapsed in the current sheet animation, driving the mask colour lerp.
	/// </summary>
	private float colorTime = 0;

	/// <summary>
	/// Y the sheet slides up to, set by UIAdjustment.
	/// </summary>
	private float panelY = 0;

	private List<GameObject> list = new List<GameObject>();

	/// <summary>
	/// 1-based number of the current question; list is indexed with currentNum - 1.
	/// </summary>
	private int currentNum = 1;
	private int right = 0;
	private int wrong = 0;
	/// <summary>
	/// Selects where tile states come from and how answers change them; the codes are compared in
	/// init, setTopInfo, onCorrect, onIncorrect and onPageMoveDone.
	/// </summary>
	private int type = 0;

	/// <summary>
	/// Suffix appended to every state sprite name: empty in day mode, "_night" in night mode.
	/// </summary>
	private string nightStr = String.Empty;

	// Use this for initialization
	void Start () {
		UIAdjustment();
		preLoad();
	}

	// 界面适配
	private void UIAdjustment(){
		if (UIadaptation.getXY().x <= UIadaptation.getXY().y) {
			gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(),1);
			// Portrait scaling lowers the target y by 4.8 times the scale lost; for example,
			// getOnly 0.8 gives -4.8 * 0.2 = -0.96.
			panelY = -4.8f*(1-UIadaptation.getOnly());
		} else {
			panelY = 0.0f;
		}
	}

	private void setCurrentGO(){
		keyMonitor.getInstance ().CurrentReceiver = gameObject;
	}
	
	private void onKeyCode(KeyCode kc){
		if (kc == KeyCode.A || kc == KeyCode.Escape) {
			onBack();
		}
	}

	private void setPanelDown(GameObject panel){
		panelDown = panel;
	}

	private void show(GameObject caller){
		setCurrentGO ();
		colorTime = 0;
		mask.GetComponent<tk2dSlicedSprite>().color = from;

		// Places the sheet below the screen at -5.6 / getXY().x before sliding it up.
		bg.transform.localPosition = new Vector3(0,-5.6f/UIadaptation.getXY().x,0);

		mask.SetActive (true);
		bg.SetActive (true);

		// Scrolls so the current question's row is in view before the sheet appears.
		setContentY ();

		this.caller = caller;
		
		LockScreen.getInstance ().lockAll ();

		// Input stays locked for the 0.3 s slide and the collider is enabled only when it ends;
		// each update lerps the mask toward "to" by colorTime / 0.3.
		bg.transform.DOLocalMoveY (panelY, 0.3f).OnComplete (() => {
			LockScreen.getInstance ().unlockAll ();
			GetComponent<BoxCollider>().enabled = true;
		}).OnUpdate(() => {
			colorTime += Time.deltaTime;
			mask.GetComponent<tk2dSlicedSprite>().color = Color.Lerp(from,to,(colorTime/0.3f));
		});
	}

	private void preLoad(){

		bg.transform.localPosition = new Vector3(0,-5.5f/UIadaptation.getOnly(),0);

		// The width not covered by tiles is split into each + 1 equal gaps: (6.4 - 6 * 0.7) / 7 ≈
		// 0.314; rows step by tile height plus 0.2, i.e. 0.9.
		float widthSpace = (6.4f - each * tileWidth) / (each + 1);
		float heightSpace = tileHeight + 0.2f;

		for(int i=1;i<=max;i++){
			GameObject tile = (GameObject)Instantiate(tileInstantiate);
			tile.transform.parent = content.transform;

			// Tile numbers are 1-based, so multiples of each go in the last column of row i /
			// each; tile 6 lands at x ≈ 2.54, y = -0.5, and tile 7 wraps to x ≈ -2.54, y = -1.4.
			if(i % each == 0){
				tile.transform.localPosition = new Vector3(3.2f - widthSpace - tileWidth/2,tileTopDown - heightSpace * (i / each - 1),0);
			} else {
				tile.transform.localPosition = new Vector3(-3.2f + tileWidth/2 + tileWidth * (i % each - 1) + widthSpace * (i % each),tileTopDown - heightSpace * (i / each),0);
			}

			tile.transform.localScale = Vector3.one;

			list.Add(tile);

			setInfo(tile,i);
		}

		// The sheet starts hidden with its collider off until show runs.
		GetComponent<BoxCollider>().enabled = false;

		bg.SetActive (false);
		mask.SetActive (false);

	}

	/// <summary>
	/// Rebuilds tile states for max questions. initNum becomes the current question and indexes
	/// list directly, so it has to lie between 1 and the list size.
	/// </summary>
	public void init(int max,int type,int kemu,int initNum){
		if (Exchange.isNight) {
			nightStr = "_night";
			bg.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightColorBG;
			bgTop.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightColorBG;
			buttonClose.GetComponent<tk2dSprite>().SetSprite("listClose_night");
			bg.transform.Find("line").GetComponent<tk2dSprite>().color = StaticValues.nightColorWord;
			bg.transform.Find("line/line").GetComponent<SpriteRenderer>().color = StaticValues.nightColorWord;
		} else {
			nightStr = String.Empty;
			bg.GetComponent<tk2dSlicedSprite>().color = Color.white;
			bgTop.GetComponent<tk2dSlicedSprite>().color = Color.white;
			buttonClose.GetComponent<tk2dSprite>().SetSprite("listClose");
			bg.transform.Find("line").GetComponent<tk2dSprite>().color = Color.white;
			bg.transform.Find("line/line").GetComponent<SpriteRenderer>().color = Color.white;
		}

		currentExamMax = max;
		currentNum = initNum;
		right = 0;
		wrong = 0;
		this.type = type;

		Dictionary<int,string> detail ;
		System.Data.DataTable dt;
		int[] order;
		
		// kemu 1 selects the K1 data set; any other value selects K4.
		if (kemu == 1) {
			detail = Exchange.K1_detail;
			dt = Exchange.DT1;
			order = Exchange.K1_arrayInt;
		} else {
			detail = Exchange.K4_detail;
			dt = Exchange.DT4;
			order = Exchange.K4_arrayInt;
		}

		float heightSpace = tileHeight + 0.2f;
		float widthSpace = (6.4f - each * tileWidth) / (each + 1);

		bg.transform.localPosition = new Vector3(0,-5.5f/UIadaptation.getOnly(),0);

		string text;
		int id = 0;

		// Tiles past max are hidden. When max exceeds the existing count, new tiles continue the
		// grid numbering from this.max + 1.
		if (max <= this.max) {
			if(max < this.max){
				for(int i=max+1;i<=this.max;i++){
					this.list[i-1].SetActive(false);
				}
			}
		} else {
			for(int i=1;i<=max-this.max;i++){
				GameObject tile = (GameObject)Instantiate(tileInstantiate);
				tile.transform.parent = content.transform;
				
				int j = this.max + i;

				if(j % each == 0){
					tile.transform.localPosition = new Vector3(3.2f - widthSpace - tileWidth/2,tileTopDown - heightSpace * (j / each - 1),0);
				} else {
					tile.transform.localPosition = new Vector3(-3.2f + tileWidth/2 + tileWidth * (j % each - 1) + widthSpace * (j % each),tileTopDown - heightSpace * (j / each),0);
				}
				
				tile.transform.localScale = Vector3.one;
				
				this.list.Add(tile);
				
				setInfo(tile,j);
			}

			this.max = max;
		}

		for (int j=1;j<=max;j++) {
			
			list[j-1].SetActive(true);
			
			// Types 1, 2, 4, 6 and 7 look up each question's ID and read its saved state from
			// detail. Type 1 uses row j - 1 directly, type 2 maps through the 1-based order array,
			// and types 4, 6 and 7 map through Exchange.special.
			if(type == 1 || type == 2 || type == 4 || type == 6 || type == 7){
				
				if(type == 1){
					System.Data.DataRow dr = dt.Rows[j-1];
					id = int.Parse (dr["ID"].ToString());
				}else if(type == 2){
					System.Data.DataRow dr = dt.Rows[order[j-1]-1];
					id = int.Parse (dr["ID"].ToString());
				}else if(type == 4 || type == 6 || type == 7){
					System.Data.DataRow dr = dt.Rows[Exchange.special[j-1]-1];
					id = int.Parse (dr["ID"].ToString());
				}
				
				if(detail.ContainsKey(id)){
					text = detail[id];
					
					// Only "r" and "w" count as answered; any other stored text, or an ID missing
					// from detail, shows as unanswered.
					if(text.Equals("r")){
						list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listRight"+nightStr);
						list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorRight;
						right++;
					}else if(text.Equals("w")){
						list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listWrong"+nightStr);
						list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorWrong;
						wrong++;
					}else{
						list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listNone"+nightStr);
						list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorNone;
					}
					
				}else{
					list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listNone"+nightStr);
					list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorNone;
				}
				
			}else if(type == 5){
				list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listWrong"+nightStr);
				list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorWrong;
			}else if(type == 11){
				list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listWrong"+nightStr);
				list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorWrong;
			}else if(type == 21){
				if(Exchange.review[j-1].Equals("r")){
					right ++ ;
					list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listRight"+nightStr);
					list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorRight;
				}else if(Exchange.review[j-1].Equals("w")){
					wrong ++ ;
					list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listWrong"+nightStr);
					list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorWrong;
				}else{
					list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listNone"+nightStr);
					list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorNone;
				}
			}else{
				list[j-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listNone"+nightStr);
				list[j-1].transform.GetComponent<tk2dTextMesh>().color = colorNone;
			}
			
		}

		// Rows round up; for example, max 100 gives 100 / 6 = 16 full rows plus one, so 17 * 0.9 +
		// 0.5 = 15.8. Landscape adds 4.8 * (1 - getOnly()).
		int extraRow = 0;
		
		if (max % each == 0) {
			extraRow = 0;
		} else {
			extraRow = 1;
		}

		if (UIadaptation.getXY().x <= UIadaptation.getXY().y) {
			GetComponent<tk2dUIScrollableArea>().ContentLength = (max/each+extraRow)*heightSpace + Mathf.Abs(tileTopDown*1);
		} else {
			GetComponent<tk2dUIScrollableArea>().ContentLength = (max/each+extraRow)*heightSpace + Mathf.Abs(tileTopDown*1) + 4.8f*(1-UIadaptation.getOnly());
		}

		// The current tile is marked only if it is unanswered, so an answered current question
		// keeps its right or wrong sprite.
		string s = list[currentNum-1].transform.FindChild("circle").GetComponent<tk2dSprite>().CurrentSprite.name;
		
		if (s.Equals ("listNone"+nightStr)) {
			list[currentNum-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listCurrent"+nightStr);
		}

		// Only the local reference is cleared; the Exchange dictionary it pointed to is unchanged.
		detail = null;
		
		setTopInfo();
	}

	public void initReview(int max,int type,int kemu,int initNum){
		init (max, type, kemu, initNum);
	}

	private void setTopInfo(){
		// Counters are shown for counted types and hidden for 3, 5 and 11; any other type value
		// leaves their visibility as it was.
		if (type == 0 || type == 1 || type == 2 || type == 4 || type == 6 || type == 7 || type == 21) {
			rightText.gameObject.transform.parent.gameObject.SetActive(true);
			wrongText.gameObject.transform.parent.gameObject.SetActive(true);

			rightText.text = right.ToString();
			wrongText.text = wrong.ToString ();
		}else if(type == 3 || type == 5 || type == 11){
			rightText.gameObject.transform.parent.gameObject.SetActive(false);
			wrongText.gameObject.transform.parent.gameObject.SetActive(false);
		}
	}

	private void setInfo(GameObject tile,int i){
		tile.GetComponent<tk2dTextMesh>().text = i.ToString();
		// Every tile sends its clicks to onButton, which reads the question number back from the
		// tile's text.
		tile.GetComponent<tk2dUIItem> ().OnClickUIItem += onButton;
	}

	private void setContentY(){
		int line;
		// Finds the 1-based row of the current question: 12 gives row 2 and 13 gives row 3. The
		// scroll offset is (row - 1) * 0.9, so question 13 scrolls to 1.8.
		if (currentNum % each == 0) {
			line = currentNum / each;
		} else {
			line = currentNum / each + 1;
		}

		float y = (line-1)*(tileHeight + 0.2f);

		if (y <= 0) {
			y = 0;
		} else {
			// The offset is capped at the scrollable overflow and forced to 0 when the content
			// fits in the visible area.
			float diff = GetComponent<tk2dUIScrollableArea>().ContentLength - GetComponent<tk2dUIScrollableArea>().VisibleAreaLength;

			if(diff > 0){
				if(y >= diff){
					y = diff;
				}
			}else{
				y = 0;
			}
		}
		
		GetComponent<tk2dUIScrollableArea> ().contentContainer.transform.localPosition = new Vector3 (0,y, 0);
	} 

	// 返回
	private void onBack(){
		LockScreen.getInstance ().lockAll ();

		colorTime = 0;
		mask.GetComponent<tk2dSlicedSprite>().color = to;

		// Slides the sheet back below the screen in 0.2 s while the mask fades from "to" back to
		// "from". It then returns key input to caller, hides the sheet and reactivates panelDown.
		bg.transform.DOLocalMoveY (-5.6f/UIadaptation.getXY().x, 0.2f).OnComplete (() => {
			keyMonitor.getInstance ().CurrentReceiver = caller;
			LockScreen.getInstance ().unlockAll ();
			bg.SetActive(false);
			mask.SetActive (false);
			GetComponent<BoxCollider>().enabled = false;
			
			if(panelDown != null){
				panelDown.SetActive(true);
			}
			
			panelDown = null;
		}).OnUpdate(() => {
			colorTime += Time.deltaTime;
			mask.GetComponent<tk2dSlicedSprite>().color = Color.Lerp(to,from,(colorTime/0.2f));
		});

	}

	private void onButton(tk2dUIItem source){
		// The tile's label is its 1-based number, set in setInfo.
		int num = int.Parse(source.GetComponent<tk2dTextMesh>().text);
		// The current marker moves before the sheet closes, so the tiles are already up to date
		// when the broadcast goes out.
		onPageMoveDone (num);
		LockScreen.getInstance ().lockAll ();

		colorTime = 0;
		mask.GetComponent<tk2dSlicedSprite>().color = to;
		
		bg.transform.DOLocalMoveY (-5.6f/UIadaptation.getXY().x, 0.2f).OnComplete (() => {
			keyMonitor.getInstance ().CurrentReceiver = caller;
			LockScreen.getInstance ().unlockAll ();
			bg.SetActive(false);
			mask.SetActive (false);
			GetComponent<BoxCollider>().enabled = false;
			
			if(panelDown != null){
				panelDown.SetActive(true);
			}

			panelDown = null;

			StartCoroutine(waitTime(num));
		}).OnUpdate(() => {
			colorTime += Time.deltaTime;
			mask.GetComponent<tk2dSlicedSprite>().color = Color.Lerp(to,from,(colorTime/0.2f));
		});

	}

	private void onCorrect(int num){
		// For looked-up types, a wrong tile turns right and one count moves from wrong to right.
		// An unanswered or current tile turns right and adds one. A right tile is left alone, and
		// types 3, 5 and 21 are never changed here.
		if (type == 1 || type == 2 || type == 4 || type == 6 || type == 7) {
			string s = list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().CurrentSprite.name;
			
			if (s.Equals ("listRight"+nightStr)) {
				
			} else if (s.Equals ("listWrong"+nightStr)) {
				list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listRight"+nightStr);
				list[num-1].transform.GetComponent<tk2dTextMesh>().color = colorRight;
				right++;
				wrong--;
			} else {
				list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listRight"+nightStr);
				list[num-1].transform.GetComponent<tk2dTextMesh>().color = colorRight;
				right++;
			}
		} else if (type == 3 || type == 5 || type == 21) {

		} else if (type == 0) {
			// Type 0 marks the tile right and adds one without checking its previous sprite.
			list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listRight"+nightStr);
			list[num-1].transform.GetComponent<tk2dTextMesh>().color = colorRight;
			right++;
		}

		setTopInfo();
	}

	private void onIncorrect(int num){

		// Mirrors onCorrect: a right tile turns wrong and the counts move, and any other state
		// that is not already wrong adds one wrong.
		if (type == 1 || type == 2 || type == 4 || type == 6 || type == 7) {
			string s = list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().CurrentSprite.name;

			if (s.Equals ("listWrong"+nightStr)) {
				
			} else if (s.Equals ("listRight"+nightStr)) {
				list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listWrong"+nightStr);
				list[num-1].transform.GetComponent<tk2dTextMesh>().color = colorWrong;
				wrong++;
				right--;
			} else {
				list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listWrong"+nightStr);
				list[num-1].transform.GetComponent<tk2dTextMesh>().color = colorWrong;
				wrong++;
			}
		} else if (type == 3 || type == 5 || type == 21) {
			
		} else if (type == 0) {
			list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listWrong"+nightStr);
			list[num-1].transform.GetComponent<tk2dTextMesh>().color = colorWrong;
			wrong++;
		}

		setTopInfo();
	}

	private void onNight(){
		// Acts only when the mode actually switches. Sprite names of the currentExamMax shown
		// tiles gain or lose the "_night" suffix, and bg is active only while its colours change.
		if (Exchange.isNight) {
			if(nightStr.Equals(String.Empty)){
				nightStr = "_night";
				bg.SetActive (true);
				bg.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightColorBG;
				bgTop.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightColorBG;
				buttonClose.GetComponent<tk2dSprite>().SetSprite("listClose_night");
				for(int i=1;i<=currentExamMax;i++){
					tk2dSprite temp = list[i-1].transform.FindChild("circle").GetComponent<tk2dSprite>();
					temp.SetSprite(temp.CurrentSprite.name+nightStr);
				}
				bg.transform.Find("line").GetComponent<tk2dSprite>().color = StaticValues.nightColorWord;
				bg.transform.Find("line/line").GetComponent<SpriteRenderer>().color = StaticValues.nightColorWord;
				bg.SetActive (false);
			}
		} else {
			if(!nightStr.Equals(String.Empty)){
				bg.SetActive (true);
				bg.GetComponent<tk2dSlicedSprite>().color = Color.white;
				bgTop.GetComponent<tk2dSlicedSprite>().color = Color.white;
				buttonClose.GetComponent<tk2dSprite>().SetSprite("listClose");
				for(int i=1;i<=currentExamMax;i++){
					tk2dSprite temp = list[i-1].transform.FindChild("circle").GetComponent<tk2dSprite>();
					// nightStr still holds the suffix here; it is cleared only after this loop.
					temp.SetSprite(temp.CurrentSprite.name.Replace(nightStr,String.Empty));
				}
				bg.transform.Find("line").GetComponent<tk2dSprite>().color = Color.white;
				bg.transform.Find("line/line").GetComponent<SpriteRenderer>().color = Color.white;
				bg.SetActive (false);
				nightStr = String.Empty;
			}
		}
	}

	public void onDelete(int max,int type,int kemu,int initNum){
		// Only types 4 and 5 rebuild after a deletion; other types ignore it.
		if (type == 4 || type == 5) {
			init(max,type,kemu,initNum);
		}
	}

	private void onPageMoveDone(int num){
		// For counted types, the old tile loses the current marker only if it still shows it, and
		// the new tile gains it only if unanswered. This way answered states survive navigation.
		if (type == 0 || type == 1 || type == 2 || type == 4 || type == 6 || type == 7 || type == 21) {
			string s = list[currentNum-1].transform.FindChild("circle").GetComponent<tk2dSprite>().CurrentSprite.name;
			
			if (s.Equals ("listCurrent"+nightStr)) {
				list[currentNum-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listNone"+nightStr);
			}
			
			currentNum = num;
			
			s = list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().CurrentSprite.name;
			
			if (s.Equals ("listNone"+nightStr)) {
				list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listCurrent"+nightStr);
			}
		} else if (type == 3) {
			// Type 3 moves the marker unconditionally, overwriting whatever sprite the tiles had,
			// while types 5 and 11 only record the number.
			list[currentNum-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listNone"+nightStr);
			currentNum = num;
			list[num-1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("listCurrent"+nightStr);
		} else if (type == 5 || type == 11) {
			currentNum = num;
		}
	}

	/// <summary>
	/// Holds back the onChangeList broadcast, which carries the chosen number as a string, until
	/// the next fixed update after the sheet has closed.
	/// </summary>
	IEnumerator waitTime(int num) { 
		yield return new WaitForFixedUpdate();
		Messenger.Broadcast<string>("onChangeList",num.ToString());
	}

}
