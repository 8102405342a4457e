/*
 * Exercises web pages, ad-driven tabs, topic feeds, the about page, the video player, the download
 * manager and voice drills through the same scene host. Each fact launches the main page, presses
 * or taps, steps the clock, then checks WebViewBehavior URLs, sprites, key-receiver focus and
 * recorded Android calls. Tests that fetch remote content start a SchoolService and point
 * Exchange.WebServiceHttpHead at it before launching. Downloads run on their own thread, so Until
 * waits in real time as well as game time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

// Web pages, topic feeds, the about page, video lessons, downloads and voice drills.
public class MediaTests
{
	static WebViewBehavior WebView(GameObject go)
	{
		// Returns Unity null once the page has released its web view, which later asserts compare
		// with ==.
		return go.GetComponent<WebViewBehavior>();
	}

	static void Tab(PageMainControl main, int tab)
	{
		// Tabs are counted from 1, so Tab(main, 4) presses buttonDown[3].
		Press(main.buttonDown[tab - 1]);
	}

	// Runs the clock, in real time too, until the condition holds (a download on its thread).
	static void Until(System.Func<bool> condition)
	{
		// Up to 400 tries of 10 ms each, about four seconds of real time, before the final assert
		// fails.
		for (int i = 0; i < 400 && !condition(); i++)
		{
			// Sleeping gives the download thread time, and stepping lets main-thread callbacks
			// such as sprite changes run.
			System.Threading.Thread.Sleep(10);
			Host.Step();
		}
		Assert.True(condition());
	}

	[Fact]
	public void AnArticleOfTabOneOrFourOpensInTheWebViewAndBackClosesAndReleasesIt()
	{
		PageMainControl main = Scene.Launch(1);
		GameObject page = main.page[0];
		Tap(page.transform.Find("a2").gameObject);
		// Articles load from the local data folder by page and item name, here p1 and a2.
		Assert.Equal("file://" + Host.DataPath + "/data/p1/a2/main.html", WebView(page).Url);
		Assert.True(WebView(page).Visible);
		Assert.Equal(0, WebView(page).X);
		Assert.True(page.transform.Find("htmlBox").gameObject.activeSelf);
		Assert.Same(page, keyMonitor.getInstance().CurrentReceiver);
		// Kept before Back because the page drops its web view on close.
		WebViewBehavior view = WebView(page);
		Back();
		// Closing slides the view off to the right edge before it is released.
		Assert.Equal(Screen.width, view.X);
		Assert.True(WebView(page) == null);
		Assert.False(page.transform.Find("htmlBox").gameObject.activeSelf);
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);

		Tab(main, 4);
		GameObject lessons = main.page[3];
		// Opening the same lesson twice checks that a page reopens after its view was released.
		for (int i = 0; i < 2; i++)
		{
			Press(lessons.transform.Find("h1").gameObject);
			Assert.Equal("file://" + Host.DataPath + "/data/p4/h1/main.html", WebView(lessons).Url);
			Back();
		}
		Assert.True(WebView(lessons) == null);
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Scene.NoErrors();
	}

	[Fact]
	public void TabSixOpensItsPagesAndAdsAndAPageSixAdTakesOverTheTab()
	{
		using SchoolService school = new SchoolService();
		Exchange.WebServiceHttpHead = school.BaseAddress;
		PageMainControl main = Scene.Launch(1);
		GameObject page = main.page[5];
		GameObject.Find("ADControlInterface").SendMessage("onChangeWTS", "1");
		Host.Run(1f);
		Tab(main, 6);
		// With the ad switch on, showing tab six requests two native ads.
		Assert.Equal(2, Host.AndroidCalls.Count(c => c == "currentActivity.getNativeAd(cpa)"));
		Tap(page.transform.Find("m1").gameObject);
		Assert.Equal("file://" + Host.DataPath + "/data/p6/m1/main.html", WebView(page).Url);
		Back();
		Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);
		Tap(page.transform.Find("CPA").gameObject);
		Assert.Contains("currentActivity.SendUMengClick(AD_CLICK, )", Host.AndroidCalls);
		// An ad tap opens its target in the page's own web view.
		Assert.Equal("https://service.example/KLres/AD/ad-wts/", page.GetComponent<PageMain6>().webview.Url);
		Back();
		Tab(main, 2);

		string pic = "file://" + Path.Combine(Host.ResourcesPath, "image/sign.bytes");
		// The message is '|'-separated: two picture paths, the target link, then the tab label;
		// the last field is passed through unchecked.
		GameObject.Find("ADControlInterface").SendMessage("onChangePage6", pic + "|" + pic + "|https://activity.example/page6|活动|255_128_0");
		Host.Run(1f);
		GameObject tab6 = main.buttonDown[5].transform.Find("pic").gameObject;
		Assert.True(tab6.activeSelf);
		Assert.Equal("活动", Text(main.buttonDown[5], "t"));
		Tap(tab6);
		// Tapping the ad picture moves to page six and opens the link there.
		Assert.Equal(6, Exchange.PageNum);
		Assert.Equal("https://activity.example/page6", page.GetComponent<PageMain6>().webview.Url);
		Assert.Contains("currentActivity.SendUMengClick(PAGE6_SHOW, )", Host.AndroidCalls);
		Assert.Same(page, keyMonitor.getInstance().CurrentReceiver);
		Back();
		Host.Run(1f);
		// Back returns to tab two, where the user was, restoring its title and pressed button.
		Assert.Equal(2, Exchange.PageNum);
		Assert.Equal("main_title_sub1", main.title.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.True(main.buttonDown[1].GetComponent<tk2dButton>().pressed);
		Scene.NoErrors();
	}

	[Fact]
	public void TopicFeedsAreFetchedShownAsTabsAndClosedAndTheTabOneFeedRestoresTheTabBar()
	{
		using (SchoolService school = new SchoolService())
		{
			Exchange.WebServiceHttpHead = school.BaseAddress;
			PageMainControl main = Scene.Launch(1);
			GameObject.Find("ADControlInterface").SendMessage("onChangeTopic", "1");
			Host.Run(1f);
			// The fetched topic list is cached in PlayerPrefs under topicData.
			Assert.Contains("科目四", PlayerPrefs.GetString("topicData", ""));
			Assert.True(main.buttonRole.transform.Find("buttonTopic").gameObject.activeSelf);
			Tap(main.buttonRole.transform.Find("buttonTopic").gameObject);
			GameObject topic = Find("PanelTopic");
			Transform tabs = topic.transform.Find("scroll/content");
			// Tabs appear in the service's order, and the first tab's page loads at once.
			Assert.Equal(SchoolService.Topics, Enumerable.Range(0, tabs.childCount).Select(i => tabs.GetChild(i).GetComponent<tk2dTextMesh>().text));
			Assert.Equal(school.BaseAddress + "KLres/topic/1.html", WebView(topic).Url);
			Tap(tabs.GetChild(2).gameObject);
			Assert.Equal(school.BaseAddress + "KLres/topic/3.html", WebView(topic).Url);
			// Refreshing goes back to the first topic, not the one selected.
			topic.GetComponent<PanelTopic>().onReflesh("");
			Assert.Equal(school.BaseAddress + "KLres/topic/1.html", WebView(topic).Url);
			topic.SendMessage("onButtonClose");
			Host.Run(1f);
			Assert.True(topic == null);
			Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);

			Tab(main, 2);
			string pic = "file://" + Path.Combine(Host.ResourcesPath, "image/sign.bytes");
			// For page one the fields are two pictures, the label, a value left unchecked, and the
			// feed title shown below.
			GameObject.Find("ADControlInterface").SendMessage("onChangePage1", pic + "|" + pic + "|资讯|0_0_255|今日热点");
			Host.Run(1f);
			Assert.Contains("路况", PlayerPrefs.GetString("topic2Data", ""));
			Tap(main.buttonDown[0].transform.Find("pic").gameObject);
			GameObject feeds = Find("PanelTopic2");
			Assert.Equal("今日热点", Text(feeds, "contentUp/titleS"));
			Assert.Equal(SchoolService.Feeds.Length, feeds.transform.Find("scroll/content").childCount);
			Assert.Equal(school.BaseAddress + "KLres/feed/1.html", WebView(feeds).Url);
			// While the feed is open tab two's button is released; closing presses it again and
			// keeps PageNum at 2.
			Assert.False(main.buttonDown[1].GetComponent<tk2dButton>().pressed);
			feeds.SendMessage("onButtonClose");
			Host.Run(1f);
			Assert.True(feeds == null);
			Assert.True(main.buttonDown[1].GetComponent<tk2dButton>().pressed);
			Assert.Equal(2, Exchange.PageNum);
			Scene.NoErrors();
		}
	}

	[Fact]
	public void TheAboutPageShowsTheVersionAndOpensItsPagesThenReturns()
	{
		PageMainControl main = Scene.Launch(1);
		main.SendMessage("onRole");
		Host.Run(1f);
		GameObject role = Find("PanelRole");
		Press(role.transform.Find("moveContent/line7").gameObject);
		GameObject info = Find("PanelInfo");
		// The version label matches the "(V)" suffix of the feedback line in the role menu.
		Assert.Equal("V", Text(info, "version"));
		Assert.Equal(Exchange.Website, Text(info, "website"));
		Tap(info.transform.Find("line2").gameObject);
		Assert.Equal("https://miniapp.example/0-service/", WebView(info).Url);
		// The title sprite switches while a page is open, and Back restores it.
		Assert.Equal("info_title2", Sprite(info, "title"));
		Back();
		Assert.Equal("info_title", Sprite(info, "title"));
		Assert.Same(info, keyMonitor.getInstance().CurrentReceiver);
		Tap(info.transform.Find("line2-1").gameObject);
		Assert.Equal("https://miniapp.example/0-PrivateSetting/VIVO/JXBD/", info.GetComponent<PanelInfo>().webview.Url);
		Back();
		// The first Back closes the web page, the second the about panel itself.
		Back();
		Assert.True(info == null);
		Assert.Same(role, keyMonitor.getInstance().CurrentReceiver);
		// The role menu content is back at its resting x of 0.
		Assert.Equal(0f, role.transform.Find("moveContent").localPosition.x, 3);
		Scene.NoErrors();
	}

	[Fact]
	public void AVideoLessonDownloadsItsFilePlaysGoesFullScreenAndCloses()
	{
		using (SchoolService school = new SchoolService())
		{
			Exchange.WebServiceHttpHead = school.BaseAddress;
			PageMainControl main = Scene.Launch(1);
			Tab(main, 4);
			GameObject lessons = main.page[3];
			Assert.Equal("科目三小车 上车准备", Text(lessons, "tDown/v1/t"));
			// Tab four's lesson list reaches v9, while tab three's list below hides v6.
			Assert.True(lessons.transform.Find("tDown/v9").gameObject.activeSelf);
			Tab(main, 3);
			GameObject page = main.page[2];
			Assert.Equal("科目二小车 侧方停车", Text(page, "tDown/v2/t"));
			Assert.False(page.transform.Find("tDown/v6").gameObject.activeSelf);

			Tap(page.transform.Find("tDown/v2").gameObject);
			GameObject control = Find("VideoControl");
			MyVideo player = control.GetComponent<VideoControl>().myVideo;
			Assert.Same(control, keyMonitor.getInstance().CurrentReceiver);
			Assert.Equal("file://" + Host.DataPath + "/data/p3/v2/main.html", WebView(control).Url);
			// Before the file exists the middle button offers a download.
			Assert.Equal("video_download", Sprite(player.gameObject, "buttonMiddle"));
			player.SendMessage("onButtonMiddle");
			// The first press downloads; the button turns to play once the file is complete.
			Until(() => Sprite(player.gameObject, "buttonMiddle") == "video_play2");
			Assert.Equal(SchoolService.VideoSize, new FileInfo(Host.DataPath + "/data/p3/v2/v.mp4").Length);
			// The second press plays the downloaded file.
			player.SendMessage("onButtonMiddle");
			Host.Run(0.5f);
			MediaPlayerCtrl video = player.video.GetComponent<MediaPlayerCtrl>();
			Assert.Equal("file://" + Host.DataPath + "/data/p3/v2/v.mp4", video.LoadedFile);
			Assert.True(video.Playing);
			Assert.Equal("1:00", Text(player.gameObject, "controlNormal/fullTime"));
			// Dragged back to the start, the played time reads 0:00.
			Host.Run(2f);
			Assert.NotEqual("0:00", Text(player.gameObject, "controlNormal/currentTime"));
			tk2dButton handle = player.normalController.jindu.GetComponent<tk2dButton>();
			// Pressing the handle, moving the pointer to the left edge and stepping once makes the
			// release seek to the start.
			player.SendMessage("onJinDuDown", handle);
			Input.mousePosition = Vector3.zero;
			Host.Step();
			player.SendMessage("onJinDuUp", handle);
			Assert.Equal("0:00", Text(player.gameObject, "controlNormal/currentTime"));

			player.SendMessage("onFull");
			Assert.Contains("currentActivity.FullScreen(True, player, onToggleFullScreenDone)", Host.AndroidCalls);
			// The Android side is absent, so the test calls the completion callback itself to
			// finish each switch.
			player.SendMessage("onToggleFullScreenDone", "");
			Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
			Assert.False(player.controlNormal.activeSelf);
			Assert.Equal("科目二小车 侧方停车", player.fullController.title.text);
			// The first Back only leaves full screen.
			Back();
			Assert.Contains("currentActivity.FullScreen(False, player, onToggleFullScreenDone)", Host.AndroidCalls);
			player.SendMessage("onToggleFullScreenDone", "");
			Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
			// The second Back closes the player and stops playback.
			Back();
			Assert.True(control == null);
			Assert.False(video.Playing);
			Assert.Same(main.gameObject, keyMonitor.getInstance().CurrentReceiver);
			Scene.NoErrors();
		}
	}

	[Fact]
	public void TheDownloadManagerDownloadsPausesResumesAndDeletesAVideo()
	{
		using (SchoolService school = new SchoolService())
		{
			Exchange.WebServiceHttpHead = school.BaseAddress;
			// Licence 2 shows the truck lessons: nine for subject two.
			PageMainControl main = Scene.Launch(2);
			Tab(main, 3);
			main.page[2].SendMessage("onMore");
			Host.Run(1f);
			GameObject manager = Find("PanelVideoDownload");
			Transform km2 = manager.transform.Find("panelKM2/content");
			Assert.Equal(9, km2.childCount);
			Assert.Equal("科目二货车 窄路掉头", Text(km2.GetChild(8).gameObject, "name"));
			manager.SendMessage("onButtonKM3");
			Host.Run(1f);
			Assert.Equal("科目三货车 上车准备", Text(manager, "panelKM3/content/v1/name"));

			GameObject tile = km2.GetChild(0).gameObject;
			// Data goes to the v.bin part file while downloading and ends up as v.mp4.
			string file = Host.DataPath + "/data/p3/t2/v1/v.mp4", part = Host.DataPath + "/data/p3/t2/v1/v.bin";
			// Slowing each chunk lets the pause land mid-file.
			school.ChunkDelayMs = 40;
			Tap(tile.transform.Find("button").gameObject);
			Assert.Equal("videos_pause", Sprite(tile, "button"));
			Until(() => File.Exists(part) && new FileInfo(part).Length >= 32768 && Text(tile, "progress/info") != "");
			// The lesson's total size is 0.25 MB.
			Assert.EndsWith("MB/0.25MB", Text(tile, "progress/info"));
			Tap(tile.transform.Find("button").gameObject);
			Assert.Equal("videos_continue", Sprite(tile, "button"));
			long kept = new FileInfo(part).Length;
			// After pausing the part file is kept: at least 8192 bytes, yet short of the full
			// size.
			Assert.InRange(kept, 8192, SchoolService.VideoSize - 1);
			// Pausing drops the manager's download entry for the file.
			Assert.Null(DownLoadManager.getInstance().getDownLoadObject(file));

			// A file already at the lesson's path is replaced when the download finishes.
			File.WriteAllBytes(file, new byte[1]);
			// No delay, so the resumed download finishes quickly.
			school.ChunkDelayMs = 0;
			Tap(tile.transform.Find("button").gameObject);
			Until(() => Sprite(tile, "button") == "videos_del");
			Assert.Equal(SchoolService.VideoSize, new FileInfo(file).Length);
			// The finished file has the full size and the part file is gone.
			Assert.False(File.Exists(part));
			// The delete tap removes the file and resets the tile to download.
			Tap(tile.transform.Find("button").gameObject);
			Assert.False(File.Exists(file));
			Assert.Equal("videos_download", Sprite(tile, "button"));
			Back();
			Assert.True(manager == null);
			Scene.NoErrors();
		}
	}

	[Fact]
	public void AVoiceDrillPlaysTheTappedClipForItsLengthAndASecondTapStopsIt()
	{
		PageMainControl main = Scene.Launch(1);
		Tab(main, 4);
		Press(main.page[3].transform.Find("drills/2").gameObject);
		GameObject drills = Find("PanelVoice");
		Assert.Equal("title2_selected", Sprite(drills, "buttonVoice"));
		GameObject voice2 = drills.transform.Find("panelVoice/content/voice2").gameObject;
		// Tapping a clip shows the playing mark and hides the clip's button.
		Tap(voice2, 0.5f);
		GameObject mark = Find("playing");
		Assert.True(mark.activeSelf);
		Assert.False(voice2.transform.Find("button").GetComponent<MeshRenderer>().enabled);
		AudioSource audio = AudioManagerScript.getInstance().GetComponent<AudioSource>();
		Assert.Equal("voice2", audio.clip.name);
		Assert.Equal(4f, audio.clip.length, 3);
		// The clip lasts 4 seconds, so the mark is still up after 3 and gone after 4.
		Host.Run(3f);
		Assert.True(mark.activeSelf);
		Host.Run(1f);
		Assert.False(mark.activeSelf);
		Assert.True(voice2.transform.Find("button").GetComponent<MeshRenderer>().enabled);

		drills.SendMessage("onButtonLight");
		Host.Run(1f);
		GameObject light1 = drills.transform.Find("panelLight/light1").gameObject;
		Tap(light1, 0.5f);
		Assert.True(audio.isPlaying);
		// A second tap on a playing clip stops it and clears the mark.
		Tap(light1, 0.5f);
		Assert.False(audio.isPlaying);
		Assert.False(mark.activeSelf);
		Scene.NoErrors();
	}
}
