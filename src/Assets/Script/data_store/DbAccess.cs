/*
 * Wraps one SQLite connection, opened in the constructor; each query creates a new command on it,
 * and CloseSqlConnection disposes the last command and closes the connection.
 */
using Mono.Data.Sqlite;

/// <summary>
/// 数据库连接
/// </summary>
public class DbAccess
{
	private SqliteConnection dbConnection;
	private SqliteCommand dbCommand;

	public DbAccess(string connectionString)
	{
		dbConnection = new SqliteConnection(connectionString);
		dbConnection.Open();
	}

	public void CloseSqlConnection()
	{
		// The null checks let CloseSqlConnection be called twice; after it, any query throws
		// because dbConnection is null.
		if (dbCommand != null)
		{
			dbCommand.Dispose();
			dbCommand = null;
		}
		if (dbConnection != null)
		{
			dbConnection.Close();
			dbConnection = null;
		}
	}

	public SqliteDataReader ExecuteQuery(string sqlQuery)
	{
		dbCommand = dbConnection.CreateCommand();
		dbCommand.CommandText = sqlQuery;
		return dbCommand.ExecuteReader();
	}

	public object ExecuteScalar(string sqlQuery)
	{
		dbCommand = dbConnection.CreateCommand();
		dbCommand.CommandText = sqlQuery;
		return dbCommand.ExecuteScalar();
	}
}
