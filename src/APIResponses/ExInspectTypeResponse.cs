/*
 * Defines an ExInspectType item and an envelope that wraps a collection of such items with a
 * record count, an admin flag, an id, and success and error fields. Everything is an auto-property
 * with no logic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExInspectTypeResponse
    {
        public class ExInspectTypeList
        {
            /// <summary>
            /// This is nullable, so an item may carry no id. SyncId and SyncStatus are free strings
            /// that nothing here validates.
            /// </summary>
            public int? ExInspectTypeId { get; set; }
            public string ExInspectTypeName { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncStatus { get; set; }
            public DateTime ModifiedOn { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ExInspectTypeList> ExInspectTypeList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
