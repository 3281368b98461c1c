/*
 * Holds one inspection prompt option and the envelope for a list of them; nothing here reads the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;

namespace ExInspectionSurveyApp.APIResponses
{
    public class InspectionPromptOptionResponse
    {
        #region Inspection Prompt Option List
        /// <summary>
        /// One selectable option for an inspection prompt, tied to that prompt through
        /// InspectionPromptId and carrying its text in OptionValue.
        /// </summary>
        public class InspectionPromptOptionList : INotifyPropertyChanged
        {
            /// <summary>
            /// Id and PromptOptionsId are separate integers. Neither is nullable, so a missing
            /// value reads 0, and so do InspectionPromptId and PromptOrder.
            /// </summary>
            public int Id { get; set; }
            public int PromptOptionsId { get; set; }
            public int InspectionPromptId { get; set; }
            public string OptionValue { get; set; }
            public int PromptOrder { get; set; }
            public string ModifiedBy { get; set; }
            public string CreatedBy { get; set; }
            /// <summary>
            /// Non-nullable, so an absent timestamp reads DateTime.MinValue.
            /// </summary>
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public class Root
        {
            /// <summary>
            /// Json.NET binds by property name, so the payload must use the key PromptOptionsList.
            /// </summary>
            public ObservableCollection<InspectionPromptOptionList> PromptOptionsList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so any JSON value can land here.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
        #endregion
    }
}
