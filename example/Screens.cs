/*
 * Builds the main page and every panel it can open as trees of plain GameObjects, then returns the
 * objects that the page scripts use. Main is the root, and Scenes registers it for "pageMain". It
 * builds the shared pieces first (the answer sheet, the question screen and the login panel) and
 * hands the same objects to several pages and panels. Each prefab is made inactive, given its
 * components and child paths, and then passed through Host.AsAsset. Fields are filled either
 * directly or, where the script type is generic, by reflection through Set, so every name used
 * there must be a public field of that script.
 */
using System.Linq;
using UnityEngine;

// The main page and its panels as the scene and the prefabs hold them: only the objects, fields and child paths
// that the scripts look up. Buttons that the scene wires to a method send it, as a tap on them does.
public static class Screens
{
	/// <summary>
	/// Shorthand for the Scenes.Add extension: the child at the path must already exist (made by
	/// Make or Grow), because Child goes through transform.Find and then reads gameObject.
	/// </summary>
	static T Add<T>(GameObject root, string path) where T : Component
	{
		return root.Add<T>(path);
	}

	/// <summary>
	/// Scenes.Wire makes the root the message target and sets the click method; this also sets the
	/// down and up methods. All three messages go to the root screen, not to the child at the path.
	/// </summary>
	static tk2dUIItem Button(GameObject root, string path, string down, string up, string click)
	{
		tk2dUIItem item = Scenes.Wire(root, path, click);
		item.SendMessageOnDownMethodName = down;
		item.SendMessageOnUpMethodName = up;
		return item;
	}

	/// <summary>
	/// Every field named ...Instantiate below receives the object that Host.AsAsset returns for the
	/// built tree, not the tree itself.
	/// </summary>
	static GameObject Prefab(GameObject built)
	{
		return Host.AsAsset(built);
	}

	/// <summary>
	/// The object is made inactive before any component is added. The builders fill all fields
	/// first, and only PanelList, the pages and Main turn their objects back on, each at the end of
	/// its builder.
	/// </summary>
	static GameObject Inactive(string name, params string[] paths)
	{
		GameObject go = Scenes.Make(name, paths);
		go.SetActive(false);
		return go;
	}

	// The settings panel that the question screens open.
	public static GameObject PanelSetPrefab()
	{
		// The four switches and the mask are the only children that PanelSet's fields point at;
		// "content" is their shared parent.
		GameObject go = Inactive("PanelSet", "content/switch1", "content/switch2", "content/switch3", "content/switch4", "mask");
		PanelSet panel = go.AddComponent<PanelSet>();
		panel.content = go.Child("content");
		// Range(1, 4) yields switch1..switch4, so index 0 holds switch1 and index 3 holds switch4.
		GameObject[] switches = Enumerable.Range(1, 4).Select(i => go.Child("content/switch" + i)).ToArray();
		foreach (GameObject s in switches)
		{
			s.AddComponent<tk2dSprite>();
			s.AddComponent<tk2dSpriteAnimator>();
		}
		panel.switch1 = switches[0];
		panel.switch2 = switches[1];
		panel.switch3 = switches[2];
		panel.switch4 = switches[3];
		panel.mask = Add<tk2dSlicedSprite>(go, "mask");
		// Every panel that has a mask gets the same value for "to": black at alpha 0.5.
		panel.to = new Color(0, 0, 0, 0.5f);
		return Prefab(go);
	}

	// The answer sheet: a grid of numbered tiles under bg/content, the counters and the close button.
	public static GameObject PanelList()
	{
		// PanelList is not made a prefab. It is activated at the end and returned as one live
		// object, and both practice pages share it.
		GameObject go = Inactive("PanelList", "mask", "bg/line/line", "bg/content", "bg/top/close", "bg/top/right/t", "bg/top/wrong/t");
		PanelList list = go.AddComponent<PanelList>();
		go.AddComponent<BoxCollider>().size = new Vector3(6.4f, 9.6f, 1);
		go.AddComponent<tk2dUIScrollableArea>().contentContainer = go.Child("bg/content");
		list.mask = go.Child("mask");
		list.mask.AddComponent<tk2dSlicedSprite>();
		list.bg = go.Child("bg");
		list.bg.AddComponent<tk2dSlicedSprite>();
		Add<tk2dSprite>(go, "bg/line");
		Add<SpriteRenderer>(go, "bg/line/line");
		list.content = go.Child("bg/content");
		list.bgTop = go.Child("bg/top");
		list.bgTop.AddComponent<tk2dSlicedSprite>();
		list.buttonClose = go.Child("bg/top/close");
		list.buttonClose.AddComponent<tk2dSprite>();
		// The close button sends onBack to the PanelList root, the object that holds the PanelList
		// script.
		Scenes.Wire(go, "bg/top/close", "onBack");
		list.rightText = Add<tk2dTextMesh>(go, "bg/top/right/t");
		list.wrongText = Add<tk2dTextMesh>(go, "bg/top/wrong/t");
		// The sheet uses the day colours of StaticValues for right, wrong and unanswered tiles.
		list.colorRight = StaticValues.dayRightColor;
		list.colorWrong = StaticValues.dayWrongColor;
		list.colorNone = StaticValues.dayColorWord;
		list.to = new Color(0, 0, 0, 0.5f);
		// The tile prefab carries its number as a text mesh on its root, a tk2dUIItem for the tap,
		// and a sprite on "circle".
		GameObject tile = Inactive("tile", "circle");
		tile.AddComponent<tk2dTextMesh>();
		tile.AddComponent<tk2dUIItem>();
		Add<tk2dSprite>(tile, "circle");
		list.tileInstantiate = Prefab(tile);
		go.SetActive(true);
		return go;
	}

