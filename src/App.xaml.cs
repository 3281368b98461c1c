using System;
using System.IO;
using System.Text;
using System.Windows;

namespace ExInspectionSurveyApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Creates the data folder (Documents\ExSurveyInspection) that the settings file and the
        /// local database live in, and registers the code pages that the .xls import needs.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExSurveyInspection"));
            ApplySchema();
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            base.OnStartup(e);
        }

        /// <summary>
        /// Runs the shipped schema (Database\ExSurveyInspection.sql beside the program) on the local
        /// database. Its CREATE TABLE IF NOT EXISTS statements create the missing tables on the
        /// first run and leave existing tables and rows as they are.
        /// </summary>
        private static void ApplySchema()
        {
            DataAccess.ExecuteSQL(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "ExSurveyInspection.sql")));
        }
    }
}
