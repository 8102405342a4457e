/*
 * Shows practice progress for one subject as counts, percentages and a three-slice pie, and
 * launches exam panels from it. init, called with the subject number and a list panel, takes over
 * key input, fills the pie and slides in after a short wait; OnEnable recomputes the pie when the
 * panel is enabled again. A button press creates an exam panel and sends it a mode, the subject,
 * the list panel and this panel. The mode for buttons other than "buttonShunxu" first builds a
 * shuffled question order cached on Exchange.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class PanelPractice : MonoBehaviour {
	
	public CallDraw pie;
	public Color colorDown;
	public GameObject contentDown;
	public tk2dTextMesh rightText;
	public tk2dTextMesh wrongText;
	public tk2dTextMesh noneText;
	public tk2dTextMesh rightTextPer;
	public tk2dTextMesh wrongTextPer;
	public tk2dTextMesh noneTextPer;
	public GameObject panelExamInstantiate;
	private GameObject panelList;

	private GameObject caller;//返 回键时返回的GameObject
	private int kemu;//科目
	private bool isSetChapter;
	private int right;
	private int wrong;
	private int max;
	void Start(){
		ADControl.getInstance ().BannerIsShow = false;
	}
	//UI拉伸
	void UIAdjustment(){
		if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
			this.gameObject.transform.localScale = new Vector3 (UIadaptation.getOnly (), UIadaptation.getOnly (), 1);
		} else {
		}
		contentDown.transform.position = new Vector3(contentDown.transform.position.x,-4.8f*UIadaptation.getXY().y,contentDown.transform.position.z);
	}
	//设置类型为PanelPractice的gameobject
	void setCurrentGO(){
		caller = keyMonitor.getInstance ().CurrentReceiver;
		keyMonitor.getInstance ().CurrentReceiver = this.gameObject;
	}
	//返回键处理
	void onKeyCode(KeyCode kc){
		if (kc == KeyCode.Menu||kc == KeyCode.Escape) {
			onBack ();
		}
	}
	//初始化
	void init(object[] obs){
		// Starts off-screen to the right; waitTimeTra later tweens it to x 0.
		this.transform.localPosition = new Vector3 (6.4f*UIadaptation.getXY().x, UIadaptation.getXY().y*4.8f, -2f);
		// obs[0] must be the subject number as a boxed int and obs[1] the list panel; subject 1
		// reads the DT1/K1 data and any other value the DT4/K4 data.
		kemu = (int)(obs [0]);
		panelList=obs[1] as GameObject;
		LockScreen.getInstance().lockAll();
		setCurrentGO ();
		UIAdjustment ();
		setPie ();
		StartCoroutine (waitTimeTra());
	}

	void OnEnable(){
		// kemu is 0 until init runs, so an enable before init skips the pie.
		if (kemu != 0) {
			setPie ();
		}
	}
	/// <summary>
	/// Every stored answer equal to "r" counts as right and any other value as wrong; unanswered is
	/// the rest of the table's row count, e.g. 1000 rows with 600 right and 100 wrong leaves 300.
	/// </summary>
	void setPie(){
		pie.gameObject.GetComponent<MeshRenderer> ().sortingOrder = 15;
		max = 0;
		right = 0;
		wrong = 0;
		int none = 0;
		if (kemu == 1) {
			max = Exchange.DT1.Rows.Count;
			right=0;
			wrong=0;
			none=0;
			if (Exchange.K1_detail.Count > 0) {
				foreach (string r in Exchange.K1_detail.Values) {
					if (r.Equals ("r")) {
						right++;
					} else {
						wrong++;
					}
				}
			}
			none = max - right - wrong;
		} else {
			max =Exchange.DT4.Rows.Count;
			right=0;
			wrong=0;
			none=0;
			if (Exchange.K4_detail.Count > 0) {
				foreach (string r in Exchange.K4_detail.Values) {
					if (r.Equals ("r")) {
						right++;
					} else {
						wrong++;
					}
				}
			}
			none = max - right - wrong;
		}
		float maxF = max;
		float rightF = right / maxF;
		float wrongF = wrong / maxF;
		float noneF = none / maxF;
		wrongText.text = wrong.ToString ();
		rightText.text = right.ToString ();
		noneText.text = none.ToString ();
		wrongTextPer.text = (wrongF * 100).ToString ("f2") + "%";
		rightTextPer.text = (rightF * 100).ToString ("f2") + "%";
		noneTextPer.text = (noneF*100).ToString("f2")+"%";
		// Tiny nonzero slices are raised to 1.08 degrees (0.003 of 360) so they stay visible: 1
		// right out of 1000 would otherwise be 0.36 degrees.
		if (rightF > 0&&rightF<=0.003) {
			pie.mData [0] = 1.08f;
		} else {
			pie.mData [0] = rightF * 360;
		}
		if (wrongF > 0&&wrongF<=0.003) {
			pie.mData [1] = 1.08f;
		} else {
			pie.mData [1] = wrongF * 360;
		}
		pie.mData [2] = noneF * 360;
		pie.gameObject.GetComponent<MeshRenderer> ().sortingOrder = 15;
	}
	/// <summary>
	/// 返回按钮方法
	/// </summary>
	void onBack(){
		LockScreen.getInstance().lockAll();
		transform.DOLocalMoveX (6.4f*UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete (delegate () {
			ADControl.getInstance().BannerIsShow = true;
			keyMonitor.getInstance().CurrentReceiver = caller;
			LockScreen.getInstance().unlockAll();
			Destroy (this.gameObject);
		});
	}
	/// <summary>
	/// 按下分享按钮
	/// </summary>
	void onShare(){
		if (kemu == 1) {
			// Completion is answered over total, e.g. 150 of 1500 gives "10.00%".
			UnityControl.SendShare("All","我正在使用【考拉驾考】练习科目一，已经完成"+(((float)wrong+(float)right)/max*100).ToString("f2")+"%的题库，一起来练习吧！","我正在使用考拉驾考",Exchange.AppDownloadHttp);
		} else {			
			UnityControl.SendShare("All","我正在使用【考拉驾考】练习科目四，已经完成"+(((float)wrong+(float)right)/max*100).ToString("f2")+"%的题库，一起来练习吧！","我正在使用考拉驾考",Exchange.AppDownloadHttp);
		}
	}
	/// <summary>
	/// 按下按钮动效方法
	/// </summary>
	void onButtonDown(tk2dUIItem source){
		source.gameObject.GetComponent<tk2dSlicedSprite> ().color = colorDown;
	}
	/// <summary>
	/// 取消按下动效方法
	/// </summary>
	void onButtonUp(tk2dUIItem source){
		source.gameObject.GetComponent<tk2dSlicedSprite> ().color = Color.white;
	}
	/// <summary>
	/// 按压按钮方法
	/// </summary>
	void onButtonPress(tk2dUIItem source){
		if (source.gameObject.name.Equals ("buttonShunxu")) {
			GameObject panelExam=(GameObject)Instantiate(panelExamInstantiate);
			// The first element is the mode, 1 for "buttonShunxu" and 2 otherwise; input stays
			// locked after the exam panel is created.
			panelExam.SendMessage("initNew",new object[]{1,kemu,panelList,this.gameObject});
			LockScreen.getInstance().lockAll();
		} else {
			createListType();
			GameObject panelExam=(GameObject)Instantiate(panelExamInstantiate);
			panelExam.SendMessage("initNew",new object[]{2,kemu,panelList,this.gameObject});
			LockScreen.getInstance().lockAll();
		}
	}
	/// <summary>
	/// 创建随机模式的顺序
	/// </summary>
	void createListType(){
		// The shuffled order is built once and reused while K1_arrayInt or K4_arrayInt is
		// non-null.
		if (kemu == 1) {
			if (Exchange.K1_arrayInt==null) {
				// A saved value of -1 becomes 0, which matches no entry in the 1..rows pool, so
				// the stored index is left unchanged.
				int suijiIndex=UserData.getInstance().GetValueSingle(1,UserData.Type.SuiJi,0);
				if(suijiIndex ==-1){
					suijiIndex =0;
				}
				int rows=Exchange.DT1.Rows.Count;
				List<int> pool =new List<int>();
				Exchange.K1_arrayInt=new int[rows];
				for(int i=1;i<=rows;i++){
					pool.Add(i);
				}
				// Taking a random remaining number and removing it gives a permutation of 1..rows,
				// and the position where the saved number lands is recorded; e.g. rows 3, saved 2
				// and order [3,2,1] set the index to 1.
				for(int i=1;i<=rows;i++){
					int index=Random.Range(0,pool.Count);
					Exchange.K1_arrayInt[i-1]=pool[index];
					if(pool[index]==suijiIndex){
						Exchange.K1_suiji_index=i-1;
					}
					pool.RemoveAt(index);
				}
				pool.Clear();pool=null;
			}
		}else{
			if (Exchange.K4_arrayInt==null) {
				int suijiIndex=UserData.getInstance().GetValueSingle(4,UserData.Type.SuiJi,0);
				if(suijiIndex ==-1){
					suijiIndex =0;
				}
				int rows=Exchange.DT4.Rows.Count;
				List<int> pool =new List<int>();
				Exchange.K4_arrayInt=new int[rows];
				for(int i=1;i<=rows;i++){
					pool.Add(i);
				}
				for(int i=1;i<=rows;i++){
					int index=Random.Range(0,pool.Count);
					Exchange.K4_arrayInt[i-1]=pool[index];
					if(pool[index]==suijiIndex){
						Exchange.K4_suiji_index=i-1;
					}
					pool.RemoveAt(index);
				}
				pool.Clear();pool=null;
			}
		}
	}

	IEnumerator waitTimeTra(){
		// Input is locked for the short wait and the slide-in, and unlocked when the tween
		// completes.
		LockScreen.getInstance().lockAll();
		//等待动画播放完毕再执行后续动作
		yield return new WaitForSeconds(0.1f);
		transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate () {
			LockScreen.getInstance().unlockAll();
		});
	}
}