	// One question page: the stem, the picture, options A..G, the submit button, the explanation and an ad block.
	static GameObject ExamPage(string name, Transform parent, NativeAdExam ads, GameObject touchScale)
	{
		// Seven options. Their order here is the order of exam.an, so exam.an[0] is A and
		// exam.an[6] is G.
		string[] options = { "A", "B", "C", "D", "E", "F", "G" };
		// 13 fixed paths, plus 14 for the options (circle/t and q for each of the seven), plus
		// star1..star5: 32 paths. Make also creates the parents they pass through, such as
		// content/A/circle and content/explain/star.
		GameObject go = Scenes.Make(name, new[] { "content/question/type", "content/typeText", "content/pic", "content/fakeVideo", "content/submit/q",
			"content/explain/q", "content/explain/an", "content/explain/t", "content/native/image", "content/native/title", "content/native/logo_left",
			"content/native/logo_right", "content/native/mask" }.Concat(options.SelectMany(o => new[] { "content/" + o + "/circle/t", "content/" + o + "/q" }))
			.Concat(Enumerable.Range(1, 5).Select(i => "content/explain/star/star" + i)).ToArray());
		// The page is placed under the page view's content, so the three pages of one screen are
		// siblings there.
		go.transform.parent = parent;
		Exam exam = go.AddComponent<Exam>();
		go.AddComponent<tk2dUIScrollableArea>().contentContainer = go.Child("content");
		exam.buttonDownColor = StaticValues.dayButtonDownColor;
		exam.buttonUpColor = StaticValues.dayButtonUpColor;
		exam.rightColor = StaticValues.dayRightColor;
		exam.wrongColor = StaticValues.dayWrongColor;
		exam.noneColor = StaticValues.dayColorWord;
		// The question object itself holds the stem text, and its child "type" holds the type
		// sprite.
		exam.question = go.Child("content/question");
		exam.question.AddComponent<tk2dTextMesh>();
		Add<tk2dSprite>(go, "content/question/type");
		exam.typeText = go.Child("content/typeText");
		exam.typeText.AddComponent<tk2dTextMesh>();
		exam.pic = go.Child("content/pic");
		exam.pic.AddComponent<SpriteRenderer>();
		// The picture gets a collider and is wired to onPicClick on the page, so a tap on it
		// reaches the Exam script.
		exam.pic.AddComponent<BoxCollider>();
		Scenes.Wire(go, "content/pic", "onPicClick");
		exam.fakeVideo = go.Child("content/fakeVideo");
		exam.fakeVideo.AddComponent<MeshRenderer>();
		exam.videoMaterial = new Material();
		// Looks up the option objects by letter, in the same A..G order as the loop that follows.
		exam.an = options.Select(o => go.Child("content/" + o)).ToArray();
		foreach (string o in options)
		{
			// Each option starts in buttonUpColor. Button wires down, up and click to the page
			// root, so onDownAn, onUpAn and onClickAn reach Exam.
			Add<tk2dSlicedSprite>(go, "content/" + o).color = exam.buttonUpColor;
			Button(go, "content/" + o, "onDownAn", "onUpAn", "onClickAn");
			// The circle shows the sprite "exam_circle", and its child "t" shows the option's
			// letter.
			Add<tk2dSprite>(go, "content/" + o + "/circle").SetSprite("exam_circle");
			Add<tk2dTextMesh>(go, "content/" + o + "/circle/t").text = o;
			Add<tk2dTextMesh>(go, "content/" + o + "/q");
		}
		exam.submit = go.Child("content/submit");
		// The submit button is given dimensions of 600 by 80 on its sliced sprite.
		exam.submit.AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(600, 80);
		Scenes.Wire(go, "content/submit", "onClickSubmit");
		Add<tk2dTextMesh>(go, "content/submit/q");
		exam.explain = go.Child("content/explain");
		// "star" gets a text mesh of its own, next to the five star sprites below it.
		foreach (string t in new[] { "q", "an", "t", "star" }) Add<tk2dTextMesh>(go, "content/explain/" + t);
		exam.star = Enumerable.Range(1, 5).Select(i => go.Child("content/explain/star/star" + i)).ToArray();
		foreach (GameObject star in exam.star) star.AddComponent<tk2dSprite>();
		// The ad block has the same parts as NativeCard in Scenes, plus a mask, and its image taps
		// go to onClickNative on the page.
		exam.native = go.Child("content/native");
		exam.native.AddComponent<tk2dSlicedSprite>();
		exam.native.AddComponent<MeshRenderer>();
		Add<SpriteRenderer>(go, "content/native/image");
		Add<BoxCollider>(go, "content/native/image");
		Scenes.Wire(go, "content/native/image", "onClickNative");
		Add<tk2dTextMesh>(go, "content/native/title");
		Add<SpriteRenderer>(go, "content/native/logo_left");
		Add<SpriteRenderer>(go, "content/native/logo_right");
		Add<tk2dSlicedSprite>(go, "content/native/mask");
		Add<MeshRenderer>(go, "content/native/mask");
		// ads is null except on PanelExam. When it is set, the three pages of one screen share the
		// same NativeAdExam.
		exam.nativeAdExam = ads;
		// All three pages of a screen share one TouchScale prefab.
		exam.touchScaleInstantiate = touchScale;
		return go;
	}

	// The parts of every question screen (PanelExam, PanelReview, PanelSimWrong, PanelSimulation): three question
	// pages that a page view swipes, the favourite and number buttons, the banner, the mask, the video player, the
	// settings panel and the toast; PanelExam's pages show the ads of its NativeAdExam.
	static GameObject QuestionScreen<T>(params string[] paths) where T : MonoBehaviour
	{
		// The root is named after the script type, for example "PanelExam". The six common
		// children come first, followed by the screen's extra paths.
		GameObject go = Inactive(typeof(T).Name, new[] { "banner", "mask", "buttonFavourite", "buttonNum/t", "video", "scrollW/content" }.Concat(paths).ToArray());
		T panel = go.AddComponent<T>();
		go.AddComponent<tk2dSlicedSprite>();
		// The banner sits at y 4.8, the same height Main gives to pTop.
		go.Child("banner").transform.localPosition = new Vector3(0, 4.8f, 0);
		// Set uses reflection, so every question script (PanelExam, PanelReview, PanelSimWrong,
		// PanelSimulation) needs public fields with these six names.
		foreach (string part in new[] { "banner", "mask", "buttonFavourite", "buttonNum", "video", "scrollW" }) Set(panel, part, go.Child(part));
		Add<tk2dSlicedSprite>(go, "banner");
		Add<tk2dSlicedSprite>(go, "mask");
		Add<tk2dSprite>(go, "buttonFavourite");
		Add<tk2dTextMesh>(go, "buttonNum/t");
		Add<MediaPlayerCtrl>(go, "video");
		NativeAdExam ads = null;
		// Only PanelExam gets a "native" child with a NativeAdExam; its width and logo widths
		// match those NativeCard gives a NativeAd.
		if (panel is PanelExam exam)
		{
			exam.native = Scenes.Grow(go, "native").Child("native");
			ads = exam.native.AddComponent<NativeAdExam>();
			ads.width = 600;
			ads.logoLeftWidth = ads.logoRightWidth = 60;
		}
		// The page view lives on scrollW. Its content holds the three pages, and the tk2dUIItem on
		// scrollW is its background item.
		PageView view = Add<PageView>(go, "scrollW");
		view.content = go.Child("scrollW/content");
		view.backgroundUIItem = Add<tk2dUIItem>(go, "scrollW");
		// One TouchScale prefab is built per question screen and passed to all three of its pages.
		GameObject touchScale = Inactive("TouchScale");
		touchScale.AddComponent<TouchScale>();
		touchScale = Prefab(touchScale);
		// The fields are scrollHLeft, scrollHMiddle and scrollHRight; the page objects are named
		// "left", "middle" and "right".
		foreach (string page in new[] { "Left", "Middle", "Right" })
			Set(panel, "scrollH" + page, ExamPage(page.ToLower(), view.content.transform, ads, touchScale));
		// Each question screen gets its own PanelSet prefab. The toast below becomes
		// panelFavInstantiate, a root with a text mesh at "t".
		Set(panel, "panelSetInstantiate", PanelSetPrefab());
		GameObject toast = Inactive("toast", "t");
		Add<tk2dTextMesh>(toast, "t");
		Set(panel, "panelFavInstantiate", Prefab(toast));
		return go;
	}

	public static GameObject PanelExamPrefab()
	{
		// The practice question screen has no extra paths, only the common parts.
		return Prefab(QuestionScreen<PanelExam>());
	}

