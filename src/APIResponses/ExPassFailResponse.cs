/*
 * Shapes for the pass/fail lookup list and the response envelope that carries it; they have no
 * behaviour of their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExPassFailResponse
    {
        /// <summary>
        /// One pass/fail option. Its id is nullable while both timestamps are plain DateTime, so a
        /// missing timestamp stays DateTime.MinValue.
        /// </summary>
        public class ExPassFailList
        {
            public int? ExPassFailId { get; set; }
            public string ExPassFailName { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncStatus { get; set; }
            public DateTime ModifiedOn { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ExPassFailList> ExPassFailList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so any JSON value can land here.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
