/*
 * Writes a given id back into the local SQLite database for a lookup record that is known locally
 * only by its SyncId. Each public method takes that SyncId and the new id, and first sets the id
 * on the lookup row whose SyncId matches. It then copies the same id into each dependent row that
 * points at the record through a SyncId column. Each UPDATE opens its own connection from
 * DataAccess.Connection.ConnectionString and closes it before the next one starts, and no
 * transaction spans them. A failure is shown in a message box and rethrown, so statements that
 * already ran stay written and the later ones are skipped. The class holds no state, so the
 * methods can be called in any order.
 */
using ExInspectionSurveyApp.Forms;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;


namespace ExInspectionSurveyApp.HelperMethods
{
    public class HelperClassForUnsyncedRecords
    {
        /// <summary>
        /// Passes a new item type id to three tables: the ExItemTypes row itself, the Manufacture
        /// rows that use it, and the inspections that use it. For example, syncid 7 and entityId 42
        /// set ItemTypeID to 42 on the ExItemTypes row with SyncId 7. They then set ItemtypeId to
        /// 42 on each Manufacture and ExItemInspections row whose ExItemTypeSyncId is 7. Each WHERE
        /// clause filters on a SyncId column and never on the id being replaced, so the statements
        /// do not depend on each other, and repeating the call with the same values changes nothing
        /// more.
        /// </summary>
        public async Task UpdateExItemTypeIdInDatabaseAsync(int syncid,int entityId)
        {

            // One try covers all three statements. If the Manufacture update throws, ExItemTypes
            // already holds the new id while Manufacture and the inspections keep their old
            // values.
            try
            {
                // A fresh connection for each statement means each UPDATE is committed on its own
                // as soon as it finishes.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // The row is matched by SyncId, so it is found whatever ItemTypeID it held
                    // before. If no row matches, the statement is not an error; the affected-row
                    // count is discarded.
                    string updateQuery = "UPDATE ExItemTypes SET ItemTypeID = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        // Both ints are passed as parameters, so they never become part of the SQL
                        // text.
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // Manufacture rows carry the item type's SyncId in ExItemTypeSyncId, which is
                    // how they are found here. Their own ManufactureId is set separately, by
                    // UpdateExManufactureIdInDatabaseAsync.
                    string updateQuery = "UPDATE Manufacture SET ItemtypeId = @entityId WHERE ExItemTypeSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ItemtypeId = @entityId WHERE ExItemTypeSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                // The exception is shown and passed on, so an awaiting caller knows that some keys
                // were left unchanged.
                MessageBox.Show("Error updating ItemTypeId in database: " + ex.Message);
                // A bare throw rethrows the caught exception with its original stack trace after
                // the user has closed the message box.
                throw;
            }





        }

        /// <summary>
        /// Applies the same two-step pattern to inspection zones. The ExInspectionZone row with the
        /// given SyncId gets ZoneID, then each ExItemInspections row whose ExZoneSyncId matches
        /// gets the same ZoneID. For example, syncid 4 and entityId 90 leave every inspection that
        /// referred to zone SyncId 4 with ZoneID 90.
        /// </summary>
        public async Task UpdateExZonesIdInDatabaseAsync(int syncid,int entityId)
        {

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExInspectionZone SET ZoneID = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                // The second statement runs only if the first one completed without throwing,
                // because both sit in the same try.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ZoneID = @entityId WHERE ExZoneSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCerId in database: " + ex.Message);
                // Rethrowing after the dialog means the caller gets both the message box and the
                // exception, and can stop any follow-up work of its own.
                throw;
            }




        }