	// The mock exam: the question screen with the timer, the counters, the pause, submit, auto-submit and quit
	// dialogs and the result page; the dialog and result buttons send onButtonDown/Up/Click.
	public static GameObject PanelSimulationPrefab(GameObject login)
	{
		// Every dialog path gets a sliced sprite and sends onButtonDown/Up/Click to the
		// PanelSimulation root. It is stored in a field only if the script has one named after the
		// path's last part.
		string[] dialogs = { "panelCommit/bg/buttonCommit", "panelCommit/bg/buttonCancel", "panelCommitAuto/bg/buttonFail", "panelAbandon/bg/buttonQuit",
			"panelAbandon/bg/buttonContinute", "panelFinish/Down/buttonShareLeft", "panelFinish/Down/buttonShareMiddle", "panelFinish/Down/buttonUpload",
			"panelFinish/Down/buttonWrong", "panelFinish/Down/buttonRetry" };
		// Each entry is "field:path". For example, "score:panelFinish/score" puts the text mesh at
		// panelFinish/score into the field score.
		string[] texts = { "timerText:timer", "rightText:panelDown/right", "wrongText:panelDown/wrong", "commitText:panelCommit/bg/text",
			"commitAutoText:panelCommitAuto/bg/text", "abandonText:panelAbandon/bg/text", "score:panelFinish/score", "useTime:panelFinish/useTime",
			"schoolName:panelFinish/schoolName" };
		// The tree is grown from the dialog paths, the path half of each text entry and the other
		// parts, so every Child and Add call below finds its object.
		GameObject go = QuestionScreen<PanelSimulation>(dialogs.Concat(texts.Select(t => t.Split(':')[1])).Concat(new[] { "panelDown/bg", "panelPause",
			"maskPause", "panelCommit/mask", "panelCommitAuto/mask", "panelAbandon/mask", "panelFinish/role", "panelFinish/an", "panelFinish/Down/buttonUpload/t",
			"progress" }).ToArray());
		PanelSimulation sim = go.GetComponent<PanelSimulation>();
		foreach (string t in texts) Set(sim, t.Split(':')[0], Add<tk2dTextMesh>(go, t.Split(':')[1]));
		foreach (string d in dialogs)
		{
			Add<tk2dSlicedSprite>(go, d);
			Button(go, d, "onButtonDown", "onButtonUp", "onButtonClick");
			// The last part of the path, such as "buttonContinute" from
			// "panelAbandon/bg/buttonContinute", is tried as a field name exactly as written.
			string field = d.Substring(d.LastIndexOf('/') + 1);
			// A dialog button with no matching field is still wired by the loop but is not stored
			// on the script.
			if (typeof(PanelSimulation).GetField(field) != null) Set(sim, field, go.Child(d));
		}
		Add<tk2dTextMesh>(go, "panelFinish/Down/buttonUpload/t");
		// These parent objects are stored by the same names. Their backgrounds and masks are set
		// separately below.
		foreach (string p in new[] { "panelDown", "panelPause", "panelCommit", "panelCommitAuto", "panelAbandon", "panelFinish", "progress" })
			Set(sim, p, go.Child(p));
		sim.panelCommitBG = go.Child("panelCommit/bg");
		sim.panelCommitAutoBG = go.Child("panelCommitAuto/bg");
		sim.panelAbandonBG = go.Child("panelAbandon/bg");
		Add<tk2dSlicedSprite>(go, "panelDown/bg");
		sim.maskPause = Add<tk2dSlicedSprite>(go, "maskPause");
		sim.maskCommit = Add<tk2dSlicedSprite>(go, "panelCommit/mask");
		sim.maskCommitAuto = Add<tk2dSlicedSprite>(go, "panelCommitAuto/mask");
		sim.maskAbandon = Add<tk2dSlicedSprite>(go, "panelAbandon/mask");
		sim.role = Add<tk2dSprite>(go, "panelFinish/role");
		sim.an = Add<tk2dSpriteAnimator>(go, "panelFinish/an");
		// These are hidden after all fields are set. panelDown and panelPause stay active.
		foreach (string hidden in new[] { "maskPause", "panelCommit", "panelCommitAuto", "panelAbandon", "panelFinish", "progress" }) go.Child(hidden).SetActive(false);
		sim.to = new Color(0, 0, 0, 0.5f);
		sim.panelLoginInstantiate = login;
		// The wrong-answer view of a mock exam is a question screen with no extra paths, and it is
		// made into its own prefab.
		GameObject wrong = QuestionScreen<PanelSimWrong>();
		sim.panelSimWrongInstantiate = Prefab(wrong);
		return Prefab(go);
	}

	// The mock-exam home: the subject, licence and student lines, the rules dialog with its sure button.
	public static GameObject PanelSimulationHomePrefab(GameObject login, GameObject simulation)
	{
		// The sure button of the rules dialog is the only wired button here. buttonRole and
		// buttonStart get sprites but no message names.
		GameObject go = Inactive("PanelSimulationHome", "buttonRole", "buttonStart", "schoolName", "kemu", "type", "info", "panelHint/mask", "panelHint/hint/text",
			"panelHint/hint/buttonSure");
		PanelSimulationHome home = go.AddComponent<PanelSimulationHome>();
		home.buttonRole = go.Child("buttonRole");
		home.buttonRole.AddComponent<tk2dSprite>();
		home.buttonStart = go.Child("buttonStart");
		home.buttonStart.AddComponent<tk2dSlicedSprite>();
		home.buttonSure = go.Child("panelHint/hint/buttonSure");
		home.buttonSure.AddComponent<tk2dSlicedSprite>();
		Button(go, "panelHint/hint/buttonSure", "onButtonSureDown", "onButtonSureUp", "onButtonSureClick");
		home.panelHint = go.Child("panelHint");
		// The rules dialog starts hidden. Its mask, hint and text are filled below while it is
		// inactive.
		home.panelHint.SetActive(false);
		home.hint = go.Child("panelHint/hint");
		home.mask = Add<tk2dSlicedSprite>(go, "panelHint/mask");
		home.schoolNameText = Add<tk2dTextMesh>(go, "schoolName");
		home.kemuText = Add<tk2dTextMesh>(go, "kemu");
		home.type = Add<tk2dTextMesh>(go, "type");
		home.info = Add<tk2dTextMesh>(go, "info");
		home.hintText = Add<tk2dTextMesh>(go, "panelHint/hint/text");
		home.panelLoginInstantiate = login;
		home.PanelSimulationInstantiate = simulation;
		home.to = new Color(0, 0, 0, 0.5f);
		return Prefab(go);
	}

