/*
 * Drives the fifth main page, a menu of question modes. onButtonPress matches each button by name,
 * instantiates the matching panel prefab, sends it an init or initNew message with the value 4 and
 * panelList, and locks the screen. The favourites, incorrect and special buttons pick one of three
 * prefabs by license type. Before two of the exam buttons open their panel, createListType writes
 * a question list into shared Exchange state. That list is either a random permutation of DT4 rows
 * or the rows whose diff_degree is "5".
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Data;
using System.Collections.Generic;

public class PageMain5 : MonoBehaviour {
	public GameObject panel_exam;
	public GameObject p2;
	public GameObject p3;
	public GameObject tUp;
	public GameObject tDown;
	public GameObject[] buttons;
	public GameObject panelList;
	public GameObject panelExamInstantiate;
	public GameObject panelSimulationHomeInstantiate;
	
	public GameObject panelSpecialInstantiateL1;
	public GameObject panelSpecialInstantiateL2;
	public GameObject panelSpecialInstantiateL3;
	
	public GameObject panelPracticeInstantiate;
	
	public GameObject panelResultInstantiate;
	
	public GameObject panelFavInstantiateL1;
	public GameObject panelFavInstantiateL2;
	public GameObject panelFavInstantiateL3;
	
	public GameObject panelIncorrectInstantiateL1;
	public GameObject panelIncorrectInstantiateL2;
	public GameObject panelIncorrectInstantiateL3;
	private float space = 0.15f;
	//========================================================================
	// Use this for initialization
	void Start () {
		onEnable();
	}
	
	
	//---------------page-----------------------------------------------------
	//layout调整
	private void UIAdjustment (GameObject newP3) {
		p3 = newP3;
		//l2->t1中心高度
		float vl = transform.InverseTransformPoint(p2.transform.position).y - transform.InverseTransformPoint(p3.transform.position).y;
		GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = vl;
		
		//开始初始化,需要复位
		if(Exchange.PageNum != 5){
			// Parks the page at local y -20 unless page 5 is current.
			gameObject.transform.localPosition = new Vector3(0,-20,0);
		}
	}
	
	
	//---------------page-----------------------------------------------------
	
	private void onEnable(){
		//按钮监听
		for(int i=1;i<=buttons.Length;i++){
			GameObject button = buttons[i-1];
			// A click opens a panel, while up and down only swap the frame sprite.
			button.GetComponent<tk2dUIItem>().OnClickUIItem += onButtonPress;
			button.GetComponent<tk2dUIItem>().OnUpUIItem  += onButtonUp;
			button.GetComponent<tk2dUIItem>().OnDownUIItem  += onButtonDown;
		}
	}
	
	void OnDisable() {
	}
	

	//选择按钮按下事件
	private void onButtonPress(tk2dUIItem soucre){
		// b1 and b4 call createListType before instantiating, so the list in Exchange is in place
		// when initNew is sent; b3 and b5 skip that step.
		if(soucre.name.Equals("b1")){
			//new question
			createListType(2);
			panel_exam = (GameObject)Instantiate(panelExamInstantiate);
			// The first array value matches the type passed to createListType; 4 and panelList are
			// passed to every panel.
			panel_exam.SendMessage("initNew",new object[]{2,4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b5")){
			//new question
			panel_exam = (GameObject)Instantiate(panelExamInstantiate);
			panel_exam.SendMessage("initNew",new object[]{1,4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b3")){
			//new question
			panel_exam = (GameObject)Instantiate(panelExamInstantiate);
			panel_exam.SendMessage("initNew",new object[]{3,4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b4")){
			//new question
			createListType(7);
			panel_exam = (GameObject)Instantiate(panelExamInstantiate);
			panel_exam.SendMessage("initNew",new object[]{7,4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b7")){//练习
			//new pannel
			GameObject panelPractice = (GameObject)Instantiate(panelPracticeInstantiate);
			panelPractice.SendMessage("init",new object[]{4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b6")){//记录
			GameObject panelPractice = (GameObject)Instantiate(panelResultInstantiate);
			panelPractice.SendMessage("init",new object[]{4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b9")){
			GameObject panelFav;
			int licenseType = UserData.getInstance().LicenseTypes;
			// Any license type other than 1 or 2 falls through to the L3 prefab.
			if(licenseType == 1){
				panelFav =  (GameObject)Instantiate(panelFavInstantiateL1);
			}else if(licenseType == 2){
				panelFav =  (GameObject)Instantiate(panelFavInstantiateL2);
			}else{
				panelFav =  (GameObject)Instantiate(panelFavInstantiateL3);
			}
			panelFav.SendMessage("init",new object[]{4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b8")){//  Incorrect
			GameObject panelFav;
			int licenseType = UserData.getInstance().LicenseTypes;
			if(licenseType == 1){
				panelFav =  (GameObject)Instantiate(panelIncorrectInstantiateL1);
			}else if(licenseType == 2){
				panelFav =  (GameObject)Instantiate(panelIncorrectInstantiateL2);
			}else{
				panelFav =  (GameObject)Instantiate(panelIncorrectInstantiateL3);
			}
			panelFav.SendMessage("init",new object[]{4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b10")){//模拟考试
			//new pannel模拟考试
			GameObject panelPractice = (GameObject)Instantiate(panelSimulationHomeInstantiate);
			panelPractice.SendMessage("init",new object[]{4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b2")){
			GameObject panelFav;
			int licenseType = UserData.getInstance().LicenseTypes;
			if(licenseType == 1){
				panelFav =  (GameObject)Instantiate(panelSpecialInstantiateL1);
			}else if(licenseType == 2){
				panelFav =  (GameObject)Instantiate(panelSpecialInstantiateL2);
			}else{
				panelFav =  (GameObject)Instantiate(panelSpecialInstantiateL3);
			}
			panelFav.SendMessage("init",new object[]{4,panelList});
			//暂时锁住
			LockScreen.getInstance().lockAll();
			
		}
	}
	
	//按钮抬起事件
	private void onButtonUp(tk2dUIItem soucre){
		
		// b5 and b10 sit on a plain tk2dSprite circle and the other buttons on a sliced frame, so
		// each branch reads a different component from the parent.
		if(soucre.name.Equals("b5") || soucre.name.Equals("b10")){
			soucre.transform.parent.GetComponent<tk2dSprite>().SetSprite("circle_03");
		}else{
			soucre.transform.parent.GetComponent<tk2dSlicedSprite>().SetSprite("main_circle_frame_1");
		}
	}
	
	//按钮按下事件
	private void onButtonDown(tk2dUIItem soucre){
		if(soucre.name.Equals("b5") || soucre.name.Equals("b10")){
			soucre.transform.parent.GetComponent<tk2dSprite>().SetSprite("circle_03_selected");
		}else{
			soucre.transform.parent.GetComponent<tk2dSlicedSprite>().SetSprite("main_circle_frame_1_selected");
		}
	}
	
	private void createListType(int type){
		if(type == 2){
			// The shuffle is built only while K4_arrayInt is null; later b1 presses reuse the
			// stored order.
			if(null == Exchange.K4_arrayInt){
				
				// A stored -1 becomes 0, which never matches a 1-based row number, so
				// K4_suiji_index is then left unchanged.
				int suijiIndex = UserData.getInstance().GetValueSingle(4,UserData.Type.SuiJi,0);
				if(suijiIndex == -1){
					suijiIndex = 0;
				}
				int rows = Exchange.DT4.Rows.Count;
				List<int> pool = new List<int>();
				Exchange.K4_arrayInt = new int[rows];
				//初始化
				for (int i=1;i<=rows;i++){
					pool.Add(i);
				}
				//取值
				for (int i=1;i<=rows;i++){
					// Each pick takes a random remaining entry (Range's upper bound is exclusive)
					// and removes it, giving a permutation. For example, with 3 rows, picking
					// index 1 then 0 then 0 yields 2, 1, 3.
					int index = UnityEngine.Random.Range(0,pool.Count);
					Exchange.K4_arrayInt[i-1] = pool[index];
					// Records the 0-based position where the stored row number landed.
					if(pool[index] == suijiIndex){
						//这个显示的角标
						Exchange.K4_suiji_index = i-1;
					}
					pool.RemoveAt(index);
				}
				pool.Clear();
				pool = null;
			}
		}else if(type == 7){
			// Unlike type 2, the special list is rebuilt on every call.
			if(null != Exchange.special){
				Exchange.special.Clear();
				Exchange.special = null;
			}
			Exchange.special = new List<int>();
			for(int i=1;i<=Exchange.DT4.Rows.Count;i++){
				DataRow d = (Exchange.DT4).Rows[i-1];
				string degree = d["diff_degree"].ToString();
				if(degree !=null && degree.Equals("5")){
					// Stores the 1-based row number, the same numbering K4_arrayInt uses.
					Exchange.special.Add(i);
				}
			}
		}
		
		
	}


	public void RefleshLayout(){
		//l2->t1中心高度
		float vl = transform.InverseTransformPoint(p2.transform.position).y - transform.InverseTransformPoint(p3.transform.position).y;
		GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = vl;
	}
}
