/*
 * Keeps the user's practice records, favourites, mistakes and mock exam results in a database file
 * under persistentDataPath, and builds that file on first use from a SQL script in
 * StreamingAssets. Every write goes through execute, which opens a connection on DBPath, runs one
 * statement and closes it again, so no connection is held between calls. Record, favourite and
 * mistake tables are chosen by the current UserData license type, so that must be set before any
 * of these calls.
 */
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
	/// <summary>
	/// Built once when the type loads, and the constructor is private, so getInstance always
	/// returns this same object.
	/// </summary>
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
			// The script runs only when the file is absent, so an existing database is never
			// rebuilt or changed by it.
			if (!File.Exists(path))
			{
				DbAccess db = new DbAccess("URI=file:" + path);
				// The whole script is passed as one command.
				db.ExecuteScalar(File.ReadAllText(Application.streamingAssetsPath + "/question.sql"));
				db.CloseSqlConnection();
			}
			return path;
		}
	}

	private void execute(string sql)
	{
		DbAccess db = new DbAccess("URI=file:" + DBPath);
		db.ExecuteScalar(sql);
		db.CloseSqlConnection();
	}

	//做题记录 answer: r/w, op: add/update
	public void updateDetailData(int id, int kemu, string answer, string op)
	{
		// The table name is "L", then the license type, then "_detail", so each license type has
		// its own table.
		string table = "L" + UserData.getInstance().LicenseTypes + "_detail";
		// Any op other than "add" is treated as an update.
		if (op.Equals("add"))
		{
			execute("insert into " + table + " values('" + id + "','" + kemu + "','" + answer + "')");
		}
		else
		{
			execute("update " + table + " set state='" + answer + "' where id='" + id + "' and kemu='" + kemu + "'");
		}
	}

	//收藏 op: add/del
	public void updateFavouriteData(int id, int kemu, int dtNum, string chapterNum, string tppeNum, string op)
	{
		updateList("_favourite", id, kemu, dtNum, chapterNum, tppeNum, op);
	}

	//错题 op: add/del
	public void updateIncorrectData(int id, int kemu, int dtNum, string chapterNum, string tppeNum, string op)
	{
		updateList("_incorrect", id, kemu, dtNum, chapterNum, tppeNum, op);
	}

	//模拟考试成绩 answerLog: 题号:答题情况|..., 回看从第1题开始
	public void updateExamResult(string licenseType, string kemu, string score, string useTime, string finishTime, string answerLog)
	{
		// start is written as '1', so a review begins at the first question until
		// updateExamResultIndex changes it.
		execute("insert into exam_result(licenseType,kemu,score,usetime,examtime,detail,start) values('" + licenseType + "','" + kemu + "','"
			+ score + "','" + useTime + "','" + finishTime + "','" + answerLog + "','1')");
	}

	//回看的位置
	public void updateExamResultIndex(int examId, int index)
	{
		execute("update exam_result set start='" + index + "' where id=" + examId);
	}

	public void deletelExamResult(string licenseType, string kemu)
	{
		execute("delete from exam_result where licenseType='" + licenseType + "' and kemu='" + kemu + "'");
	}

	//chapternum: 科目一是章节chapterid, 科目四是strtppe
	private void updateList(string tableSuffix, int id, int kemu, int dtNum, string chapterNum, string tppeNum, string op)
	{
		string table = "L" + UserData.getInstance().LicenseTypes + tableSuffix;
		if (op.Equals("add"))
		{
			// For kemu 1 the chapter column gets chapterNum; for any other kemu it gets tppeNum,
			// so tppeNum fills both of the last two columns.
			string chapter = kemu == 1 ? chapterNum : tppeNum;
			execute("insert into " + table + " values('" + id + "','" + kemu + "','" + dtNum + "','" + chapter + "','" + tppeNum + "')");
		}
		else
		{
			// Any op other than "add" deletes the row, matching only id and kemu.
			execute("delete from " + table + " where id='" + id + "' and kemu='" + kemu + "'");
		}
	}
}