	// The exam records: a scroll of record tiles, the "no records" line and the clear dialog; a tile opens PanelReview.
	public static GameObject PanelResultPrefab(GameObject home)
	{
		// The records list scrolls panelScroll/content. The clear dialog starts hidden, as in
		// ChaptersPrefab.
		GameObject go = Inactive("PanelResult", "none", "panelScroll/content", "panelClear/mask", "panelClear/hint", "pTop");
		PanelResult result = go.AddComponent<PanelResult>();
		result.none = go.Child("none");
		result.panelScroll = go.Child("panelScroll");
		result.panelScroll.AddComponent<tk2dUIScrollableArea>().contentContainer = go.Child("panelScroll/content");
		result.panelClear = go.Child("panelClear");
		result.panelClear.SetActive(false);
		result.maskClear = Add<tk2dSlicedSprite>(go, "panelClear/mask");
		result.hint = go.Child("panelClear/hint");
		result.pTop = go.Child("pTop");
		result.colorRight = StaticValues.dayRightColor;
		result.colorWrong = StaticValues.dayWrongColor;
		// A record tile is tapped through its tk2dUIItem and shows score, used time, exam time and
		// title as text meshes.
		GameObject tile = Inactive("record", "score", "useTime", "examTime", "title");
		tile.AddComponent<tk2dUIItem>();
		tile.AddComponent<tk2dSlicedSprite>();
		foreach (string t in new[] { "score", "useTime", "examTime", "title" }) Add<tk2dTextMesh>(tile, t);
		result.tileInstantiate = Prefab(tile);
		// Reviewing a record opens a question screen that also knows the mock-exam home passed in
		// here.
		GameObject review = QuestionScreen<PanelReview>();
		review.GetComponent<PanelReview>().panelSimulationHomeInstantiate = home;
		result.panelReviewInstantiate = Prefab(review);
		return Prefab(go);
	}

	// The login panel: the ID page and the school list that the school service fills.
	public static GameObject PanelLoginPrefab()
	{
		// The ID page and the school page are siblings under the root. The school tile prefab
		// below becomes tileInstantiate.
		GameObject go = Inactive("PanelLogin", "panelID/id", "panelID/school", "panelID/buttonLogin/t", "panelSchool/content", "panelSchool/search",
			"pTop", "buttonReflesh", "title", "progress");
		PanelLogin login = go.AddComponent<PanelLogin>();
		login.panelID = go.Child("panelID");
		login.panelSchool = go.Child("panelSchool");
		login.panelSchool.AddComponent<tk2dUIScrollableArea>().contentContainer = go.Child("panelSchool/content");
		login.pTop = go.Child("pTop");
		login.buttonReflesh = go.Child("buttonReflesh");
		login.buttonLogin = go.Child("panelID/buttonLogin");
		// The login button's label is set here because no script writes it.
		Add<tk2dTextMesh>(go, "panelID/buttonLogin/t").text = "登录";
		login.title = go.Child("title");
		login.title.AddComponent<tk2dSprite>();
		login.idText = Add<tk2dTextMesh>(go, "panelID/id");
		login.selectSchool = Add<tk2dTextMesh>(go, "panelID/school");
		login.searchText = Add<tk2dTextMesh>(go, "panelSchool/search");
		login.progress = go.Child("progress");
		GameObject tile = Inactive("school", "t");
		tile.AddComponent<tk2dUIItem>();
		tile.AddComponent<tk2dSlicedSprite>();
		Add<tk2dTextMesh>(tile, "t");
		login.tileInstantiate = Prefab(tile);
		return Prefab(go);
	}

	// The role menu: the header line1, the lines line2..line7 (tk2dButtons), the day/night line8 and the back button.
	public static GameObject PanelRolePrefab(GameObject login)
	{
		// line1..line7 and line8 are children of moveContent. Only the first seven are in
		// role.lines.
		GameObject go = Inactive("PanelRole", "mask", "buttonBack", "moveContent/line1/role", "moveContent/line1/t1", "moveContent/line1/t2",
			"moveContent/line2/type", "moveContent/line3", "moveContent/line4/t", "moveContent/line5", "moveContent/line6", "moveContent/line7",
			"moveContent/line8/buttonLight", "moveContent/line8/role");
		PanelRole role = go.AddComponent<PanelRole>();
		// The root has a collider of 6.4 by 9.6, the same size as PanelList's.
		go.AddComponent<BoxCollider>().size = new Vector3(6.4f, 9.6f, 1);
		role.mask = Add<tk2dSlicedSprite>(go, "mask");
		role.buttonBack = go.Child("buttonBack");
		role.buttonBack.AddComponent<tk2dButton>();
		role.moveContent = go.Child("moveContent");
		// Range(1, 7) gives line1..line7. Each one gets a tk2dButton and a sliced sprite and is
		// moved to z -1.
		role.lines = Enumerable.Range(1, 7).Select(i => go.Child("moveContent/line" + i)).ToArray();
		foreach (GameObject line in role.lines)
		{
			line.AddComponent<tk2dButton>();
			line.AddComponent<tk2dSlicedSprite>();
			line.transform.localPosition = new Vector3(0, 0, -1);
		}
		Add<tk2dSprite>(go, "moveContent/line1/role");
		// Text meshes go on the two header lines, line2's type, line4's text and line8's light
		// button, which is the only item wired by a message name (onButtonLight).
		foreach (string t in new[] { "line1/t1", "line1/t2", "line2/type", "line4/t", "line8/buttonLight" }) Add<tk2dTextMesh>(go, "moveContent/" + t);
		Add<tk2dSprite>(go, "moveContent/line8/role");
		role.line8 = go.Child("moveContent/line8");
		Scenes.Wire(go, "moveContent/line8/buttonLight", "onButtonLight");
		role.panelLoginInstantiate = login;
		role.panelInfoInstantiate = InfoPrefab();
		// One video page prefab is shared by the three download managers, for licences 1, 2 and 3.
		GameObject video = VideoPrefab();
		role.panelVideoDownloadInstantiate = VideoDownloadPrefab(1, video);
		role.panelVideoDownload2Instantiate = VideoDownloadPrefab(2, video);
		role.panelVideoDownload3Instantiate = VideoDownloadPrefab(3, video);
		// The role menu reuses the "select" screen from Scenes. It is flagged as a re-select and
		// turned into a prefab, which is why SelectScreen builds it inactive.
		GameObject select = Scenes.SelectScreen();
		select.GetComponent<PageSelect>().isReSelect = true;
		role.panelSelectInstantiate = Prefab(select);
		role.to = new Color(0, 0, 0, 0.5f);
		return Prefab(go);
	}

	/// <summary>
	/// GetField with no binding flags finds only public fields. A name the type lacks makes
	/// GetField return null and the call throw, and a value of the wrong type makes SetValue throw.
	/// </summary>
	static void Set(object component, string field, object value)
	{
		component.GetType().GetField(field).SetValue(component, value);
	}

	// A screen of buttons with a count (PanelFav, PanelIncorrect, PanelSpecial's chapters): each sends
	// onButtonDown, onButtonUp and onButtonPress, and has the children "t" and "num".
	static GameObject[] CountButtons(GameObject screen, string parent, params string[] names)
	{
		// The returned array follows the order of names. An empty parent puts the buttons directly
		// under the screen root.
		return names.Select(n =>
		{
			string path = parent == "" ? n : parent + "/" + n;
			// Grow adds "t" and "num" below the button, creating the button itself if it is not
			// there yet.
			Scenes.Grow(screen, path + "/t", path + "/num");
			Add<tk2dSlicedSprite>(screen, path);
			// The messages go to the screen root, so the panel script receives onButtonPress from
			// any of these buttons and must tell them apart itself.
			Button(screen, path, "onButtonDown", "onButtonUp", "onButtonPress");
			Add<tk2dTextMesh>(screen, path + "/t");
			Add<tk2dTextMesh>(screen, path + "/num");
			return screen.Child(path);
		}).ToArray();
	}

