/*
 * Reads and writes the lookup tables of a local SQLite database through three kinds of async
 * helpers: ones that compute the next SyncId for a table, ones that store an id on the row
 * carrying a given SyncId, and ones that load id, name and SyncId rows into the list item types
 * brought in by the using static directives. Every method opens its own connection from
 * DataAccess.Connection.ConnectionString and disposes it before returning. The class has no
 * fields, so calls share nothing but the database itself. The SyncId column ties the three groups
 * together: a number from a GetNextSyncId method stays distinct only if the caller stores it on a
 * new row before asking again, and the Update methods find rows solely by that value. The Load
 * methods return an empty list for an empty table and turn NULL columns into null.
 */
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.ExCatNumberResponse;
using static ExInspectionSurveyApp.APIResponses.ExCertifyingAuthorityResponse;
using static ExInspectionSurveyApp.APIResponses.ExGasClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExGroupClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExInspectTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExIPNameResponse;
using static ExInspectionSurveyApp.APIResponses.ExPassFailResponse;
using static ExInspectionSurveyApp.APIResponses.ExTRatingResponse;
using static ExInspectionSurveyApp.APIResponses.ExTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExZones2Response;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ZonesResponse;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace ExInspectionSurveyApp.HelperMethods
{
    /// <summary>
    /// Has no state and no constructor logic, so an instance can be created wherever it is needed.
    /// Two instances behave identically because every result comes from the database at call time.
    /// </summary>
    public class HelperClass
    {
        /// <summary>
        /// Returns one more than the largest SyncId in ExInspectionZone, compared as integers. With
        /// stored SyncIds "3", "7" and "10", the CAST makes MAX return 10 and the method returns
        /// 11; a plain text MAX would pick "7" and give 8. The number is computed, not reserved:
        /// two calls made before a row with the first result is inserted return the same value.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForExZones()
        {
            // Starting at 0 means an empty table, or a result that cannot be parsed, yields 1 from
            // the final addition.
            int maxSyncId = 0;

            // The using block closes and disposes the connection on every exit path, including an
            // exception from the query.
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // SQLite's CAST to INT takes the leading digits of a text value and gives 0 when
                // there are none, so a row whose SyncId is empty or non-numeric counts as 0 and
                // never raises the maximum.
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExInspectionZone";

                using (var command = new SQLiteCommand(query, connection))
                {
                    // MAX over an empty table still returns one row holding NULL, which arrives
                    // here as DBNull.Value rather than null. Both checks are needed because
                    // ExecuteScalarAsync can also return null when no row comes back at all.
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        // The scalar arrives as a 64-bit integer object. Formatting it as text and
                        // parsing it back converts it to int, and a maximum beyond the int range
                        // fails TryParse, leaving maxSyncId at 0.
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            // The addition is not inside a checked block, so unless the project turns on overflow
            // checking, a maximum of int.MaxValue wraps to int.MinValue here.
            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExGasGroup. The value it returns is what
        /// UpdateGasGroupIdInDatabase must later receive as syncid to find the row, and what
        /// LoadGasGroupsAsync reports back as the row's SyncId string.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForGasGroup()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExGasGroup";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExGroupClass. Because the query casts SyncId, rows whose SyncId is
        /// stored as numeric text are also counted, such as "15". LoadGroupClassAsync reads that
        /// same column as text.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForGroupClass()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExGroupClass";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExZones2, whose rows UpdateZone2IdInDatabase matches by SyncId and
        /// LoadZone2Async reads back.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForZone2()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExZones2";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over the ExTypes table; the table name is plural while the method name
        /// is singular.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForExType()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExTypes";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExCatNumbers. An empty table gives 1, a table whose highest SyncId
        /// is 41 gives 42.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForCatNumber()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExCatNumbers";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExTRating, the table written by UpdateExTRatingIdInDatabase and
        /// read by LoadExTRatingAsync.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForTRating()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExTRating";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExCertAuthority, paired with UpdateExCertIdInDatabase and
        /// LoadExCertAuthorityAsync.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForCertAuthority()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExCertAuthority";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExInspectType, paired with UpdateExInspectTypeIdInDatabase and
        /// LoadExInspectTypeAsync.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForInspectType()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExInspectType";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExIPName, paired with UpdateExIPNameIdInDatabase and
        /// LoadExIPNameAsync.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForIPName()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExIPName";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Works on the ExPassFail table even though the method is named for conditions.
        /// UpdateExConditionIdInDatabase and LoadExConditionAsync use the same table under the same
        /// naming, so all three must change together if the table is renamed.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForCondition()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExPassFail";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over ExInternalRigLocations, whose rows
        /// UpdateInternalRigLocationIdInDatabase matches by SyncId.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForInternalRigLocation()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExInternalRigLocations";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same calculation over Corrective_Actions, the only table name here written with an
        /// underscore. Like the others, it opens a fresh connection, so it sees rows committed by
        /// any earlier call.
        /// </summary>
        public async Task<int> GetNextSyncIdAsyncForCorrectiveActions()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM Corrective_Actions";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }

        // Methods to Update ResponseID back to DB individually on table /////////////////////
        public async void UpdateZoneIdInDatabase(int syncid, int entityId)
        {
            // Writes entityId into the ZoneID column of every ExInspectionZone row whose SyncId
            // equals syncid. The method is async void, so the caller gets no Task: it cannot await
            // the write or see its failure, and code that reads the table right after calling may
            // still find the old ZoneID. Every exception inside the try, a failed open included,
            // ends in the message box below instead of reaching the caller.
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Both values go in as parameters rather than being joined into the SQL text.
                    // A syncid that matches no row updates nothing and raises no error. If several
                    // rows share that SyncId, all of them receive the same ZoneID.
                    string updateQuery = "UPDATE ExInspectionZone SET ZoneID = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExGasGroupId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExGasGroup.ExGasGroupId, keyed by SyncId. A row is found only when
        /// syncid equals its stored SyncId, such as a value earlier returned by
        /// GetNextSyncIdAsyncForGasGroup and saved on that row. Errors are shown in a message box
        /// and the caller is not told.
        /// </summary>
        public async void UpdateGasGroupIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExGasGroup SET ExGasGroupId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExGasGroupId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExGroupClass.ExGroupClassid. LoadGroupClassAsync reads this table
        /// with SELECT * and takes the id from ordinal 0, so the value written here appears in the
        /// loaded list only while this column is the table's first.
        /// </summary>
        public async void UpdateGroupClassIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExGroupClass SET ExGroupClassid = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExGroupClassid in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExZones2.ExZone2Id, the first column LoadZone2Async selects by name.
        /// A missing row is silently skipped, as in the other Update methods.
        /// </summary>
        public async void UpdateZone2IdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExZones2 SET ExZone2Id = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExZone2Id in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExTypes.ExTypeId. As an async void method, its database work can
        /// still be running when the call returns, so a LoadExTypesAsync started straight
        /// afterwards may not see the new id.
        /// </summary>
        public async void UpdateExTypeIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExTypes SET ExTypeId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExTypeId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExCatNumbers.ExCatNumberId, the column LoadExCatNumbersAsync returns
        /// as the item's id.
        /// </summary>
        public async void UpdateExCatNumberIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExCatNumbers SET ExCatNumberId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCatNumberId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Writes the server id into ExTratingId on the ExTRating row with this sync number. SQLite
        /// column names ignore case, so this is the same column that LoadExTRatingAsync reads as
        /// ExTRatingId.
        /// </summary>
        public async void UpdateExTRatingIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExTRating SET ExTratingId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExTratingId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExCertAuthority.ExCertAuthorityId, read back by
        /// LoadExCertAuthorityAsync as the first column.
        /// </summary>
        public async void UpdateExCertIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExCertAuthority SET ExCertAuthorityId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCertAuthorityId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExInspectType.ExInspectTypeId. Failures are reported only through
        /// the message box, and nothing is returned to show whether a row changed.
        /// </summary>
        public async void UpdateExInspectTypeIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExInspectType SET ExInspectTypeId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating InspectTypeId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExIPName.ExIPNameId, which LoadExIPNameAsync reads together with the
        /// ExName column.
        /// </summary>
        public async void UpdateExIPNameIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExIPName SET ExIPNameId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating InspectTypeId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Writes to ExPassFail.ExPassFailId, following the condition-named methods that share this
        /// table. Only rows whose SyncId equals syncid change.
        /// </summary>
        public async void UpdateExConditionIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExPassFail SET ExPassFailId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPassFailId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same write-back for ExInternalRigLocations, whose id column is named just Id rather than
        /// carrying the table name as the other tables' id columns do.
        /// </summary>
        public async void UpdateInternalRigLocationIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExInternalRigLocations SET Id = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPassFailId in database: " + ex.Message);
            }
        }

        // Methods to Load Dropdown values /////////////////////
        public async Task<List<ItemTypeList>> LoadItemTypesAsync()
        {
            // Reads every ExItemTypes row into an ItemTypeList. With no ORDER BY, the order of the
            // items is whatever SQLite returns. An empty table gives an empty list, never null.
            // Any error from opening, querying or reading propagates to the awaiting caller,
            // because this loader has no try.
            var itemTypes = new List<ItemTypeList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // Naming the three columns fixes their ordinals at 0, 1 and 2, whatever other
                // columns the table has or in whatever order they were declared.
                string query = "SELECT ItemTypeID, ItemTypeName, SyncId FROM ExItemTypes";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    // The loop runs once per row; the reader and command are disposed before the
                    // connection because their using blocks are nested inside it.
                    while (await reader.ReadAsync())
                    {
                        // Each column is checked with IsDBNull first, because GetInt32 and
                        // GetString throw on a NULL value; a NULL id becomes null in the nullable
                        // ItemTypeID instead.
                        int? itemTypeID = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string name = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        // SyncId is read here with GetString, while most loaders below read it
                        // with GetInt32 and format the number. The read call for each table has to
                        // agree with how that table stores SyncId. This list type's property is
                        // the lowercase syncId.
                        string syncId = !reader.IsDBNull(2) ? reader.GetString(2) : null;

                        itemTypes.Add(new ItemTypeList
                        {
                            ItemTypeID = itemTypeID,
                            Name = name,
                            syncId = syncId
                        });
                    }
                }
            }
            return itemTypes;
        }
        /// <summary>
        /// Loads ZoneID, ZoneName and SyncId for every ExInspectionZone row. SyncId is read as an
        /// integer and turned into text, so a stored 12 appears as "12" in the item's string
        /// SyncId.
        /// </summary>
        public async Task<List<ExInspectionZoneList>> LoadZonesAsync()
        {
            var zoneList = new List<ExInspectionZoneList>();
        
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
        
                string query = "SELECT ZoneID, ZoneName, SyncId FROM ExInspectionZone";
        
                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? zoneID = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string zoneName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        // Converting with ToString lets the string SyncId property hold a number
                        // the database keeps as an integer; NULL stays null rather than becoming
                        // an empty string.
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;
        
                        zoneList.Add(new ExInspectionZoneList
                        {
                            ZoneID = zoneID,
                            ZoneName = zoneName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return zoneList;
        }
        /// <summary>
        /// Loads ExGasGroup with SELECT *, so ordinals follow the table's column order: the code
        /// requires id, name and SyncId to be the first three columns in that order. Adding a
        /// column before them, or reordering them, shifts every value into the wrong property;
        /// columns after the third are ignored.
        /// </summary>
        public async Task<List<ExGasGroupList>> LoadGasGroupsAsync()
        {
            var gasGroups = new List<ExGasGroupList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT * FROM ExGasGroup";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        gasGroups.Add(new ExGasGroupList
                        {
                            ExGasGroupId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null,
                            ExGasGroupName = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            SyncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null,
                        });
                    }
                }
            }
            return gasGroups;
        }
        /// <summary>
        /// Loads ExGroupClass with SELECT *, under the same rule that id, name and SyncId must be
        /// the table's first three columns. Unlike LoadGasGroupsAsync, it reads SyncId with
        /// GetString, expecting that column to be read as text.
        /// </summary>
        public async Task<List<GroupClassList>> LoadGroupClassAsync()
        {
            var groupClasses = new List<GroupClassList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT * FROM ExGroupClass";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        groupClasses.Add(new GroupClassList
                        {
                            ExGroupClassId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null,
                            ExGroupClassName = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                            SyncId = !reader.IsDBNull(2) ? reader.GetString(2) : null,
                        });
                    }
                }
            }
            return groupClasses;
        }
        /// <summary>
        /// Loads ExZones2 by named columns. It is the only loader that wraps each row's reads in a
        /// try, logging a cast failure to the console before rethrowing.
        /// </summary>
        public async Task<List<Zones2List>> LoadZone2Async()
        {
            var zones2Lists = new List<Zones2List>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExZone2Id, ExZone2Name, SyncId FROM ExZones2";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        try
                        {
                            // Everything read for the current row is held in locals until all
                            // three reads succeed, so a failed read never adds a half-filled item.
                            int? exZone2Id = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                            string exZone2Name = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                            string syncId = !reader.IsDBNull(2) ? reader.GetString(2) : null;

                            zones2Lists.Add(new Zones2List
                            {
                                ExZone2Id = exZone2Id,
                                ExZone2Name = exZone2Name,
                                SyncId = syncId,
                            });
                        }
                        catch (InvalidCastException ex)
                        {
                            Console.WriteLine($"InvalidCastException: {ex.Message}");
                            // A bare throw keeps the original stack trace, so the caller sees
                            // where the cast failed, not this catch.
                            throw;
                        }
                    }
                }
            }
            return zones2Lists;
        }
        /// <summary>
        /// Loads ExTypes by named columns, reading SyncId as an integer and formatting it, the same
        /// pattern as LoadZonesAsync.
        /// </summary>
        public async Task<List<ExTypeList>> LoadExTypesAsync()
        {
            var exTypeList = new List<ExTypeList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExTypeId, ExTypeName, SyncId FROM ExTypes";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? exTypeId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string exTypeName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;

                        exTypeList.Add(new ExTypeList
                        {
                            ExTypeId = exTypeId,
                            ExTypeName = exTypeName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return exTypeList;
        }
        /// <summary>
        /// Loads ExCatNumbers. A row whose ExCatNumberId is still NULL loads with a null
        /// ExCatNumberId, and its name and SyncId are still read.
        /// </summary>
        public async Task<List<ExCatNumberList>> LoadExCatNumbersAsync()
        {
            var exCatNumberList= new List<ExCatNumberList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExCatNumberId, ExCatNumberName, SyncId FROM ExCatNumbers";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? exCatNumberId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string exCatNumberName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;

                        exCatNumberList.Add(new ExCatNumberList
                        {
                            ExCatNumberId = exCatNumberId,
                            ExCatNumberName = exCatNumberName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return exCatNumberList;
        }
        /// <summary>
        /// Loads ExTRating by named columns; each item carries a nullable id, the name and SyncId
        /// as text.
        /// </summary>
        public async Task<List<ExTRatingList>> LoadExTRatingAsync()
        {
            var exTRatingList = new List<ExTRatingList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExTRatingId, ExTRatingName, SyncId FROM ExTRating";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? exTRatingId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string exTRatingName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;

                        exTRatingList.Add(new ExTRatingList
                        {
                            ExTRatingId = exTRatingId,
                            ExTRatingName = exTRatingName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return exTRatingList;
        }
        /// <summary>
        /// Loads ExCertAuthority into ExCertificationAuthorityList items; the list type's name
        /// differs from the table's, but the three columns map one to one onto its properties.
        /// </summary>
        public async Task<List<ExCertificationAuthorityList>> LoadExCertAuthorityAsync()
        {
            var exCertList = new List<ExCertificationAuthorityList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExCertAuthorityId, ExCertAuthorityName, SyncId FROM ExCertAuthority";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? exCertAuthorityId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string exCertAuthorityName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;

                        exCertList.Add(new ExCertificationAuthorityList
                        {
                            ExCertAuthorityId = exCertAuthorityId,
                            ExCertAuthorityName = exCertAuthorityName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return exCertList;
        }
        /// <summary>
        /// Loads ExInspectType, reading SyncId as an integer; a text SyncId in this table would not
        /// suit the GetInt32 call used here.
        /// </summary>
        public async Task<List<ExInspectTypeList>> LoadExInspectTypeAsync()
        {
            var exInspectTypeList = new List<ExInspectTypeList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExInspectTypeId, ExInspectTypeName, SyncId FROM ExInspectType";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? exInspectTypeId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string exInspectTypeName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;

                        exInspectTypeList.Add(new ExInspectTypeList
                        {
                            ExInspectTypeId = exInspectTypeId,
                            ExInspectTypeName = exInspectTypeName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return exInspectTypeList;
        }
        /// <summary>
        /// Loads ExIPName. Its name column is ExName, not built from the table name, and it goes
        /// into the item's ExName property.
        /// </summary>
        public async Task<List<IPNameList>> LoadExIPNameAsync()
        {
            var exIPNameList = new List<IPNameList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExIPNameId, ExName, SyncId FROM ExIPName";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? exIPNameId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string exName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;

                        exIPNameList.Add(new IPNameList
                        {
                            ExIPNameId = exIPNameId,
                            ExName = exName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return exIPNameList;
        }
        /// <summary>
        /// Loads the ExPassFail table behind the condition-named methods, mapping ExPassFailId,
        /// ExPassFailName and SyncId onto ExPassFailList. Results come back unsorted, and an empty
        /// table gives an empty list.
        /// </summary>
        public async Task<List<ExPassFailList>> LoadExConditionAsync()
        {
            var exPassFailList = new List<ExPassFailList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT ExPassFailId, ExPassFailName, SyncId FROM ExPassFail";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = (SQLiteDataReader)await command.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        int? exPassFailId = !reader.IsDBNull(0) ? reader.GetInt32(0) : (int?)null;
                        string exPassFailName = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                        string syncId = !reader.IsDBNull(2) ? reader.GetInt32(2).ToString() : null;

                        exPassFailList.Add(new ExPassFailList
                        {
                            ExPassFailId = exPassFailId,
                            ExPassFailName = exPassFailName,
                            SyncId = syncId
                        });
                    }
                }
            }
            return exPassFailList;
        }
    }   
}
