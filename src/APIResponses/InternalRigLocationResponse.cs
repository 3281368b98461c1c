/*
 * Shapes a response listing internal rig locations. Root carries an observable collection of
 * LocationList entries with the shared count, admin and error fields. Each LocationList holds
 * identifiers, rig type data both as single values and as strings, audit fields and sync markers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class InternalRigLocationResponse
    {
        public class LocationList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged only if a handler is attached. No property setter in
            /// LocationList calls it.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// id and RigsTypeId are nullable, so an entry may lack them. rigId is a plain int and
            /// reads zero when not set.
            /// </summary>
            public int? id { get; set; }
            public string name { get; set; }
            public string RigTypeName { get; set; }
            public int? RigsTypeId { get; set; }
            public string createdBy { get; set; }
            public string SelectedRigTypes { get; set; }
            public DateTime createdOn { get; set; }
            public string modifiedBy { get; set; }
            public DateTime modifiedOn { get; set; }
            public int rigId { get; set; }
            /// <summary>
            /// RigTypes and RigTypesId are strings, held beside the single RigsTypeId and
            /// RigTypeName values.
            /// </summary>
            public string RigTypes { get; set; }
            public string RigTypesId { get; set; }
            public string syncId { get; set; }
            public string SyncStatus { get; set; }
        }


        public class Root
        {
            public ObservableCollection<LocationList> InternalRigLocationList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
