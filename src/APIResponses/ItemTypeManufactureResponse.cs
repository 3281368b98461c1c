/*
 * Shapes a response linking item types to manufacturers: Root holds an observable collection of
 * ItemTypeManufacturer entries with the shared count, admin and error fields.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ItemTypeManufactureResponse
    {
        public class ItemTypeManufacturer
        {
            public int ItemTypeManufactureId { get; set; }
            public int ManufactureId { get; set; }
            /// <summary>
            /// ItemTypeId is nullable while ManufactureId is not, so an entry can name a
            /// manufacturer with no item type id.
            /// </summary>
            public int? ItemTypeId { get; set; }
            public string ManufactureName { get; set; }
            public string ItemTypeName { get; set; }
            public string SyncId { get; set; }
            /// <summary>
            /// The sync ids of the linked item type and manufacturer are kept as strings beside the
            /// numeric ids.
            /// </summary>
            public string ExItemtypeSyncId {  get; set; }
            public string ExManufactureSyncId { get; set; }
        }

        public class Root
        {
            public ObservableCollection<ItemTypeManufacturer> ItemType_M_List { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
