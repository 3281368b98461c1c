/*
 * Holds the ExCertAuthority item shape and an envelope that wraps those items with status fields.
 * Both are property bags that whatever populates them fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ExCertifyingAuthorityResponse
    {
        public class ExCertificationAuthorityList
        {
            public int? ExCertAuthorityId { get; set; }
            public string ExCertAuthorityName { get; set; }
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
            /// The property has no initializer, so it stays null until it is assigned, and readers
            /// must check for that. Its name differs from the item type's name, which matters
            /// wherever names are matched.
            /// </summary>
            public ObservableCollection<ExCertificationAuthorityList> ExCertAuthorityList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
