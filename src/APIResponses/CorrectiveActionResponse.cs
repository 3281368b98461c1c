/*
 * Data shapes for a corrective-action API reply, read with Newtonsoft.Json by matching JSON member
 * names to these properties. Root carries the list of records together with paging and status
 * fields (TotalRecords, Success, ErrorMessage, Errors). CorrectiveActionList holds one record,
 * including its nested pictures, which use the type defined in CorrectiveActionsPicturesResponse.
 * The collections are ObservableCollection, so bound lists update when items are added or removed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using ExInspectionSurveyApp.Classes;

namespace ExInspectionSurveyApp.APIResponses
{
    public class CorrectiveActionResponse
    {
        public class Root
        {
            /// <summary>
            /// Null when the reply has no such member, so callers that iterate it need a null
            /// check.
            /// </summary>
            public ObservableCollection<CorrectiveActionList> CorrectiveActionsList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object so that any JSON value, a string or a structure, can be stored
            /// without a deserialization error.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
        public class CorrectiveActionList : System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// None of the auto-properties below call this, so a bound view sees a change only when
            /// other code raises it by name.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public int Id { get; set; }
            public int CarID { get; set; }
            public int? LocalItemId { get; set; }
            public int? ItemId { get; set; }
            public int ExItemInspectionId { get; set; }
            public string Observation { get; set; }
            public string RecomendedActions { get; set; }
            public int Status { get; set; }
            public string StatusName { get; set; }
            public string Comments { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime? ModifiedOn { get; set; }
            public string CreatedById { get; set; }
            public string ModifiedById { get; set; }
            public string CreatedByName { get; set; }
            public string ModifiedByName { get; set; }
            public int JobNo { get; set; }
            public string ImageBase64 { get; set; }
            public int CriticalityId { get; set; }
            public string CriticalityName { get; set; }
            public string ColorCode { get; set; }
            public int LocalInspectionPromptResultId { get; set; }
            public int? InspectionPromptResultId { get; set; }
            public string SyncId { get; set; }
            public bool? IsDeleted { get; set; }
            public int? IsUpdated { get; set; }
            public DateTime? ActiveSince { get; set; }
            public int? ActionNumber { get; set; }  
            public string SerialNumber { get; set; }  
            public string exTagNumber { get; set; }  
            /// <summary>
            /// Starts as an empty string, so it is not null when the reply leaves this member out.
            /// </summary>
            public string ItemTypeName
            {
                get;
                set;
            } = string.Empty;
            public BitmapImage Image { get; set; }
            public string SyncStatus { get; set; }
            public string ExItemInspectionSyncId { get; set; }
            /// <summary>
            /// Nested picture records reuse the CorrectiveActionPictures type from the pictures
            /// response.
            /// </summary>
            public ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures> CorrectiveActionPictures { get; set; }
        }
    }
}
