/*
 * xUnit tests that drive the app's main screen and question practice end to end through the test
 * host. Each test calls Open to launch with a stored licence, then taps buttons or sends the
 * screens' handler messages, steps the clock, and checks sprites, texts, the shared Exchange state
 * and the Android calls the host records. The helpers here open a practice mode from a main-page
 * frame, tap answer options, and drag the question pages one question forward, while Scene
 * supplies Tap, Back, Find, Text and Sprite. State carries over from step to step inside a test,
 * so the order of answers, swipes and backs decides what each later assertion expects. Each test
 * ends with Scene.NoErrors, so any error logged along the way fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

// The main screen and question practice for 科目一 and 科目四.
public class PracticeTests
{
	/// <summary>
	/// Shared by every test and replaced by Open; the assembly turns off parallel test runs, so one
	/// static field is enough as long as each test calls Open before using it.
	/// </summary>
	static PageMainControl main;

	/// <summary>
	/// Launches with the given licence stored, 1 unless a test passes another, and keeps the main
	/// page controller for the rest of the test.
	/// </summary>
	static void Open(int licence = 1)
	{
		main = Scene.Launch(licence);
	}

	[Fact]
	public void MainScreenSwitchesTabsQuitsOnTheSecondBackAndShares()
	{
		Open();
		// Right after launch the first tab is current, and the title and role button show their
		// default sprites.
		Assert.Equal(1, Exchange.PageNum);
		Assert.Equal("main_title", main.title.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("role_login", main.buttonRole.GetComponent<tk2dSprite>().CurrentSprite.name);

		// Clicking the third bottom button is expected to turn to page 3: the title sprite, the
		// pressed states of the buttons and the third page sliding to x 0 all follow from it.
		Assert.True(main.buttonDown[2].GetComponent<tk2dButton>().Click());
		Host.Run(1f);
		Assert.Equal(3, Exchange.PageNum);
		Assert.Equal("main_title_sub2", main.title.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.True(main.buttonDown[2].GetComponent<tk2dButton>().pressed);
		Assert.False(main.buttonDown[0].GetComponent<tk2dButton>().pressed);
		Assert.Equal(0f, main.page[2].transform.localPosition.x, 3);
		// The sixth bottom button brings the main title back, and by then the host is expected to
		// have been asked twice for the native ad.
		Assert.True(main.buttonDown[5].GetComponent<tk2dButton>().Click());
		Host.Run(1f);
		Assert.Equal("main_title", main.title.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal(2, Host.AndroidCalls.Count(c => c == "currentActivity.getNativeAd(cpa)"));

		// The first Escape only shows the press-again toast; the second, a frame later, is what
		// requests quit.
		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Assert.Contains("currentActivity.Toast(再按一次返回键退出, 80)", Host.AndroidCalls);
		Assert.False(Host.QuitRequested);
		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Assert.True(Host.QuitRequested);

		// The share button hands the host the share text together with the download address held
		// in Exchange.
		Tap(main.transform.Find("share/buttonWechat").gameObject);
		Assert.Contains("currentActivity.SendShare(Wechat, 身边一起学车的小伙伴都在使用【考拉驾考】通过驾考，你还在等什么？, 我正在使用考拉驾考, "
			+ Exchange.AppDownloadHttp + ")", Host.AndroidCalls);
		Scene.NoErrors();
	}

	static PanelExam Practise(int page, string button)
	{
		// Builds the path from the button name: "b5" becomes frame5/b5 under the given page,
		// because Substring(1) drops the leading letter. The exam panel is then found by its clone
		// name.
		Tap(main.page[page].transform.Find("frame" + button.Substring(1) + "/" + button).gameObject);
		return GameObject.Find("PanelExam(Clone)").GetComponent<PanelExam>();
	}

	static void Answer(PanelExam exam, params string[] options)
	{
		// Options are tapped in the order given under the middle page's content, so a multiple
		// choice is passed as its letters followed by "submit".
		foreach (string o in options) Tap(exam.scrollHMiddle.transform.Find("content/" + o).gameObject);
	}

	// A drag across the question pages from right to left, frame by frame.
	static void SwipeLeft(PanelExam exam)
	{
		// Waits, as Settle does, up to 100 frames for the lock screen to let touches through
		// before pressing.
		for (int i = 0; i < 100 && Scene.Locked; i++) Host.Step();
		// Presses at x 500, then moves in 60 pixel steps through 440, 380, 320, 260 and 200, one
		// frame each, for a 300 pixel drag to the left. The final second of run lets the page
		// settle before callers read it.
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

	/// <summary>
	/// Looked up by its exact name, with no (Clone) suffix, each time it is read.
	/// </summary>
	static PanelList Sheet { get { return GameObject.Find("PanelList").GetComponent<PanelList>(); } }

	[Fact]
	public void SequentialPracticeMarksAnswersMovesOnAndResumes()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		GameObject page = exam.scrollHMiddle;
		// The opened exam takes the back key over from the main page.
		Assert.Same(exam.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Assert.StartsWith("第1题", Text(page, "content/question"));
		Assert.Equal("单选", Text(page, "content/typeText"));
		Assert.Equal("减速慢行", Text(page, "content/A/q"));
		Assert.Equal("1/100", Text(exam.buttonNum, "t"));

		// A right single answer marks option A, records "r" for question 1, fills the first sheet
		// tile and moves straight on to question 2.
		Answer(exam, "A");
		Assert.Equal("exam_right", Sprite(page, "content/A/circle"));
		Assert.Equal("r", Exchange.K1_detail[1]);
		Assert.Equal("listRight", Sprite(Sheet.transform.Find("bg/content").GetChild(0).gameObject, "circle"));
		Assert.Equal("1", Sheet.rightText.text);
		Assert.Equal("2/100", Text(exam.buttonNum, "t"));

		// The middle page object now holds question 2, so the reference is taken again.
		page = exam.scrollHMiddle;
		Assert.Equal("多选", Text(page, "content/typeText"));
		// A wrong multiple choice marks B wrong, opens the explanation with the answer AC and adds
		// question 2 to the wrong list. Unlike a right answer it stays on 2/100, so the test
		// swipes on.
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
		// The pages turned off mid-drag no longer follow the finger.
		PageView view = exam.scrollW.GetComponent<PageView>();
		Input.mousePosition = new Vector3(500, 480, 0);
		Assert.True(exam.scrollW.GetComponent<tk2dUIItem>().Press());
		Input.mousePosition = new Vector3(440, 480, 0);
		Host.Step();
		// With the view turned off, the further 240 pixel move must leave the content where it
		// was.
		view.enabled = false;
		float x = view.content.transform.localPosition.x;
		Input.mousePosition = new Vector3(200, 480, 0);
		Host.Step();
		Assert.Equal(x, view.content.transform.localPosition.x);
		exam.scrollW.GetComponent<tk2dUIItem>().Release();
		view.enabled = true;
		// Back destroys the exam, and Unity's == reports a destroyed object as null; the key
		// receiver returns to the main page.
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.True(exam == null);
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);

		// Reloading licence 1 from storage shows that the wrong mark and the wrong list were
		// saved, and practice reopens at question 3, where it was left.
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
		// Stored progress makes sequential practice open on question 2, the multiple choice that
		// the rest of the test answers.
		UserData.getInstance().SetValueSingle(2, 1, UserData.Type.ShunXu);
		PanelExam exam = Practise(1, "b5");
		GameObject page = exam.scrollHMiddle;
		Assert.True(page.transform.Find("content/submit").gameObject.activeSelf);
		// One option is not enough: a toast asks for at least two, and nothing is recorded for
		// question 2.
		Answer(exam, "A", "submit");
		Assert.Contains("currentActivity.Toast(请选择至少2个答案, 80)", Host.AndroidCalls);
		Assert.False(Exchange.K1_detail.ContainsKey(2));
		// A is still chosen, so adding C gives AC, which counts as right; B was never chosen and
		// keeps the plain circle.
		Answer(exam, "C", "submit");
		Assert.Equal("r", Exchange.K1_detail[2]);
		Assert.Equal("exam_right", Sprite(page, "content/C/circle"));
		Assert.Equal("exam_circle", Sprite(page, "content/B/circle"));
		Assert.Empty(Exchange.K1_incorrect);

		// An option chosen on question 5 without submitting does not stay chosen when its page takes question 8.
		SwipeLeft(exam);
		// Two swipes from question 3, where the right answer moved on to, reach question 5.
		SwipeLeft(exam);
		page = exam.scrollHMiddle;
		Assert.StartsWith("第5题", Text(page, "content/question"));
		Answer(exam, "A");
		SwipeLeft(exam);
		SwipeLeft(exam);
		Assert.StartsWith("第8题", Text(page, "content/question"));
		// The reused page's option A must be back to the button's up colour rather than showing as
		// chosen.
		Assert.True(page.transform.Find("content/A").GetComponent<tk2dSlicedSprite>().color == page.GetComponent<Exam>().buttonUpColor);
		Scene.NoErrors();
	}

	[Fact]
	public void RandomPracticeKeepsItsOrderAndResumesForSubjectFour()
	{
		Open();
		// Random practice for subject four: order holds the numbers 1 to 50 in some order, and a
		// number n selects row n - 1 of DT4, whose ID the page shows.
		PanelExam exam = Practise(4, "b1");
		int[] order = Exchange.K4_arrayInt;
		Assert.Equal(Enumerable.Range(1, 50), order.OrderBy(n => n));
		Assert.StartsWith("第" + Exchange.DT4.Rows[order[0] - 1]["ID"] + "题", Text(exam.scrollHMiddle, "content/question"));
		SwipeLeft(exam);
		Assert.Equal("2/50", Text(exam.buttonNum, "t"));
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		// One swipe and then back leave the stored index at 1, the second position.
		Assert.Equal(1, Exchange.K4_suiji_index);

		exam = Practise(4, "b1");
		// Reopening keeps the very same array rather than making a new shuffle, and keeps the
		// position 2/50.
		Assert.Same(order, Exchange.K4_arrayInt);
		Assert.Equal("2/50", Text(exam.buttonNum, "t"));
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		// Even with both fields cleared, the test expects the second question of the earlier
		// order, so clearing these fields alone does not lose the order or the position.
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
		// Mode b3 opens with the answer and explanation already shown and hides the right-count
		// display on the sheet.
		PanelExam exam = Practise(1, "b3");
		GameObject page = exam.scrollHMiddle;
		Assert.True(page.transform.Find("content/explain").gameObject.activeSelf);
		Assert.Equal("exam_right", Sprite(page, "content/A/circle"));
		Assert.Equal("答案 ： A", Text(page, "content/explain/an"));
		Assert.False(Sheet.rightText.transform.parent.gameObject.activeSelf);
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);

		// Mode b4 takes every fifth question, 5i + 4 for i from 0 to 19, that is 4, 9 and so on up
		// to 99, twenty in all. It opens on question 4, whose explanation shows the fifth star
		// selected.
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
		// onNum opens the answer sheet, which takes the back key.
		exam.SendMessage("onNum");
		Host.Run(1f);
		PanelList sheet = Sheet;
		Assert.Same(sheet.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Transform tiles = sheet.transform.Find("bg/content");
		Assert.Equal("listWrong", Sprite(tiles.GetChild(0).gameObject, "circle"));
		Assert.Equal("listNone", Sprite(tiles.GetChild(1).gameObject, "circle"));
		Assert.Equal("0", sheet.rightText.text);
		Assert.Equal("1", sheet.wrongText.text);
		// Tiles are indexed from 0, so the fifth child jumps to question 5 and hands the back key
		// back to the exam.
		Tap(tiles.GetChild(4).gameObject);
		Assert.Equal("5/100", Text(exam.buttonNum, "t"));
		Assert.StartsWith("第5题", Text(exam.scrollHMiddle, "content/question"));
		Assert.Same(exam.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Scene.NoErrors();
	}

	[Fact]
	public void FavouritesAreAddedRemovedPractisedAndCleared()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		// onFavourite toggles: add, remove, add again, then one swipe and question 2 is added as
		// well, leaving 1 and 2.
		exam.SendMessage("onFavourite");
		Assert.Equal("本题收藏成功", Text(Find("toast"), "t"));
		Assert.Equal("exam_fav_selected", exam.buttonFavourite.GetComponent<tk2dSprite>().CurrentSprite.name);
		exam.SendMessage("onFavourite");
		Assert.Equal("取消收藏成功", Text(Find("toast"), "t"));
		Assert.Empty(Exchange.K1_favourite);
		exam.SendMessage("onFavourite");
		SwipeLeft(exam);
		exam.SendMessage("onFavourite");
		Assert.Equal(new[] { 1, 2 }, Exchange.K1_favourite);
		Back();

		// Frame 9 opens the favourites panel, which counts per chapter: question 1 falls in
		// chapter 2 and question 2 in chapter 3, and the Chapter0 entry stays hidden.
		Tap(main.page[1].transform.Find("frame9/b9").gameObject);
		GameObject fav = Find("PanelFav");
		Assert.Equal("2", Text(fav, "all/num"));
		Assert.Equal("0", Text(fav, "Chapter1/num"));
		Assert.Equal("1", Text(fav, "Chapter2/num"));
		Assert.Equal("1", Text(fav, "Chapter3/num"));
		Assert.False(fav.transform.Find("Chapter0").gameObject.activeSelf);
		// Practising a chapter covers only its own favourites, here a single question.
		Tap(fav.transform.Find("Chapter3").gameObject);
		exam = Find("PanelExam").GetComponent<PanelExam>();
		Assert.Equal("1/1", Text(exam.buttonNum, "t"));
		Assert.StartsWith("第2题", Text(exam.scrollHMiddle, "content/question"));
		Back();
		// Practising all favourites hides the panel until back is pressed. onRemove drops the
		// current question 1, and the count falls to 1/1.
		Tap(fav.transform.Find("all").gameObject);
		exam = Find("PanelExam").GetComponent<PanelExam>();
		Assert.Equal("1/2", Text(exam.buttonNum, "t"));
		Assert.False(fav.activeSelf);
		exam.SendMessage("onRemove");
		Host.Run(1f);
		Assert.Equal("取消收藏成功", Text(Find("toast"), "t"));
		Assert.Equal(new[] { 2 }, Exchange.K1_favourite);
		Assert.Equal("1/1", Text(exam.buttonNum, "t"));
		Back();
		Assert.True(fav.activeSelf);
		Assert.Equal("1", Text(fav, "all/num"));
		Assert.Equal("0", Text(fav, "Chapter2/num"));

		// Clearing asks first, and only onClearYes empties the list; the reload shows the empty
		// list was saved.
		fav.SendMessage("onClear");
		Host.Run(1f);
		Assert.True(fav.transform.Find("panelClear").gameObject.activeSelf);
		fav.SendMessage("onClearYes");
		Host.Run(1f);
		Assert.Equal("0", Text(fav, "all/num"));
		Assert.Empty(Exchange.K1_favourite);
		LoadData.Load(1);
		Assert.Empty(Exchange.K1_favourite);
		Scene.NoErrors();
	}

	[Fact]
	public void WrongAnswerBookCountsPractisesRemovesAutoRemovesAndClears()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		// A wrong answer on question 1 and another on question 2 put both in the wrong book.
		Answer(exam, "B");
		SwipeLeft(exam);
		Answer(exam, "A", "B", "submit");
		Back();
		Assert.Equal(new[] { 1, 2 }, Exchange.K1_incorrect);

		// Frame 8 opens the wrong book, counting 2 in all and 1 in chapter 3. onAuto turns on
		// removing a question from the book once it is answered right.
		Tap(main.page[1].transform.Find("frame8/b8").gameObject);
		GameObject book = Find("PanelIncorrect");
		Assert.Equal("2", Text(book, "all/num"));
		Assert.Equal("1", Text(book, "Chapter3/num"));
		Assert.Equal("1", Sprite(book, "switch/auto"));
		book.SendMessage("onAuto");
		Assert.True(Exchange.isAutoRemoveIncorrect);
		Tap(book.transform.Find("all").gameObject);
		exam = Find("PanelExam").GetComponent<PanelExam>();
		Assert.Equal("1/2", Text(exam.buttonNum, "t"));
		Assert.Equal("listWrong", Sprite(Sheet.transform.Find("bg/content").GetChild(1).gameObject, "circle"));
		// Removing the current question 1 leaves only question 2.
		exam.SendMessage("onRemove");
		Host.Run(1f);
		Assert.Equal("移除错题成功", Text(Find("toast"), "t"));
		Assert.Equal(new[] { 2 }, Exchange.K1_incorrect);
		Back();
		Assert.Equal("1", Text(book, "all/num"));
		Back();

		// Sequential practice resumes at question 2. Answering AC there is right and removes it
		// automatically, and the wrong A on the next page adds one entry, so the book counts 1.
		exam = Practise(1, "b5");
		Assert.Equal("2/100", Text(exam.buttonNum, "t"));
		Answer(exam, "A", "C", "submit");
		Assert.Empty(Exchange.K1_incorrect);
		Answer(exam, "A");
		Back();
		Tap(main.page[1].transform.Find("frame8/b8").gameObject);
		book = Find("PanelIncorrect");
		Assert.Equal("1", Text(book, "all/num"));
		// Clearing and then confirming empties the book, and the reload shows it stays empty.
		book.SendMessage("onClear");
		Host.Run(1f);
		book.SendMessage("onClearYes");
		Host.Run(1f);
		Assert.Equal("0", Text(book, "all/num"));
		LoadData.Load(1);
		Assert.Empty(Exchange.K1_incorrect);
		Scene.NoErrors();
	}

	[Fact]
	public void SpecialPractiseShowsCategoriesAndChaptersAndResumesPerCategory()
	{
		Open();
		// Frame 2 opens special practice, whose titles carry the question count for each category
		// and each chapter.
		Tap(main.page[1].transform.Find("frame2/b2").gameObject);
		GameObject special = Find("PanelSpecial");
		Assert.Equal("标志题[14]", Text(special, "panelType/1/t"));
		Assert.Equal("文字题[86]", Text(special, "panelType/3/t"));
		Assert.Equal("多选题[28]", Text(special, "panelType/4/t"));
		Assert.Equal("25题", Text(special, "panelChapter/Chapter3/num"));

		// Category 1 opens at 1/14 on question 7. After one swipe and back, category 4 still opens
		// at its own start, and category 1 later resumes at 2/14 on question 14, so each category
		// keeps its own position.
		Tap(special.transform.Find("panelType/1").gameObject);
		PanelExam exam = Find("PanelExam").GetComponent<PanelExam>();
		Assert.Equal("1/14", Text(exam.buttonNum, "t"));
		Assert.StartsWith("第7题", Text(exam.scrollHMiddle, "content/question"));
		SwipeLeft(exam);
		Back();
		Tap(special.transform.Find("panelType/4").gameObject);
		exam = Find("PanelExam").GetComponent<PanelExam>();
		Assert.Equal("1/28", Text(exam.buttonNum, "t"));
		Back();
		Tap(special.transform.Find("panelType/1").gameObject);
		exam = Find("PanelExam").GetComponent<PanelExam>();
		Assert.Equal("2/14", Text(exam.buttonNum, "t"));
		Assert.StartsWith("第14题", Text(exam.scrollHMiddle, "content/question"));
		Back();

		// Category 0 shows the chapter list, and chapter 3's 25 questions start at question 2.
		Tap(special.transform.Find("panelType/0").gameObject);
		Tap(special.transform.Find("panelChapter/Chapter3").gameObject);
		exam = Find("PanelExam").GetComponent<PanelExam>();
		Assert.Equal("1/25", Text(exam.buttonNum, "t"));
		Assert.StartsWith("第2题", Text(exam.scrollHMiddle, "content/question"));
		Scene.NoErrors();
	}

	[Fact]
	public void PracticeStatisticsCountTheAnswersFillThePieAndShare()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		// One right and one wrong answer out of 100 questions.
		Answer(exam, "A");
		Answer(exam, "A", "B", "submit");
		Back();
		// Frame 7 opens the statistics: 1 right, 1 wrong and 98 unanswered, each out of 100. The
		// pie slices are therefore 1/100 × 360 = 3.6 twice and 98/100 × 360 = 352.8, and the share
		// text reports 2 of 100 done as 2.00%.
		Tap(main.page[1].transform.Find("frame7/b7").gameObject);
		PanelPractice stats = Find("PanelPractice").GetComponent<PanelPractice>();
		Assert.Equal("1", stats.rightText.text);
		Assert.Equal("1", stats.wrongText.text);
		Assert.Equal("98", stats.noneText.text);
		Assert.Equal("1.00%", stats.rightTextPer.text);
		Assert.Equal("98.00%", stats.noneTextPer.text);
		Assert.Equal(new[] { 3.6f, 3.6f, 352.8f }, stats.pie.mData.Select(a => (float)System.Math.Round(a, 1)));
		stats.SendMessage("onShare");
		Assert.Contains("currentActivity.SendShare(All, 我正在使用【考拉驾考】练习科目一，已经完成2.00%的题库，一起来练习吧！, 我正在使用考拉驾考, "
			+ Exchange.AppDownloadHttp + ")", Host.AndroidCalls);
		Scene.NoErrors();
	}

	[Fact]
	public void TappingAPictureZoomsItAndATapWithoutMovingClosesIt()
	{
		Open();
		// Stored progress opens on question 7, whose picture is 320 pixels wide.
		UserData.getInstance().SetValueSingle(7, 1, UserData.Type.ShunXu);
		PanelExam exam = Practise(1, "b5");
		GameObject pic = exam.scrollHMiddle.transform.Find("content/pic").gameObject;
		Assert.Equal(320, pic.GetComponent<SpriteRenderer>().sprite.texture.width);
		// Tapping the picture opens the zoom layer, which takes the back key and lifts the picture
		// to order 101 on the pop layer.
		Tap(pic);
		GameObject zoom = Find("TouchScale");
		Assert.Same(zoom, keyMonitor.getInstance().CurrentReceiver);
		Assert.Equal(101, pic.GetComponent<SpriteRenderer>().sortingOrder);
		Assert.Equal("pop", pic.GetComponent<SpriteRenderer>().sortingLayerName);
		// A touch that begins and ends without moving closes the zoom, restoring order 0 and
		// making the exam the key receiver again.
		Input.SetTouches(new Touch { phase = TouchPhase.Began });
		Host.Step();
		Input.SetTouches(new Touch { phase = TouchPhase.Ended });
		Host.Step();
		Input.SetTouches();
		Host.Step();
		Assert.True(zoom == null);
		Assert.Equal(0, pic.GetComponent<SpriteRenderer>().sortingOrder);
		Assert.Same(exam.gameObject, keyMonitor.getInstance().CurrentReceiver);
		// The left page's picture is expected to refuse a click.
		Assert.False(exam.scrollHLeft.transform.Find("content/pic").GetComponent<tk2dUIItem>().Click());

		// A tall picture zoomed past the screen's height pans with the finger.
		pic.GetComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(320, 640, TextureFormat.RGBA32, false), new Rect(0, 0, 320, 640), new Vector2(0.5f, 0.5f));
		Tap(pic);
		// Two fingers moving apart by 35 pixels each zoom the picture to a y scale of 2.
		Input.SetTouches(new Touch { position = new Vector2(100, 480), deltaPosition = new Vector2(-35, 0), phase = TouchPhase.Moved },
			new Touch { position = new Vector2(540, 480), deltaPosition = new Vector2(35, 0), phase = TouchPhase.Moved });
		Host.Step();
		Assert.Equal(2f, pic.transform.localScale.y, 3);
		float y = pic.transform.localPosition.y;
		// One finger then moved up 20 pixels raises the picture by 0.6 units, 0.03 per pixel.
		Input.SetTouches(new Touch { deltaPosition = new Vector2(0, 20), phase = TouchPhase.Moved });
		Host.Step();
		Input.SetTouches();
		Assert.Equal(y + 0.6f, pic.transform.localPosition.y, 3);
		// A new pinch of fingers set down wider apart than the last one ended zooms out as they close.
		Input.SetTouches(new Touch { position = new Vector2(20, 480), phase = TouchPhase.Began },
			new Touch { position = new Vector2(620, 480), phase = TouchPhase.Began });
		Host.Step();
		// The fingers set down 600 pixels apart close to 560, and the scale must fall below 2.
		Input.SetTouches(new Touch { position = new Vector2(40, 480), deltaPosition = new Vector2(20, 0), phase = TouchPhase.Moved },
			new Touch { position = new Vector2(600, 480), deltaPosition = new Vector2(-20, 0), phase = TouchPhase.Moved });
		Host.Step();
		Input.SetTouches();
		Assert.True(pic.transform.localScale.y < 2f);
		Scene.NoErrors();
	}

	[Fact]
	public void NightModeTurnsTheQuestionPagesAndAnswerSheetToNightAndBack()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		Answer(exam, "B");
		GameObject page = exam.scrollHMiddle;
		// onSet opens the settings panel; its fourth button toggles night mode on the open page
		// and the sheet at once.
		exam.SendMessage("onSet");
		Host.Run(1f);
		GameObject settings = Find("PanelSet");
		settings.SendMessage("onButton4");
		Assert.True(Exchange.isNight);
		Assert.Equal("exam_wrong_night", Sprite(page, "content/B/circle"));
		Assert.Equal("exam_circle_night", Sprite(page, "content/C/circle"));
		Assert.True(page.transform.Find("content/B/q").GetComponent<tk2dTextMesh>().color == StaticValues.nightWrongColor);
		Assert.True(page.transform.Find("content/A/q").GetComponent<tk2dTextMesh>().color == StaticValues.nightRightColor);
		Assert.Equal("type_night", Sprite(page, "content/question/type"));
		Assert.True(page.transform.Find("content/question").GetComponent<tk2dTextMesh>().color == StaticValues.nightColorWord);
		Assert.True(exam.mask.GetComponent<tk2dSlicedSprite>().color == StaticValues.nightColorBG);
		Assert.Equal("listWrong_night", Sprite(Sheet.transform.Find("bg/content").GetChild(0).gameObject, "circle"));
		// Night mode also asks the host to mask the banner.
		Assert.Contains("currentActivity.SetBannerMask(True)", Host.AndroidCalls);

		// A second press restores the day sprites and colours.
		settings.SendMessage("onButton4");
		Assert.False(Exchange.isNight);
		Assert.Equal("exam_wrong", Sprite(page, "content/B/circle"));
		Assert.True(page.transform.Find("content/B/q").GetComponent<tk2dTextMesh>().color == StaticValues.dayWrongColor);
		Assert.Equal("type", Sprite(page, "content/question/type"));
		Assert.True(page.transform.Find("content/question").GetComponent<tk2dTextMesh>().color == StaticValues.dayColorWord);
		Assert.Equal("listWrong", Sprite(Sheet.transform.Find("bg/content").GetChild(0).gameObject, "circle"));
		// Back closes the settings panel first and returns the back key to the exam.
		Back();
		Assert.True(settings == null);
		Assert.Same(exam.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Scene.NoErrors();
	}

	[Fact]
	public void AdsPushedForExamShowAmongTheQuestionsAndReportShowAndClick()
	{
		Open();
		PanelExam exam = Practise(1, "b5");
		string image = System.IO.Path.Combine(Host.DataPath, "exam.png");
		System.IO.File.Copy(System.IO.Path.Combine(Host.ResourcesPath, "image/sign.bytes"), image);
		GameObject bridge = GameObject.Find("ADControlInterface");
		// Builds one ad entry in the JSON shape the bridge receives; Ad wraps a single entry under
		// "exam".
		string Block(string url, string title) => "{\"imageUrl\":\"" + url
			+ "\",\"iconUrl\":\"\",\"logo_leftUrl\":\"\",\"logo_rightUrl\":\"\",\"title\":\"" + title + "\"}";
		string Ad(string title) => "{\"exam\":[" + Block("file://" + image, title) + "]}";
		// The first two ads have no picture: a page past the third falls back to the third's.
		NativeAdExam ads = exam.native.GetComponent<NativeAdExam>();
		bridge.SendMessage("onNativeAdChange_exam", "{\"exam\":[" + Block("", "甲") + "," + Block("", "乙") + "," + Block("file://" + image, "丙") + "]}");
		// Three calls hand out the three ads in turn, half a second apart so their pictures can
		// load.
		for (int i = 0; i < 3; i++)
		{
			ads.getImage();
			Host.Run(0.5f);
		}
		Assert.Equal("丙", ads.getImage().title);
		// The ads reload while a page's ad picture is still coming in; then a changed ad, pushed twice.
		bridge.SendMessage("onNativeAdChange_exam", Ad("考拉驾校春季班"));
		exam.native.GetComponent<NativeAdExam>().getImage();
		// A "loading" message arrives between pushes while a picture request is still pending.
		bridge.SendMessage("onNativeAdChange_exam", "loading");
		Host.Step();
		bridge.SendMessage("onNativeAdChange_exam", Ad("考拉驾校春季班"));
		bridge.SendMessage("onNativeAdChange_exam", Ad("考拉驾校夏季班"));
		bridge.SendMessage("onNativeAdChange_exam", Ad("考拉驾校夏季班"));
		// The same JSON pushed twice is expected to be noticed and logged.
		Assert.Contains("exam same native json", Host.Log);
		SwipeLeft(exam);
		SwipeLeft(exam);
		// After two swipes the page ahead shows the latest ad. Its show report waits until that
		// page becomes the middle one on the third swipe, and tapping its image then reports a
		// click.
		GameObject ahead = exam.scrollHRight;
		Assert.True(ahead.transform.Find("content/native").gameObject.activeSelf);
		Assert.Equal("考拉驾校夏季班", Text(ahead, "content/native/title"));
		Assert.DoesNotContain("currentActivity.showNativeAdReport(exam, 0)", Host.AndroidCalls);
		SwipeLeft(exam);
		Assert.Same(ahead, exam.scrollHMiddle);
		Assert.Contains("currentActivity.showNativeAdReport(exam, 0)", Host.AndroidCalls);
		Tap(ahead.transform.Find("content/native/image").gameObject);
		Assert.Contains("currentActivity.clickNativeAdReport(exam, 0)", Host.AndroidCalls);
		Scene.NoErrors();
	}
}
