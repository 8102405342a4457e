/*
 * Start page: on Start it loads the user settings, stores the screen size in Exchange and reads
 * the video list, then opens "select" when no licence type is saved (0), or loads that type's
 * question bank and opens "pageMain". initData must run first, because LicenseTypes is read from
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using MyJson;

/// <summary>
/// 启动页: 读取设置和视频列表, 第一次进入选择题库, 以后直接进入主页
/// </summary>
public class PageStart : MonoBehaviour {

	void Start () {
		UserData.getInstance ().initData ();
		Exchange.DeviceWidth = Screen.width;
		Exchange.DeviceHeight = Screen.height;
		loadVideoInfo ();

		int lt = UserData.getInstance ().LicenseTypes;
		if (lt == 0) {
			Application.LoadLevel ("select");
		} else {
			LoadData.Load (lt);
			Application.LoadLevel ("pageMain");
		}
	}

	//视频列表 Resources/video: {"p3/v1":{"video_name",...},...}, 下载地址相对于服务器地址
	void loadVideoInfo () {
		Exchange.videoInfoDic = new Dictionary<string, VideoInfoBlock> ();
		TextAsset ta = Resources.Load ("video") as TextAsset;
		JsonNode_Object jo = MyJson.MyJson.Parse (ta.text) as JsonNode_Object;
		foreach (KeyValuePair<string, IJsonNode> kvp in jo) {
			IDictionary<string, IJsonNode> item = kvp.Value.asDict ();
			VideoInfoBlock vib = new VideoInfoBlock ();
			vib.video_name = item ["video_name"].ToString ();
			vib.video_size = item ["video_size"].ToString ();
			vib.video_length = item ["video_length"].ToString ();
			vib.video_button = item ["video_button"].ToString ();
			// The download path in the list is relative, so Exchange.WebServiceHttpHead must
			// already hold the service address when Start runs.
			vib.video_downloadpath = Exchange.WebServiceHttpHead + item ["video_downloadpath"].ToString ();
			Exchange.videoInfoDic.Add (kvp.Key, vib);
		}
	}
}