	// The favourites (PanelFav) or wrong-answer book (PanelIncorrect) of a licence: "all", Chapter1..4, Chapter0
	// for the licence's own knowledge, and the clear dialog; PanelIncorrect adds its auto-remove switch.
	public static GameObject ChaptersPrefab<T>(GameObject panelExam) where T : MonoBehaviour
	{
		// The same tree is used for PanelFav and PanelIncorrect. The "switch" children are created
		// for both but stored only for PanelIncorrect.
		GameObject go = Inactive(typeof(T).Name, "panelClear/mask", "panelClear/hint", "switch", "switch/auto");
		T panel = go.AddComponent<T>();
		// buttons[0] is "all", buttons[1..4] are Chapter1..4 and buttons[5] is Chapter0, which
		// becomes buttonOnly.
		GameObject[] buttons = CountButtons(go, "", "all", "Chapter1", "Chapter2", "Chapter3", "Chapter4", "Chapter0");
		Set(panel, "buttonAll", buttons[0]);
		// Skip(1).Take(4) keeps Chapter1..Chapter4 and leaves out both "all" and Chapter0.
		Set(panel, "buttonsChapter", buttons.Skip(1).Take(4).ToArray());
		Set(panel, "buttonOnly", buttons[5]);
		Set(panel, "panelExamInstantiate", panelExam);
		Set(panel, "panelClear", go.Child("panelClear"));
		go.Child("panelClear").SetActive(false);
		Set(panel, "maskClear", Add<tk2dSlicedSprite>(go, "panelClear/mask"));
		Set(panel, "hint", go.Child("panelClear/hint"));
		Set(panel, "to", new Color(0, 0, 0, 0.5f));
		// Only PanelIncorrect stores the switch and gives its "auto" child a sprite and an
		// animator.
		if (panel is PanelIncorrect incorrect)
		{
			incorrect.buttonSwitch = go.Child("switch");
			incorrect.switchAuto = go.Child("switch/auto");
			incorrect.switchAuto.AddComponent<tk2dSprite>();
			incorrect.switchAuto.AddComponent<tk2dSpriteAnimator>();
		}
		return Prefab(go);
	}

	// Special practice: the category buttons "1".."4" (标志, 图片, 文字, 多选) and "0" for the chapters, and the
	// chapter page.
	public static GameObject PanelSpecialPrefab(GameObject panelExam)
	{
		// The category page and the chapter page are siblings. The buttons on each are made by
		// CountButtons.
		GameObject go = Inactive("PanelSpecial", "title", "panelType", "panelChapter");
		PanelSpecial panel = go.AddComponent<PanelSpecial>();
		panel.title = go.Child("title");
		panel.title.AddComponent<tk2dSprite>();
		panel.panelType = go.Child("panelType");
		panel.panelChapter = go.Child("panelChapter");
		// Buttons "1".."4" are named by number, and their labels are written into "t" here.
		panel.buttons = CountButtons(go, "panelType", "1", "2", "3", "4");
		string[] names = { "标志", "图片", "文字", "多选" };
		for (int i = 0; i < 4; i++) panel.buttons[i].Child("t").GetComponent<tk2dTextMesh>().text = names[i];
		// Button "0" is made and wired to the panel but not stored, so the panel knows it only
		// through the messages it sends.
		CountButtons(go, "panelType", "0");
		// Chapter1..4 become buttonsChapter and Chapter0 becomes buttonOnly, the same split
		// ChaptersPrefab uses.
		GameObject[] chapters = CountButtons(go, "panelChapter", "Chapter1", "Chapter2", "Chapter3", "Chapter4", "Chapter0");
		panel.buttonsChapter = chapters.Take(4).ToArray();
		panel.buttonOnly = chapters[4];
		panel.panelExamInstantiate = panelExam;
		return Prefab(go);
	}

	// Practice statistics: the counts and percentages, the pie, the share and the two practice buttons.
	public static GameObject PanelPracticePrefab(GameObject panelExam)
	{
		GameObject go = Inactive("PanelPractice", "pie", "contentDown", "right", "wrong", "none", "rightPer", "wrongPer", "nonePer");
		PanelPractice panel = go.AddComponent<PanelPractice>();
		// The pie is a CallDraw with a MeshRenderer on the same object.
		panel.pie = Add<CallDraw>(go, "pie");
		Add<MeshRenderer>(go, "pie");
		panel.contentDown = go.Child("contentDown");
		panel.rightText = Add<tk2dTextMesh>(go, "right");
		panel.wrongText = Add<tk2dTextMesh>(go, "wrong");
		panel.noneText = Add<tk2dTextMesh>(go, "none");
		panel.rightTextPer = Add<tk2dTextMesh>(go, "rightPer");
		panel.wrongTextPer = Add<tk2dTextMesh>(go, "wrongPer");
		panel.noneTextPer = Add<tk2dTextMesh>(go, "nonePer");
		// The two practice buttons are wired but not stored, as with button "0" in PanelSpecial.
		CountButtons(go, "contentDown", "buttonShunxu", "buttonSuiji");
		panel.panelExamInstantiate = panelExam;
		return Prefab(go);
	}

	// A practice page of the main screen (PageMain2 for 科目一, PageMain5 for 科目四) with its buttons b1..b10 and
	// the panels they open.
	static GameObject PracticePage<T>(string name, GameObject p2, GameObject p3, GameObject panelList, GameObject panelExam, GameObject login) where T : MonoBehaviour
	{
		GameObject go = Scenes.Make(name);
		go.SetActive(false);
		T page = go.AddComponent<T>();
		go.AddComponent<tk2dUIScrollableArea>();
		// Frames 1..10 each hold a button b1..b10. Frames 5 and 10 get a plain sprite and the
		// others a sliced sprite; the b items carry no message names.
		GameObject[] buttons = Enumerable.Range(1, 10).Select(i =>
		{
			Scenes.Grow(go, "frame" + i + "/b" + i);
			if (i == 5 || i == 10) Add<tk2dSprite>(go, "frame" + i);
			else Add<tk2dSlicedSprite>(go, "frame" + i);
			Add<tk2dUIItem>(go, "frame" + i + "/b" + i);
			return go.Child("frame" + i + "/b" + i);
		}).ToArray();
		// Set needs PageMain2 and PageMain5 to declare every field named here, including the nine
		// level fields below.
		Set(page, "buttons", buttons);
		Set(page, "p2", p2);
		Set(page, "p3", p3);
		Set(page, "panelList", panelList);
		Set(page, "panelExamInstantiate", panelExam);
		// Each practice page builds its own statistics, mock-exam and records panels; only
		// panelList, panelExam and login are shared.
		Set(page, "panelPracticeInstantiate", PanelPracticePrefab(panelExam));
		// The mock exam is built first so that its home can hold it, and the home is built before
		// the records panel because a record's review opens it.
		GameObject home = PanelSimulationHomePrefab(login, PanelSimulationPrefab(login));
		Set(page, "panelSimulationHomeInstantiate", home);
		Set(page, "panelResultInstantiate", PanelResultPrefab(home));
		// Levels 1, 2 and 3 give fields such as panelFavInstantiateL1. That makes nine separate
		// panel prefabs per practice page, all opening the same question screen.
		foreach (int l in new[] { 1, 2, 3 })
		{
			Set(page, "panelFavInstantiateL" + l, ChaptersPrefab<PanelFav>(panelExam));
			Set(page, "panelIncorrectInstantiateL" + l, ChaptersPrefab<PanelIncorrect>(panelExam));
			Set(page, "panelSpecialInstantiateL" + l, PanelSpecialPrefab(panelExam));
		}
		// Activated only after every field is set; Main then moves the page under contentUp.
		go.SetActive(true);
		return go;
	}

