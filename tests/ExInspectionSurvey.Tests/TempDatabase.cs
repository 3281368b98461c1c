using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ExInspectionSurveyApp;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    /// <summary>
    /// Points the program's static DataAccess connection at a SQLite file in a temp folder, with
    /// the options of the program's ExSurveyInspectionDB connection string (App.config).
    /// Tests that use it share one collection, so they never run side by side.
    /// </summary>
    public sealed class TempDatabase : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "exsurvey-" + Guid.NewGuid().ToString("N"));

        public TempDatabase()
        {
            Directory.CreateDirectory(Folder);
            string connectionString = ConfigurationManager.OpenExeConfiguration(typeof(DataAccess).Assembly.Location).ConnectionStrings.ConnectionStrings["ExSurveyInspectionDB"].ConnectionString;
            DataAccess.Connection = new SQLiteConnection(new SQLiteConnectionStringBuilder(connectionString) { DataSource = Path.Combine(Folder, "ExSurveyInspection.db") }.ConnectionString);
        }

        /// <summary>
        /// Applies the schema the program ships (the ProjectReference copies Database/ beside the
        /// tests) through DataAccess, as App.OnStartup does.
        /// </summary>
        public void ApplySchema()
        {
            DataAccess.ExecuteSQL(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "ExSurveyInspection.sql")));
        }

        /// <summary>
        /// Runs one statement whose ? placeholders take the values in order (null as NULL).
        /// </summary>
        public static void Run(string sql, params object[] values)
        {
            DataAccess.ExecuteSQLParameterized(sql, values.Select(v => new SQLiteParameter { Value = v ?? DBNull.Value }).ToList());
        }

        public void Dispose()
        {
            DataAccess.Connection.Dispose();
            DataAccess.Connection = null;
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection { }
}
