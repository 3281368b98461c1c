/*
 * Shapes a response linking item types to categories. Root holds an observable collection of
 * ItemTypeCategoryList entries plus the shared count, admin and error fields. Each entry pairs an
 * item type id with a category id under its own link id.
 */
using ExInspectionSurveyApp.APIResponses;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ItemTypeCategory
    {
        public class ItemTypeCategoryList 
        {
            public int ItemtypeCategoryId { get; set; }
            public int ItemtypeId { get; set; }
            public int CategoryId { get; set; }
        }
       
        public class Root
        {
            public ObservableCollection<ItemTypeCategoryList> ItemTypeCategoryList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
