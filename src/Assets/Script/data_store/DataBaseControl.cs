using System.IO;
using UnityEngine;

/// <summary>
/// 数据库: 题库和做题记录
/// </summary>
public class DataBaseControl
{
	private DataBaseControl()
	{
	}
	private static DataBaseControl dbc = new DataBaseControl();

	public static DataBaseControl getInstance()
	{
		return dbc;
	}

	//数据库文件, 没有时用StreamingAssets里的题库脚本建立
	public static string DBPath
	{
		get
		{
			string path = Application.persistentDataPath + "/question.db";
			if (!File.Exists(path))
			{
				DbAccess db = new DbAccess("URI=file:" + path);
				db.ExecuteScalar(File.ReadAllText(Application.streamingAssetsPath + "/question.sql"));
				db.CloseSqlConnection();
			}
			return path;
		}
	}
}
