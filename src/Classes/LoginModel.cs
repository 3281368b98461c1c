/*
 * Static properties that hold one set of login values for the whole process, shared by every
 * reader and writer.
 */
namespace ExInspectionSurveyApp.Classes
{
    internal static class LoginModel
    {
        public static string ID { get; set; }
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static int InspectorId { get; set; }
        public static string Role {get; set;}
    }
}