        /// <summary>
        /// Sets ManufactureId on the Manufacture row with the given SyncId, then on inspections
        /// that are reached indirectly through ItemTypeManufacturer rows. For example, take a
        /// Manufacture row with SyncId 3 whose name appears on link rows with SyncIds 10 and 11.
        /// Inspections whose ExManufactureSyncId is 10 or 11 then get ManufactureId set to
        /// entityId.
        /// </summary>
        public async Task UpdateExManufactureIdInDatabaseAsync(int syncid,int entityId)
        {

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // Only ManufactureId changes here and the name stays as it was, which the join
                    // in the next statement depends on.
                    string updateQuery = "UPDATE Manufacture SET ManufactureId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // Inspections hold the SyncId of an item-type/manufacturer link, so they are
                    // matched through the links that carry this manufacturer's name.
                    string updateQuery = "UPDATE ExItemInspections SET ManufactureId = @entityId WHERE ExManufactureSyncId IN (SELECT ItemTypeManufacturer.SyncId FROM ItemTypeManufacturer JOIN Manufacture ON Manufacture.ManufactureName = ItemTypeManufacturer.ManufactureName WHERE Manufacture.SyncId = @syncid)";
                    // Link rows are matched only by ManufactureName, so every ItemTypeManufacturer
                    // row with that name is included, with no other condition. If the subquery
                    // finds no rows, no inspection changes.
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCerId in database: " + ex.Message);
                throw;
            }




        }

        /// <summary>
        /// Sets ExGroupClassId on the ExGroupClass row with the given SyncId, then on each
        /// inspection whose ExGroupClassSyncId matches. For example, syncid 2 and entityId 15 give
        /// those inspections ExGroupClassId 15.
        /// </summary>
        public async Task UpdateGroupClassInDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExGroupClass SET ExGroupClassId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                // Inspections are the only dependent table updated for group classes.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExGroupClassId = @entityId WHERE ExGroupClassSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
                throw;
            }

        }
        /// <summary>
        /// Handles ExZones2, which is kept apart from the ExInspectionZone handling in
        /// UpdateExZonesIdInDatabaseAsync. The ExZones2 row gets ExZone2Id, then inspections
        /// matched by ExZone2SyncId get the same ExZone2Id.
        /// </summary>
        public async Task UpdateExZone2InDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExZones2 SET ExZone2Id = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // The column names here end in Zone2, not in the ZoneID and ExZoneSyncId pair
                    // used by the zone method above.
                    string updateQuery = "UPDATE ExItemInspections SET ExZone2Id = @entityId WHERE ExZone2SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
                throw;
            }

        }
        /// <summary>
        /// Sets ExTypeId on the ExTypes row with the given SyncId, then on inspections whose
        /// ExTypeSyncId matches, in that order and each on its own connection.
        /// </summary>
        public async Task UpdateExTypeIdInDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExTypes SET ExTypeId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExTypeId = @entityId WHERE ExTypeSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
                throw;
            }

        }
        /// <summary>
        /// Sets ExCatNumberId on the ExCatNumbers row with the given SyncId, then on each
        /// inspection whose ExCatNumberSyncId matches. For example, syncid 5 and entityId 77 give
        /// those inspections ExCatNumberId 77.
        /// </summary>
        public async Task UpdateExCatNumberIdInDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExCatNumbers SET ExCatNumberId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExCatNumberId = @entityId WHERE ExCatNumberSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
                throw;
            }

        }
        /// <summary>
        /// Sets ExGasGroupId on the ExGasGroup row with the given SyncId, then on each inspection
        /// whose ExGasGroupSyncId matches.
        /// </summary>
        public async Task UpdateExGasGroupIdInDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExGasGroup SET ExGasGroupId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // If no inspection refers to this gas group yet, the statement affects zero
                    // rows and the method still completes normally.
                    string updateQuery = "UPDATE ExItemInspections SET ExGasGroupId = @entityId WHERE ExGasGroupSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
                throw;
            }

        }
        /// <summary>
        /// Sets ExTRatingId on the ExTRating row with the given SyncId, then on each inspection
        /// whose ExTRatingSyncId matches.
        /// </summary>
        public async Task UpdateExTRatingIdInDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExTRating SET ExTRatingId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExTRatingId = @entityId WHERE ExTRatingSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
                throw;
            }

        }
        /// <summary>
        /// Sets ExCertAuthorityId on the ExCertAuthority row with the given SyncId, then on the
        /// inspections that refer to that authority.
        /// </summary>
        public async Task UpdateExCertIdInDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExCertAuthority SET ExCertAuthorityId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // Inspections store the authority's SyncId in ExCertSyncId, a shorter name
                    // than the table's, while the id itself goes into ExCertAuthorityId.
                    string updateQuery = "UPDATE ExItemInspections SET ExCertAuthorityId = @entityId WHERE ExCertSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCerId in database: " + ex.Message);
                throw;
            }




        }
        /// <summary>
        /// Sets ExInspectTypeId on the ExInspectType row with the given SyncId, then on each
        /// inspection whose ExInspectTypeSyncId matches.
        /// </summary>
        public async Task UpdateExInspectTypeIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExInspectType SET ExInspectTypeId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExInspectTypeId = @entityId WHERE ExInspectTypeSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCerId in database: " + ex.Message);
                throw;
            }




        }
        /// <summary>
        /// Sets ExIPNameId on the ExIPName row with the given SyncId, then on each inspection whose
        /// ExIPNameSyncId matches.
        /// </summary>
        public async Task UpdateExIPNameIdInDatabaseAsync(int syncid,int entityId)
        {

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExIPName SET ExIPNameId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExIPNameId = @entityId WHERE ExIPNameSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCerId in database: " + ex.Message);
                throw;
            }




        }
        /// <summary>
        /// Sets ExPassFailId on the ExPassFail row with the given SyncId, then on each inspection
        /// whose ExPassFailSyncId matches. For example, syncid 1 and entityId 3 give those
        /// inspections ExPassFailId 3.
        /// </summary>
        public async Task UpdateExPassFailInDatabaseAsync(int syncid,int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExPassFail SET ExPassFailId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExPassFailId = @entityId WHERE ExPassFailSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCerId in database: " + ex.Message);
                throw;
            }




        }
        /// <summary>
        /// Sets the id of an ExInternalRigLocations row found by its SyncId, then sets LocationId
        /// on each inspection whose ExLocationSyncId matches.
        /// </summary>
        public async Task UpdateExLocationIdInDatabaseAsync(int syncid,int entityId)
        {

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // The key column on this table is plain Id, while inspections keep the same
                    // value under LocationId.
                    string updateQuery = "UPDATE ExInternalRigLocations SET Id = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();

                    }
                }
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET LocationId = @entityId WHERE ExLocationSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExCerId in database: " + ex.Message);
                throw;
            }




        }

    }
}
