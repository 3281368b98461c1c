/*
 * Holds the ExZone2 lookup record and the envelope that returns a list of them; only the record
 * implements change notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExZones2Response
    {
        /// <summary>
        /// Unlike the other lookup records here, both timestamps are nullable, so an absent value
        /// reads null rather than DateTime.MinValue.
        /// </summary>
        public class Zones2List : INotifyPropertyChanged
        {
            public int? ExZone2Id { get; set; }
            public string ExZone2Name { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime? CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncStatus { get; set; }
            public DateTime? ModifiedOn { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public class Root
        {
            /// <summary>
            /// The property is named ExZone2List even though its element type is Zones2List;
            /// Json.NET binds by property name, so the payload key must match ExZone2List.
            /// </summary>
            public ObservableCollection<Zones2List> ExZone2List { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so it takes whatever JSON value arrives.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
