using UnityEngine;

static partial class Scene
{
	// Launches the app with a stored licence, as a later launch does: the first scene's start class reads the
	// settings, the video list and the bank, and asks for "pageMain", built by the example's scene.
	public static PageMainControl Launch(int licence)
	{
		Host.Reset();
		// These statics are cleared so values left by an earlier test don't carry into this
		// launch.
		Exchange.K1_arrayInt = Exchange.K4_arrayInt = null;
		Exchange.K1_special = Exchange.K4_special = null;
		Exchange.K1_suiji_index = Exchange.K4_suiji_index = -1;
		ADControl ads = ADControl.getInstance();
		ads.Page1 = ads.Page6 = ads.TopicState = ads.WtsState = false;
		ads.TopicNewPic = 0;
		UserData.getInstance().LicenseTypes = licence;
		Scenes.Register();
		Host.LoadLevel("first");
		Host.Run(0.5f);
		return GameObject.Find("pageMain").GetComponent<PageMainControl>();
	}
}
