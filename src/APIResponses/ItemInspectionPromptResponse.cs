/*
 * Shapes a response listing inspection prompts for an item. Root wraps an observable collection of
 * ItemInspectionPromptList entries plus the shared count, admin and error fields. Each entry
 * carries prompt text, section and order data, and three result flags (Sat, UnSat and NA) whose
 * setters raise PropertyChanged so bound views refresh. The setters do not clear one another, so
 * nothing in this type keeps the three flags exclusive. Each entry also owns its own list of
 * prompt options, created with the object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExInspectionSurveyApp.APIResponses
{
    public class ItemInspectionPromptResponse
    {
        public class ItemInspectionPromptList : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Called by the Sat, UnSat and NA setters with their property names. It does nothing
            /// when no handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            public int InspectionPromptId { get; set; }
            public string Text { get; set; }
            public bool IsShowDateAndCert { get; set; }
            public int SectionId { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncId { get; set; }
            public int IsUpdated { get; set; }
            /// <summary>
            /// InspectionPromptOrder is a string, so when values are compared as text, "10" comes
            /// before "2".
            /// </summary>
            public string InspectionPromptOrder { get; set; }
            public string AMC { get; set; }
            public int Id { get; set; }
            private bool _sat;
            public bool Sat
            {
                get { return _sat; }
                set
                {
                    // The field is stored before notifying, so a handler that reads Sat sees the
                    // new value. The event fires even when the value is unchanged.
                    _sat = value;
                    OnPropertyChanged("Sat");
                }
            }
            private bool _unsat;
            public bool UnSat
            {
                get { return _unsat; }
                set
                {
                    _unsat = value;
                    OnPropertyChanged("UnSat");
                }
            }
            private bool _na;
            public bool NA
            {
                get { return _na; }
                set
                {
                    _na = value;
                    OnPropertyChanged("NA");
                }
            }
            public DateTime? ResultDate { get; set; }
            public string Comments { get; set; }


            /// <summary>
            /// PromptOptionsList is a public field, not a property, and starts as an empty list
            /// rather than null.
            /// </summary>
            public List<InspectionPromptOptionResponse.InspectionPromptOptionList> PromptOptionsList = new List<InspectionPromptOptionResponse.InspectionPromptOptionList>();
        }


        public class Root
        {
            public ObservableCollection<ItemInspectionPromptList> InspectionPromptList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
