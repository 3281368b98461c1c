/*
 * Shapes a response carrying inspection prompt results. Root wraps an observable collection of
 * InspectionResult records together with a record count, an admin flag, and success and error
 * fields. InspectionResult declares change notification, but its members are plain
 * auto-properties, so setting them raises no event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class InspectionResultResponse
    {

        public class InspectionResult: INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged with the given name. The null-conditional call does nothing
            /// when no handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// IsUpdated is a nullable int rather than a bool, so a record can carry no value at
            /// all as well as a number.
            /// </summary>
            public int? IsUpdated { get; set; }
            public int Id { get; set; }
            public int InspectionPromptResultId { get; set; }
            public int ItemMasterId { get; set; }
            public int? ItemId { get; set; }
            public int InspectionPromptId { get; set; }
            public string Comments { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public int InspecPromptResultOptionId { get; set; }
            public string SyncId { get; set; }
            public int? IsDeleted { get; set; }
            public string CertNumber { get; set; }
            /// <summary>
            /// ResultDate is held as a string, not a DateTime, so filling it involves no date
            /// parsing.
            /// </summary>
            public string ResultDate { get; set; }
            public string AMC { get; set; }
        }

        public class Root
        {
            /// <summary>
            /// Because this is an ObservableCollection, bound views see items that are added or
            /// removed after the response is built.
            /// </summary>
            public ObservableCollection<InspectionResult> InspectionPromtResultList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// ErrorMessage is typed object, so it can hold any value, including null, without
            /// conversion.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
