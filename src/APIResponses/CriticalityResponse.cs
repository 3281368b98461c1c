/*
 * Loads every row of the local SQLite Criticality table into bindable items, and defines an
 * envelope type that wraps such a collection with a record count, an admin flag, an id, and
 * success and error fields. RetrieveCriticalities opens its own connection from
 * DataAccess.Connection.ConnectionString on each call, so the only setup it needs is that shared
 * connection string.
 */
using ExInspectionSurveyApp;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;
using System.Text;

namespace ExInspectionSurveyApp.APIResponses
{
    public class CriticalityResponse
    {
        /// <summary>
        /// Item for one criticality row. OnPropertyChanged raises PropertyChanged with the given
        /// name, and the null-conditional invoke means nothing happens when no handler is attached.
        /// </summary>
        public class CriticalityList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public int CriticalityId { get; set; }
            public string CriticalityName { get; set; }

            public string ColorCode { get; set; }
            public string ColorHexCode { get; set; }
        }

        /// <summary>
        /// Builds a new collection on every call. An empty table gives an empty collection, and
        /// rows arrive in SQLite's order because the query has no ORDER BY.
        /// </summary>
        public static ObservableCollection<CriticalityList> RetrieveCriticalities()
        {
            var result = new ObservableCollection<CriticalityList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                using var command = new SQLiteCommand("SELECT CriticalityId, CriticalityName, ColorCode, ColorHexCode FROM Criticality", connection);
                // The command and reader are disposed at the end of the connection block, before
                // the connection itself.
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Columns are read by ordinal, so the SELECT list must keep this order.
                    var model = new CriticalityList()
                    {
                        CriticalityId = reader.GetInt32(0),
                        CriticalityName = reader.GetString(1),
                        ColorCode = reader.GetString(2),
                        ColorHexCode = reader.GetString(3)
                    };
                    result.Add(model);
                }
            }
            return result;
        }

        public class Root
        {
            public ObservableCollection<CriticalityList> CriticalityList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

    }
}
