/*
 * Shows the start page for a simulated theory exam and launches the exam from it. init or
 * initReview fills the labels from the login state, the subject and the license type, takes over
 * key input and slides the page in from the right. The start button toggles a hint sheet, and its
 * confirm button creates the exam panel, passing it the subject, the list panel and this page.
 * onBack closes the hint if it is open. Otherwise it slides the page out, hands keys back to the
 * previous receiver and tears down according to the mode: normal, review, or retry (set by
 * onRetry).
 */
using UnityEngine;
using DG.Tweening;
using System.Data;

public class PanelSimulationHome : MonoBehaviour {

		public GameObject buttonRole;

		public GameObject buttonStart,buttonSure;
		public GameObject panelHint;

		public GameObject hint;
		public Color colorDown;

		public tk2dTextMesh schoolNameText;
		public tk2dTextMesh kemuText;
		public tk2dTextMesh type;
		public tk2dTextMesh info,hintText;

		public GameObject panelLoginInstantiate;
		public GameObject PanelSimulationInstantiate;

		/// <summary>
		/// The key receiver that was active before this page took over, which onBack restores; in
		/// retry mode it is the exam panel sent to onRetry.
		/// </summary>
		GameObject caller;
		GameObject panelList;
	
		void Start ()
		{
				// Hides the banner; only the normal branch of onBack turns it back on.
				ADControl.getInstance ().BannerIsShow = false;
		}
	
		void UIAdjustment ()
		{
				// On screens where x is not larger than y, the whole page is scaled by getOnly; on
				// wider screens only the start button is moved.
				if (UIadaptation.getXY ().x <= UIadaptation.getXY ().y) {
						transform.localScale = new Vector3 (transform.localScale.x * UIadaptation.getOnly (),transform.localScale.y * UIadaptation.getOnly (),1.0f);
				} else {
						buttonStart.transform.localPosition = new Vector3 (0.0f,-7.89f,0.0f);
				}

		}

		void setCurrentGO ()
		{
				// Must be read before the receiver is replaced, or onBack would hand keys back to
				// this page itself.
				caller = keyMonitor.getInstance ().CurrentReceiver;
				keyMonitor.getInstance ().CurrentReceiver = gameObject;
		}

		int kemu;

