/*
 * Empties the local SQLite database by listing every table in sqlite_master and running an
 * unconditional DELETE on each one, which keeps the table structure in place.
 */
using System;
using System.Data;
using System.Windows;

namespace ExInspectionSurveyApp.Classes
{
    public static class ClearDataBase
    {
        public static void DeleteTable(string TableName)
        {
            DataAccess.ExecuteSQL("Delete from " + TableName);
        }
        /// <summary>
        /// Will Delete All Data
        /// </summary>
        public static void DeleteAllData()
        {
            // One try block covers the whole loop, so the first failing DELETE shows a message box
            // and the remaining tables are left as they are.
            try
            {
                DataTable dt = DataAccess.GetDataTable("SELECT name FROM sqlite_master WHERE type='table'");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DeleteTable(dt.Rows[i]["name"].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "EX Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
