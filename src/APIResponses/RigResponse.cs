/*
 * Plain containers for a rig list: RigData wraps a list of RigDetails, each naming a rig, its
 * client, its location and its rig type by id and name.
 */
using System.Collections.Generic;

namespace ExInspectionSurveyApp.APIResponses
{
    static class RigResponse
    {
        public class RigData
        {
            public List<RigDetails> Rigs { get; set; }
        }
        public class RigDetails
        {
            public string RigID { get; set; }
            public int ClientID { get; set; }
            public string ClientName { get; set; }
            public string RigName { get; set; }
            public string RigLocation { get; set; }
            public int RigType { get; set; }
            public string RigTypeName { get; set; }
        }
    }
}
