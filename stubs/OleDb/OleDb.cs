// Stand-in for the Jet 4.0 OLE DB provider behind System.Data.OleDb, which works on Windows
// only. It holds the members that src/Card.cs calls and hands the work on to
// Microsoft.Data.Sqlite: the card file is an SQLite file, opened for reading and writing but
// never created, and the Jet database password in the connection string is not checked.
using Microsoft.Data.Sqlite;
using System;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection Connection;

        /// <summary>
        /// The file is taken from the connection string's Data Source; the rest is ignored.
        /// </summary>
        public OleDbConnection(string ConnectionString)
        {
            SqliteConnectionStringBuilder Builder = new SqliteConnectionStringBuilder();
            Builder.Mode = SqliteOpenMode.ReadWrite;
            foreach (string Part in ConnectionString.Split(';'))
                if (Part.Trim().StartsWith("Data Source=", StringComparison.OrdinalIgnoreCase))
                    Builder.DataSource = Part.Substring(Part.IndexOf('=') + 1).Trim();
            Connection = new SqliteConnection(Builder.ToString());
        }

        public ConnectionState State
        {
            get { return Connection.State; }
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class OleDbCommand : IDisposable
    {
        internal SqliteCommand Command;

        public OleDbCommand(string CommandText, OleDbConnection Connection)
        {
            Command = new SqliteCommand(CommandText, Connection.Connection);
        }

        public CommandType CommandType
        {
            get { return Command.CommandType; }
            set { Command.CommandType = value; }
        }

        public string CommandText
        {
            get { return Command.CommandText; }
            set { Command.CommandText = value; }
        }

        public int ExecuteNonQuery()
        {
            return Command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            Command.Dispose();
        }
    }

    public class OleDbDataAdapter
    {
        private OleDbCommand Command;

        public OleDbDataAdapter(OleDbCommand Command)
        {
            this.Command = Command;
        }

        public int Fill(DataTable DataTable)
        {
            using (SqliteDataReader Reader = Command.Command.ExecuteReader())
                DataTable.Load(Reader);
            return DataTable.Rows.Count;
        }
    }
}
