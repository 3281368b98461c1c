/*
 * Fills the lookup tables of a fresh TempDatabase, constructs HelperClassForImportingData and
 * reads its lists straight away with no other call in between, so whatever fills them runs while
 * the object is built. Lookups and WriteRows are shared with HelperClassTests, which calls
 * WriteRows once with an id and once with null. AllLists reduces thirteen lists to (id, name,
 * SyncId) tuples in a fixed order, and the null-row test indexes into that order. ItemTypes and
 * Inspectors have different shapes and are checked on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExInspectionSurveyApp.HelperMethods;
using Xunit;

namespace ExInspectionSurvey.Tests
{
    /// <summary>
    /// HelperClassForImportingData fills the lists that the inspection form and the Excel import
    /// choose from, each from its own table.
    /// </summary>
    [Collection("Database")]
    public class LookupListTests
    {
        /// <summary>The ten lookup tables with their id and name columns.</summary>
        internal static readonly (string Table, string Id, string Name)[] Lookups =
        {
            ("ExGroupClass", "ExGroupClassId", "ExGroupClassName"), ("ExZones2", "ExZone2Id", "ExZone2Name"),
            ("ExTypes", "ExTypeId", "ExTypeName"), ("ExGasGroup", "ExGasGroupId", "ExGasGroupName"),
            ("ExCatNumbers", "ExCatNumberId", "ExCatNumberName"), ("ExTRating", "ExTRatingId", "ExTRatingName"),
            ("ExCertAuthority", "ExCertAuthorityId", "ExCertAuthorityName"), ("ExInspectType", "ExInspectTypeId", "ExInspectTypeName"),
            ("ExIPName", "ExIPNameId", "ExName"), ("ExPassFail", "ExPassFailId", "ExPassFailName"),
        };

        /// <summary>
        /// Writes one row to each lookup table, ExInspectionZone and ExInternalRigLocations, as the
        /// fetch writes it: SyncId as the server's string, dates as DateTime (ExPassFail: its
        /// culture text). A null id writes NULL id, name and SyncId.
        /// </summary>
        internal static void WriteRows(int? id)
        {
            // Val passes a value through for a full row and turns it into NULL when id is null.
            // The id itself goes in as given, and the audit columns, RigID and the item type
            // columns stay filled either way.
            object Val(object v) => id.HasValue ? v : null;
            // Table and column names are interpolated, while every value is bound to a ?
            // placeholder, so a null id goes in as NULL through TempDatabase.Run.
            foreach (var (table, idColumn, name) in Lookups)
                TempDatabase.Run($"INSERT INTO {table} ({idColumn}, {name}, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncStatus) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                    id, Val("Name"), Val("7"), "ann", table == "ExPassFail" ? DateTime.Now.ToString() : DateTime.Now, "bob", DateTime.Now, "SYNCED");
            TempDatabase.Run("INSERT INTO ExInspectionZone (ZoneID, ZoneName, RigID, CreatedOn, SyncId) VALUES (?, ?, ?, ?, ?)", id, Val("Name"), 2, DateTime.Now, Val("7"));
            TempDatabase.Run("INSERT INTO ExInternalRigLocations (Id, Name, RigId, CreatedOn, SyncId) VALUES (?, ?, ?, ?, ?)", id, Val("Name"), 2, DateTime.Now, Val("7"));
            // The id fills both ItemTypeManufactureId and ManufactureId, and Manufactures is read
            // back through ManufactureId.
            TempDatabase.Run("INSERT INTO ItemTypeManufacturer (ItemTypeManufactureId, ManufactureId, ManufactureName, ItemTypeId, ItemTypeName, SyncId) VALUES (?, ?, ?, ?, ?, ?)", id, id, Val("Name"), 4, "Motor", Val("7"));
        }

        /// <summary>
        /// Assert.Single fails unless the list holds exactly one element, which it then maps to the
        /// tuple.
        /// </summary>
        static (int?, string, string) Only<T>(IEnumerable<T> list, Func<T, (int?, string, string)> fields) => fields(Assert.Single(list));

        /// <summary>
        /// The expected sequence in the null-row test follows this order index by index.
        /// </summary>
        static List<(int?, string, string)> AllLists(HelperClassForImportingData h) => new List<(int?, string, string)>
        {
            Only(h.Zones, x => (x.ZoneID, x.ZoneName, x.SyncId)),
            Only(h.ExGasGroups, x => (x.ExGasGroupId, x.ExGasGroupName, x.SyncId)),
            Only(h.GroupClasses, x => (x.ExGroupClassId, x.ExGroupClassName, x.SyncId)),
            Only(h.Zones2List, x => (x.ExZone2Id, x.ExZone2Name, x.SyncId)),
            Only(h.ExTypes, x => (x.ExTypeId, x.ExTypeName, x.SyncId)),
            Only(h.ExCatNumbers, x => (x.ExCatNumberId, x.ExCatNumberName, x.SyncId)),
            Only(h.ExTRatingList, x => (x.ExTRatingId, x.ExTRatingName, x.SyncId)),
            Only(h.ExCertAuthority, x => (x.ExCertAuthorityId, x.ExCertAuthorityName, x.SyncId)),
            Only(h.ExInspectType, x => (x.ExInspectTypeId, x.ExInspectTypeName, x.SyncId)),
            Only(h.ExIPName, x => (x.ExIPNameId, x.ExName, x.SyncId)),
            Only(h.ExPassFail, x => (x.ExPassFailId, x.ExPassFailName, x.SyncId)),
            Only(h.Locations, x => (x.id, x.name, x.syncId)),
            Only(h.Manufactures, x => (x.ManufactureId, x.ManufactureName, x.SyncId)),
        };

        [Fact]
        public void FillsEachListFromItsTable()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                WriteRows(3);
                // ExItemTypes is outside WriteRows, and its list uses the fields itemTypeName and
                // syncId, so it is written and checked separately.
                TempDatabase.Run("INSERT INTO ExItemTypes (ItemTypeID, ItemTypeName, CreatedOn, SyncId) VALUES (?, ?, ?, ?)", 3, "Name", DateTime.Now, "7");
                TempDatabase.Run("INSERT INTO Inspector (InspectorID, InspectorName) VALUES (?, ?)", 9, "Ann");

                var h = new HelperClassForImportingData();

                Assert.All(AllLists(h), row => Assert.Equal((3, "Name", "7"), row));
                Assert.Equal((3, "Name", "7"), Only(h.ItemTypes, x => (x.ItemTypeID, x.itemTypeName, x.syncId)));
                // Inspectors is a DataTable rather than a list, so it is read by column name.
                Assert.Equal("Ann", h.Inspectors.Rows[0]["InspectorName"]);
            }
        }

        [Fact]
        public void NullNamesAndSyncIdsBecomeEmptyAndNullIdsZeroOrNull()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();
                WriteRows(null);
                // Only SyncId is NULL here. The expected (3, "Name", "") shows a NULL SyncId
                // becoming an empty string while a set id and name pass through.
                TempDatabase.Run("INSERT INTO ExItemTypes (ItemTypeID, ItemTypeName, SyncId) VALUES (?, ?, ?)", 3, "Name", null);

                var h = new HelperClassForImportingData();

                var nullIds = new[] { 1, 3, 11 }; // ExGasGroups, Zones2List, Locations keep a NULL id as null
                // For example, index 0 (Zones) must read (0, "", "") and index 1 (ExGasGroups)
                // must read (null, "", ""). Names and SyncIds turn empty in every list, unlike the
                // nulls that HelperClass's Load methods keep.
                Assert.Equal(Enumerable.Range(0, 13).Select(i => (nullIds.Contains(i) ? null : (int?)0, "", "")), AllLists(h));
                Assert.Equal((3, "Name", ""), Only(h.ItemTypes, x => (x.ItemTypeID, x.itemTypeName, x.syncId)));
            }
        }

        [Fact]
        public void EmptyTablesGiveEmptyLists()
        {
            using (var db = new TempDatabase())
            {
                db.ApplySchema();

                var h = new HelperClassForImportingData();

                Assert.All(new IEnumerable<object>[] { h.Zones, h.ExGasGroups, h.ItemTypes, h.GroupClasses, h.Zones2List, h.ExTypes, h.ExCatNumbers,
                    h.ExTRatingList, h.ExCertAuthority, h.ExInspectType, h.ExIPName, h.ExPassFail, h.Locations, h.Manufactures }, Assert.Empty);
                // With no Inspector rows, Inspectors stays null instead of empty, unlike every
                // list above.
                Assert.Null(h.Inspectors);
            }
        }
    }
}
