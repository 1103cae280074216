using System;
using System.Data;
using System.Text;
using GalvoZa.BMXNet;

namespace GalvoZa.WellChildModule.Utilities
{
    /// <summary>
    /// The signed-in connection to RPMS. A table travels as text: a caret-delimited status line
    /// (table name ^ key column ^ row count ^ any further fields of the server), then a line of
    /// column names and one line a row, the values pipe-delimited.
    /// </summary>
    public class RpcSession
    {
        public const string SaveTableRpc = "VEN SAVE TABLE";

        private BMXNetConnectInfo _connection;
        private string _rpcResult = "";

        public void AuthenticatedConnectionInfo(BMXNetConnectInfo aConnection)
        {
            _connection = aConnection;
        }

        /// <summary>
        /// The text of the last reply; for a table, its status line; for an error, its message.
        /// </summary>
        public string RpcResult
        {
            get { return _rpcResult; }
        }

        public string TransmitRPC(string rpc, string parameter, string context)
        {
            try
            {
                return _rpcResult = _connection.TransmitRPC(rpc, parameter, context);
            }
            catch (BMXNetException ex)
            {
                _rpcResult = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Returns the reply as a table, or null when the server answered with an error or no table.
        /// </summary>
        public DataTable TableFromRPC(string rpc, string parameter, string context)
        {
            try
            {
                DataTable table = TableFromText(TransmitRPC(rpc, parameter, context));
                if (table != null)
                    _rpcResult = _rpcResult.Split('\n')[0];
                return table;
            }
            catch (BMXNetException)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the changed rows to the server, which stores them, then accepts them.
        /// </summary>
        public void SaveChanges(DataTable aTable)
        {
            DataTable changes = aTable.GetChanges(DataRowState.Added | DataRowState.Modified);
            if (changes != null)
                TransmitRPC(SaveTableRpc, TableToText(changes, ""), "VEN RPC");
            aTable.AcceptChanges();
        }

        public static string TableToText(DataTable aTable, string extraFields)
        {
            string key = aTable.PrimaryKey.Length > 0 ? aTable.PrimaryKey[0].ColumnName : aTable.Columns[0].ColumnName;
            StringBuilder text = new StringBuilder(aTable.TableName + "^" + key + "^" + aTable.Rows.Count + extraFields);
            string[] values = new string[aTable.Columns.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = aTable.Columns[i].ColumnName;
            text.Append("\n" + String.Join("|", values));
            foreach (DataRow row in aTable.Rows)
            {
                for (int i = 0; i < values.Length; i++)
                    values[i] = row[i].ToString();
                text.Append("\n" + String.Join("|", values));
            }
            return text.ToString();
        }

        public static DataTable TableFromText(string aText)
        {
            string[] lines = aText.Split('\n');
            string[] status = lines[0].Split('^');
            if (lines.Length < 2 || status.Length < 3)
                return null;
            DataTable table = new DataTable(status[0]);
            foreach (string column in lines[1].Split('|'))
                table.Columns.Add(column);
            for (int i = 2; i < lines.Length; i++)
                table.Rows.Add(lines[i].Split('|'));
            table.PrimaryKey = new DataColumn[] { table.Columns[status[1]] };
            // The key names the row on the server, so it is not edited.
            table.PrimaryKey[0].ReadOnly = true;
            table.AcceptChanges();
            return table;
        }
    }
}
