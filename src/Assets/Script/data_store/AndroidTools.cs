/*
 * Copies a SQLite query result into a DataTable: one column per reader field, with its name and
 * type, then one row per record read.
 */
using System.Data;
using Mono.Data.Sqlite;

public class AndroidTools
{
	//把查询结果的列和行装进DataTable
	public static void DataReaderFillDatatable(SqliteDataReader reader, DataTable table)
	{
		for (int i = 0; i < reader.FieldCount; i++)
		{
			table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
		}
		while (reader.Read())
		{
			object[] values = new object[reader.FieldCount];
			reader.GetValues(values);
			table.Rows.Add(values);
		}
	}
}
