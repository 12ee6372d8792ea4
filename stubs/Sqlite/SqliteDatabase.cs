// Stand-in for the project's SQLite wrapper (SqliteDatabase / DataTable / DataRow, SQLiteUnityKit style) over Microsoft.Data.Sqlite.
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>One result row: column name to value (int for INTEGER, string, double, byte[], or null).</summary>
public class DataRow : Dictionary<string, object> { }

public class DataTable {
	public List<DataRow> Rows = new List<DataRow> ();
}

/// <summary>Runs SQL on the file chosen last, persistentDataPath/assets/&lt;file&gt; (where the game downloads it); a missing file fails.</summary>
public class SqliteDatabase : MonoBehaviour {
	string _path;

	public void SetSqliteDatabase (string fileName) {
		_path = Path.Combine (Application.persistentDataPath, "assets", fileName);
	}

	SqliteConnection Open () {
		var con = new SqliteConnection ("Data Source=" + _path + ";Mode=ReadWrite;Pooling=False");
		con.Open ();
		return con;
	}

	public void ExecuteNonQuery (string query) {
		using (var con = Open ())
		using (var cmd = con.CreateCommand ()) {
			cmd.CommandText = query;
			cmd.ExecuteNonQuery ();
		}
	}

	public DataTable ExecuteQuery (string query) {
		var table = new DataTable ();
		using (var con = Open ())
		using (var cmd = con.CreateCommand ()) {
			cmd.CommandText = query;
			using (var reader = cmd.ExecuteReader ()) {
				while (reader.Read ()) {
					var row = new DataRow ();
					for (int i = 0; i < reader.FieldCount; i++) {
						object v = reader.IsDBNull (i) ? null : reader.GetValue (i);
						row[reader.GetName (i)] = v is long l ? (object)(int)l : v;
					}
					table.Rows.Add (row);
				}
			}
		}
		return table;
	}
}
