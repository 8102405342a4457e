using System.Linq;
using UnityEngine;

// The main page and its panels as the scene and the prefabs hold them: only the objects, fields and child paths
// that the jobs look up. Buttons that the scene wires to a method send it, as a tap on them does.
static class Screens
{
	// A fresh engine and data folder with the first scene's lock screen and ad bridge, and the bank of the licence.
	public static void Reset(int licence)
	{
		Host.Reset();
		Scenes.Locker();
		Scenes.ADInterface();
		UserData.getInstance().initData();
		UserData.getInstance().LicenseTypes = licence;
		Exchange.K1_arrayInt = Exchange.K4_arrayInt = null;
		Exchange.K1_special = Exchange.K4_special = null;
		Exchange.K1_suiji_index = Exchange.K4_suiji_index = -1;
		LoadData.Load(licence);
	}

	static T Add<T>(GameObject root, string path) where T : Component
	{
		return root.Add<T>(path);
	}

	static tk2dUIItem Button(GameObject root, string path, string down, string up, string click)
	{
		tk2dUIItem item = Scenes.Wire(root, path, click);
		item.SendMessageOnDownMethodName = down;
		item.SendMessageOnUpMethodName = up;
		return item;
	}

	static GameObject Prefab(GameObject built)
	{
		return Host.AsAsset(built);
	}

	static GameObject Inactive(string name, params string[] paths)
	{
		GameObject go = Scenes.Make(name, paths);
		go.SetActive(false);
		return go;
	}

	// The settings panel that the question screens open.
	public static GameObject PanelSetPrefab()
	{
		GameObject go = Inactive("PanelSet", "content/switch1", "content/switch2", "content/switch3", "content/switch4", "mask");
		PanelSet panel = go.AddComponent<PanelSet>();
		panel.content = go.Child("content");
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
		panel.to = new Color(0, 0, 0, 0.5f);
		return Prefab(go);
	}

	// The answer sheet: a grid of numbered tiles under bg/content, the counters and the close button.
	public static GameObject PanelList()
	{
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
		Scenes.Wire(go, "bg/top/close", "onBack");
		list.rightText = Add<tk2dTextMesh>(go, "bg/top/right/t");
		list.wrongText = Add<tk2dTextMesh>(go, "bg/top/wrong/t");
		list.colorRight = StaticValues.dayRightColor;
		list.colorWrong = StaticValues.dayWrongColor;
		list.colorNone = StaticValues.dayColorWord;
		list.to = new Color(0, 0, 0, 0.5f);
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
		string[] options = { "A", "B", "C", "D", "E", "F", "G" };
		GameObject go = Scenes.Make(name, new[] { "content/question/type", "content/typeText", "content/pic", "content/fakeVideo", "content/submit/q",
			"content/explain/q", "content/explain/an", "content/explain/t", "content/native/image", "content/native/title", "content/native/logo_left",
			"content/native/logo_right", "content/native/mask" }.Concat(options.SelectMany(o => new[] { "content/" + o + "/circle/t", "content/" + o + "/q" }))
			.Concat(Enumerable.Range(1, 5).Select(i => "content/explain/star/star" + i)).ToArray());
		go.transform.parent = parent;
		Exam exam = go.AddComponent<Exam>();
		go.AddComponent<tk2dUIScrollableArea>().contentContainer = go.Child("content");
		exam.buttonDownColor = StaticValues.dayButtonDownColor;
		exam.buttonUpColor = StaticValues.dayButtonUpColor;
		exam.rightColor = StaticValues.dayRightColor;
		exam.wrongColor = StaticValues.dayWrongColor;
		exam.noneColor = StaticValues.dayColorWord;
		exam.question = go.Child("content/question");
		exam.question.AddComponent<tk2dTextMesh>();
		Add<tk2dSprite>(go, "content/question/type");
		exam.typeText = go.Child("content/typeText");
		exam.typeText.AddComponent<tk2dTextMesh>();
		exam.pic = go.Child("content/pic");
		exam.pic.AddComponent<SpriteRenderer>();
		exam.pic.AddComponent<BoxCollider>();
		Scenes.Wire(go, "content/pic", "onPicClick");
		exam.fakeVideo = go.Child("content/fakeVideo");
		exam.fakeVideo.AddComponent<MeshRenderer>();
		exam.videoMaterial = new Material();
		exam.an = options.Select(o => go.Child("content/" + o)).ToArray();
		foreach (string o in options)
		{
			Add<tk2dSlicedSprite>(go, "content/" + o).color = exam.buttonUpColor;
			Button(go, "content/" + o, "onDownAn", "onUpAn", "onClickAn");
			Add<tk2dSprite>(go, "content/" + o + "/circle").SetSprite("exam_circle");
			Add<tk2dTextMesh>(go, "content/" + o + "/circle/t").text = o;
			Add<tk2dTextMesh>(go, "content/" + o + "/q");
		}
		exam.submit = go.Child("content/submit");
		exam.submit.AddComponent<tk2dSlicedSprite>().dimensions = new Vector2(600, 80);
		Scenes.Wire(go, "content/submit", "onClickSubmit");
		Add<tk2dTextMesh>(go, "content/submit/q");
		exam.explain = go.Child("content/explain");
		foreach (string t in new[] { "q", "an", "t", "star" }) Add<tk2dTextMesh>(go, "content/explain/" + t);
		exam.star = Enumerable.Range(1, 5).Select(i => go.Child("content/explain/star/star" + i)).ToArray();
		foreach (GameObject star in exam.star) star.AddComponent<tk2dSprite>();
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
		exam.nativeAdExam = ads;
		exam.touchScaleInstantiate = touchScale;
		return go;
	}

