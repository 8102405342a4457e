// Stand-in for the app's web service (DrivingTestWS.asmx, MobileWP.asmx and the KLres files), a server that can't
// be had: an HTTP server on 127.0.0.1 that answers the calls the app makes, each a JSON text wrapped in an ASMX
// <string> element, and serves a blank placeholder CPA picture and blank placeholder videos (with ranges, at a pace
// a test can slow down). Runs and tests point Exchange.WebServiceHttpHead at BaseAddress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using UnityEngine;

public class SchoolService : IDisposable
{
	public static readonly Dictionary<string, string> Schools = new Dictionary<string, string>
	{
		{ "1101", "北京东方时尚驾校" }, { "1102", "北京海淀驾校" }, { "3101", "上海浦东驾校" }, { "4401", "广州白云驾校" },
	};

	// The feeds of PanelTopic (GetBaiduAdContent) and PanelTopic2 (GetBaiduAdContentFeeds).
	public static readonly string[] Topics = { "科目一", "科目四", "学车技巧" };
	public static readonly string[] Feeds = { "热点", "路况", "车险", "二手车" };
	public const int VideoSize = 262144;
	public int ChunkDelayMs;

	readonly HttpListener listener = new HttpListener();
	public readonly string BaseAddress;
	public readonly List<string> Uploads = new List<string>();

	public SchoolService()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		BaseAddress = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(BaseAddress);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ =>
			{
				try { Answer(context); }
				catch (Exception) { context.Response.Abort(); return; }
				try { context.Response.Close(); }
				catch (Exception) { }
			});
		}
	}

	void Answer(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		Dictionary<string, string> query = Query(context.Request.RawUrl);
		if (path.EndsWith("/DrivingTestWS.asmx/GetSchoolList"))
			Reply(context, "[" + string.Join(",", Schools.Select(s => "{\"JXID\":\"" + s.Key + "\",\"JXNAME\":\"" + s.Value + "\"}").ToArray()) + "]");
		else if (path.EndsWith("/DrivingTestWS.asmx/UploadExamResult"))
			Reply(context, Upload(query));
		else if (path.EndsWith("/MobileWP.asmx/GetBaiduAdContent"))
			Reply(context, Feed("topic", Topics));
		else if (path.EndsWith("/MobileWP.asmx/GetBaiduAdContentFeeds"))
			Reply(context, Feed("feed", Feeds));
		else if (path == "/KLres/AD/ad-wts/ad-wts.png")
			Picture(context);
		else if (path.StartsWith("/KLres/video/") && path.EndsWith(".mp4"))
			Video(context);
		else
			context.Response.StatusCode = 404;
	}

	// Accepted ("0...") when the ID number is given, the school is known and the score is a number.
	string Upload(Dictionary<string, string> query)
	{
		string id, school, score, kemu;
		query.TryGetValue("sSFZMHM", out id);
		query.TryGetValue("jxid", out school);
		query.TryGetValue("Score", out score);
		query.TryGetValue("kemu", out kemu);
		int points;
		if (string.IsNullOrEmpty(id) || school == null || !Schools.ContainsKey(school) || !int.TryParse(score, out points))
			return "1上传失败：学员或驾校信息不正确";
		lock (Uploads) Uploads.Add(id + "|" + school + "|" + kemu + "|" + points);
		return "0上传成功";
	}

	string Feed(string kind, string[] names)
	{
		return "[" + string.Join(",", names.Select((n, i) => "{\"ConShortName\":\"" + n + "\",\"ConURL\":\"" + BaseAddress + "KLres/" + kind + "/"
			+ (i + 1) + ".html\",\"Sequence\":" + (i + 1) + "}").ToArray()) + "]";
	}

	// A blank video of VideoSize bytes, from the start of a "bytes=N-" range, in 8 KB chunks.
	void Video(HttpListenerContext context)
	{
		string range = context.Request.Headers["Range"];
		int start = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
		if (start > 0)
		{
			context.Response.StatusCode = 206;
			context.Response.AddHeader("Content-Range", "bytes " + start + "-" + (VideoSize - 1) + "/" + VideoSize);
		}
		context.Response.ContentType = "video/mp4";
		context.Response.ContentLength64 = VideoSize - start;
		byte[] chunk = new byte[8192];
		for (int sent = start; sent < VideoSize; sent += chunk.Length)
		{
			context.Response.OutputStream.Write(chunk, 0, Math.Min(chunk.Length, VideoSize - sent));
			context.Response.OutputStream.Flush();
			if (ChunkDelayMs > 0) Thread.Sleep(ChunkDelayMs);
		}
	}

	// The CPA picture: the blank placeholder picture of the questions.
	static void Picture(HttpListenerContext context)
	{
		byte[] png = File.ReadAllBytes(Path.Combine(Host.ResourcesPath, "image/sign.bytes"));
		context.Response.ContentType = "image/png";
		context.Response.OutputStream.Write(png, 0, png.Length);
	}

	static Dictionary<string, string> Query(string rawUrl)
	{
		int q = rawUrl.IndexOf('?');
		return q < 0 ? new Dictionary<string, string>() : rawUrl.Substring(q + 1).Split('&').Select(p => p.Split(new[] { '=' }, 2))
			.ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
	}

	static void Reply(HttpListenerContext context, string text)
	{
		byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">"
			+ SecurityElement.Escape(text) + "</string>");
		context.Response.ContentType = "text/xml; charset=utf-8";
		context.Response.OutputStream.Write(body, 0, body.Length);
	}

	public void Dispose()
	{
		listener.Close();
	}
}
