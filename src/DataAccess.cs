/*
 * Gives the app one shared SQLite connection and static helpers that run SQL through it, plus
 * readers that load Excel sheets and CSV files into DataTables through OLE DB. The Connection
 * property creates the connection on first use and reopens it whenever it is found closed. Each
 * query helper closes it again after running, so each call opens and closes it. Plain SQL strings
 * go to GetDataSet, GetDataTable, DataChecker and ExecuteSQL, while parameter lists go to the two
 * parameterized methods. The OLE DB readers open their own connection per call and do not touch
 * the SQLite one.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace ExInspectionSurveyApp
{
    class DataAccess
    {
        /// <summary>
        /// Shared by all callers; null until Connection is first read, or after the setter is given
        /// null.
        /// </summary>
        static SQLiteConnection _Connection;

        /// <summary>
        /// Every read returns an open connection: a new one is built and opened on first use, and a
        /// closed one is reopened. Because the helpers call Close through this getter, a closed
        /// connection is first reopened and then closed again.
        /// </summary>
        public static SQLiteConnection Connection
        {
            get
            {
                if (_Connection == null)
                {
                    _Connection = GetSqliteConnection();
                    _Connection.Open();
                    return _Connection;
                }
                else
                {
                    if (_Connection.State == ConnectionState.Open)
                    {
                        return _Connection;
                    }
                    else
                    {
                        _Connection.Open();
                        return _Connection;
                    }
                }
            }
            // Replacing the connection does not close the old one; the next read opens the new
            // value if it is closed, or builds a fresh one when given null.
            set { _Connection = value; }
        }

        public static SQLiteConnection GetSqliteConnection()
        {
            SQLiteConnection con = null;

            try
            {
                // The configured string is formatted with Documents\ExSurveyInspection as argument
                // {0}, the same folder CredentialsManager uses. A missing "ExSurveyInspectionDB"
                // entry makes this lookup throw, and the exception is rethrown below.
                string connectionString = ConfigurationManager.ConnectionStrings["ExSurveyInspectionDB"].ConnectionString;
                connectionString = string.Format(connectionString, Environment.GetFolderPath(Environment.SpecialFolder.Personal) +@"\ExSurveyInspection");
                con = new SQLiteConnection(connectionString);
            }
            catch (Exception e)
            {

                // The new Exception keeps only the message text; the original exception type and
                // stack trace are not passed on.
                throw new Exception(e.Message);
            }
            return con;
        }


        /// <summary>
        /// Returns the SQL results in a dataset.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>DataSet</returns>
        public static DataSet GetDataSet(string sql)
        {
            SQLiteCommand command = new SQLiteCommand(sql, Connection);
            SQLiteDataAdapter da = new SQLiteDataAdapter(command);
            DataSet ds = new DataSet();
            // The adapter adds one table per result set returned. The Close afterwards leaves the
            // shared connection closed for the next caller.
            da.Fill(ds);
            Connection.Close();
            return ds;
        }

        /// <summary>
        /// Returns the TableZero of a DataSet for sql
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>DataTable</returns>
        public static DataTable GetDataTable(string sql)
        {
            Console.WriteLine(sql);
            DataSet ds = GetDataSet(sql);

            // A statement that returns no result set, such as an UPDATE, produces zero tables and
            // so null.
            if (ds.Tables.Count > 0) return ds.Tables[0];
            else return null;
        }


        /// <summary>
        /// Returns the output of a SQL statement.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>output</returns>
        public static int ExecuteSQL(string sql)
        {
            SQLiteCommand command = new SQLiteCommand(sql, Connection);
            // Returns the rows affected by an INSERT, UPDATE or DELETE. If this line throws, the
            // Close below is skipped and the connection stays open until a later helper closes it.
            int output = command.ExecuteNonQuery();
            Connection.Close();
            return output;
        }

        /// <summary>
        /// Any error is written to the console and turned into -1, which cannot be a row count, so
        /// callers can tell failure apart. The finally block closes the connection in both cases.
        /// </summary>
        public static int TryExecuteSQLParameterized(string sql, List<SQLiteParameter> paramlist)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, Connection))
                {
                    cmd.Parameters.AddRange(paramlist.ToArray());

                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error executing SQL: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
                return -1;
            }
            finally
            {
                Connection.Close(); // Ensure the connection is closed after the operation
            }
        }


        /// <summary>
        /// Returns 1 if SQL results are greater than 0 else 0
        /// </summary>
        /// <param name="query"></param>
        /// <returns>int</returns>
        public static int DataChecker(string query)
        {
            DataTable dt = GetDataTable(query);

            // Example: a query returning three rows gives 1, and an empty result gives 0.
            if (dt.Rows.Count > 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same as TryExecuteSQLParameterized except that exceptions reach the caller, and then the
        /// Close is skipped, leaving the connection open until the next helper closes it.
        /// </summary>
        public static int ExecuteSQLParameterized(string sql, List<SQLiteParameter> paramlist)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, Connection);
            cmd.Parameters.AddRange(paramlist.ToArray());

            int output = cmd.ExecuteNonQuery();
            Connection.Close();
            return output;
        }




        /// <summary>
        /// ExcelTab is the sheet name without its trailing $, and HDR goes into the extended
        /// properties, where "Yes" makes the first row the column names. Example: "Sheet1" gives
        /// select * from [Sheet1$].
        /// </summary>
        public static DataTable ReadExcelThroughOleDb(String FileName, String ExcelTab, String HDR)
        {
            String strConnection = string.Empty;
            DataTable ds = new DataTable();

            //Execute Excel SQL
            strConnection = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + FileName +
                ";Extended Properties='Excel 12.0;HDR=" + HDR + "';";
            using (OleDbConnection cn = new OleDbConnection(strConnection))
            {
                try
                {
                    OleDbDataAdapter ad = new OleDbDataAdapter(@"select * from [" + ExcelTab + "$]", cn);
                    ad.Fill(ds);
                }
                catch (Exception ex) { throw new Exception(ex.Message); }
            }

            return ds;

        }

        public static DataTable ReadCSVThroughOleDb(string fileName)
        {
            string connectionString = string.Empty;
            DataTable dataTable = new DataTable();

            // The text driver treats a folder as the database and each file in it as a table, so
            // Data Source is the directory and the query names the file. The first row supplies
            // headers and fields are split on commas.
            connectionString = @"Provider=Microsoft.JET.OLEDB.4.0;Data Source=" + Path.GetDirectoryName(fileName) + @";Extended Properties='text;HDR=Yes;FMT=Delimited(,)';";
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                try
                {
                    string fileNameOnly = Path.GetFileName(fileName);
                    OleDbDataAdapter adapter = new OleDbDataAdapter("select * from [" + fileNameOnly + "]", connection);
                    adapter.Fill(dataTable);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }

            return dataTable;
        }

    }
}
