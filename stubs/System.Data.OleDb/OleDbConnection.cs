// STAND-IN: not the System.Data.OleDb provider. The Jet OLE DB provider that RegCalc's product database
// needs is a Windows component, and the System.Data.OleDb package only works on Windows. This
// OleDbConnection is a Microsoft.Data.Sqlite connection: on Open it loads the SQL script that the
// connection string's Data Source names into an in-memory database, and its commands run the Jet SQL
// that RegCalc sends, rewriting the forms that SQLite lacks (SELECT TOP n, IsNull(x), positional ?
// parameters) and giving integers back as Int32, as Jet's Long Integer does.
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection : SqliteConnection
	{
		private string scriptFile;

		public OleDbConnection(string connectionString) : base("Data Source=:memory:")
		{
			Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
			scriptFile = m.Groups[1].Value.Trim();
		}

		public override void Open()
		{
			string script = File.ReadAllText(scriptFile);
			base.Open();
			using (SqliteCommand cmd = base.CreateCommand())
			{
				cmd.CommandText = script;
				cmd.ExecuteNonQuery();
			}
		}

		public override SqliteCommand CreateCommand()
		{
			return new OleDbCommand() { Connection = this };
		}
	}

	public class OleDbCommand : SqliteCommand
	{
		public override string CommandText
		{
			get { return base.CommandText; }
			set { base.CommandText = ToSqlite(value); }
		}

		// Jet SQL to SQLite: TOP n becomes LIMIT n, IsNull(x) becomes (x IS NULL), each ? becomes @pN.
		private static string ToSqlite(string sql)
		{
			Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
			if (top.Success)
				sql = "SELECT " + sql.Substring(top.Length).TrimEnd(' ', ';') + " LIMIT " + top.Groups[1].Value;
			sql = Regex.Replace(sql, @"IsNull\(([^()]*)\)", "($1 IS NULL)", RegexOptions.IgnoreCase);
			int n = 0;
			return Regex.Replace(sql, @"\?", m => "@p" + ++n);
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			for (int i = 0; i < Parameters.Count; i++)
				Parameters[i].ParameterName = "@p" + (i + 1);

			DataTable table = new DataTable();
			using (SqliteDataReader reader = base.ExecuteReader(behavior))
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					Type type = reader.GetFieldType(i);
					table.Columns.Add(reader.GetName(i), type == typeof(long) ? typeof(int) : type);
				}
				object[] values = new object[reader.FieldCount];
				while (reader.Read())
				{
					reader.GetValues(values);
					table.Rows.Add(values);
				}
			}
			return table.CreateDataReader();
		}
	}
}
