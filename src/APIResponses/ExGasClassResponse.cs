/*
 * Describes an ExGasGroup item and an envelope that wraps a collection of them beside a record
 * count, an admin flag, an id, and success and error fields. Every member is a plain
 * auto-property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExGasClassResponse
    {
        public class ExGasGroupList
        {
            /// <summary>
            /// This is nullable, so a missing id stays null rather than becoming 0. The DateTime
            /// fields have no such option and fall back to DateTime.MinValue.
            /// </summary>
            public int? ExGasGroupId { get; set; }
            public string ExGasGroupName { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string SyncStatus { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ExGasGroupList> ExGasGroupList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
