using System;
using System.Data.Odbc;

namespace NorleRio
{
    /// <summary>
    /// ODBC connection opened with ConnectionData. LastError holds the message of the last
    /// failure, or string.Empty when the last call went well.
    /// </summary>
    public class SqlConn
    {
        private OdbcConnection conn = null;

        public string ConnectionData { get; set; }
        public string LastError { get; private set; } = string.Empty;

        public bool dbConnect() {
            bool bReturn = false;
            LastError = string.Empty;

            try {
                conn = new OdbcConnection(ConnectionData);
                conn.Open();
                bReturn = true;
            } catch (Exception ex) {
                LastError = ex.Message;
            }

            return bReturn;
        }

        public void Close() {
            try {
                if (conn != null) conn.Close();
            } catch {
            }
        }
    }
}