		void init (object[] obs)
		{
				// obs[0] is the subject number (1, or anything else for subject four labels) and
				// obs[1] the list panel forwarded to the exam panel.
				kemu = (int)obs [0];
				panelList = obs [1] as GameObject;
			
				UIAdjustment ();
				setCurrentGO ();
				setInfo ();
				// Starts one screen width (6.4 times the x factor) to the right at z -2; the tween
				// then moves X to 0, and input is unlocked only when it finishes.
				transform.localPosition = new Vector3 (6.4f * UIadaptation.getXY ().x,UIadaptation.getXY ().y * 4.8f,-2.0f);

				transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
						LockScreen.getInstance ().unlockAll ();
				});
		}

		bool isReview = false;
		GameObject panelReview;
		int[] arrayInt;

		/// <summary>
		/// Same as init, plus obs[2] the review panel and obs[3] an int array kept until the
		/// confirm click; the review panel is parented here so it slides with this page.
		/// </summary>
		void initReview (object[] obs)
		{
				isReview = true;
				kemu = (int)obs [0];
				panelList = obs [1] as GameObject;
				panelReview = obs [2] as GameObject;
				arrayInt = obs [3] as int[];

				UIAdjustment ();
				setCurrentGO ();
				setInfo ();
				transform.localPosition = new Vector3 (6.4f * UIadaptation.getXY ().x,UIadaptation.getXY ().y * 4.8f,-2.0f);

				panelReview.transform.parent = transform;

				transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
						LockScreen.getInstance ().unlockAll ();
				});
		}

		void OnEnable ()
		{
				// Subscribed only while enabled, so the role label refreshes when another panel
				// broadcasts onChangeRole.
				Messenger.AddListener ("onChangeRole", onChangeRole);
		}
	
		void OnDisable ()
		{
				Messenger.RemoveListener ("onChangeRole", onChangeRole);
		}

		void setInfo ()
		{
				// A non-empty user ID shows the school name and the second role sprite; otherwise
				// a guest label and the first sprite.
				if (Exchange.UserID != string.Empty) {
						schoolNameText.text = Exchange.UserSchoolName + "学员";
						buttonRole.GetComponent<tk2dSprite> ().SetSprite ("simulationRole2");
				} else {
						schoolNameText.text = "驾校宝典学员";
						buttonRole.GetComponent<tk2dSprite> ().SetSprite ("simulationRole1");
				}

				if (kemu == 1) {
						kemuText.text = "科目一理论考试";
						info.text = "100题，45分钟";
						hintText.text = "按照最新交规考试要求，科目一答题后不能修改答案，每做一题，系统会自动计算错误题数，如果答题错误数量到本次考试不及格标准（100题错11道）时，会自动提交答卷，本次考试不通过。";
				} else {
						kemuText.text = "科目四理论考试";
						info.text = "50题，30分钟";
						hintText.text = "按照最新交规考试要求，科目四答题后不能修改答案，每做一题，系统会自动计算错误题数，如果答题错误数量到本次考试不及格标准（50题错6道）时，会自动提交答卷，本次考试不通过。";
				}

				// License types 1 to 3 choose the vehicle label; any other value leaves the text
				// as it was. The city falls back to a default when none is stored.
				int licenseType = UserData.getInstance ().LicenseTypes;
				string cityName = PlayerPrefs.GetString ("LocationCity", "全国通用");
				if (licenseType == 1) {
						type.text = cityName + " 小车（C1，C2，C3）";
				} else if (licenseType == 2) {
						type.text = cityName + " 货车（A2，B2）";
				} else if (licenseType == 3) {
						type.text = cityName + " 客车（A1，A3，B1）";
				}
		}

		void onKeyCode (KeyCode kc)
		{
				if (kc == KeyCode.A || kc == KeyCode.Escape) {
						onBack ();
				}
		}

		void onBack ()
		{
				// With the hint open, back only closes it through the toggle in onButtonStart.
				if (isShowHint) {
						onButtonStart ();
				} else {
						LockScreen.getInstance ().lockAll ();
						transform.DOLocalMoveX (6.4f * UIadaptation.getXY ().x, Exchange.PageMoveTime).OnComplete (delegate() {
								LockScreen.getInstance ().unlockAll ();
								keyMonitor.getInstance ().CurrentReceiver = caller;

								// Retry mode detaches the exam panel but keeps this page; review
								// mode detaches the review panel, sends it onCancel and destroys
								// this page; otherwise the banner is restored and the page
								// destroyed.
								if (isRetry) {
										caller.transform.parent = null;
								} else if (isReview) {
										panelReview.transform.parent = null;
										panelReview.SendMessage ("onCancel");
										Destroy (gameObject);
								} else {
										ADControl.getInstance ().BannerIsShow = true;
										Destroy (gameObject);
								}

						});
				}
		}

		void onRight ()
		{

		}

		bool isRetry = false;

		/// <summary>
		/// Reuses this page after an exam: resets the hint to closed (hint back at -3.56, mask at
		/// from), parents the exam panel here so it slides in with the page, and sets retry mode so
		/// confirm and back act on that panel.
		/// </summary>
		void onRetry (GameObject panelSim)
		{
				onChangeRole ();
				keyMonitor.getInstance ().CurrentReceiver = gameObject;
				caller = panelSim;
				isRetry = true;
				isShowHint = false;

				hint.transform.localPosition = new Vector3 (0.0f,-3.56f,0f);
				panelHint.SetActive (false);
				mask.color = from;

				gameObject.transform.localPosition = new Vector3 (6.4f * UIadaptation.getXY ().x,4.8f * UIadaptation.getXY ().y,-2.0f);
				panelSim.transform.parent = gameObject.transform;
				LockScreen.getInstance ().lockAll ();
				gameObject.transform.DOLocalMoveX (0, Exchange.PageMoveTime).OnComplete (delegate() {
						LockScreen.getInstance ().unlockAll ();
				});
		}

		void onChangeRole ()
		{
				if (Exchange.UserID != string.Empty) {
						schoolNameText.text = Exchange.UserSchoolName + "学员";
						buttonRole.GetComponent<tk2dSprite> ().SetSprite ("simulationRole2");
				} else {
						schoolNameText.text = "驾校宝典学员";
						buttonRole.GetComponent<tk2dSprite> ().SetSprite ("simulationRole1");
				}
		}

		void onButtonRole ()
		{
				// The role label is not updated here; it changes when onChangeRole is broadcast.
				Instantiate (panelLoginInstantiate);
		}

		bool isShowHint=false;

		public tk2dSlicedSprite mask;
		public Color from, to;
		/// <summary>
		/// Elapsed time within the 0.2 s hint tween, so the mask lerp runs from 0 to 1; after 0.1 s
		/// the colour is halfway.
		/// </summary>
		float colorTime = 0.0f;

		void onButtonStart ()
		{
				if (isShowHint) {
						colorTime = 0.0f;
						mask.color = to;
						LockScreen.getInstance ().lockAll ();
						isShowHint = false;
						// Closing: the hint moves 3.56 down relative to where it is while the mask
						// fades from to back to from, then the sheet is deactivated.
						hint.transform.DOLocalMoveY (-3.56f, 0.2f).SetRelative ().OnComplete (delegate() {
								LockScreen.getInstance ().unlockAll ();
								panelHint.SetActive (false);
						}).OnUpdate (delegate() {
								colorTime += Time.deltaTime;
								mask.color = Color.Lerp (to,from,colorTime / 0.2f);
						});
				} else {
						colorTime = 0.0f;
						mask.color = from;
						LockScreen.getInstance ().lockAll ();
						isShowHint = true;

						// Opening: the sheet is activated, the confirm tint is reset, and the hint
						// is placed at the bottom edge (world y -4.8 times the y factor) before
						// sliding up 3.56 while the mask fades in.
						panelHint.SetActive (true);
						panelHint.transform.FindChild ("hint/buttonSure").GetComponent<tk2dSlicedSprite> ().color = Color.white;
						hint.transform.position = new Vector3 (0.0f,-4.8f * UIadaptation.getXY ().y,-4f);

						hint.transform.DOLocalMoveY (3.56f, 0.2f).SetRelative ().OnComplete (delegate() {
								LockScreen.getInstance ().unlockAll ();
						}).OnUpdate (delegate() {

								colorTime += Time.deltaTime;
								mask.color = Color.Lerp (from,to,colorTime / 0.2f);
						});
				}
		}

		void onButtonSureDown ()
		{
				buttonSure.GetComponent<tk2dSlicedSprite> ().color = colorDown;
		}
		void onButtonSureUp ()
		{
				buttonSure.GetComponent<tk2dSlicedSprite> ().color = Color.white;
		}

		void onButtonSureClick ()
		{
				buttonSure.GetComponent<tk2dSlicedSprite> ().color = colorDown;

				// Retry clears the finished exam panel and starts a new one; review copies the
				// array, clears the review panel, leaves review mode and calls initReview with
				// Exchange.panelMain; normal mode passes caller.
				if (isRetry) {
						caller.SendMessage ("clear");
						GameObject go = Instantiate (PanelSimulationInstantiate) as GameObject;
						go.SendMessage ("init", new object[] {kemu,panelList,caller,gameObject});
				} else if (isReview) {
						int[] newArray = new int[arrayInt.Length];
						// Copies element by element, index i-1 running from 0 to Length-1.
						for (int i = 1; i <= arrayInt.Length; i++) {
								newArray [i - 1] = arrayInt [i - 1];
						}

						panelReview.SendMessage ("clear");
						panelReview = null;
						isReview = false;

						GameObject go = Instantiate (PanelSimulationInstantiate) as GameObject;
						go.SendMessage ("initReview", new object[] {kemu,panelList,Exchange.panelMain,gameObject,newArray});
				} else {
						GameObject go = Instantiate (PanelSimulationInstantiate) as GameObject;
						go.SendMessage ("init", new object[] {kemu,panelList,caller,gameObject});
				}
		}
}
