/*
 * Gives the IPNameList item shape, whose display text is held in ExName, and an envelope that
 * carries those items with count, admin, id and result fields. The types are property holders
 * only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExIPNameResponse
    {
        public class IPNameList
        {
            public int? ExIPNameId { get; set; }
            public string ExName { get; set; }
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
            /// This is null until it is set, and TotalRecords below is a separate value that
            /// nothing here ties to the collection's Count.
            /// </summary>
            public ObservableCollection<IPNameList> ExIPNameList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
