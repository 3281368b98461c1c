/*
 * Loads every inspection result option from the local SQLite database and wraps each one as a
 * bindable prompt whose Sat, UnSat and NA flags start from the stored Abbreviation. Setting any of
 * those flags to true copies the option's InspecPromptResultOptionId into SelectedOptionId and
 * raises change notification, so a view bound to the flags can read the chosen option from one
 * property. Root is the envelope for a list of these prompts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;

namespace ExInspectionSurveyApp.APIResponses
{
    public class InspectionResultPromptResponse
    {
        #region Inspection Prompt Result Options Response For Mobile
        /// <summary>
        /// Reads all rows with no filter or ordering, and an empty table gives an empty collection.
        /// A NULL Id or InspecPromptResultOptionId makes Convert.ToInt32 throw
        /// InvalidCastException.
        /// </summary>
        public static ObservableCollection<InspectionResultPrompt> RetrieveInspectionResultOptions()
        {
            ObservableCollection<InspectionResultPrompt> list = new ObservableCollection<InspectionResultPrompt>();

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                using SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM InspectionResultOption", connection);
                using SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The initializer sets InspecPromptResultOptionId before the flags, and that
                    // order matters. For a row with option id 3 and Abbreviation "Sat", the Sat
                    // setter runs with the id already set, so SelectedOptionId becomes 3. Matching
                    // is exact and case-sensitive, so "sat" or "SAT" sets no flag and
                    // SelectedOptionId stays 0.
                    InspectionResultPrompt prompt = new InspectionResultPrompt
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        InspecPromptResultOptionId = Convert.ToInt32(reader["InspecPromptResultOptionId"]),
                        Name = reader["Name"].ToString(),
                        Abbreviation = reader["Abbreviation"].ToString(),
                        Sat = reader["Abbreviation"].ToString() == "Sat",
                        UnSat = reader["Abbreviation"].ToString() == "Unsat",
                        NA = reader["Abbreviation"].ToString() == "NA"
                    };
                    list.Add(prompt);
                }
            }
            return list;
        }
        /// <summary>
        /// Each flag is independent: setting one to true does not clear the others, and setting one
        /// to false leaves SelectedOptionId as it was.
        /// </summary>
        public class InspectionResultPrompt : INotifyPropertyChanged
        {
            private bool _sat;
            private bool _unsat;
            private bool _na;
            private int _selectedOptionId;

            public int Id { get; set; }
            /// <summary>
            /// RetrieveInspectionResultOptions does not set this, so it reads 0 on prompts built
            /// there.
            /// </summary>
            public int InspectionPromptResultId { get; set; }
            public int InspecPromptResultOptionId { get; set; }
            public string Name { get; set; }
            public string Abbreviation { get; set; }
            public bool Sat
            {
                get => _sat;
                set
                {
                    _sat = value;
                    if (value)
                    {
                        SelectedOptionId = InspecPromptResultOptionId;
                    }
                    OnPropertyChanged(nameof(Sat));
                }
            }
            public bool UnSat
            {
                get => _unsat;
                set
                {
                    _unsat = value;
                    if (value)
                    {
                        SelectedOptionId = InspecPromptResultOptionId;
                    }
                    OnPropertyChanged(nameof(UnSat));
                }
            }
            public bool NA
            {
                get => _na;
                set
                {
                    _na = value;
                    if (value)
                    {
                        SelectedOptionId = InspecPromptResultOptionId;
                    }
                    OnPropertyChanged(nameof(NA));
                }
            }
            /// <summary>
            /// Raises its own change event, so setting a flag to true notifies twice: first for
            /// SelectedOptionId, then for the flag.
            /// </summary>
            public int SelectedOptionId
            {
                get => _selectedOptionId;
                set
                {
                    _selectedOptionId = value;
                    OnPropertyChanged(nameof(SelectedOptionId));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public class Root
        {
            public ObservableCollection<InspectionResultPrompt> InspectionPromptResultOptForMobileList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
        #endregion
    }
}