	// The question screen with its three pages, the page view that swipes them, the toast and the settings panel.
	public static GameObject PanelExamPrefab()
	{
		GameObject go = Inactive("PanelExam", "banner", "mask", "buttonFavourite", "buttonNum/t", "native", "video", "scrollW/content");
		PanelExam panel = go.AddComponent<PanelExam>();
		go.AddComponent<tk2dSlicedSprite>();
		panel.banner = go.Child("banner");
		panel.banner.transform.localPosition = new Vector3(0, 4.8f, 0);
		panel.banner.AddComponent<tk2dSlicedSprite>();
		panel.mask = go.Child("mask");
		panel.mask.AddComponent<tk2dSlicedSprite>();
		panel.buttonFavourite = go.Child("buttonFavourite");
		panel.buttonFavourite.AddComponent<tk2dSprite>();
		panel.buttonNum = go.Child("buttonNum");
		Add<tk2dTextMesh>(go, "buttonNum/t");
		panel.native = go.Child("native");
		NativeAdExam ads = panel.native.AddComponent<NativeAdExam>();
		ads.width = 600;
		ads.logoLeftWidth = ads.logoRightWidth = 60;
		panel.video = go.Child("video");
		panel.video.AddComponent<MediaPlayerCtrl>();
		panel.scrollW = go.Child("scrollW");
		PageView view = panel.scrollW.AddComponent<PageView>();
		view.content = go.Child("scrollW/content");
		view.backgroundUIItem = panel.scrollW.AddComponent<tk2dUIItem>();
		GameObject touchScale = Inactive("TouchScale");
		touchScale.AddComponent<TouchScale>();
		touchScale = Prefab(touchScale);
		panel.scrollHLeft = ExamPage("left", view.content.transform, ads, touchScale);
		panel.scrollHMiddle = ExamPage("middle", view.content.transform, ads, touchScale);
		panel.scrollHRight = ExamPage("right", view.content.transform, ads, touchScale);
		panel.panelSetInstantiate = PanelSetPrefab();
		GameObject toast = Inactive("toast", "t");
		Add<tk2dTextMesh>(toast, "t");
		panel.panelFavInstantiate = Prefab(toast);
		return Prefab(go);
	}

