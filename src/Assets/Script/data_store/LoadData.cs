/*
 * Loads one licence type's question bank and the user's records from the SQLite file into
 * Exchange: subject 1 and subject 4 questions from web_note go into DT1 and DT4, then the
 * L{type}_favourite, _incorrect and _detail tables are each split by their kemu column. All of
 * this runs over one connection, which is closed at the end.
 */
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

/// <summary>
/// 按证件类型加载题库和收藏/错题/做题记录
/// </summary>
public class LoadData
{
	public static void Load(int licenseType)
	{
		// Type 2 matches licenseType containing A2 and then B2, and type 3 matches A1, A3 and B1
		// in that order; every other value, 1 included, falls back to the C1C2C3 pattern. For
		// example, Load(2) queries licenseType like '%A2%B2%'.
		string clm = "'%C1C2C3%'";
		if (licenseType == 2) {
			clm = "'%A2%B2%'";
		} else if (licenseType == 3) {
			clm = "'%A1%A3%B1%'";
		}
		DbAccess db = new DbAccess("URI=file:" + DataBaseControl.DBPath);

		Exchange.DT1 = new DataTable();
		Exchange.DT4 = new DataTable();
		SqliteDataReader reader = db.ExecuteQuery("select * from web_note where licenseType like " + clm + " and kemu=1 order by ID");
		AndroidTools.DataReaderFillDatatable(reader, Exchange.DT1);
		reader.Close();
		reader = db.ExecuteQuery("select * from web_note where licenseType like " + clm + " and kemu=4 order by ID");
		AndroidTools.DataReaderFillDatatable(reader, Exchange.DT4);
		reader.Close();

		Exchange.K1_favourite = new List<int>();
		Exchange.K4_favourite = new List<int>();
		// The table name is built from the number, so Load(3) reads L3_favourite.
		loadList(db, "select * from L" + licenseType + "_favourite", Exchange.K1_favourite, Exchange.K4_favourite);
		Exchange.K1_incorrect = new List<int>();
		Exchange.K4_incorrect = new List<int>();
		loadList(db, "select * from L" + licenseType + "_incorrect", Exchange.K1_incorrect, Exchange.K4_incorrect);

		Exchange.K1_detail = new Dictionary<int, string>();
		Exchange.K4_detail = new Dictionary<int, string>();
		reader = db.ExecuteQuery("select * from L" + licenseType + "_detail");
		while (reader.Read()) {
			// kemu is read as a string; any value other than "1" goes to the subject 4 dictionary.
			Dictionary<int, string> detail = reader.GetString(reader.GetOrdinal("kemu")).Equals("1") ? Exchange.K1_detail : Exchange.K4_detail;
			// A repeated id within one subject makes Dictionary.Add throw, leaving the reader and
			// connection open.
			detail.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))), reader.GetString(reader.GetOrdinal("state")));
		}
		reader.Close();
		db.CloseSqlConnection();
	}

	//题号按科目分到科目一/科目四的列表
	private static void loadList(DbAccess db, string sql, List<int> k1, List<int> k4)
	{
		SqliteDataReader reader = db.ExecuteQuery(sql);
		while (reader.Read()) {
			List<int> list = reader.GetString(reader.GetOrdinal("kemu")).Equals("1") ? k1 : k4;
			list.Add(int.Parse(reader.GetString(reader.GetOrdinal("id"))));
		}
		reader.Close();
	}
}
