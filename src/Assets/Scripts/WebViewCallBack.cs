using UnityEngine;
using Kogarasi.WebView;

// MonoBehaviour 内で Callback クラスを定義すると、 new した瞬間にエラーが発生し続けるので、
// MonoBehaviour 内では、呼び出しのみで、 MonoBehaviour 外にインスタンスを定義し、
// この WebViewCallBack クラスを使用する。

public class WebViewCallBack : IWebViewCallback
{
	/// <summary>
	/// Each callback only logs its event and the URL.
	/// </summary>
	public void onLoadStart(string url)
	{
		Debug.Log("call onLoadStart : " + url);
	}
	
	public void onLoadFinish(string url)
	{
		Debug.Log("call onLoadFinish : " + url);
	}
	
	public void onLoadFail(string url)
	{
		Debug.Log("call onLoadFail : " + url);
	}

	public void onReflesh(string url)
	{
		Debug.Log("call onReflsh : " + url);
	}
}
