/*
 * Shapes an inspector list response: Root holds a list of InspectorList entries plus a total
 * count, an id, a success flag and error fields.
 */
using System.Collections.Generic;

namespace ExInspectionSurveyApp.APIResponses
{
    public class InspectorResponse
    {
        public class InspectorList 
        {
            public int InspectorId { get; set; }
            public string InspectorName { get; set; }
            public string EmailAddress { get; set; }
            public string Qualification { get; set; }
            public string SignatureUrl { get; set; }
            /// <summary>
            /// The signature, certificate, PDF and archive members are typed object, so each
            /// accepts whatever value is assigned without type conversion.
            /// </summary>
            public object SignatureBase64 { get; set; }
            public object Certificates { get; set; }
            public string SignatureThumbnailUrl { get; set; }
            public object PdfCVCertFileName { get; set; }
            public object PdfCVCertFilePath { get; set; }
            public object PdfCVCertBase64 { get; set; }
            public object Archive { get; set; }
        }

        /// <summary>
        /// Root uses a plain List, so adding or removing entries raises no collection
        /// notifications.
        /// </summary>
        public class Root
        {
            public List<InspectorList> inspectorList { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
