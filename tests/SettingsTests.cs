/*
 * Tests the settings panel and the stored settings behind it. Opening the panel locks the scene
 * until its animation finishes. Its switches mirror the current settings, pressing them updates
 * the Exchange flags and PlayerPrefs, and Escape closes it and hands key input back. The second
 * test checks the defaults initData writes when nothing is stored and the values it reloads after
 * a relaunch.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void SettingsPanelShowsTogglesStoresAndClosesOnBack()
	{
		Scene.Reset();
		UserData.getInstance().initData();
		// Auto-explain starts off, so switch2 should show "1" below.
		UserData.getInstance().IsAutoExplain = false;
		GameObject screen = new GameObject("PanelExam");
		// The screen holds key input first, so the test can check that the panel takes it and
		// gives it back.
		keyMonitor.getInstance().CurrentReceiver = screen;
		int nights = 0;
		// Turning night mode on should send exactly one onNight message.
		Messenger.AddListener("onNight", () => nights++);

		GameObject go = (GameObject)Object.Instantiate(Screens.PanelSetPrefab());
		PanelSet panel = go.GetComponent<PanelSet>();
		go.SendMessage("init", screen);
		Assert.True(Scene.Locked);
		Assert.Equal("11", panel.switch1.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("1", panel.switch2.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("1", panel.switch4.GetComponent<tk2dSprite>().CurrentSprite.name);
		// After 0.3 seconds the opening has finished: the scene unlocks, the content sits at y 0
		// and the mask has its target colour.
		Host.Run(0.3f);
		Assert.False(Scene.Locked);
		Assert.Equal(0f, panel.content.transform.localPosition.y, 3);
		Assert.True(panel.mask.color == panel.to);
		Assert.Same(go, keyMonitor.getInstance().CurrentReceiver);

		// Each press flips one setting: auto-next true to false, auto-explain false to true, night
		// false to true.
		go.SendMessage("onButton1");
		go.SendMessage("onButton2");
		go.SendMessage("onButton4");
		Assert.False(Exchange.isAutoNext);
		Assert.True(Exchange.isAutoExplain);
		Assert.True(Exchange.isNight);
		Assert.Equal("False", PlayerPrefs.GetString("isAutoNext", ""));
		Assert.Equal("True", PlayerPrefs.GetString("isNight", ""));
		Assert.Equal("switchOpen", panel.switch4.GetComponent<tk2dSpriteAnimator>().CurrentClip);
		Assert.Equal(1, nights);

		Host.PressKey(KeyCode.Escape);
		// A single step does not remove the panel, which is only destroyed after its 0.3 second
		// closing.
		Host.Step();
		Assert.True(go != null);
		Host.Run(0.3f);
		Assert.True(go == null);
		Assert.Same(screen, keyMonitor.getInstance().CurrentReceiver);
		Scene.NoErrors();
	}

	[Fact]
	public void InitDataSetsDefaultsOnEmptyPrefsAndKeepsStoredSettingsAcrossRelaunch()
	{
		// The returned data is passed back to Reset later to simulate a relaunch that keeps the
		// stored settings.
		string data = Scene.Reset();
		// The flags start opposite to their defaults, so the asserts prove initData overwrote
		// them.
		Exchange.isAutoNext = Exchange.isAutoExplain = false;
		Exchange.isNight = Exchange.isAutoRemoveIncorrect = true;
		UserData.getInstance().initData();
		Assert.True(Exchange.isAutoNext);
		Assert.True(Exchange.isAutoExplain);
		Assert.False(Exchange.isNight);
		Assert.False(Exchange.isAutoRemoveIncorrect);
		Assert.Equal(0, UserData.getInstance().LicenseTypes);
		Assert.Equal("", Exchange.UserID);

		UserData.getInstance().IsNight = true;
		UserData.getInstance().IsAutoNext = false;
		UserData.getInstance().LicenseTypes = 2;
		UserData.getInstance().UserID = "110101199001011234";
		Scene.Reset(data);
		// UserID is cleared so the final assert proves it came from storage.
		Exchange.UserID = "";
		UserData.getInstance().initData();
		Assert.True(Exchange.isNight);
		Assert.False(Exchange.isAutoNext);
		Assert.True(Exchange.isAutoExplain);
		Assert.Equal(2, UserData.getInstance().LicenseTypes);
		Assert.Equal("110101199001011234", Exchange.UserID);
	}
}
