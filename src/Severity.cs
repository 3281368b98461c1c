namespace ExInspectionSurveyApp
{
    /// <summary>
    /// Status ids of a corrective action. NO is the unset status, 0.
    /// </summary>
    internal static class Severity
    {
        public const int NO = 0;
    }
}
