/*
 * Supports local item types: it gives the next free SyncId for a new ExItemTypes row and writes an
 * id onto one such row.
 */
using ExInspectionSurveyApp.Forms;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;

namespace ExInspectionSurveyApp.HelperMethods
{
    public class HelperMethodForInsertingItems
    {
        public void InsertZone()
        {

        }

        /// <summary>
        /// Returns one more than the highest SyncId in ExItemTypes, read as an integer. An empty
        /// table gives NULL, so the method returns 1, and a maximum of 12 gives 13. Nothing is
        /// reserved, so two calls made before either row is inserted return the same number.
        /// </summary>
        public async Task<int> GetNextSyncIdForItemTypeAsync()
        {
            int maxSyncId = 0;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExItemTypes";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    // MAX yields DBNull when there are no rows. A value that does not parse as an
                    // int leaves the maximum at 0, so the method returns 1.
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
        /// Updates only the ExItemTypes row; UpdateExItemTypeIdInDatabaseAsync also updates
        /// Manufacture and the inspections. Because this method is async void, it returns to the
        /// caller at the first await, the caller cannot wait for it, and errors are only shown in a
        /// message box and not rethrown.
        /// </summary>
        public async void UpdateItemTypeIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemTypes SET ItemTypeID = @entityId WHERE SyncId = @syncid";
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
                MessageBox.Show("Error updating WellId in database: " + ex.Message);
            }

        }

    }
}
