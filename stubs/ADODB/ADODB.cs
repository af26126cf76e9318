// Stand-in for ADO (ADODB, a Windows COM library) with only the members that Interbanking calls.
// It hands on to MySqlConnector against MariaDB, in place of SQL Server.
using System;
using System.Collections.Generic;
using System.Data.Common;
using MySqlConnector;

namespace ADODB
{
    public enum CursorTypeEnum
    {
        adOpenStatic = 3
    }
    public enum LockTypeEnum
    {
        adLockOptimistic = 3
    }
    public class Connection
    {
        internal MySqlConnection connection;

        public string ConnectionString { get; set; }

        public void Open()
        {
            // ADO's own key Provider names the OLE DB driver; MySqlConnector reads the rest
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString;
            builder.Remove("Provider");
            connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
        }
        public void Execute(string commandText, out object recordsAffected)
        {
            using (MySqlCommand command = new MySqlCommand(commandText, connection))
            {
                recordsAffected = command.ExecuteNonQuery();
            }
        }
        public void Close()
        {
            connection.Close();
        }
    }
    public class Field
    {
        public object Value { get; set; }
    }
    public class Recordset
    {
        private List<Dictionary<string, Field>> rows = new List<Dictionary<string, Field>>();
        private int position;

        public Dictionary<string, Field> Fields
        {
            get { return rows[position]; }
        }

        // a static cursor: every row is read now, so Fields can be read after the connection closes
        public void Open(string source, Connection activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
        {
            rows.Clear();
            position = 0;
            using (MySqlCommand command = new MySqlCommand(source, activeConnection.connection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, Field> row = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = new Field { Value = reader.GetValue(i) };
                    }
                    rows.Add(row);
                }
            }
        }
        public void MoveFirst()
        {
            Move(0);
        }
        public void MoveLast()
        {
            Move(rows.Count - 1);
        }
        private void Move(int row)
        {
            if (rows.Count == 0)
            {
                throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            }
            position = row;
        }
        public void Close()
        {
            rows.Clear();
        }
    }
}
