using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Properties;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    /// <summary>
    /// Every online/offline decision pings the PingHost setting, so pointing it at this machine
    /// lets the program work against a local server without internet.
    /// </summary>
    public class InternetCheckerTests
    {
        [Fact]
        public void PingsTheHostInTheSetting()
        {
            Settings.Default.PingHost = "127.0.0.1";
            Assert.True(InternetChecker.CheckForInternetConnection());
        }
    }
}