	static void Set(object component, string field, object value)
	{
		component.GetType().GetField(field).SetValue(component, value);
	}

	// A screen of buttons with a count (PanelFav, PanelIncorrect, PanelSpecial's chapters): each sends
	// onButtonDown, onButtonUp and onButtonPress, and has the children "t" and "num".
	static GameObject[] CountButtons(GameObject screen, string parent, params string[] names)
	{
		return names.Select(n =>
		{
			string path = parent == "" ? n : parent + "/" + n;
			Scenes.Grow(screen, path + "/t", path + "/num");
			Add<tk2dSlicedSprite>(screen, path);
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
		GameObject go = Inactive(typeof(T).Name, "panelClear/mask", "panelClear/hint", "switch", "switch/auto");
		T panel = go.AddComponent<T>();
		GameObject[] buttons = CountButtons(go, "", "all", "Chapter1", "Chapter2", "Chapter3", "Chapter4", "Chapter0");
		Set(panel, "buttonAll", buttons[0]);
		Set(panel, "buttonsChapter", buttons.Skip(1).Take(4).ToArray());
		Set(panel, "buttonOnly", buttons[5]);
		Set(panel, "panelExamInstantiate", panelExam);
		Set(panel, "panelClear", go.Child("panelClear"));
		go.Child("panelClear").SetActive(false);
		Set(panel, "maskClear", Add<tk2dSlicedSprite>(go, "panelClear/mask"));
		Set(panel, "hint", go.Child("panelClear/hint"));
		Set(panel, "to", new Color(0, 0, 0, 0.5f));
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
		GameObject go = Inactive("PanelSpecial", "title", "panelType", "panelChapter");
		PanelSpecial panel = go.AddComponent<PanelSpecial>();
		panel.title = go.Child("title");
		panel.title.AddComponent<tk2dSprite>();
		panel.panelType = go.Child("panelType");
		panel.panelChapter = go.Child("panelChapter");
		panel.buttons = CountButtons(go, "panelType", "1", "2", "3", "4");
		string[] names = { "标志", "图片", "文字", "多选" };
		for (int i = 0; i < 4; i++) panel.buttons[i].Child("t").GetComponent<tk2dTextMesh>().text = names[i];
		CountButtons(go, "panelType", "0");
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
		panel.pie = Add<CallDraw>(go, "pie");
		Add<MeshRenderer>(go, "pie");
		panel.contentDown = go.Child("contentDown");
		panel.rightText = Add<tk2dTextMesh>(go, "right");
		panel.wrongText = Add<tk2dTextMesh>(go, "wrong");
		panel.noneText = Add<tk2dTextMesh>(go, "none");
		panel.rightTextPer = Add<tk2dTextMesh>(go, "rightPer");
		panel.wrongTextPer = Add<tk2dTextMesh>(go, "wrongPer");
		panel.noneTextPer = Add<tk2dTextMesh>(go, "nonePer");
		CountButtons(go, "contentDown", "buttonShunxu", "buttonSuiji");
		panel.panelExamInstantiate = panelExam;
		return Prefab(go);
	}

	// A practice page of the main screen (PageMain2 for 科目一, PageMain5 for 科目四) with its buttons b1..b10 and
	// the panels they open.
	static GameObject PracticePage<T>(string name, GameObject p2, GameObject p3, GameObject panelList, GameObject panelExam) where T : MonoBehaviour
	{
		GameObject go = Scenes.Make(name);
		go.SetActive(false);
		T page = go.AddComponent<T>();
		go.AddComponent<tk2dUIScrollableArea>();
		GameObject[] buttons = Enumerable.Range(1, 10).Select(i =>
		{
			Scenes.Grow(go, "frame" + i + "/b" + i);
			if (i == 5 || i == 10) Add<tk2dSprite>(go, "frame" + i);
			else Add<tk2dSlicedSprite>(go, "frame" + i);
			Add<tk2dUIItem>(go, "frame" + i + "/b" + i);
			return go.Child("frame" + i + "/b" + i);
		}).ToArray();
		Set(page, "buttons", buttons);
		Set(page, "p2", p2);
		Set(page, "p3", p3);
		Set(page, "panelList", panelList);
		Set(page, "panelExamInstantiate", panelExam);
		Set(page, "panelPracticeInstantiate", PanelPracticePrefab(panelExam));
		foreach (int l in new[] { 1, 2, 3 })
		{
			Set(page, "panelFavInstantiateL" + l, ChaptersPrefab<PanelFav>(panelExam));
			Set(page, "panelIncorrectInstantiateL" + l, ChaptersPrefab<PanelIncorrect>(panelExam));
			Set(page, "panelSpecialInstantiateL" + l, PanelSpecialPrefab(panelExam));
		}
		go.SetActive(true);
		return go;
	}

	// The main page: the title and role icon, six pages (tabs 2 and 5 the practice pages, the others plain
	// receivers), the six tab buttons "1".."6", the share buttons and the answer sheet.
	public static PageMainControl Main()
	{
		GameObject go = Scenes.Make("pageMain", "pTop", "p2", "p3", "contentUp/title", "contentUp/buttonRole/buttonTopic/buttonTopic2D",
			"contentDown", "adBanner", "share");
		go.SetActive(false);
		PageMainControl main = go.AddComponent<PageMainControl>();
		main.pTop = go.Child("pTop");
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
		main.buttonDown = Enumerable.Range(1, 6).Select(i =>
		{
			GameObject b = Scenes.Grow(go, "contentDown/" + i + "/t", "contentDown/" + i + "/pic").Child("contentDown/" + i);
			b.transform.localPosition = new Vector3(-3.2f + i, -4.4f, 0);
			b.AddComponent<BoxCollider>();
			b.AddComponent<tk2dButton>();
			b.AddComponent<ColorSave>();
			b.AddComponent<MeshRenderer>();
			Add<tk2dTextMesh>(b, "t").text = new[] { "", "科目一", "科目二", "科目三", "科目四", "更多" }[i - 1];
			Add<SpriteRenderer>(b, "pic");
			Add<BoxCollider>(b, "pic");
			b.Child("pic").SetActive(false);
			return b;
		}).ToArray();
		foreach (string share in new[] { "buttonQQ", "buttonFriend", "buttonSpace", "buttonWechat" })
			Scenes.Wire(Scenes.Grow(go, "share/" + share), "share/" + share, "onShare");
		GameObject panelList = PanelList();
		GameObject panelExam = PanelExamPrefab();
		main.page = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			if (i == 1) main.page[i] = PracticePage<PageMain2>("page2", main.p2, main.p3, panelList, panelExam);
			else if (i == 4) main.page[i] = PracticePage<PageMain5>("page5", main.p2, main.p3, panelList, panelExam);
			else main.page[i] = Scenes.Make("page" + (i + 1));
			if (i != 1 && i != 4) main.page[i].AddComponent<PageReceiver>();
			main.page[i].transform.parent = main.contentUp.transform;
		}
		go.SetActive(true);
		return main;
	}
}

// The pages of tabs 1, 3, 4 and 6 belong to later screens; here they only take the messages the main page sends.
class PageReceiver : MonoBehaviour
{
	public System.Collections.Generic.List<string> Received = new System.Collections.Generic.List<string>();
	void UIAdjustment(GameObject p3) { Received.Add("UIAdjustment"); }
	void RefleshLayout() { Received.Add("RefleshLayout"); }
	void onBack() { Received.Add("onBack"); }
	void onQuitApp() { Received.Add("onQuitApp"); }
	void onCheckNativeAndCPA() { Received.Add("onCheckNativeAndCPA"); }
	void onDisableNative() { Received.Add("onDisableNative"); }
}
