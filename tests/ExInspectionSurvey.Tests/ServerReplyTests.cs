/*
 * Reads a literal pass/fail reply with Json.NET and checks the one option it holds.
 */
using ExInspectionSurveyApp.APIResponses;
using Newtonsoft.Json;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    /// <summary>
    /// Server replies read into the program's reply classes.
    /// </summary>
    public class ServerReplyTests
    {
        [Fact]
        public void PassFailReplyKeepsEachOptionsIdAndName()
        {
            var reply = JsonConvert.DeserializeObject<ExConditionResponse.Root>(
                "{\"ExPassFailList\":[{\"ExPassFailId\":2,\"ExPassFailName\":\"Fail\",\"SyncId\":5}],\"Success\":true}");

            var option = Assert.IsType<ExConditionResponse.ExPassFailList>(Assert.Single(reply.ExPassFailList));
            // SyncId arrives as the JSON number 5 and must read back as an int? of 5.
            Assert.Equal((2, "Fail", (int?)5), (option.ExPassFailId, option.ExPassFailName, option.SyncId));
        }
    }
}
