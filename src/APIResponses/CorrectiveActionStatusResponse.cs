/*
 * Data shapes for a corrective-action status reply. Root wraps the list of statuses with the same
 * TotalRecords, Success, ErrorMessage and Errors fields as the other responses. Each
 * CorrectiveActionStatusList entry is an id and a name with audit fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class CorrectiveActionStatusResponse
    {
        public class Root
        {
            public ObservableCollection<CorrectiveActionStatusList> CorrectiveActionStatuses { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }

        }
        public class CorrectiveActionStatusList : System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Nothing in this class calls it, and the properties are plain auto-properties, so
            /// setting one raises no event.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public int Id { get; set; }
            public string Name { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string CreatedById { get; set; }
            public string ModifiedById { get; set; }
        }
    }


}
