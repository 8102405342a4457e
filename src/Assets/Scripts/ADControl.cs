/*
 * Singleton that stores ad state reported by the Android side as plain properties, and sends ad
 * requests to the current Android activity through UnityControl.activity. It hands the registering
 * and removing of UI objects to an ADControlInterface component. init must run before any add or
 * remove method and before DebugBannerHeight, because they all use adInterface, which stays null
 * until then.
 */
using UnityEngine;

/// <summary>
/// 广告控制: 保存Android端推来的广告状态, 把请求交给Android端, 注册交给ADControlInterface
/// </summary>
public class ADControl
{
	private ADControl()
	{
	}
	private static ADControl ac = new ADControl();

	public static ADControl getInstance()
	{
		return ac;
	}

	private ADControlInterface adInterface;

	public void init(GameObject adControlInterface)
	{
		// GetComponent gives null when the object has no ADControlInterface, and the later calls
		// that use adInterface then throw NullReferenceException.
		adInterface = adControlInterface.GetComponent<ADControlInterface>();
	}

	public int BannerHeight { get; set; }
	public int BannerHeightBottom { get; set; }
	public string SplashState { get; set; }
	public bool UnityIsReady { get; set; }
	public bool CartypeBug { get; set; }
	public bool WebviewCanClose { get; set; }

	public bool WtsState { get; set; }
	public Texture2D Wts2D { get; set; }
	public Sprite WtsSprite { get; set; }

	public bool TopicState { get; set; }
	public int TopicNewPic { get; set; }
	public string TopicTitle { get; set; }
	/// <summary>
	/// Each of these arrays starts with two null slots that the code setting them is expected to
	/// fill.
	/// </summary>
	public Texture2D[] Topic2D { get; set; } = new Texture2D[2];
	public Sprite[] TopicSprite { get; set; } = new Sprite[2];

	public bool Page6 { get; set; }
	public string Page6Url { get; set; }
	public string Page6Label { get; set; }
	public Color Page6LabelColor { get; set; }
	public Texture2D[] Page62D { get; set; } = new Texture2D[2];
	public Sprite[] Page6Sprite { get; set; } = new Sprite[2];

	public bool Page1 { get; set; }
	public string Page1Title { get; set; }
	public string Page1Label { get; set; }
	public Color Page1LabelColor { get; set; }
	public Texture2D[] Page12D { get; set; } = new Texture2D[2];
	public Sprite[] Page1Sprite { get; set; } = new Sprite[2];

	//显示/隐藏横幅
	private bool bannerIsShow;
	public bool BannerIsShow
	{
		get { return bannerIsShow; }
		set
		{
			// The field is stored before the Java call, so the getter returns the last value set,
			// not a state read back from Android.
			bannerIsShow = value;
			// The activity is looked up again on each call, and the Java method gets the same
			// bool.
			UnityControl.activity().Call("BannerIsShow", value);
		}
	}

	public void ShowBanner()
	{
		UnityControl.activity().Call("ShowBanner");
	}

	public void SetBannerTop(int top)
	{
		UnityControl.activity().Call("SetBannerTop", top);
	}

	public void SetSplashTop(int top)
	{
		UnityControl.activity().Call("SetSplashTop", top);
	}

	public void SetBannerMask(bool mask)
	{
		UnityControl.activity().Call("SetBannerMask", mask);
	}

	public void checkSplash()
	{
		UnityControl.activity().Call("checkSplash");
	}

	public void getNativeAd(string adtype)
	{
		UnityControl.activity().Call("getNativeAd", adtype);
	}

	public string getNativeType(string adtype)
	{
		// Returns whatever string the Java getNativeType method returns for this ad type.
		return UnityControl.activity().Call<string>("getNativeType", adtype);
	}

	public void showNativeAdReport(string adtype, int index)
	{
		UnityControl.activity().Call("showNativeAdReport", adtype, index);
	}

	public void clickNativeAdReport(string adtype, int index)
	{
		UnityControl.activity().Call("clickNativeAdReport", adtype, index);
	}

	//调试: 当作Android端报来了横幅高度
	public void DebugBannerHeight(string height)
	{
		// Passes the height string to the interface just as an Android report would, so layout
		// code can be tried without the Android side.
		adInterface.onChangeBannerHeight(height);
	}

	public void addGameObject(GameObject go)
	{
		adInterface.addGameObject(go);
	}

	public void removeGameObject(GameObject go)
	{
		adInterface.removeGameObject(go);
	}

	public void addGameObjectTopic(GameObject go)
	{
		adInterface.addGameObjectTopic(go);
	}

	public void addGameObjectNative(GameObject go, string adtype)
	{
		adInterface.addGameObjectNative(go, adtype);
	}

	public void removeGameObjectNative(GameObject go, string adtype)
	{
		adInterface.removeGameObjectNative(go, adtype);
	}

	public void addGameObjectLocation(GameObject go)
	{
		adInterface.addGameObjectLocation(go);
	}

	public void removeGameObjectLocation(GameObject go)
	{
		adInterface.removeGameObjectLocation(go);
	}
}
