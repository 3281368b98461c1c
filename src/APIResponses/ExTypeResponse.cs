/*
 * Shapes for the ExType lookup list and the envelope that returns it; the file holds no logic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExTypeResponse
    {
        /// <summary>
        /// One ExType entry. The id is nullable, while the non-nullable timestamps read
        /// DateTime.MinValue when absent.
        /// </summary>
        public class ExTypeList
        {
            public int? ExTypeId { get; set; }
            public string ExTypeName { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncStatus { get; set; }
            public DateTime ModifiedOn { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ExTypeList> ExTypeList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so it accepts any JSON value.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
