using System.Linq;
using UnityEngine;
using Xunit;

// The main screen and question practice for 科目一 and 科目四.
public class PracticeTests
{
	static PageMainControl main;

	static void Open(int licence = 1)
	{
		Screens.Reset(licence);
		main = Screens.Main();
		Host.Run(0.5f);
	}

	static void Tap(GameObject item)
	{
		for (int i = 0; i < 100 && Scene.Locked; i++) Host.Step();
		Assert.True(item.GetComponent<tk2dUIItem>().Click());
		Host.Run(1f);
	}

	[Fact]
	public void MainScreenSwitchesTabsQuitsOnTheSecondBackAndShares()
	{
		Open();
		Assert.Equal(1, Exchange.PageNum);
		Assert.Equal("main_title", main.title.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("role_login", main.buttonRole.GetComponent<tk2dSprite>().CurrentSprite.name);

		Assert.True(main.buttonDown[2].GetComponent<tk2dButton>().Click());
		Host.Run(1f);
		Assert.Equal(3, Exchange.PageNum);
		Assert.Equal("main_title_sub2", main.title.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.True(main.buttonDown[2].GetComponent<tk2dButton>().pressed);
		Assert.False(main.buttonDown[0].GetComponent<tk2dButton>().pressed);
		Assert.Equal(0f, main.page[2].transform.localPosition.x, 3);
		Assert.True(main.buttonDown[5].GetComponent<tk2dButton>().Click());
		Host.Run(1f);
		Assert.Equal("main_title", main.title.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Contains("onCheckNativeAndCPA", main.page[5].GetComponent<PageReceiver>().Received);

		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Assert.Contains("currentActivity.Toast(再按一次返回键退出, 80)", Host.AndroidCalls);
		Assert.False(Host.QuitRequested);
		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Assert.True(Host.QuitRequested);

		Tap(main.transform.Find("share/buttonWechat").gameObject);
		Assert.Contains("currentActivity.SendShare(Wechat, 身边一起学车的小伙伴都在使用【考拉驾考】通过驾考，你还在等什么？, 我正在使用考拉驾考, "
			+ Exchange.AppDownloadHttp + ")", Host.AndroidCalls);
		Scene.NoErrors();
	}

	static PanelExam Practise(int page, string button)
	{
		Tap(main.page[page].transform.Find("frame" + button.Substring(1) + "/" + button).gameObject);
		return GameObject.Find("PanelExam(Clone)").GetComponent<PanelExam>();
	}

	static string Text(GameObject go, string path)
	{
		return go.transform.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	static string Sprite(GameObject go, string path)
	{
		return go.transform.Find(path).GetComponent<tk2dSprite>().CurrentSprite.name;
	}

	static void Answer(PanelExam exam, params string[] options)
	{
		foreach (string o in options) Tap(exam.scrollHMiddle.transform.Find("content/" + o).gameObject);
	}

	// A drag across the question pages from right to left, frame by frame.
	static void SwipeLeft(PanelExam exam)
	{
		for (int i = 0; i < 100 && Scene.Locked; i++) Host.Step();
		Input.mousePosition = new Vector3(500, 480, 0);
		Assert.True(exam.scrollW.GetComponent<tk2dUIItem>().Press());
		for (int x = 440; x >= 200; x -= 60)
		{
			Input.mousePosition = new Vector3(x, 480, 0);
			Host.Step();
		}
		exam.scrollW.GetComponent<tk2dUIItem>().Release();
		Host.Run(1f);
	}

	static PanelList Sheet { get { return GameObject.Find("PanelList").GetComponent<PanelList>(); } }

	[Fact]
	public void SequentialPracticeMarksAnswersMovesOnAndResumes()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		GameObject page = exam.scrollHMiddle;
		Assert.Same(exam.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Assert.StartsWith("第1题", Text(page, "content/question"));
		Assert.Equal("单选", Text(page, "content/typeText"));
		Assert.Equal("减速慢行", Text(page, "content/A/q"));
		Assert.Equal("1/100", Text(exam.buttonNum, "t"));

		Answer(exam, "A");
		Assert.Equal("exam_right", Sprite(page, "content/A/circle"));
		Assert.Equal("r", Exchange.K1_detail[1]);
		Assert.Equal("listRight", Sprite(Sheet.transform.Find("bg/content").GetChild(0).gameObject, "circle"));
		Assert.Equal("1", Sheet.rightText.text);
		Assert.Equal("2/100", Text(exam.buttonNum, "t"));

		page = exam.scrollHMiddle;
		Assert.Equal("多选", Text(page, "content/typeText"));
		Answer(exam, "A", "B", "submit");
		Assert.Equal("exam_wrong", Sprite(page, "content/B/circle"));
		Assert.True(page.transform.Find("content/explain").gameObject.activeSelf);
		Assert.Equal("答案 ： AC", Text(page, "content/explain/an"));
		Assert.Equal(new[] { 2 }, Exchange.K1_incorrect.ToArray());
		Assert.Equal("1", Sheet.wrongText.text);
		Assert.Equal("2/100", Text(exam.buttonNum, "t"));

		SwipeLeft(exam);
		Assert.Equal("3/100", Text(exam.buttonNum, "t"));
		Assert.StartsWith("第3题", Text(exam.scrollHMiddle, "content/question"));
		Assert.Equal("判断", Text(exam.scrollHMiddle, "content/typeText"));
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.True(exam == null);
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);

		LoadData.Load(1);
		Assert.Equal("w", Exchange.K1_detail[2]);
		Assert.Equal(new[] { 2 }, Exchange.K1_incorrect.ToArray());
		exam = Practise(1, "b5");
		Assert.Equal("3/100", Text(exam.buttonNum, "t"));
		Assert.Equal("listWrong", Sprite(Sheet.transform.Find("bg/content").GetChild(1).gameObject, "circle"));
		Scene.NoErrors();
	}

	[Fact]
	public void MultipleChoiceNeedsTwoAnswersAndCountsExactlyTheRightOnes()
	{
		Open();
		UserData.getInstance().SetValueSingle(2, 1, UserData.Type.ShunXu);
		PanelExam exam = Practise(1, "b5");
		GameObject page = exam.scrollHMiddle;
		Assert.True(page.transform.Find("content/submit").gameObject.activeSelf);
		Answer(exam, "A", "submit");
		Assert.Contains("currentActivity.Toast(请选择至少2个答案, 80)", Host.AndroidCalls);
		Assert.False(Exchange.K1_detail.ContainsKey(2));
		Answer(exam, "C", "submit");
		Assert.Equal("r", Exchange.K1_detail[2]);
		Assert.Equal("exam_right", Sprite(page, "content/C/circle"));
		Assert.Equal("exam_circle", Sprite(page, "content/B/circle"));
		Assert.Empty(Exchange.K1_incorrect);
		Scene.NoErrors();
	}

	[Fact]
	public void RandomPracticeKeepsItsOrderAndResumesForSubjectFour()
	{
		Open();
		PanelExam exam = Practise(4, "b1");
		int[] order = Exchange.K4_arrayInt;
		Assert.Equal(Enumerable.Range(1, 50), order.OrderBy(n => n));
		Assert.StartsWith("第" + Exchange.DT4.Rows[order[0] - 1]["ID"] + "题", Text(exam.scrollHMiddle, "content/question"));
		SwipeLeft(exam);
		Assert.Equal("2/50", Text(exam.buttonNum, "t"));
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.Equal(1, Exchange.K4_suiji_index);

		exam = Practise(4, "b1");
		Assert.Same(order, Exchange.K4_arrayInt);
		Assert.Equal("2/50", Text(exam.buttonNum, "t"));
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Exchange.K4_arrayInt = null;
		Exchange.K4_suiji_index = -1;
		exam = Practise(4, "b1");
		Assert.StartsWith("第" + Exchange.DT4.Rows[order[1] - 1]["ID"] + "题", Text(exam.scrollHMiddle, "content/question"));
		Scene.NoErrors();
	}

	[Fact]
	public void MemoriseShowsTheAnswersAndHardPractisesDifficultyFive()
	{
		Open();
		PanelExam exam = Practise(1, "b3");
		GameObject page = exam.scrollHMiddle;
		Assert.True(page.transform.Find("content/explain").gameObject.activeSelf);
		Assert.Equal("exam_right", Sprite(page, "content/A/circle"));
		Assert.Equal("答案 ： A", Text(page, "content/explain/an"));
		Assert.False(Sheet.rightText.transform.parent.gameObject.activeSelf);
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);

		exam = Practise(1, "b4");
		Assert.Equal("1/20", Text(exam.buttonNum, "t"));
		Assert.Equal(Enumerable.Range(0, 20).Select(i => 5 * i + 4), Exchange.special);
		Assert.StartsWith("第4题", Text(exam.scrollHMiddle, "content/question"));
		Assert.Equal("exam_degree_selected", Sprite(exam.scrollHMiddle, "content/explain/star/star5"));
		Scene.NoErrors();
	}

	[Fact]
	public void AnswerSheetShowsMarksAndJumpsToATappedNumber()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		Answer(exam, "B");
		exam.SendMessage("onNum");
		Host.Run(1f);
		PanelList sheet = Sheet;
		Assert.Same(sheet.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Transform tiles = sheet.transform.Find("bg/content");
		Assert.Equal("listWrong", Sprite(tiles.GetChild(0).gameObject, "circle"));
		Assert.Equal("listNone", Sprite(tiles.GetChild(1).gameObject, "circle"));
		Assert.Equal("0", sheet.rightText.text);
		Assert.Equal("1", sheet.wrongText.text);
		Tap(tiles.GetChild(4).gameObject);
		Assert.Equal("5/100", Text(exam.buttonNum, "t"));
		Assert.StartsWith("第5题", Text(exam.scrollHMiddle, "content/question"));
		Assert.Same(exam.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Scene.NoErrors();
	}
}
