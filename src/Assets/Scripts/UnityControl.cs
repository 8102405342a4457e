/*
 * A static bridge to the Android activity. Each method looks up the current UnityPlayer activity
 * and calls the Java method of the same name with its arguments. Where the Java method returns a
 * string, that string is passed back. Results that come later, such as location or the end of a
 * full-screen change, return through Unity messages, not return values.
 */
using UnityEngine;

public enum ToastGravity
{
	ToastGravityBottom = 80
}

/// <summary>
/// 调用Android端: 提示, 分享, 友盟统计, 定位, 全屏等
/// </summary>
public class UnityControl
{
	/// <summary>
	/// A new AndroidJavaClass is made on every call, and nothing is cached between calls.
	/// </summary>
	internal static AndroidJavaObject activity()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		return jc.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public static void Toast(string text, ToastGravity gravity)
	{
		// The enum is cast to int because the Java side receives the gravity as a number.
		activity().Call("Toast", text, (int)gravity);
	}

	//platform: QQ Friend Space Wechat All
	public static void SendShare(string platform, string text, string title, string url)
	{
		activity().Call("SendShare", platform, text, title, url);
	}

	public static string GetUMengChannel()
	{
		return activity().Call<string>("GetUMengChannel");
	}

	public static void SendUMengClick(string eventId, string channel)
	{
		activity().Call("SendUMengClick", eventId, channel);
	}

	public static void OpenUMengFeedback()
	{
		activity().Call("OpenUMengFeedback");
	}

	public static string GetAppVersion()
	{
		return activity().Call<string>("GetAppVersion");
	}

	public static void GetCommit()
	{
		activity().Call("GetCommit");
	}

	public static void openWX()
	{
		activity().Call("openWX");
	}

	//结果由ADControlInterface.onLocation返回
	public static void getLocationCity()
	{
		activity().Call("getLocationCity");
	}

	//完成后回调gameObjectName的callbackMethod
	public static void FullScreen(bool full, string gameObjectName, string callbackMethod)
	{
		// The Java side is given only the object name and method name, and reports back through
		// them when the change is done.
		activity().Call("FullScreen", full, gameObjectName, callbackMethod);
	}

	public static void ClickNativeAdReportWithPos(string adtype, int index, int x, int y)
	{
		activity().Call("ClickNativeAdReportWithPos", adtype, index, x, y);
	}
}
