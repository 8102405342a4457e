/*
 * Static store shared across pages: question banks, per-kemu id lists, answer records, settings
 * flags, screen sizes and user identifiers. PageSelect fills and clears much of it when the
 * licence type changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// 数据连接对象
/// </summary>
public class Exchange
{
	//题库
	public static System.Data.DataTable DT1;
	public static System.Data.DataTable DT4;

	//随机题序
	public static int[] K1_arrayInt;
	public static int[] K4_arrayInt;

	//收藏的题目
	public static List<int> K1_favourite;
	public static List<int> K4_favourite;

	//错误的题目
	public static List<int> K1_incorrect;
	public static List<int> K4_incorrect;

	//答题目记录
	public static Dictionary<int,string> K1_detail;
	/// <summary>
	/// Maps question id to its stored state string, filled from the L{n}_detail table.
	/// </summary>
	public static Dictionary<int,string> K4_detail;

	//专属题目
	public static List<int> K1_special;
	public static List<int> K4_special;

	public static List<int> special;

	//评论
	public static List<string> review;

	//是否自动下一题
	public static bool isAutoNext = false;
	//是否自动解析题目
	public static bool isAutoExplain;
	//是否声音开关
	public static bool isSound;
	//是否夜间模式
	public static bool isNight = false;
	//是否错题自动消除
	public static bool isAutoRemoveIncorrect = false;

	//屏幕宽高
	public static int DeviceHeight=0;
	public static int DeviceWidth=0;
	
	//屏幕空间宽高
	public static int DeviceStatusBarHeight=0;
	public static int DeviceVirtualHeight=0;

	public static string WebServiceHttpHead = "https://schoolservice.example/";

	public static string Website = "http://www.drivingquiz.example";

	public static string AppDownloadHttp = "http://www.drivingquiz.example/res/appdownload/";

	/// <summary>
	/// Duration, in seconds, of the DOTween page slides.
	/// </summary>
	public static float PageMoveTime = 0.2f;

	public static int PageNum=2;

	//view video position
	public static Dictionary<string,VideoInfoBlock> videoInfoDic;

	public static string UserSchoolID=string.Empty;
	public static string UserSchoolName=string.Empty;
	public static string UserID=string.Empty;

	//保存PageMain GameObject
	public static GameObject panelMain;
	//申明是不是从第六联动版面过来的
	public static bool isOutPage6ForPage1=false;

	/// <summary>
	/// -1 is the value the random index gets whenever PageSelect switches licence type.
	/// </summary>
	public static int K1_suiji_index=-1;
	public static int K4_suiji_index=-1;

	public static int K4_incorrect_num=1;
}
