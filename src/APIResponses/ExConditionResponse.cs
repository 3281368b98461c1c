/*
 * Declares the ExPassFail item shape and an envelope that carries a collection of those items with
 * count, admin, id and outcome fields. The types contain no behaviour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExConditionResponse
    {
        public class ExPassFailList
        {
            /// <summary>
            /// This id is a non-nullable int that defaults to 0 when unset. SyncId below is an int?
            /// here, whereas the sibling list types use string.
            /// </summary>
            public int ExPassFailId { get; set; }
            public string ExPassFailName { get; set; }
            public int? SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public DateTime ModifiedOn { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ExPassFailList> ExPassFailList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            /// <summary>
            /// ErrorMessage is typed object and Errors is typed List&lt;object&gt;, so they can
            /// hold any shape.
            /// </summary>
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
