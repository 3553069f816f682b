using UnityEngine;
using System;
using System.IO;
using Microsoft.Data.Sqlite;

/// <summary>
/// Local cache of voice clips, one SQLite file under Application.persistentDataPath. Each
/// instance opens the file; callers close it with CloseSqlConnection when done. Every value goes
/// into the SQL as a parameter.
/// </summary>
public class DbSound
{
	private const string DB_NAME = "sound.db";

	private SqliteConnection dbConnection;

	public DbSound()
	{
		string szPath = Application.persistentDataPath;
		Directory.CreateDirectory(szPath);

		SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
		builder.DataSource = Path.Combine(szPath, DB_NAME);
		dbConnection = new SqliteConnection(builder.ToString());
		dbConnection.Open();

		using (SqliteCommand cmd = dbConnection.CreateCommand())
		{
			cmd.CommandText = "CREATE TABLE IF NOT EXISTS sound (" +
				"soundid TEXT PRIMARY KEY, chatfrom TEXT, chatto TEXT, data BLOB)";
			cmd.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// A clip already stored under soundId is replaced.
	/// </summary>
	public void InsertSound(string soundId, string from, string to, byte[] data)
	{
		using (SqliteCommand cmd = Command())
		{
			cmd.CommandText = "INSERT OR REPLACE INTO sound (soundid, chatfrom, chatto, data) " +
				"VALUES ($soundid, $chatfrom, $chatto, $data)";
			cmd.Parameters.AddWithValue("$soundid", (object)soundId ?? DBNull.Value);
			cmd.Parameters.AddWithValue("$chatfrom", (object)from ?? DBNull.Value);
			cmd.Parameters.AddWithValue("$chatto", (object)to ?? DBNull.Value);
			cmd.Parameters.AddWithValue("$data", (object)data ?? DBNull.Value);
			cmd.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// null when no clip is stored under soundId.
	/// </summary>
	public byte[] SelectSound(string soundId)
	{
		using (SqliteCommand cmd = Command())
		{
			cmd.CommandText = "SELECT data FROM sound WHERE soundid = $soundid";
			cmd.Parameters.AddWithValue("$soundid", (object)soundId ?? DBNull.Value);
			object value = cmd.ExecuteScalar();
			return value as byte[];
		}
	}

	/// <summary>
	/// Empties the cache (done at every login).
	/// </summary>
	public void DeleteAllSound()
	{
		using (SqliteCommand cmd = Command())
		{
			cmd.CommandText = "DELETE FROM sound";
			cmd.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Closing twice does nothing; any other call after closing throws.
	/// </summary>
	public void CloseSqlConnection()
	{
		if (dbConnection != null)
		{
			dbConnection.Dispose();
			dbConnection = null;
		}
	}

	private SqliteCommand Command()
	{
		if (dbConnection == null)
		{
			throw new InvalidOperationException("DbSound is closed");
		}

		return dbConnection.CreateCommand();
	}
}
