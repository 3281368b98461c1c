/*
 * Data shapes for a corrective-action picture reply. Root wraps an ObservableCollection of
 * CorrectiveActionPictures with the shared status fields. Each entry describes one picture by its
 * server and local car ids, file paths, sync fields and image data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionResponse;

namespace ExInspectionSurveyApp.APIResponses
{
    public class CorrectiveActionsPicturesResponse
    {
        public class Root
        {
            public ObservableCollection<CorrectiveActionPictures> CorrectiveActionPictures { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

        /// <summary>
        /// A plain data class without change notification, unlike CorrectiveActionList, which holds
        /// a collection of these.
        /// </summary>
        public class CorrectiveActionPictures
        {
            public int Id { get; set; }
            public int car_pic_ID { get; set; }
            public int CarID { get; set; }
            public int LocalCarId { get; set; }
            public string PictureName { get; set; }
            public string PicturePath { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string CreatedByName { get; set; }
            public string ModifiedByName { get; set; }
            public string CreatedById { get; set; }
            public string ModifiedById { get; set; }
            public string SyncId { get; set; }
            public bool? IsDeleted { get; set; }
            public string ThumbnailPath { get; set; }
            /// <summary>
            /// This is a non-nullable int, while IsUpdated on CorrectiveActionList is int?, so a
            /// JSON null for this member makes deserialization throw.
            /// </summary>
            public int IsUpdated { get; set; }
            /// <summary>
            /// Newtonsoft.Json reads a byte array from a base64 JSON string and writes it back the
            /// same way.
            /// </summary>
            public byte[] CarImageBinary { get; set; }
            public string ImageBase64 { get; set; }
            public BitmapImage BitmapImage { get; set; }
            public string SyncStatus { get; set; }
            public string ExCorrectiveSyncId { get; set; }
        }
    }


}
