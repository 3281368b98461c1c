/*
 * Checks DataAccess against a TempDatabase that each test disposes when it ends. The tests cover
 * parameterised writes and reads, emptying one table with ClearDataBase.DeleteTable, DataChecker's
 * one-or-zero answer, and a write made after a lookup left its reader open. Three of the four
 * tests load the shipped schema through ApplySchema first; the first test makes its own table.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ExInspectionSurveyApp;
using ExInspectionSurveyApp.Classes;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests never use the static
    /// DataAccess at the same moment.
    /// </summary>
    [Collection("Database")]
    public class DataAccessTests
    {
        [Fact]
        public void WritesAndReadsBackRows()
        {
            using (new TempDatabase())
            {
                // The test builds its own two-column table, so it needs no schema file.
                DataAccess.ExecuteSQL("CREATE TABLE Client (ClientId int, ClientName TEXT)");
                // The name holds an apostrophe, which needs no quoting as a bound parameter;
                // written is the affected-row count, 1 for one insert.
                int written = DataAccess.ExecuteSQLParameterized("INSERT INTO Client (ClientId, ClientName) VALUES (@ClientId, @ClientName)",
                    new List<SQLiteParameter> { new SQLiteParameter("@ClientId", 7), new SQLiteParameter("@ClientName", "O'Brien") });

                var table = DataAccess.GetDataTable("SELECT ClientId, ClientName FROM Client");

                Assert.Equal(1, written);
                Assert.Single(table.Rows);
                // The test expects the declared int column to come back as an int, so that this
                // unboxing cast holds.
                Assert.Equal(7, (int)table.Rows[0]["ClientId"]);
                Assert.Equal("O'Brien", table.Rows[0]["ClientName"]);
            }
        }

        [Fact]
        public void DeleteTableEmptiesThatTableAndLeavesTheOthers()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                TempDatabase.Run("INSERT INTO Clients (ClientID, ClientName) VALUES (?, ?)", "12", "Acme");
                // The Rigs row refers to client 12, yet DeleteTable empties Clients and leaves
                // this row in place.
                TempDatabase.Run("INSERT INTO Rigs (RigID, ClientID, RigName) VALUES (?, ?, ?)", "4", 12, "Rig 4");

                ClearDataBase.DeleteTable("Clients");

                Assert.Equal(0, DataAccess.DataChecker("SELECT * FROM Clients"));
                Assert.Equal(1, DataAccess.DataChecker("SELECT * FROM Rigs"));
            }
        }

        /// <summary>
        /// The login row is written and looked up as the login window does it, with quoted text.
        /// </summary>
        [Fact]
        public void DataCheckerSaysOneForRowsAndZeroForNone()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                // The Id goes in as the quoted text '007'; the last assertion expects "007" back,
                // with its leading zeros kept.
                DataAccess.ExecuteSQL("INSERT INTO Login (UserName, Password, Id, Email, InspectorId, Role) VALUES ('ann','pw','007','ann@x.org', '7', 'Inspector')");

                Assert.Equal(1, DataAccess.DataChecker("Select * from Login where UserName='ann' and Password = 'pw'"));
                // A wrong password matches no row, so DataChecker answers 0.
                Assert.Equal(0, DataAccess.DataChecker("Select * from Login where UserName='ann' and Password = 'other'"));
                Assert.Equal("007", DataAccess.GetDataTable("Select * from Login where UserName='ann'").Rows[0]["Id"].ToString());
            }
        }

        /// <summary>
        /// The status and criticality lookups read one row and leave their reader undisposed.
        /// Closing the connection has to free the file, or the next write (a save, a Sync id
        /// update) fails with "database is locked".
        /// </summary>
        [Fact]
        public void AWriteSucceedsAfterALookupLeftItsReaderOpen()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                TempDatabase.Run("INSERT INTO CorrectiveActionStatus (Id, Name) VALUES (?, ?)", 1, "Open");
                SQLiteDataReader reader;
                // The reader is opened on its own connection, which the using block closes while
                // the reader stays undisposed.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();
                    SQLiteCommand selectCommand = new SQLiteCommand("SELECT Name FROM CorrectiveActionStatus WHERE Id = @Id", connection);
                    selectCommand.Parameters.AddWithValue("@Id", 1);
                    reader = selectCommand.ExecuteReader();
                    Assert.True(reader.Read());
                }

                Assert.Equal(1, DataAccess.ExecuteSQLParameterized("UPDATE CorrectiveActionStatus SET Name = @Name WHERE Id = @Id",
                    new List<SQLiteParameter> { new SQLiteParameter("@Name", "Closed"), new SQLiteParameter("@Id", 1) }));
                // This keeps the reader reachable until after the write, so it can't be finalized
                // first; the passing write then shows that closing the connection alone freed the
                // file.
                GC.KeepAlive(reader);
            }
        }
    }
}
