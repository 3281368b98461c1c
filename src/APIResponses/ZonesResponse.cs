/*
 * Shapes a response listing inspection zones: Root holds an observable collection of
 * ExInspectionZoneList entries plus the shared count, admin and error fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ZonesResponse
    {
        public class ExInspectionZoneList
        {
            /// <summary>
            /// Every id, order and date field in a zone is nullable, so a zone can be created
            /// without any of them.
            /// </summary>
            public int? ZoneID { get; set; }
            public string ZoneName { get; set; }
            public int? ZoneOrder { get; set; }
            public DateTime? CreatedOn { get; set; }
            public DateTime? ModifiedOn { get; set; }
            public string SyncId { get; set; }
            public int? RigID { get; set; }
            public string SyncStatus { get; set; }
            /// <summary>
            /// The four creator and modifier strings start as empty strings rather than null, so a
            /// zone built without them still holds text values.
            /// </summary>
            public string CreatedBy { get; set; } = string.Empty;
            public string ModifiedBy { get; set; } = string.Empty;
            public string CreatedById { get; set; } = string.Empty;
            public string ModifiedById { get; set; } = string.Empty;

        }
        public class Root
        {
            public ObservableCollection<ExInspectionZoneList> ExInspectionZones { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
