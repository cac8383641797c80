// Stand-in for the outside client library Shared.dll and the back-end server it talks to. The
// server is a SQLite database file (ServerURL, relative to ApplicationPath) that runs the
// program's T-SQL through Debian's Mono.Data.Sqlite. Only the members that WIND calls.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Shared
{
    public class Tools
    {
        public delegate void DelegateCallLights(object Sender, ToolsArgs e);
#pragma warning disable 67
        public event DelegateCallLights CallLights;
#pragma warning restore 67

        public class ToolsArgs : EventArgs
        {
        }

        public string ApplicationName { get; set; }
        public string ApplicationPath { get; set; }
        public string ServerURL { get; set; }
        public string ProxyURL { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
        public string LoginName { get; set; }
        public int LocalServerID { get; set; }
        public bool IsLoggERROR { get; set; }

        /// <summary>
        /// The server's connection, handed back as the first argument of GetData and ExecuteSQL.
        /// </summary>
        public IDbConnection Native { get; private set; }

        static Tools()
        {
            SqliteFunction.RegisterFunction(typeof(VarcharFunction));
            SqliteFunction.RegisterFunction(typeof(ConvertFunction));
        }

        /// <summary>
        /// Prepares the connection to the server named by ServerURL. A missing database file is
        /// reported by the first GetData or ExecuteSQL, not created.
        /// </summary>
        public void Initilise()
        {
            Native = null;
            if (string.IsNullOrWhiteSpace(ServerURL))
                return;
            string sPath = Path.Combine(ApplicationPath ?? string.Empty, ServerURL.Trim());
            Native = new SqliteConnection("Data Source=" + sPath + ";FailIfMissing=True");
        }

        /// <summary>
        /// Each item is "NAME, SQL": one table an item, in order, "*" giving the default name.
        /// </summary>
        public int GetData(IDbConnection oNative, string[] sSql, ref DataSet oDs, ref string sErr)
        {
            try
            {
                Open(oNative);
                foreach (string sItem in sSql)
                {
                    int iComma = sItem.IndexOf(',');
                    string sName = sItem.Substring(0, iComma).Trim();
                    DataTable dt = sName == "*" ? oDs.Tables.Add() : oDs.Tables.Add(sName);
                    using (SqliteCommand oCmd = new SqliteCommand(ToSqlite(sItem.Substring(iComma + 1)), (SqliteConnection)oNative))
                    using (SqliteDataAdapter oDa = new SqliteDataAdapter(oCmd))
                        oDa.Fill(dt);
                }
                sErr = string.Empty;
                return 1;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Runs all statements in one transaction; sStatus gets the rows each one changed.
        /// </summary>
        public int ExecuteSQL(IDbConnection oNative, string[] sSql, ref string[] sStatus, ref string sErr)
        {
            try
            {
                Open(oNative);
                string[] sDone = new string[sSql.Length];
                using (IDbTransaction oTran = oNative.BeginTransaction())
                {
                    for (int i = 0; i < sSql.Length; i++)
                    {
                        using (IDbCommand oCmd = oNative.CreateCommand())
                        {
                            oCmd.Transaction = oTran;
                            oCmd.CommandText = ToSqlite(sSql[i]);
                            sDone[i] = oCmd.ExecuteNonQuery().ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    oTran.Commit();
                }
                sStatus = sDone;
                sErr = string.Empty;
                return 1;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// The value made safe inside a quoted SQL literal.
        /// </summary>
        public string CompileSQL(string sValue)
        {
            return (sValue ?? string.Empty).Replace("'", "''");
        }

        public void ErrorLog(string sDetail, string sMessage, string sExtra, string sModule, string sApplication)
        {
            if (!IsLoggERROR)
                return;
            string sLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\t" + sApplication + "\t" + sModule
                + "\t" + sMessage + "\t" + sExtra + "\t" + (sDetail ?? string.Empty).Replace(Environment.NewLine, " ");
            File.AppendAllText(Path.Combine(ApplicationPath ?? string.Empty, "ErrorLog.txt"), sLine + Environment.NewLine);
        }

        /// <summary>
        /// The MAC address of the first working network interface that is not loopback.
        /// </summary>
        public string GetMAC_ID()
        {
            foreach (NetworkInterface oNic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (oNic.OperationalStatus == OperationalStatus.Up && oNic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    return oNic.GetPhysicalAddress().ToString();
            }
            return string.Empty;
        }

        private static void Open(IDbConnection oNative)
        {
            if (oNative == null)
                throw new InvalidOperationException("No server is configured.");
            if (oNative.State != ConnectionState.Open)
                oNative.Open();
        }

        /// <summary>
        /// The server's T-SQL as SQLite runs it: ISNULL is IFNULL there, CONVERT and VARCHAR are
        /// the functions below.
        /// </summary>
        private static string ToSqlite(string sSql)
        {
            return Regex.Replace(sSql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        }

        [SqliteFunction(Name = "VARCHAR", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class VarcharFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return "VARCHAR";
            }
        }

        /// <summary>
        /// CONVERT(type, value, style): style 106 gives a date as "dd MMM yyyy", else the value as text.
        /// </summary>
        [SqliteFunction(Name = "CONVERT", Arguments = 3, FuncType = FunctionType.Scalar)]
        private class ConvertFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime dtValue;
                string sValue = Convert.ToString(args[1], CultureInfo.InvariantCulture);
                if (Convert.ToInt32(args[2], CultureInfo.InvariantCulture) == 106
                    && DateTime.TryParse(sValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
                    return dtValue.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
                return sValue;
            }
        }
    }
}
