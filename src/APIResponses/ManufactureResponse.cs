/*
 * Shapes a response listing manufacturers: Root holds an observable collection of Manufacture
 * entries plus the shared count, admin and error fields.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ManufactureResponse
    {
       
        public class Manufacture
        {
            public int? ManufactureId { get; set; }
            public string ManufactureName { get; set; }
            public int? ItemtypeId { get; set; }
            /// <summary>
            /// An entry can name one item type through ItemtypeId and several through
            /// ItemtypeIdlist. Nothing here keeps them consistent.
            /// </summary>
            public List<int> ItemtypeIdlist { get; set; }
            public string SyncId { get; set; }
            public string Address { get; set; }
            public string SyncStatus { get; set; }
            public int? ClientID { get; set; }
            /// <summary>
            /// Each manufacturer can carry its item type links as ItemTypeManufacturer entries
            /// taken from the link response type.
            /// </summary>
            public List<ItemTypeManufactureResponse.ItemTypeManufacturer> ItemTypeManufacture { get; set;}
        }
        public class Root
        {
            public ObservableCollection<Manufacture> ManufactureList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
