// Stand-in for the Kogarasi WebView plug-in, a native web view: it keeps the URL, the margins and the visibility,
// answers isCanBack/goBack from its own history, tells its IWebViewCallback of each load (a file:// page that does
// not exist fails) and, when a Move has run its time on the frame clock, calls back the named object and method.
using System.Collections.Generic;
using System.IO;
using Kogarasi.WebView;
using UnityEngine;

namespace Kogarasi.WebView
{
	public interface IWebViewCallback
	{
		void onLoadStart(string url);
		void onLoadFinish(string url);
		void onLoadFail(string url);
		void onReflesh(string url);
	}
}

public class WebViewBehavior : MonoBehaviour
{
	public string Url;
	public bool Visible;
	public int[] Margins = new int[4];
	public int X, Y;
	readonly List<string> history = new List<string>();
	IWebViewCallback callback;
	string moveTarget, moveMethod;
	float moveLeft;

	public void setCallback(IWebViewCallback callback) { this.callback = callback; }
	public void SetMargins(int left, int top, int right, int bottom) { Margins = new[] { left, top, right, bottom }; }
	public void SetVisibility(bool state) { Visible = state; }

	public void LoadURL(string url)
	{
		history.Add(url);
		Open(url);
	}

	void Open(string url)
	{
		Url = url;
		if (callback == null) return;
		callback.onLoadStart(url);
		if (url.StartsWith("file://") && !File.Exists(url.Substring(7))) callback.onLoadFail(url);
		else callback.onLoadFinish(url);
	}

	public bool isCanBack() { return history.Count > 1; }

	public void goBack()
	{
		if (!isCanBack()) return;
		history.RemoveAt(history.Count - 1);
		Open(history[history.Count - 1]);
	}

	public void Move(int fromX, int toX, int fromY, int toY, int durationMs, string gameObjectName, string callbackMethod)
	{
		X = toX;
		Y = toY;
		moveTarget = gameObjectName;
		moveMethod = callbackMethod;
		moveLeft = durationMs / 1000f;
	}

	void Update()
	{
		if (moveMethod == null || (moveLeft -= Time.deltaTime) > 0) return;
		string method = moveMethod;
		moveMethod = null;
		GameObject target = GameObject.Find(moveTarget);
		if (target != null) target.SendMessage(method, "");
	}
}
