/*
 * A scrollable main page whose buttons open feature panels. Start wires every entry of buttons to
 * click, press and release handlers. A click instantiates a panel prefab, sends it an init message
 * carrying panelList, and then calls LockScreen.lockAll. Before opening the exam panel in modes 2
 * and 7, createListType fills a shared row list in Exchange. UIAdjustment and RefleshLayout size
 * the scroll area from the vertical gap between the p2 and p3 markers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Data;

public class PageMain2 : MonoBehaviour {

	public GameObject panel_exam;

	public GameObject p2;
	public GameObject p3;
	public GameObject tUp;
	public GameObject tDown;

	/// <summary>
	/// Each entry needs a tk2dUIItem, and its object name (b1 to b10) picks the action in
	/// onButtonPress.
	/// </summary>
	public GameObject[] buttons;

	/// <summary>
	/// Passed to every panel opened from this page as part of its init arguments.
	/// </summary>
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
	
	float space = 0.15f;
	
	void Start () {
		onEnable();
	}

	/// <summary>
	/// Replaces the bottom marker before measuring. If p2 sits at local y 3.0 and newP3 at -2.5,
	/// the visible length becomes 5.5. When Exchange.PageNum is not 2, the page is also moved to
	/// local (0, -20, 0).
	/// </summary>
	private void UIAdjustment(GameObject newP3){
		p3 = newP3;
		float yUp = this.transform.InverseTransformPoint(p2.transform.position).y;
		float yDown = this.transform.InverseTransformPoint(p3.transform.position).y;
		float height = yUp - yDown;
		
		this.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = height;
		
		if(Exchange.PageNum != 2){
			this.gameObject.transform.localPosition = new Vector3(0, -20,0);
		}
	}

	/// <summary>
	/// Lower-case name, so this runs only when Start calls it, and each handler is added once per
	/// Start.
	/// </summary>
	private void onEnable(){
		for(int i=1; i<=buttons.Length; i++){
			buttons[i-1].GetComponent<tk2dUIItem>().OnClickUIItem += onButtonPress;
			buttons[i-1].GetComponent<tk2dUIItem>().OnUpUIItem += onButtonUp;
			buttons[i-1].GetComponent<tk2dUIItem>().OnDownUIItem += onButtonDown;
		}
	}

	private void OnDisable(){
	}
	
	/// <summary>
	/// b1, b5, b3 and b4 open the same exam prefab with modes 2, 1, 3 and 7. b2, b8 and b9 choose a
	/// prefab variant by LicenseTypes: 1 and 2 map to L1 and L2, and any other value maps to L3.
	/// </summary>
	private void onButtonPress(tk2dUIItem soucre) {
		if(soucre.name.Equals("b1")){
			// Mode 2 reads the shuffled order in Exchange.K1_arrayInt, so it is built before the
			// panel is created.
			createListType(2);
			
			panel_exam = (GameObject)MonoBehaviour.Instantiate(panelExamInstantiate);
			panel_exam.SendMessage("initNew", new object[] {2, 1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b5")){
			panel_exam = (GameObject)MonoBehaviour.Instantiate(panelExamInstantiate);
			panel_exam.SendMessage("initNew", new object[] {1, 1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b3")){
			panel_exam = (GameObject)MonoBehaviour.Instantiate(panelExamInstantiate);
			panel_exam.SendMessage("initNew", new object[] {3, 1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b4")){
			// Mode 7 reads Exchange.special, which is rebuilt here on every click.
			createListType(7);
			
			panel_exam = (GameObject)MonoBehaviour.Instantiate(panelExamInstantiate);
			panel_exam.SendMessage("initNew", new object[] {7, 1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b7")){
			GameObject panel = (GameObject)MonoBehaviour.Instantiate(panelPracticeInstantiate);
			panel.SendMessage("init", new object[] {1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b6")){
			GameObject panel = (GameObject)MonoBehaviour.Instantiate(panelResultInstantiate);
			panel.SendMessage("init", new object[] {1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b9")){
			GameObject panel;
			int licenseTypes = UserData.getInstance().LicenseTypes;
			if(licenseTypes == 1){
				panel = (GameObject)MonoBehaviour.Instantiate(panelFavInstantiateL1);
			}else if(licenseTypes == 2){
				panel = (GameObject)MonoBehaviour.Instantiate(panelFavInstantiateL2);
			}else{
				panel = (GameObject)MonoBehaviour.Instantiate(panelFavInstantiateL3);
			}
			
			panel.SendMessage("init", new object[] {1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b8")){
			GameObject panel;
			int licenseTypes = UserData.getInstance().LicenseTypes;
			if(licenseTypes == 1){
				panel = (GameObject)MonoBehaviour.Instantiate(panelIncorrectInstantiateL1);
			}else if(licenseTypes == 2){
				panel = (GameObject)MonoBehaviour.Instantiate(panelIncorrectInstantiateL2);
			}else{
				panel = (GameObject)MonoBehaviour.Instantiate(panelIncorrectInstantiateL3);
			}
			panel.SendMessage("init", new object[] {1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b10")){
			GameObject panel = (GameObject)MonoBehaviour.Instantiate(panelSimulationHomeInstantiate);
			panel.SendMessage("init", new object[] {1, panelList});
			LockScreen.getInstance().lockAll();
		}else if(soucre.name.Equals("b2")){
			GameObject panel;
			int licenseTypes = UserData.getInstance().LicenseTypes;
			if(licenseTypes == 1){
				panel = (GameObject)MonoBehaviour.Instantiate(panelSpecialInstantiateL1);
			}else if(licenseTypes == 2){
				panel = (GameObject)MonoBehaviour.Instantiate(panelSpecialInstantiateL2);
			}else{
				panel = (GameObject)MonoBehaviour.Instantiate(panelSpecialInstantiateL3);
			}
			panel.SendMessage("init", new object[] {1, panelList});
			LockScreen.getInstance().lockAll();
		}
	}
	
	/// <summary>
	/// b5 and b10 sit on a tk2dSprite parent. Every other button's parent must carry a
	/// tk2dSlicedSprite, or GetComponent returns null here.
	/// </summary>
	private void onButtonUp(tk2dUIItem soucre) {
		if(soucre.name.Equals("b5") || soucre.name.Equals("b10")){
			soucre.transform.parent.GetComponent<tk2dSprite>().SetSprite("circle_03");
		}else{
			soucre.transform.parent.GetComponent<tk2dSlicedSprite>().SetSprite("main_circle_frame_1");
		}
	}
	
	private void onButtonDown(tk2dUIItem soucre) {
		if(soucre.name.Equals("b5") || soucre.name.Equals("b10")){
			soucre.transform.parent.GetComponent<tk2dSprite>().SetSprite("circle_03_selected");
		}else{
			soucre.transform.parent.GetComponent<tk2dSlicedSprite>().SetSprite("main_circle_frame_1_selected");
		}
	}

	/// <summary>
	/// Type 2 builds a random permutation of the 1-based row numbers of Exchange.DT1, only once
	/// while K1_arrayInt is null. Type 7 lists the rows whose diff_degree is "5". Any other type
	/// does nothing.
	/// </summary>
	private void createListType(int type){

		if(type == 2){
			if(Exchange.K1_arrayInt == null){
				int firstIndex = UserData.getInstance().GetValueSingle(1, UserData.Type.SuiJi, 0);
				// With -1 mapped to 0, no row number (all start at 1) matches, so K1_suiji_index
				// keeps its previous value.
				if(firstIndex == -1) firstIndex = 0;
				int len = Exchange.DT1.Rows.Count;

				List<int> temp = new List<int>();
				Exchange.K1_arrayInt = new int[len];
				for(int i=1; i<=len; i++){
					temp.Add(i);
				}

				// Draws without replacement: Random.Range excludes its upper bound, and each draw
				// shrinks temp by one. For len 3, draws of 3, 2 and 1 give [3, 2, 1], and a
				// firstIndex of 2 then sets K1_suiji_index to 1.
				for(int i=1; i<=len; i++){
					int index = UnityEngine.Random.Range(0, temp.Count);
					Exchange.K1_arrayInt[i-1] = temp[index];
					if(temp[index] == firstIndex)
						Exchange.K1_suiji_index = i-1;
					temp.RemoveAt(index);
				}

				temp.Clear();
				temp = null;

			}
			
		}else if(type == 7){
			if(Exchange.special != null){
				Exchange.special.Clear();
				Exchange.special = null;
			}

			Exchange.special = new List<int>();

			for(int i=1; i<=Exchange.DT1.Rows.Count;i++){
				
				DataRow dt = Exchange.DT1.Rows[i-1];
				// Stores the 1-based position i, matching the numbering used for K1_arrayInt.
				string diff_degree = dt["diff_degree"].ToString();
				if(diff_degree != null && diff_degree.Equals("5")){
					Exchange.special.Add(i);
				}
			}

		}

	}

	/// <summary>
	/// Same measurement as UIAdjustment, but keeps the current p3 and does not move the page.
	/// </summary>
	public void RefleshLayout(){
		
		float yUp = this.transform.InverseTransformPoint(p2.transform.position).y;
		float yDown = this.transform.InverseTransformPoint(p3.transform.position).y;
		float height = yUp - yDown;
		
		this.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = height;
	}
}