	// The main page: the title and role icon, six pages (tabs 2 and 5 the practice pages, the others plain
	// receivers), the six tab buttons "1".."6", the share buttons and the answer sheet.
	public static PageMainControl Main()
	{
		// These children must exist before the pages are built, because the pages read p2, p3,
		// pTop, buttonRole and contentUp from the PageMainControl.
		GameObject go = Scenes.Make("pageMain", "pTop", "p2", "p3", "contentUp/title", "contentUp/buttonRole/buttonTopic/buttonTopic2D",
			"contentDown", "adBanner", "share");
		go.SetActive(false);
		PageMainControl main = go.AddComponent<PageMainControl>();
		main.pTop = go.Child("pTop");
		// pTop sits at y 4.8, p2 at 3.6 and p3 at -3.7.
		main.pTop.transform.localPosition = new Vector3(0, 4.8f, 0);
		main.p2 = go.Child("p2");
		main.p2.transform.localPosition = new Vector3(0, 3.6f, 0);
		main.p3 = go.Child("p3");
		main.p3.transform.localPosition = new Vector3(0, -3.7f, 0);
		main.contentUp = go.Child("contentUp");
		main.contentDown = go.Child("contentDown");
		main.title = go.Child("contentUp/title");
		main.title.AddComponent<tk2dSprite>();
		main.buttonRole = go.Child("contentUp/buttonRole");
		main.buttonRole.AddComponent<tk2dSprite>();
		Add<BoxCollider>(go, "contentUp/buttonRole/buttonTopic");
		Add<MeshRenderer>(go, "contentUp/buttonRole/buttonTopic");
		Add<SpriteRenderer>(go, "contentUp/buttonRole/buttonTopic/buttonTopic2D");
		main.adBanner = go.Child("adBanner");
		main.adBanner.AddComponent<tk2dSlicedSprite>();
		// Tab i sits at x = -3.2 + i, from -2.2 for tab 1 to 2.8 for tab 6, all at y -4.4.
		main.buttonDown = Enumerable.Range(1, 6).Select(i =>
		{
			GameObject b = Scenes.Grow(go, "contentDown/" + i + "/t", "contentDown/" + i + "/pic").Child("contentDown/" + i);
			b.transform.localPosition = new Vector3(-3.2f + i, -4.4f, 0);
			b.AddComponent<BoxCollider>();
			b.AddComponent<tk2dButton>();
			b.AddComponent<ColorSave>();
			b.AddComponent<MeshRenderer>();
			// The labels are indexed by i - 1, so tab 1 gets an empty label and tab 6 gets "更多".
			Add<tk2dTextMesh>(b, "t").text = new[] { "", "科目一", "科目二", "科目三", "科目四", "更多" }[i - 1];
			Add<SpriteRenderer>(b, "pic");
			Add<BoxCollider>(b, "pic");
			// Each tab's picture gets a collider and starts hidden. Tabs 1 and 6 have theirs wired
			// at the end of Main.
			b.Child("pic").SetActive(false);
			return b;
		}).ToArray();
		foreach (string share in new[] { "buttonQQ", "buttonFriend", "buttonSpace", "buttonWechat" })
			Scenes.Wire(Scenes.Grow(go, "share/" + share), "share/" + share, "onShare");
		// These three objects are built once and shared by both practice pages; login also goes to
		// the role menu.
		GameObject panelList = PanelList();
		GameObject panelExam = PanelExamPrefab();
		GameObject login = PanelLoginPrefab();
		main.panelRoleInstantiate = PanelRolePrefab(login);
		main.page = new GameObject[6];
		// buttonBack must exist before the article and lesson pages are built, since they look it
		// up under contentUp.
		Scenes.Grow(go, "contentUp/buttonBack");
		main.page[0] = ArticlePage<PageMain1>("page1", main, "a1", "a2");
		main.page[1] = PracticePage<PageMain2>("page2", main.p2, main.p3, panelList, panelExam, login);
		main.page[2] = LessonPage<PageMain3>("page3", main);
		main.page[3] = LessonPage<PageMain4>("page4", main);
		main.page[4] = PracticePage<PageMain5>("page5", main.p2, main.p3, panelList, panelExam, login);
		main.page[5] = ArticlePage<PageMain6>("page6", main, "m1", "m2");
		// The pages are built at the top level and moved under contentUp afterwards. Each one is
		// already active by then.
		foreach (GameObject page in main.page) page.transform.parent = main.contentUp.transform;
		main.panelTopicInstantiate = TopicPrefab<PanelTopic>();
		main.panelTopic2Instantiate = TopicPrefab<PanelTopic2>();
		// The topic button sends onTopic to pageMain. The pictures of tabs 6 and 1 send their
		// down, up and click messages to pageMain too.
		Scenes.Wire(go, "contentUp/buttonRole/buttonTopic", "onTopic");
		Button(go, "contentDown/6/pic", "onDownPage6", "onUpPage6", "onClickPage6");
		Button(go, "contentDown/1/pic", "onDownPage1", "onUpPage1", "onClickPage1");
		go.SetActive(true);
		return main;
	}

	// Tab 1 (PageMain1) or tab 6 (PageMain6): items that open a page in the web view; tab 6 adds the CPA picture
	// and the "cpa" ad card.
	static GameObject ArticlePage<T>(string name, PageMainControl main, params string[] items) where T : MonoBehaviour
	{
		// Both tab types get "htmlBox" and "CPA", but only PageMain6 stores and sets up CPA.
		GameObject go = Inactive(name, "htmlBox", "CPA");
		T page = go.AddComponent<T>();
		go.AddComponent<tk2dUIScrollableArea>();
		foreach (string item in items)
		{
			// Grow returns the page root, so the sliced sprite and the tk2dUIItem both land on the
			// item child, not on the root.
			Add<tk2dSlicedSprite>(Scenes.Grow(go, item), item);
			Add<tk2dUIItem>(go, item);
		}
		// buttons follows the order of items: a1, a2 on tab 1 and m1, m2 on tab 6.
		Set(page, "buttons", items.Select(i => go.Child(i)).ToArray());
		Set(page, "htmlBox", go.Child("htmlBox"));
		go.Child("htmlBox").AddComponent<BoxCollider>();
		go.Child("htmlBox").SetActive(false);
		Set(page, "buttonRole", main.buttonRole);
		Set(page, "buttonBack", main.contentUp.Child("buttonBack"));
		// pTop, p2 and p3 are copied from the PageMainControl by reflection. Both scripts must
		// have public fields with these names.
		foreach (string p in new[] { "pTop", "p2", "p3" }) Set(page, p, main.GetType().GetField(p).GetValue(main));
		// Tab 6 also knows the main page object, a close button, the CPA picture (its collider
		// starts off) and a NativeCard of its own.
		if (page is PageMain6 six)
		{
			six.panelMain = main.gameObject;
			six.buttonClose = Scenes.Grow(go, "buttonClose").Child("buttonClose");
			six.CPA = go.Child("CPA");
			six.CPA.AddComponent<tk2dUIItem>();
			six.CPA.AddComponent<SpriteRenderer>();
			six.CPA.AddComponent<BoxCollider>().enabled = false;
			six.native = Scenes.NativeCard(go.transform);
		}
		go.SetActive(true);
		return go;
	}

