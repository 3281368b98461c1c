using System.Collections.Generic;
using System.Data.SQLite;
using ExInspectionSurveyApp;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    [Collection("Database")]
    public class DataAccessTests
    {
        [Fact]
        public void WritesAndReadsBackRows()
        {
            using (new TempDatabase())
            {
                DataAccess.ExecuteSQL("CREATE TABLE Client (ClientId int, ClientName TEXT)");
                int written = DataAccess.ExecuteSQLParameterized("INSERT INTO Client (ClientId, ClientName) VALUES (@ClientId, @ClientName)",
                    new List<SQLiteParameter> { new SQLiteParameter("@ClientId", 7), new SQLiteParameter("@ClientName", "O'Brien") });

                var table = DataAccess.GetDataTable("SELECT ClientId, ClientName FROM Client");

                Assert.Equal(1, written);
                Assert.Single(table.Rows);
                Assert.Equal(7, (int)table.Rows[0]["ClientId"]);
                Assert.Equal("O'Brien", table.Rows[0]["ClientName"]);
            }
        }
    }
}
