/*
 * Tests HelperClass against a fresh TempDatabase per test, with the shipped schema applied first
 * and rows written through TempDatabase.Run on the shared static DataAccess connection. One theory
 * drives fourteen next-SyncId methods of HelperClass and HelperMethodForInsertingItems through
 * reflection, each paired with the table it reads, so every case runs the same empty-then-filled
 * steps. The other test fills every table that HelperClass loads with a full row and an all-NULL
 * row, then checks each Load method's list through one shared Check helper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ExInspectionSurveyApp.HelperMethods;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    /// <summary>
    /// HelperClass hands out the next local sync number of each table and loads the dropdowns.
    /// </summary>
    [Collection("Database")]
    public class HelperClassTests
    {
        [Theory]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForExZones), "ExInspectionZone")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForGasGroup), "ExGasGroup")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForGroupClass), "ExGroupClass")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForZone2), "ExZones2")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForExType), "ExTypes")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForCatNumber), "ExCatNumbers")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForTRating), "ExTRating")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForCertAuthority), "ExCertAuthority")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForInspectType), "ExInspectType")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForIPName), "ExIPName")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForCondition), "ExPassFail")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForInternalRigLocation), "ExInternalRigLocations")]
        [InlineData(typeof(HelperClass), nameof(HelperClass.GetNextSyncIdAsyncForCorrectiveActions), "Corrective_Actions")]
        [InlineData(typeof(HelperMethodForInsertingItems), nameof(HelperMethodForInsertingItems.GetNextSyncIdForItemTypeAsync), "ExItemTypes")]
        public async Task NextSyncIdIsOneOnAnEmptyTableThenOnePastTheHighestNumber(Type helper, string method, string table)
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                // Looks the method up by name on the helper type and invokes it with no arguments
                // on a new instance for each call, so the two calls below share only the database
                // and no object state; the cast assumes the method returns Task<int>.
                Func<Task<int>> next = () => (Task<int>)helper.GetMethod(method).Invoke(Activator.CreateInstance(helper), null);

                // An empty table must give 1.
                Assert.Equal(1, await next());
                TempDatabase.Run($"INSERT INTO {table} (SyncId) VALUES (?)", "9");
                TempDatabase.Run($"INSERT INTO {table} (SyncId) VALUES (?)", "10");
                // Expecting 11 rather than 10 means the highest SyncId is taken by number:
                // compared as text, "9" sorts above "10" and the answer would be 10.
                Assert.Equal(11, await next());
            }
        }

        /// <summary>
        /// Requires exactly two rows in the order they were written: the full row first, mapped to
        /// (id, name, SyncId), and then the NULL row, whose fields must all stay null rather than
        /// becoming 0 or empty strings.
        /// </summary>
        static void Check<T>(List<T> rows, Func<T, (int?, string, string)> fields)
        {
            Assert.Equal(2, rows.Count);
            Assert.Equal((3, "Name", "7"), fields(rows[0]));
            Assert.Equal((null, null, null), fields(rows[1]));
        }

        /// <summary>
        /// A full row and an all-NULL row in each table. The fetch writes SyncId as the server's
        /// string and the app's inserts bind an int (ExGroupClass, ExZones2); both read back.
        /// </summary>
        [Fact]
        public async Task LoadMethodsReadBackWhatEachRowHolds()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                // The full rows go in before the NULL rows because Check expects them at index 0.
                LookupListTests.WriteRows(3);
                LookupListTests.WriteRows(null);
                // WriteRows leaves ExItemTypes out, so its two rows are written here.
                TempDatabase.Run("INSERT INTO ExItemTypes (ItemTypeID, ItemTypeName, SyncId) VALUES (?, ?, ?)", 3, "Name", "7");
                TempDatabase.Run("INSERT INTO ExItemTypes (ItemTypeID, ItemTypeName, SyncId) VALUES (?, ?, ?)", null, null, null);
                // Only the full row is rewritten, since WHERE SyncId IS NOT NULL skips the NULL
                // row; its integer 7 must still read back as the string "7".
                foreach (var table in new[] { "ExGroupClass", "ExZones2" })
                    TempDatabase.Run($"UPDATE {table} SET SyncId = ? WHERE SyncId IS NOT NULL", 7);
                var h = new HelperClass();

                Check(await h.LoadZonesAsync(), x => (x.ZoneID, x.ZoneName, x.SyncId));
                Check(await h.LoadGasGroupsAsync(), x => (x.ExGasGroupId, x.ExGasGroupName, x.SyncId));
                Check(await h.LoadGroupClassAsync(), x => (x.ExGroupClassId, x.ExGroupClassName, x.SyncId));
                Check(await h.LoadZone2Async(), x => (x.ExZone2Id, x.ExZone2Name, x.SyncId));
                Check(await h.LoadExTypesAsync(), x => (x.ExTypeId, x.ExTypeName, x.SyncId));
                Check(await h.LoadExCatNumbersAsync(), x => (x.ExCatNumberId, x.ExCatNumberName, x.SyncId));
                Check(await h.LoadExTRatingAsync(), x => (x.ExTRatingId, x.ExTRatingName, x.SyncId));
                Check(await h.LoadExCertAuthorityAsync(), x => (x.ExCertAuthorityId, x.ExCertAuthorityName, x.SyncId));
                Check(await h.LoadExInspectTypeAsync(), x => (x.ExInspectTypeId, x.ExInspectTypeName, x.SyncId));
                Check(await h.LoadExIPNameAsync(), x => (x.ExIPNameId, x.ExName, x.SyncId));
                Check(await h.LoadExConditionAsync(), x => (x.ExPassFailId, x.ExPassFailName, x.SyncId));
                Check(await h.LoadItemTypesAsync(), x => (x.ItemTypeID, x.Name, x.syncId));
            }
        }
    }
}