	// Tab 3 (PageMain3, 科目二) or tab 4 (PageMain4, 科目三): an article button, nine video buttons v1..v9 and the
	// download manager of each licence; tab 4 adds the drill buttons "1" (light) and "2" (voice).
	static GameObject LessonPage<T>(string name, PageMainControl main) where T : MonoBehaviour
	{
		// tDown is the scrollable list of video buttons. htmlBox starts hidden, as it does on the
		// article pages.
		GameObject go = Inactive(name, "pDownTop", "htmlBox", "h1", "tDown", "s1", "s2");
		T page = go.AddComponent<T>();
		go.AddComponent<tk2dUIScrollableArea>();
		Add<tk2dUIScrollableArea>(go, "tDown");
		Add<tk2dButton>(go, "h1");
		// The only article button, "h1", is a tk2dButton.
		Set(page, "htmlButtons", new[] { go.Child("h1") });
		// v1..v9 each get a tk2dUIItem, a sprite and a text mesh at "t"; videoButtons keeps them
		// in that order.
		Set(page, "videoButtons", Enumerable.Range(1, 9).Select(i =>
		{
			GameObject v = Scenes.Grow(go, "tDown/v" + i + "/t").Child("tDown/v" + i);
			v.AddComponent<tk2dUIItem>();
			v.AddComponent<tk2dSprite>();
			Add<tk2dTextMesh>(v, "t");
			return v;
		}).ToArray());
		foreach (string p in new[] { "pDownTop", "htmlBox", "tDown" }) Set(page, p, go.Child(p));
		go.Child("htmlBox").SetActive(false);
		Set(page, "buttonRole", main.buttonRole);
		Set(page, "buttonBack", main.contentUp.Child("buttonBack"));
		foreach (string p in new[] { "pTop", "p2", "p3" }) Set(page, p, main.GetType().GetField(p).GetValue(main));
		// Each lesson page gets its own video page, and the three download managers built for it
		// share that one page.
		GameObject video = VideoPrefab();
		Set(page, "panelVideoInstantiate", video);
		Set(page, "panelVideoDownloadInstantiate", VideoDownloadPrefab(1, video));
		Set(page, "panelVideoDownload2Instantiate", VideoDownloadPrefab(2, video));
		Set(page, "panelVideoDownload3Instantiate", VideoDownloadPrefab(3, video));
		// Only tab 4 gets the drill buttons "drills/1" and "drills/2", the sprites s1 and s2 and
		// the drills panel.
		if (page is PageMain4 four)
		{
			four.buttons = new[] { "1", "2" }.Select(n =>
			{
				GameObject b = Scenes.Grow(go, "drills/" + n).Child("drills/" + n);
				b.AddComponent<tk2dButton>();
				b.AddComponent<tk2dSlicedSprite>();
				return b;
			}).ToArray();
			four.s1 = go.Child("s1");
			four.s1.AddComponent<tk2dSprite>();
			four.s2 = go.Child("s2");
			four.s2.AddComponent<tk2dSprite>();
			four.panelVoiceInstantiate = VoicePrefab();
		}
		go.SetActive(true);
		return go;
	}

	// One set of player controls (VideoController).
	static VideoController Controls(GameObject player, string path)
	{
		// The normal and full-screen players each build the same nine children under their own
		// path.
		Scenes.Grow(player, path + "/play", path + "/jindu", path + "/progress", path + "/full", path + "/currentTime", path + "/fullTime",
			path + "/title", path + "/up", path + "/down");
		VideoController c = Add<VideoController>(player, path);
		c.play = player.Child(path + "/play");
		c.play.AddComponent<tk2dSprite>();
		c.jindu = player.Child(path + "/jindu");
		c.jindu.AddComponent<tk2dButton>();
		c.progress = Add<tk2dSlicedSprite>(player, path + "/progress");
		c.full = player.Child(path + "/full");
		c.currentTime = Add<tk2dTextMesh>(player, path + "/currentTime");
		c.fullTime = Add<tk2dTextMesh>(player, path + "/fullTime");
		c.title = Add<tk2dTextMesh>(player, path + "/title");
		c.up = player.Child(path + "/up");
		c.up.AddComponent<tk2dCameraAnchor>();
		c.down = player.Child(path + "/down");
		c.down.AddComponent<tk2dCameraAnchor>();
		// The progress handle runs between x -2.8 and 2.8, and the bar has a length of 560.
		c.jinduLeft = -2.8f;
		c.jinduRight = 2.8f;
		c.progressLength = 560;
		return c;
	}

	// The video page (VideoControl): the player (MyVideo) above, the lesson's web page below, the tips bar.
	static GameObject VideoPrefab()
	{
		GameObject go = Inactive("VideoControl", "pTopVideo", "pTopTips", "tips", "video", "player/percent", "player/buttonTouch", "player/buttonMiddle",
			"player/timer", "player/controlCenter", "player/preview");
		VideoControl control = go.AddComponent<VideoControl>();
		go.AddComponent<tk2dSlicedSprite>();
		control.pTopVideo = go.Child("pTopVideo");
		control.pTopTips = go.Child("pTopTips");
		control.tips = go.Child("tips");
		// The player script is on "player", but its video surface is the sibling "video" and its
		// parent is the video page root.
		MyVideo video = control.myVideo = Add<MyVideo>(go, "player");
		video.myParent = go.transform;
		video.tips = control.tips;
		video.video = go.Child("video");
		video.video.AddComponent<MediaPlayerCtrl>();
		video.video.AddComponent<MeshRenderer>();
		video.percent = go.Child("player/percent");
		video.percent.AddComponent<tk2dTextMesh>();
		video.buttonTouch = go.Child("player/buttonTouch");
		video.buttonTouch.AddComponent<BoxCollider>();
		video.buttonMiddle = go.Child("player/buttonMiddle");
		video.buttonMiddle.AddComponent<tk2dSprite>();
		video.timer = go.Child("player/timer");
		video.controlCenter = go.Child("player/controlCenter");
		video.preview = go.Child("player/preview");
		video.preview.AddComponent<tk2dSprite>();
		// Two control sets are built, normal and full. The full set starts hidden.
		video.normalController = Controls(go, "player/controlNormal");
		video.fullController = Controls(go, "player/controlFull");
		video.controlNormal = go.Child("player/controlNormal");
		video.controlFull = go.Child("player/controlFull");
		video.controlFull.SetActive(false);
		return Prefab(go);
	}

