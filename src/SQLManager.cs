using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Reads the boundary's nodes and play-area corners from the settings database and writes them
/// back. Pooling is off, so no file stays open after a read or a write.
/// </summary>
public class SQLManager {
	public static readonly SQLManager Instance = new SQLManager();

	Vector3[] nodePositions = new Vector3[0];
	Vector3[] playAreaPositions = new Vector3[0];

	public void ReadDB(string path) {
		using (SqliteConnection connection = Open(path)) {
			nodePositions = Read(connection, "SELECT x, z FROM nodes ORDER BY id");
			playAreaPositions = Read(connection, "SELECT x, z FROM play_area ORDER BY id");
		}
	}

	public void LoadNodes() {
		NodeManager.CreateNodes(nodePositions, false, false);
		PlayAreaManager.SetCorners(playAreaPositions, false);
	}

	/// <summary>
	/// Replaces the nodes and corners in the database by those in the scene, in one transaction;
	/// the rest of the database stays as it was.
	/// </summary>
	public void WriteDB(string path) {
		using (SqliteConnection connection = Open(path))
		using (SqliteTransaction transaction = connection.BeginTransaction()) {
			Write(connection, "nodes", NodeManager.Instance.nodes.Select(n => n.Position));
			Write(connection, "play_area", PlayAreaManager.GetPlayAreaVectors(false));

			transaction.Commit();
		}
	}

	static SqliteConnection Open(string path) {
		SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		connection.Open();
		return connection;
	}

	static Vector3[] Read(SqliteConnection connection, string sql) {
		List<Vector3> positions = new List<Vector3>();

		using (SqliteCommand command = connection.CreateCommand()) {
			command.CommandText = sql;

			using (SqliteDataReader reader = command.ExecuteReader()) {
				// Points lie on the floor, as ImportNodes puts them.
				while (reader.Read()) positions.Add(new Vector3(reader.GetFloat(0), 0.01f, reader.GetFloat(1)));
			}
		}

		return positions.ToArray();
	}

	static void Write(SqliteConnection connection, string table, IEnumerable<Vector3> positions) {
		using (SqliteCommand command = connection.CreateCommand()) {
			command.CommandText = "DELETE FROM " + table;
			command.ExecuteNonQuery();

			command.CommandText = "INSERT INTO " + table + " (id, x, z) VALUES ($id, $x, $z)";
			SqliteParameter id = command.Parameters.Add("$id", SqliteType.Integer);
			SqliteParameter x = command.Parameters.Add("$x", SqliteType.Real);
			SqliteParameter z = command.Parameters.Add("$z", SqliteType.Real);

			int i = 0;
			foreach (Vector3 position in positions) {
				id.Value = i++;
				x.Value = position.x;
				z.Value = position.z;
				command.ExecuteNonQuery();
			}
		}
	}
}
