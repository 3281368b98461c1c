/*
 * Defines data shapes for ExCatNumber items and for an envelope that carries them in an
 * ObservableCollection, together with a record count, an admin flag, an id, and success and error
 * fields. None of these types holds logic; callers set the properties directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExCatNumberResponse
    {
        public class ExCatNumberList
        {
            /// <summary>
            /// This is nullable, so an item can exist without an id, while CreatedOn and ModifiedOn
            /// default to DateTime.MinValue when unset.
            /// </summary>
            public int? ExCatNumberId { get; set; }
            public string ExCatNumberName { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncStatus { get; set; }
            public DateTime ModifiedOn { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ExCatNumberList> ExCatNumberList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
