/*
 * Groups lists of reference data, one list per kind, each typed by the nested class of its own API
 * response: item types, manufacturers, zones, locations, gas groups, T ratings, certifying
 * authorities, inspectors, pass/fail values and others. It has no behavior of its own. Every
 * property is a plain auto-property that stays null until some caller assigns a list, and nothing
 * here loads, caches or keeps the lists in step with each other.
 */
using ExInspectionSurveyApp.APIResponses;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Net.NetworkInformation;
using System.Windows.Controls;

namespace ExInspectionSurveyApp.Classes
{
    public class ExItemInspectionForm
    {
        /// <summary>
        /// A caller that binds any of these lists has to assign it first, because reading an
        /// unassigned one gives null, not an empty list.
        /// </summary>
        public List<ExInspectionSurveyApp.APIResponses.ItemTypeResponse.ItemTypeList> ItemTypeList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ManufactureResponse.Manufacture> ManufactureList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse.ItemTypeManufacturer> ItemTypeManufacturerList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ZonesResponse.ExInspectionZoneList> ExInspectionZoneList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.InternalRigLocationResponse.LocationList> InternalRigLocationList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.LocationResponse.LocationsList> LocationList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExGroupClassResponse.GroupClassList> GroupClassList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExZones2Response.Zones2List> Zones2List { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExGasClassResponse.ExGasGroupList> ExGasGroupList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExTypeResponse.ExTypeList> ExtypeList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExCatNumberResponse.ExCatNumberList> ExCatNumberList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExTRatingResponse.ExTRatingList> ExTRatingList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExCertifyingAuthorityResponse.ExCertificationAuthorityList> ExCertifificationAuthorityList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExInspectTypeResponse.ExInspectTypeList> ExInspectTypeList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExIPNameResponse.IPNameList> IPNameList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.InspectorResponse.InspectorList> InspectorList { get; set; }
        public List<ExInspectionSurveyApp.APIResponses.ExPassFailResponse.ExPassFailList> ExPassFailList { get; set; }

    }
}