	// The download manager of a licence: the 科目二 and 科目三 tiles v1..vN, each a TileVideo with its play item
	// "v1", its name, its control button and progress.
	public static GameObject VideoDownloadPrefab(int licence, GameObject video)
	{
		GameObject go = Inactive("PanelVideoDownload", "pTop", "buttonKM2", "buttonKM3", "videoTitle", "panelKM2/content", "panelKM3/content");
		PanelVideoDownload panel = go.AddComponent<PanelVideoDownload>();
		foreach (string p in new[] { "pTop", "buttonKM2", "buttonKM3", "videoTitle", "panelKM2", "panelKM3" }) Set(panel, p, go.Child(p));
		foreach (string p in new[] { "buttonKM2", "buttonKM3", "videoTitle" }) Add<tk2dSprite>(go, p);
		// The video title starts hidden. Both tile lists are scrollable under their own content.
		go.Child("videoTitle").SetActive(false);
		Add<tk2dUIScrollableArea>(go, "panelKM2").contentContainer = go.Child("panelKM2/content");
		Add<tk2dUIScrollableArea>(go, "panelKM3").contentContainer = go.Child("panelKM3/content");
		// These are tile counts per licence. Licence 1 gives 5 科目二 and 9 科目三 tiles, 2 gives 9 and
		// 1, and 3 gives 5 and 2. Any licence outside 1..3 is out of the arrays' range.
		int[] km2 = { 5, 9, 5 }, km3 = { 9, 1, 2 };
		panel.tileKM2 = Tiles(go, "panelKM2/content", km2[licence - 1]);
		panel.tileKM3 = Tiles(go, "panelKM3/content", km3[licence - 1]);
		panel.panelVideoInstantiate = video;
		return Prefab(go);
	}

	/// <summary>
	/// The tiles are named v1..vN under the parent, and the transforms are returned in that order.
	/// </summary>
	static Transform[] Tiles(GameObject go, string parent, int count)
	{
		return Enumerable.Range(1, count).Select(i =>
		{
			string path = parent + "/v" + i;
			Scenes.Grow(go, path + "/v1", path + "/name", path + "/button", path + "/undown", path + "/down", path + "/progress/bar",
				path + "/progress/info", path + "/fileInfo");
			TileVideo tile = Add<TileVideo>(go, path);
			Add<tk2dUIItem>(go, path + "/v1");
			Add<tk2dTextMesh>(go, path + "/name");
			tile.buttonControl = go.Child(path + "/button");
			tile.buttonControl.AddComponent<tk2dSprite>();
			tile.buttonControl.AddComponent<tk2dUIItem>();
			tile.undown = go.Child(path + "/undown");
			tile.down = go.Child(path + "/down");
			tile.progress = go.Child(path + "/progress");
			// Each tile starts with all three states hidden (not downloaded, downloaded, in
			// progress); its scripts choose which one to show.
			foreach (GameObject state in new[] { tile.undown, tile.down, tile.progress }) state.SetActive(false);
			tile.progressBar = Add<tk2dSlicedSprite>(go, path + "/progress/bar");
			// The progress bar is given a length of 400.
			tile.progressLength = 400;
			tile.downloadInfo = Add<tk2dTextMesh>(go, path + "/progress/info");
			tile.fileInfo = Add<tk2dTextMesh>(go, path + "/fileInfo");
			return go.Child(path).transform;
		}).ToArray();
	}

	// The drills: the light tab with light1, light2 and the voice tab with voice1, voice2, and the playing mark.
	static GameObject VoicePrefab()
	{
		GameObject go = Inactive("PanelVoice", "pTop", "buttonLight", "buttonVoice", "panelLight", "panelVoice/content");
		PanelVoice panel = go.AddComponent<PanelVoice>();
		foreach (string p in new[] { "pTop", "buttonLight", "buttonVoice", "panelLight", "panelVoice" }) Set(panel, p, go.Child(p));
		Add<tk2dSprite>(go, "buttonLight");
		Add<tk2dSprite>(go, "buttonVoice");
		Add<tk2dUIScrollableArea>(go, "panelVoice").contentContainer = go.Child("panelVoice/content");
		// A local function that uses the panel root go; each clip gets a tk2dUIItem, a sliced
		// sprite and a MeshRenderer on its "button" child.
		GameObject[] Clips(string parent, params string[] names)
		{
			return names.Select(n =>
			{
				GameObject b = Scenes.Grow(go, parent + "/" + n + "/button", parent + "/" + n + "/t").Child(parent + "/" + n);
				b.AddComponent<tk2dUIItem>();
				b.AddComponent<tk2dSlicedSprite>();
				Add<MeshRenderer>(b, "button");
				return b;
			}).ToArray();
		}
		// The light clips sit directly under panelLight, while the voice clips sit under
		// panelVoice/content, which scrolls.
		panel.buttonLights = Clips("panelLight", "light1", "light2");
		panel.buttonVoices = Clips("panelVoice/content", "voice1", "voice2");
		GameObject mark = Inactive("playing");
		mark.AddComponent<tk2dSpriteAnimator>();
		// The playing mark is a prefab that holds only a sprite animator.
		panel.playVoiceInstantiate = Prefab(mark);
		return Prefab(go);
	}

	// PanelTopic or PanelTopic2: the title, the strip of feed tabs, the close button and the web view's place.
	static GameObject TopicPrefab<T>() where T : MonoBehaviour
	{
		GameObject go = Inactive(typeof(T).Name, "contentUp/titleS", "scroll/content", "banner", "pTop", "buttonClose");
		T panel = go.AddComponent<T>();
		Add<tk2dTextMesh>(go, "contentUp/titleS");
		// The field "scroll" receives the tk2dUIScrollableArea component itself, whereas "content"
		// receives the scroll's content object.
		Set(panel, "scroll", Add<tk2dUIScrollableArea>(go, "scroll"));
		foreach (string p in new[] { "banner", "pTop", "buttonClose" }) Set(panel, p, go.Child(p));
		Set(panel, "content", go.Child("scroll/content"));
		Add<tk2dSlicedSprite>(go, "banner");
		// pressDown uses the day colour for right answers and pressUp the day word colour.
		Set(panel, "pressDown", StaticValues.dayRightColor);
		Set(panel, "pressUp", StaticValues.dayColorWord);
		// A feed tab label is a text mesh with a tk2dUIItem, and is made into its own prefab.
		GameObject label = Inactive("label");
		label.AddComponent<tk2dTextMesh>();
		label.AddComponent<tk2dUIItem>();
		Set(panel, "labelInstantiate", Prefab(label));
		return Prefab(go);
	}

	// The about page: version, website and the three lines that open web pages.
	static GameObject InfoPrefab()
	{
		GameObject go = Inactive("PanelInfo", "version", "website", "title", "pTop", "htmlBox", "line1", "line2", "line2-1");
		PanelInfo info = go.AddComponent<PanelInfo>();
		// The version and website texts are stored as text meshes, while the title gets a sprite
		// and htmlBox starts hidden.
		info.version = Add<tk2dTextMesh>(go, "version");
		info.website = Add<tk2dTextMesh>(go, "website");
		info.title = go.Child("title");
		info.title.AddComponent<tk2dSprite>();
		info.pTop = go.Child("pTop");
		info.htmlBox = go.Child("htmlBox");
		info.htmlBox.SetActive(false);
		// The three lines each send onButtonDown/Up/Click to PanelInfo; "line2-1" is a child name,
		// and it is not set as a field.
		foreach (string line in new[] { "line1", "line2", "line2-1" })
		{
			Add<tk2dSlicedSprite>(go, line);
			Button(go, line, "onButtonDown", "onButtonUp", "onButtonClick");
		}
		return Prefab(go);
	}
}
