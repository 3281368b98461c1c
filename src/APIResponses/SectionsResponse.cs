/*
 * Shapes a response listing inspection sections. Root holds an observable collection of
 * SectionList entries with the shared count, admin and error fields. Each SectionList ties a
 * section to an item type and carries an order, a name, a show flag, and audit and sync data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class SectionsResponse
    {
        public class SectionList:INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged when a handler is attached. No setter in SectionList calls
            /// it.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            public int SectionId { get; set; }
            public int ItemTypeId { get; set; }
            /// <summary>
            /// SectionOrder is a string, so when values are compared as text, "10" comes before
            /// "2".
            /// </summary>
            public string SectionOrder { get; set; }
            public string SectionName { get; set; }
            public bool IsShowSection { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public string ModifiedBy { get; set; }
            /// <summary>
            /// ModifiedOn is nullable but CreatedOn is not, so an unset creation time reads as
            /// DateTime.MinValue.
            /// </summary>
            public DateTime? ModifiedOn { get; set; }
            public int Id { get; set; }
            public int IsUpdated { get; set; }
            public string SyncId { get; set; }
        }
        public class Root
        {
            public ObservableCollection<SectionList> SectionDatalist { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
