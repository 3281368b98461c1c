/*
 * Plain containers for a job list: JobsData wraps a list of JobsDetails. Each entry holds a
 * numeric job number and a text one, status and stage codes, a rig id and name, a client and audit
 * fields.
 */
using System.Collections.Generic;
namespace ExInspectionSurveyApp.APIResponses
{
    static class JobsResponse
    {
        public class JobsData
        {
            public List<JobsDetails> Jobs { get; set; }
        }
        public class JobsDetails
        {
            public int JobNo { get; set; }
            public string JobNumber { get; set; }
            public string JobDescription { get; set; }
            public int JobStatus { get; set; }
            public int RigID { get; set; }
            public string Rig { get; set; }
            /// <summary>
            /// These dates are strings, so filling them involves no date parsing.
            /// </summary>
            public string InspectionDate { get; set; }
            public string NextInspection { get; set; }
            public int CurrentStage { get; set; }
            public string CreatedOn { get; set; }
            public string ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string Client { get; set; }
        }
    }
}
