/*
 * xUnit tests of the path from launch to a loaded question bank. Launch resets the host,
 * optionally onto an existing data folder, registers the scenes, gives pageMain an empty builder,
 * loads the first scene, and returns the select screen if one appeared. Tests then send the
 * handler messages of the select screen and the ad bridge, step the clock, and check texts,
 * renderers, stored preferences, the bank tables in Exchange and the Android calls the host
 * records. Because pageMain builds nothing here, a launch that goes straight to it returns null.
 * Each test ends with Scene.NoErrors.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// From launch to a loaded bank: the start class, the select screen, the city and its picker, the ad card.
public class SelectTests
{
	/// <summary>
	/// When given a data path, relaunches over that folder's saved settings and data instead of a
	/// fresh folder.
	/// </summary>
	static GameObject Launch(string dataPath = null)
	{
		Host.Reset(dataPath);
		Scenes.Register();
		Host.RegisterScene("pageMain", () => { });
		Host.LoadLevel("first");
		Host.Run(1f);
		return GameObject.Find("PageSelect");
	}

	static string Text(GameObject go, string path)
	{
		return go.Child(path).GetComponent<tk2dTextMesh>().text;
	}

	static GameObject Bridge { get { return GameObject.Find("ADControlInterface"); } }

	[Fact]
	public void FirstLaunchBringsUpTheSelectScreenWithCarChosenAndAsksForTheCity()
	{
		GameObject select = Launch();
		Assert.Equal("select", Host.LoadedLevel);
		Assert.Same(select, keyMonitor.getInstance().CurrentReceiver);
		// The update date line is expected to start with the current year.
		Assert.StartsWith("题库更新日期:" + DateTime.Now.Year + "年", Text(select, "contentUp/text"));
		// On first launch the first licence button is selected and stored as licence 1, and the
		// device is asked for the city.
		Assert.True(select.Child("contentUp/b1/select").GetComponent<MeshRenderer>().enabled);
		Assert.False(select.Child("contentUp/b2/select").GetComponent<MeshRenderer>().enabled);
		Assert.Equal(1, UserData.getInstance().LicenseTypes);
		Assert.Contains("currentActivity.getLocationCity()", Host.AndroidCalls);
		// By this point the video list and the device width are loaded as well.
		Assert.Equal("科目二小车 倒车入库", Exchange.videoInfoDic["p3/v1"].video_name);
		Assert.Equal(640, Exchange.DeviceWidth);
		Scene.NoErrors();
	}

	[Fact]
	public void ChoosingALicenceShowsItsBankAndQuestionCounts()
	{
		GameObject select = Launch();
		// Button 3 followed by GO opens the confirmation with a bank of 130 and 65 questions.
		// Escape closes it, and button 2 gives 120 and 60.
		select.SendMessage("onButtonT3");
		select.SendMessage("onButtonGO");
		Assert.True(select.Child("small").activeSelf);
		Assert.Equal("您选择的题库是:  全国通用  客车", Text(select, "small/t1"));
		Assert.Contains("130", Text(select, "small/t2"));
		Assert.Contains("65", Text(select, "small/t3"));
		Assert.EndsWith("全国通用", Text(select, "small/t4"));

		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Assert.False(select.Child("small").activeSelf);
		select.SendMessage("onButtonT2");
		select.SendMessage("onButtonGO");
		Assert.Equal("您选择的题库是:  全国通用  货车", Text(select, "small/t1"));
		Assert.Contains("120", Text(select, "small/t2"));
		Assert.Contains("60", Text(select, "small/t3"));
		Scene.NoErrors();
	}

	[Fact]
	public void TheDeviceReportsTheCityOrAFailureAndGoNeedsACity()
	{
		GameObject select = Launch();
		// A failed location leaves no city, so GO only shows a toast and does not open the
		// confirmation.
		Bridge.SendMessage("onLocation", "fail");
		Assert.Equal("请选择城市", Text(select, "contentUp/city"));
		Assert.Equal("定位失败", Text(select, "contentUp/location"));
		select.SendMessage("onButtonGO");
		Assert.Contains("currentActivity.Toast(请选择城市, 80)", Host.AndroidCalls);
		Assert.False(select.Child("small").activeSelf);

		// A located city drops its trailing 市: 北京市 shows as 北京.
		Bridge.SendMessage("onLocation", "北京市");
		Assert.Equal("北京", Text(select, "contentUp/city"));
		Assert.Equal("定位成功", Text(select, "contentUp/location"));
		Scene.NoErrors();
	}

	[Fact]
	public void PickingACityFindsItByPinyinAndKeepsItFirstAmongRecentCities()
	{
		GameObject select = Launch();
		// The picker opens as the key receiver, with cities grouped under letters and keyed like
		// b_北京; the recent list starts hidden.
		select.SendMessage("onButtonLocation");
		Host.Run(1f);
		GameObject panel = keyMonitor.getInstance().CurrentReceiver;
		Assert.Equal("PanelLocation(Clone)", panel.name);
		Transform letters = panel.transform.Find("content/contentLetter");
		Assert.Equal("B", letters.Find("B/title").parent.gameObject.name);
		Assert.Equal("北京", letters.Find("b_北京/city").GetComponent<tk2dTextMesh>().text);
		Assert.False(panel.Child("content/contentPreCity").activeSelf);

		// Typed text is matched by full pinyin or by initials: shenzhen and sjz find s_深圳 and
		// s_石家庄, as the log shows, and a match under h scrolls the content.
		panel.SendMessage("onInputTouch");
		TouchScreenKeyboard.Current.text = "shenzhen";
		Host.Step();
		Assert.Contains("s_深圳", Host.Log);
		TouchScreenKeyboard.Current.text = "sjz";
		Host.Step();
		Assert.Contains("s_石家庄", Host.Log);
		Transform content = panel.transform.Find("content");
		float y = content.localPosition.y;
		TouchScreenKeyboard.Current.text = "huhehaote";
		Host.Step();
		Assert.Contains("h_呼和浩特", Host.Log);
		Assert.NotEqual(y, content.localPosition.y);
		// Closing the keyboard ends the search before a city is tapped.
		TouchScreenKeyboard.Current.active = false;

		// Tapping a city closes the picker, returns the key to the select screen and sets the
		// city.
		Assert.True(letters.Find("b_北京").GetComponent<tk2dUIItem>().Click());
		Host.Run(1f);
		Assert.True(panel == null);
		Assert.Same(select, keyMonitor.getInstance().CurrentReceiver);
		Assert.Equal("北京", Text(select, "contentUp/city"));

		// Reopened, the recent list holds only 北京. Picking the hot city 上海 makes it location1 and
		// moves 北京 to location2.
		select.SendMessage("onButtonLocation");
		Host.Run(1f);
		panel = keyMonitor.getInstance().CurrentReceiver;
		Assert.Equal("北京", Text(panel, "content/contentPreCity/b1/city"));
		Assert.False(panel.Child("content/contentPreCity/b2").activeSelf);
		Assert.True(panel.Child("content/contentHot/b2").GetComponent<tk2dUIItem>().Click());
		Host.Run(1f);
		Assert.Equal("上海", Text(select, "contentUp/city"));
		Assert.Equal("上海", PlayerPrefs.GetString("location1", ""));
		Assert.Equal("北京", PlayerPrefs.GetString("location2", ""));

		// A second back while the picker slides away changes nothing.
		select.SendMessage("onButtonLocation");
		Host.Run(1f);
		Host.PressKey(KeyCode.Escape);
		Host.Step();
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
		Assert.Same(select, keyMonitor.getInstance().CurrentReceiver);
		Assert.Equal("上海", Text(select, "contentUp/city"));
		Scene.NoErrors();
	}

	[Fact]
	public void EnteringLoadsTheChosenBankAndStoresTheChoice()
	{
		GameObject select = Launch();
		select.SendMessage("onButtonT2");
		select.SendMessage("onButtonGO");
		// Entering loads pageMain and the chosen bank: 120 and 60 rows, an int type column, empty
		// favourites and details, licence 2 stored, and the city saved as 全国通用 since none was
		// picked.
		select.SendMessage("onButtonIN");
		Host.Step();
		Assert.Equal("pageMain", Host.LoadedLevel);
		Assert.Equal(120, Exchange.DT1.Rows.Count);
		Assert.Equal(60, Exchange.DT4.Rows.Count);
		Assert.Equal(typeof(int), Exchange.DT1.Columns["type"].DataType);
		Assert.Empty(Exchange.K1_favourite);
		Assert.Empty(Exchange.K4_detail);
		Assert.Equal(2, UserData.getInstance().LicenseTypes);
		Assert.Equal("全国通用", PlayerPrefs.GetString("LocationCity", ""));
		Scene.NoErrors();
	}

	[Fact]
	public void ALaterLaunchGoesStraightToTheMainPageWithTheStoredBank()
	{
		// Resets to a fresh folder and keeps its path, then writes rows straight into the licence
		// 3 tables before relaunching over the same folder.
		string data = Scene.Reset();
		UserData.getInstance().LicenseTypes = 3;
		DbAccess db = new DbAccess("URI=file:" + DataBaseControl.DBPath);
		db.ExecuteScalar("insert into L3_favourite values('12','1','12','1','')");
		db.ExecuteScalar("insert into L3_detail values('150','4','w')");
		db.CloseSqlConnection();

		// With a licence stored, the launch skips the select screen, so Launch finds none. The
		// inserted rows come back as favourite 12 and a wrong mark on subject four question 150.
		Assert.Null(Launch(data));
		Assert.Equal("pageMain", Host.LoadedLevel);
		Assert.Equal(130, Exchange.DT1.Rows.Count);
		Assert.Equal(65, Exchange.DT4.Rows.Count);
		Assert.Equal(new[] { 12 }, Exchange.K1_favourite.ToArray());
		Assert.Equal("w", Exchange.K4_detail[150]);
		Scene.NoErrors();
	}

	[Fact]
	public void TheSelectAdCardShowsTheFirstPushedAd()
	{
		GameObject select = Launch();
		string image = Path.Combine(Host.DataPath, "ad.png");
		// The decoded Png bytes become the picture the first ad points to; the second ad has no
		// picture.
		File.WriteAllBytes(image, Convert.FromBase64String(Png));
		string Ad(string title) => "{\"select\":[{\"imageUrl\":\"file://" + image + "\",\"iconUrl\":\"\",\"logo_leftUrl\":\"\","
			+ "\"logo_rightUrl\":\"\",\"title\":\"" + title + "\"},{\"imageUrl\":\"\",\"iconUrl\":\"\",\"logo_leftUrl\":\"\",\"logo_rightUrl\":\"\",\"title\":\"第二条\"}]}";
		// The ads reload while the first picture is still coming in; then a changed ad.
		Bridge.SendMessage("onNativeAdChange_select", Ad("考拉驾校暑期班"));
		Bridge.SendMessage("onNativeAdChange_select", "loading");
		Host.Step();
		Bridge.SendMessage("onNativeAdChange_select", Ad("考拉驾校暑期班"));
		Bridge.SendMessage("onNativeAdChange_select", Ad("考拉驾校报名立减200元"));
		// Pictures load over several frames, so this waits up to 300 steps for the card's title to
		// fill.
		for (int i = 0; i < 300 && Text(select, "native/title") == ""; i++) Host.Step();
		Assert.Equal("考拉驾校报名立减200元", Text(select, "native/title"));
		// The card shows the latest ad with its picture and sends a show report.
		Assert.Equal(300, select.Child("native/image").GetComponent<SpriteRenderer>().sprite.texture.width);
		Assert.True(select.Child("native").GetComponent<MeshRenderer>().enabled);
		Assert.Contains("currentActivity.showNativeAdReport(select, 0)", Host.AndroidCalls);
		// The same ad pushed again keeps the card as it is.
		Bridge.SendMessage("onNativeAdChange_select", Ad("考拉驾校报名立减200元"));
		Assert.Equal("考拉驾校报名立减200元", Text(select, "native/title"));
		// A changed ad lets the shown picture go.
		Sprite shown = select.Child("native/image").GetComponent<SpriteRenderer>().sprite;
		Texture2D picture = shown.texture;
		// Unity's == treats a destroyed sprite or texture as null, so the changed ad must destroy
		// both.
		Bridge.SendMessage("onNativeAdChange_select", Ad("考拉驾校秋季班"));
		Host.Step();
		Assert.True(shown == null && picture == null);
		Scene.NoErrors();
	}

	const string Png = "iVBORw0KGgoAAAANSUhEUgAAASwAAACWCAIAAADrOSKFAAABR0lEQVR42u3TMQ0AAAzDsPIn3aKY9tgQIiUFXkUCMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBAwIZgQMCGYEDAhmBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwImBBMCJgQTAiYEEwIJgRMCCYETAgmBEwIJgRMCCYETAgmBEwIJgRMCCYETAgmBEwIJgSuDAUwZ2wf+WE6AAAAAElFTkSuQmCC";
}
