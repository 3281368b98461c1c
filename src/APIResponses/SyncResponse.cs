/*
 * Holds the outcome of syncing one entity: its ids, an optional auto number and picture id, an
 * error flag and message, and image path and option text.
 */
namespace ExInspectionSurveyApp.APIResponses
{
    public class SyncResponse
    {
        public int SyncId { get; set; }
        public int EntityId { get; set; }
        public int? AutoNumber { get; set; }
        public int? PictureId { get; set; }
        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }
        public string EntityName { get; set; }
        public string ImagePath { get; set; }
        public string NewOption { get; set; }
    }
}
