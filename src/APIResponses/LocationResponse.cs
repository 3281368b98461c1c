/*
 * Shapes a response listing locations. Root holds an observable collection of LocationsList
 * entries with the shared count, admin and error fields. Each entry ties a location to an internal
 * rig location, a client and a rig, by id and by name, along with sync and audit fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class LocationResponse
    {
        public class LocationsList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged only if a handler is subscribed. The auto-properties in
            /// LocationsList never call it.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            public int LocationId { get; set; }
            public string LocationName { get; set; }
            public int InternalRigLocationId { get; set; }
            public int ClientId { get; set; }
            public string ClientName { get; set; }
            public int RigId { get; set; }
            public string RigName { get; set; }
            public string SyncId { get; set; }
            public string ModifiedBy { get; set; }
            /// <summary>
            /// ModifiedOn and CreatedOn are non-nullable DateTime values, so an unset value reads
            /// as DateTime.MinValue.
            /// </summary>
            public DateTime ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }
        }

        public class Root
        {
            public ObservableCollection<LocationsList> LocationList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
