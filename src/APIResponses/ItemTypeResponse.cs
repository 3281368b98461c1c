/*
 * Shapes a response listing item types. Root holds an observable collection of ItemTypeList
 * entries plus the shared count, admin and error fields. Each ItemTypeList carries names, SOP
 * text, audit and sync data, category data and a Sections member.
 */
using ExInspectionSurveyApp.APIResponses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ItemTypeResponse
    {
        public class ItemTypeList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged when a handler exists. None of the auto-properties in
            /// ItemTypeList call it.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// A nullable ItemTypeID lets an entry exist without an id. categoryTypeId is a plain
            /// int and reads zero when not set.
            /// </summary>
            public int? ItemTypeID { get; set; }
            public string Name { get; set; }
            public string itemTypeName { get; set; }
            public string SOP { get; set; }
            public string SOPKSA { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            /// <summary>
            /// Categories holds category data as a single string, while categoryID holds it as an
            /// int array. Nothing here keeps the two in step.
            /// </summary>
            public string Categories { get; set; }
            public string syncId { get; set; }
            public string CreatedBy { get; set; }
            public string modifiedBy { get; set; }
            public int? SubCategoryId { get; set; }
            public string CreatedByName { get; set; }
            public string ModifiedByName { get; set; }
            public int categoryTypeId { get; set; }
            public string categoryTypeName { get; set; }
            public string SyncStatus { get; set; }
            public int? CHECKLIST { get; set; }
            public bool isContainsSections { get; set; }
            public int[] categoryID { get; set; }   
            public SectionsResponse Sections { get; set; }
        }

         public class Root
        {
            public ObservableCollection<ItemTypeList> ItemTypes { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
