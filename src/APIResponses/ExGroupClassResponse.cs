/*
 * Provides the GroupClassList item shape and an envelope that holds those items alongside a total
 * count, an admin flag, an id, and success and error data. No methods are involved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExGroupClassResponse
    {
        public class GroupClassList
        {
            public int? ExGroupClassId { get; set; }
            public string ExGroupClassName { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncStatus { get; set; }
            public DateTime ModifiedOn { get; set; }
        }

        public class Root
        {
            /// <summary>
            /// The property name ExGroupClassList differs from the item type GroupClassList, which
            /// matters wherever names are matched. The list is null until it is assigned.
            /// </summary>
            public ObservableCollection<GroupClassList> ExGroupClassList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
