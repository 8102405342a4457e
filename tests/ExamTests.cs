/*
 * Drives the app's exam, records, login and role-menu panels through the scene host. Each fact
 * calls Open, then taps buttons or sends Unity messages, advances the host clock, and asserts on
 * panel text, sprites, key-receiver focus, recorded Android calls and the exam_result table. Start
 * opens a subject's exam from its home page. AnswerRight and AnswerWrong read the right answer off
 * the current question and tap either those options or others. Records reads stored results
 * straight from the SQLite file. The static main field is written by Open and read by the helpers,
 * so Open has to run before any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

// Mock exams, exam records, login and the role menu.
public class ExamTests
{
	/// <summary>
	/// Page controller of the current launch; Open replaces it, so helpers always act on the scene
	/// started by the running test.
	/// </summary>
	static PageMainControl main;

	/// <summary>
	/// Every fact here uses the default licence 1.
	/// </summary>
	static void Open(int licence = 1)
	{
		main = Scene.Launch(licence);
	}

	static GameObject Button(PanelSimulation sim, string path)
	{
		// Transform.Find returns null for a path that does not exist, so a wrong path fails here
		// with a NullReferenceException instead of a failed assertion.
		return sim.transform.Find(path).gameObject;
	}

	// The exam of a subject from its home page: the rules, then sure.
	static PanelSimulation Start(int kemu)
	{
		// Subject 1 is entered from page[1] and any other value goes through page[4]; Start(4)
		// taps page[4]'s frame10/b10.
		Tap(main.page[kemu == 1 ? 1 : 4].transform.Find("frame10/b10").gameObject);
		GameObject home = Find("PanelSimulationHome");
		// onButtonStart only raises the rules hint; the one-second run lets it show before its
		// sure button is tapped.
		home.SendMessage("onButtonStart");
		Host.Run(1f);
		Tap(home.transform.Find("panelHint/hint/buttonSure").gameObject);
		return Find("PanelSimulation").GetComponent<PanelSimulation>();
	}

	// The letters of the right answer, read off the page's explanation ("答案 ： AC").
	static string Right(GameObject page)
	{
		// Cutting off the prefix's length leaves just the letters, so "答案 ： AC" becomes "AC"; text
		// shorter than the prefix throws ArgumentOutOfRangeException.
		return Text(page, "content/explain/an").Substring("答案 ： ".Length);
	}

	static void Choose(GameObject page, IEnumerable<string> options)
	{
		// A multiple-choice page is known by its "多选" type label and needs a submit tap after its
		// options. Options A and C on such a page become the taps A, C, submit, each followed by
		// half a second.
		bool multi = Text(page, "content/typeText") == "多选";
		foreach (string o in options.Concat(multi ? new[] { "submit" } : new string[0])) Tap(page.transform.Find("content/" + o).gameObject, 0.5f);
	}

	static void AnswerRight(PanelSimulation sim)
	{
		// The answer is read from whatever page scrollHMiddle holds once Settle has returned.
		Settle();
		// Each letter of the answer is tapped as its own option.
		Choose(sim.scrollHMiddle, Right(sim.scrollHMiddle).Select(c => c.ToString()));
	}

	static void AnswerWrong(PanelSimulation sim)
	{
		Settle();
		string right = Right(sim.scrollHMiddle);
		bool multi = Text(sim.scrollHMiddle, "content/typeText") == "多选";
		// The pick always differs from the right answer. On a multiple-choice page the answer "AB"
		// gets A,C and any other answer gets A,B. On a single-choice page the answer "A" gets B
		// and anything else gets A.
		Choose(sim.scrollHMiddle, multi ? (right == "AB" ? new[] { "A", "C" } : new[] { "A", "B" }) : new[] { right == "A" ? "B" : "A" });
	}

	static List<string[]> Records()
	{
		// The table is read directly rather than through the app, so tests see exactly what was
		// stored.
		DbAccess db = new DbAccess("URI=file:" + DataBaseControl.DBPath);
		// Columns come back in this order, which is why tests use index 4 for the answer detail
		// and index 5 for the resume position; ordering by id puts the first stored result first.
		Mono.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("select licenseType, kemu, score, usetime, detail, start from exam_result order by id");
		List<string[]> rows = new List<string[]>();
		while (reader.Read()) rows.Add(Enumerable.Range(0, 6).Select(i => reader.GetString(i)).ToArray());
		// The reader is closed before its connection.
		reader.Close();
		db.CloseSqlConnection();
		return rows;
	}

	[Fact]
	public void MockExamHomeShowsTheSubjectLicenceAndStudentAndStartsTheExam()
	{
		Open();
		// The city is set before the home page opens, because the page writes it into the licence
		// line checked below.
		PlayerPrefs.SetString("LocationCity", "北京");
		Tap(main.page[4].transform.Find("frame10/b10").gameObject);
		GameObject home = Find("PanelSimulationHome");
		Assert.Equal("科目四理论考试", Text(home, "kemu"));
		Assert.Equal("50题，30分钟", Text(home, "info"));
		Assert.Equal("北京 小车（C1，C2，C3）", Text(home, "type"));
		Assert.Equal("驾校宝典学员", Text(home, "schoolName"));
		home.SendMessage("onButtonStart");
		Host.Run(1f);
		Assert.True(home.transform.Find("panelHint").gameObject.activeSelf);
		Assert.Contains("50题错6道", Text(home, "panelHint/hint/text"));
		Tap(home.transform.Find("panelHint/hint/buttonSure").gameObject);
		PanelSimulation sim = Find("PanelSimulation").GetComponent<PanelSimulation>();
		// Starting the exam hands back-key handling to the exam panel.
		Assert.Same(sim.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Assert.Equal("1/50", Text(sim.buttonNum, "t"));
		Scene.NoErrors();
	}

	[Fact]
	public void MockExamCountsDownMarksAnswersAutoSubmitsAtSixWrongAndStoresTheResult()
	{
		Open();
		PanelSimulation sim = Start(4);
		// The 30-minute clock has run two seconds, so it reads 29:58 or thereabouts.
		Host.Run(2f);
		Assert.StartsWith("29:5", sim.timerText.text);
		AnswerRight(sim);
		AnswerRight(sim);
		// The sixth wrong answer is what raises the auto-commit panel checked below.
		for (int i = 0; i < 6; i++) AnswerWrong(sim);
		Assert.Equal("正确  2", sim.rightText.text);
		Assert.Equal("错误  6", sim.wrongText.text);
		Transform tiles = GameObject.Find("PanelList").transform.Find("bg/content");
		// Tiles follow answer order: two right, then the first wrong one.
		Assert.Equal(new[] { "listRight", "listRight", "listWrong" }, Enumerable.Range(0, 3).Select(i => Sprite(tiles.GetChild(i).gameObject, "circle")));
		Assert.True(sim.panelCommitAuto.activeSelf);

		Tap(Button(sim, "panelCommitAuto/bg/buttonFail"));
		// Choosing fail returns the commit mask to its from colour.
		Assert.Equal(sim.from, sim.maskCommitAuto.color);
		Assert.True(sim.panelFinish.activeSelf);
		// Two right answers out of 50 give 4 points, two points per question.
		Assert.Equal("分数:4分", sim.score.text);
		Assert.StartsWith("用时:00分", sim.useTime.text);
		Assert.Equal("fail", sim.an.CurrentClip);
		string[] record = Records().Single();
		// licenseType 1, kemu 4, score 4.
		Assert.Equal(new[] { "1", "4", "4" }, record.Take(3));
		// Detail is a '|' list of "question:mark" pairs; 50 distinct questions, marks r, r, then
		// six w, then n for the first unanswered one.
		string[] answers = record[4].Split('|');
		Assert.Equal(50, answers.Select(a => a.Split(':')[0]).Distinct().Count());
		Assert.Equal(new[] { "r", "r", "w", "w", "w", "w", "w", "w", "n" }, answers.Take(9).Select(a => a.Split(':')[1]));
		Assert.Equal("1", record[5]);
		Scene.NoErrors();
	}

	// A 科目四 exam failed at six wrong answers.
	static PanelSimulation FailSubjectFour()
	{
		PanelSimulation sim = Start(4);
		// Six wrong answers with none right end on the auto-commit panel, and fail then shows the
		// finish panel with score 0.
		for (int i = 0; i < 6; i++) AnswerWrong(sim);
		Tap(Button(sim, "panelCommitAuto/bg/buttonFail"));
		return sim;
	}

	[Fact]
	public void QuittingEarlyAsksAboutTheQuestionsLeftAndReturnsToTheMainPage()
	{
		Open();
		PanelSimulation sim = Start(1);
		AnswerRight(sim);
		// Back does not leave at once; it asks first.
		Back();
		Assert.True(sim.panelAbandon.activeSelf);
		// Subject one has 100 questions, so after one answer 99 remain.
		Assert.Equal("还有99道题没做，确定退出？", sim.abandonText.text);
		Tap(Button(sim, "panelAbandon/bg/buttonContinute"));
		Assert.False(sim.panelAbandon.activeSelf);
		Back();
		Tap(Button(sim, "panelAbandon/bg/buttonQuit"));
		// Unity's == reports a destroyed object as null, which is how the closed panels are
		// detected.
		Assert.True(sim == null);
		Assert.True(Find("PanelSimulationHome") == null);
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Assert.True(main.contentUp.activeSelf);
		// Abandoning stores no result.
		Assert.Empty(Records());
		Scene.NoErrors();
	}

	[Fact]
	public void WrongAnswersOfAnExamShowTheChosenAndTheRightAnswers()
	{
		Open();
		PanelSimulation sim = FailSubjectFour();
		Tap(Button(sim, "panelFinish/Down/buttonWrong"));
		PanelSimWrong wrong = Find("PanelSimWrong").GetComponent<PanelSimWrong>();
		Assert.Same(wrong.gameObject, keyMonitor.getInstance().CurrentReceiver);
		// The review holds only the six wrong questions.
		Assert.Equal("1/6", Text(wrong.buttonNum, "t"));
		GameObject page = wrong.scrollHMiddle;
		string right = Right(page);
		Assert.True(page.transform.Find("content/explain").gameObject.activeSelf);
		// Every right option is circled as right even though it was not chosen.
		foreach (char c in right) Assert.Equal("exam_right", Sprite(page, "content/" + c + "/circle"));
		// AnswerWrong only ever picks from A, B and C, so the wrong mark has to be on one of them.
		Assert.Contains("exam_wrong", new[] { "A", "B", "C" }.Select(o => Sprite(page, "content/" + o + "/circle")));
		Scene.NoErrors();
	}

	[Fact]
	public void AFailedResultIsSharedWithItsScoreAndTitle()
	{
		Open();
		PanelSimulation sim = FailSubjectFour();
		Assert.True(Button(sim, "panelFinish/Down/buttonShareMiddle").activeSelf);
		Tap(Button(sim, "panelFinish/Down/buttonShareMiddle"));
		// The share text carries the 0 score and the title that score earns.
		Assert.Contains(Host.AndroidCalls, c => c.StartsWith("currentActivity.SendShare(All, 我在考拉驾考上用00分") && c.Contains("秒考了0分，获得“马路杀手”的称号"));
		Scene.NoErrors();
	}

	[Fact]
	public void APassedExamIsUploadedToTheSchoolOnlyWhenLoggedInAndKnown()
	{
		// The local school service stands behind every web call until it is disposed at the end of
		// the block.
		using (SchoolService school = new SchoolService())
		{
			Exchange.WebServiceHttpHead = school.BaseAddress;
			Open();
			PanelSimulation sim = Start(4);
			// 45 right answers leave 5 of 50 unanswered and score 90, at two points each.
			for (int i = 0; i < 45; i++) AnswerRight(sim);
			sim.SendMessage("onCommit");
			Host.Run(1f);
			Assert.Equal("还有5道题没做，确定交卷？", sim.commitText.text);
			Tap(Button(sim, "panelCommit/bg/buttonCommit"));
			Assert.Equal("分数:90分", sim.score.text);
			Assert.Equal("pass", sim.an.CurrentClip);
			GameObject upload = Button(sim, "panelFinish/Down/buttonUpload");

			// Without a logged-in user, uploading opens the login panel instead.
			Tap(upload);
			Assert.NotNull(Find("PanelLogin"));
			Back();
			Exchange.UserID = "110101199001011234";
			// A school id the service does not know makes the upload fail with a toast.
			Exchange.UserSchoolID = "9999";
			Tap(upload);
			Assert.Contains("currentActivity.Toast(上传失败,请尝试注销后重新登录, 80)", Host.AndroidCalls);
			Exchange.UserSchoolID = "1102";
			Tap(upload);
			Assert.Contains("currentActivity.Toast(上传成功, 80)", Host.AndroidCalls);
			// The upload sends id, school id, subject name and score joined by '|'.
			Assert.Equal(new[] { "110101199001011234|1102|科目四|90" }, school.Uploads);
			// A successful upload hides the button, so a result goes up once.
			Assert.False(upload.activeSelf);
			Scene.NoErrors();
		}
	}

	[Fact]
	public void ExamRecordsListReviewResumeRetakeAndClear()
	{
		Open();
		// 100 entries: question 1 wrong, 2 to 90 right, 91 to 100 unanswered, for example
		// "1:w|2:r|…|91:n".
		string log = string.Join("|", Enumerable.Range(1, 100).Select(i => i + ":" + (i == 1 ? "w" : i <= 90 ? "r" : "n")).ToArray());
		// Two subject-one results and one subject-four result; the list below only shows the two
		// subject-one ones.
		DataBaseControl.getInstance().updateExamResult("1", "1", "89", "20:05", "2026.12.01 09:30", log);
		DataBaseControl.getInstance().updateExamResult("1", "1", "95", "30:10", "2026.12.02 10:00", log);
		DataBaseControl.getInstance().updateExamResult("1", "4", "96", "10:00", "2026.12.03 11:00", log);
		Tap(main.page[1].transform.Find("frame6/b6").gameObject);
		GameObject records = Find("PanelResult");
		Transform list = records.transform.Find("panelScroll/content");
		Assert.Equal(2, list.childCount);
		Assert.Equal(new[] { "95分", "89分" }, new[] { 0, 1 }.Select(i => Text(list.GetChild(i).gameObject, "score")));
		// 95 earns 驾考标兵 while 89 earns the same title as the failed 0-point share.
		Assert.Equal(new[] { "驾考标兵", "马路杀手" }, new[] { 0, 1 }.Select(i => Text(list.GetChild(i).gameObject, "title")));
		Assert.Equal("30:10", Text(list.GetChild(0).gameObject, "useTime"));
		Assert.Equal("2026.12.02 10:00", Text(list.GetChild(0).gameObject, "examTime"));

		// Opens the 89-point record, the one stored first.
		Tap(list.GetChild(1).gameObject);
		PanelReview review = Find("PanelReview").GetComponent<PanelReview>();
		Assert.Equal("1/100", Text(review.buttonNum, "t"));
		Assert.True(review.scrollHMiddle.transform.Find("content/explain").gameObject.activeSelf);
		Transform tiles = GameObject.Find("PanelList").transform.Find("bg/content");
		Assert.Equal(new[] { "listWrong", "listRight" }, new[] { 0, 1 }.Select(i => Sprite(tiles.GetChild(i).gameObject, "circle")));
		// The right count 89 matches questions 2 to 90 of the log.
		Assert.Equal("89", GameObject.Find("PanelList").GetComponent<PanelList>().rightText.text);
		review.SendMessage("onChangeList", "3");
		Host.Run(1f);
		Assert.Equal("3/100", Text(review.buttonNum, "t"));
		Back();
		// Leaving the review writes the question reached, 3, into the start column of that record.
		Assert.Equal("3", Records()[0][5]);
		Tap(list.GetChild(1).gameObject);
		review = Find("PanelReview").GetComponent<PanelReview>();
		// Reopening the record resumes at the saved question.
		Assert.Equal("3/100", Text(review.buttonNum, "t"));

		review.SendMessage("onRetry");
		Host.Run(1f);
		GameObject home = Find("PanelSimulationHome");
		home.SendMessage("onButtonStart");
		Host.Run(1f);
		Tap(home.transform.Find("panelHint/hint/buttonSure").gameObject);
		PanelSimulation sim = Find("PanelSimulation").GetComponent<PanelSimulation>();
		// A retry is a fresh exam from question 1, and the review it came from is destroyed.
		Assert.Equal("1/100", Text(sim.buttonNum, "t"));
		Assert.StartsWith("第1题", Text(sim.scrollHMiddle, "content/question"));
		Assert.True(review == null);
		Back();
		Tap(Button(sim, "panelAbandon/bg/buttonQuit"));
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);

		Tap(main.page[1].transform.Find("frame6/b6").gameObject);
		records = Find("PanelResult");
		// Clearing asks first; only the yes handler deletes.
		records.SendMessage("onClear");
		Host.Run(1f);
		records.SendMessage("onClearYes");
		Host.Run(1f);
		Assert.True(records.transform.Find("none").gameObject.activeSelf);
		// Clearing from the subject-one list removes only subject-one rows, leaving the
		// subject-four one.
		Assert.Equal(new[] { "4" }, Records().Select(r => r[1]));
		Scene.NoErrors();
	}

	[Fact]
	public void LoginLoadsAndFiltersSchoolsChecksTheFieldsStoresTheStudentAndLogsOut()
	{
		using (SchoolService school = new SchoolService())
		{
			Exchange.WebServiceHttpHead = school.BaseAddress;
			Open();
			main.SendMessage("onRole");
			Host.Run(1f);
			GameObject role = Find("PanelRole");
			Press(role.transform.Find("moveContent/line1").gameObject);
			GameObject login = Find("PanelLogin");
			login.SendMessage("onButtonLogin");
			Assert.Contains("currentActivity.Toast(请输入身份证号码, 80)", Host.AndroidCalls);
			login.SendMessage("onButtonID");
			// The keyboard text is set by hand, and one step lets the login panel pick it up.
			TouchScreenKeyboard.Current.text = "11010119900101123x";
			Host.Step();
			login.SendMessage("onButtonLogin");
			Assert.Contains("currentActivity.Toast(请选择驾校, 80)", Host.AndroidCalls);

			login.SendMessage("onButtonSchool");
			Host.Run(1f);
			Transform schools = login.transform.Find("panelSchool/content");
			// Schools are listed in the order the service returns them.
			Assert.Equal(SchoolService.Schools.Values, Enumerable.Range(0, schools.childCount).Select(i => Text(schools.GetChild(i).gameObject, "t")));
			login.SendMessage("onButtonSearch");
			TouchScreenKeyboard.Current.text = "北京";
			Host.Step();
			// Searching hides non-matching entries rather than removing them; entries are named by
			// school id.
			Assert.Equal(new[] { "1101", "1102" }, Enumerable.Range(0, schools.childCount).Select(i => schools.GetChild(i).gameObject)
				.Where(g => g.activeSelf).Select(g => g.name));
			// The search keyboard is closed before picking a school.
			TouchScreenKeyboard.Current.active = false;
			Tap(schools.Find("1102").gameObject);
			Assert.Equal("北京海淀驾校", Text(login, "panelID/school"));
			login.SendMessage("onButtonLogin");
			Host.Run(1f);
			Assert.Contains("currentActivity.Toast(登录成功, 80)", Host.AndroidCalls);
			Assert.Equal("11010119900101123x", Exchange.UserID);
			Assert.Equal("1102", PlayerPrefs.GetString("UserSchoolID", ""));
			Assert.Equal("北京海淀驾校", PlayerPrefs.GetString("UserSchoolName", ""));
			Assert.Equal("role_login_selected", main.buttonRole.GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Equal("北京海淀驾校学员", Text(role, "moveContent/line1/t1"));
			Assert.Same(role, keyMonitor.getInstance().CurrentReceiver);

			// Pressing the line again while logged in opens login as a logout form.
			Press(role.transform.Find("moveContent/line1").gameObject);
			login = Find("PanelLogin");
			Assert.Equal("注销", Text(login, "panelID/buttonLogin/t"));
			login.SendMessage("onButtonLogin");
			Assert.Contains("currentActivity.Toast(注销成功, 80)", Host.AndroidCalls);
			Assert.Equal("", Exchange.UserID);
			// The default "x" proves the stored id was overwritten with an empty string, not just
			// missing.
			Assert.Equal("", PlayerPrefs.GetString("UserID", "x"));
			Assert.Equal("驾校宝典学员", Text(role, "moveContent/line1/t1"));
			Assert.Equal("role_login", main.buttonRole.GetComponent<tk2dSprite>().CurrentSprite.name);
			Scene.NoErrors();
		}
	}

	[Fact]
	public void RoleMenuShowsTheStudentAndLicenceCallsTheAndroidSideAndReselectsTheBank()
	{
		Open();
		int changes = 0;
		// Counts licence-change broadcasts, to show that picking the same licence sends none.
		Messenger.AddListener("changeLicenseTypes", () => changes++);
		main.SendMessage("onRole");
		Host.Run(1f);
		GameObject role = Find("PanelRole");
		Assert.Equal("驾校宝典学员", Text(role, "moveContent/line1/t1"));
		Assert.Equal("全国通用  小车", Text(role, "moveContent/line2/type"));
		Assert.Equal("意见反馈(V)", Text(role, "moveContent/line4/t"));
		Press(role.transform.Find("moveContent/line4").gameObject);
		Press(role.transform.Find("moveContent/line5").gameObject);
		Assert.Contains("currentActivity.OpenUMengFeedback()", Host.AndroidCalls);
		Assert.Contains("currentActivity.GetCommit()", Host.AndroidCalls);
		// The light button toggles night mode and relabels itself.
		Tap(role.transform.Find("moveContent/line8/buttonLight").gameObject);
		Assert.True(Exchange.isNight);
		Assert.Equal("夜间", Text(role, "moveContent/line8/buttonLight"));

		// The current question bank is kept by reference so the test can tell whether it was
		// reloaded.
		System.Data.DataTable bank = Exchange.DT1;
		Press(role.transform.Find("moveContent/line2").gameObject);
		GameObject select = Find("PageSelect");
		// T1 repeats the launch licence, so the bank stays the same object and nothing is
		// broadcast.
		select.SendMessage("onButtonT1");
		select.SendMessage("onButtonGO");
		select.SendMessage("onButtonIN");
		Host.Run(1f);
		Assert.True(select == null);
		Assert.Same(bank, Exchange.DT1);
		Assert.Equal(0, changes);
		Assert.Same(role, keyMonitor.getInstance().CurrentReceiver);

		Press(role.transform.Find("moveContent/line2").gameObject);
		select = Find("PageSelect");
		// T2 switches to licence 2, loads its 120-question bank and broadcasts once.
		select.SendMessage("onButtonT2");
		select.SendMessage("onButtonGO");
		select.SendMessage("onButtonIN");
		Host.Run(1f);
		Assert.Equal(2, UserData.getInstance().LicenseTypes);
		Assert.Equal(120, Exchange.DT1.Rows.Count);
		Assert.Equal(1, changes);
		Assert.Equal("全国通用  货车", Text(role, "moveContent/line2/type"));
		Back();
		Assert.True(role == null);
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Scene.NoErrors();
	}
}
