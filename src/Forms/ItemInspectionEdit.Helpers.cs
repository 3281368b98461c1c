/*
 * Helpers for the inspection edit window that work against the local SQLite store and the main
 * menu. The static reader loads the corrective actions of one inspection, keyed by server id or
 * sync id, and maps null columns to defaults. Two async helpers set a picture's ExPictureId from
 * its sync id and read an image file into a Base64 string. RetrieveIDs copies the saved job, rig
 * and client ids into static Validations fields, and InventoryItemInspections calls it before
 * placing an ItemInventory control in the open MainMenu.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.UserControls;
using System.Data.SQLite;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionResponse;
using System.Windows.Interop;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Opens its own connection and gathers every matching Corrective_Actions row into a new
        /// collection. When nothing matches, the collection comes back empty rather than null.
        /// </summary>
        public static ObservableCollection<CorrectiveActionList> RetrieveCorrectiveForInspection(int inspectionId, int syncId)
        {
            var correctiveActions = new ObservableCollection<CorrectiveActionList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                string query;
                string paramValue;

                // A positive server id takes priority. A zero or negative inspectionId falls back
                // to the sync id column, so inspectionId 0 with syncId 17 selects rows where
                // ExItemInspectionSyncId matches "17".
                if (inspectionId > 0)
                {
                    query = "SELECT * FROM Corrective_Actions WHERE ExItemInspectionId = @ExItemInspectionId";
                    paramValue = inspectionId.ToString();
                }
                else
                {
                    query = "SELECT * FROM Corrective_Actions WHERE ExItemInspectionSyncId = @ExItemInspectionId";
                    paramValue = syncId.ToString();
                }
                using var command = new SQLiteCommand(query, connection);
                // Both query texts use the same parameter name, so this single binding serves
                // either branch. The id is passed as its decimal string.
                command.Parameters.AddWithValue("@ExItemInspectionId", paramValue);

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Each column is tested against DBNull before conversion. Null integers become
                    // 0, null text becomes an empty string, null dates become DateTime.MinValue
                    // and a null IsDeleted becomes false.
                    var action = new CorrectiveActionList
                    {
                        CarID = reader["carID"] != DBNull.Value ? Convert.ToInt32(reader["carID"]) : 0,
                        LocalItemId = reader["LocalItemId"] != DBNull.Value ? Convert.ToInt32(reader["LocalItemId"]) : 0,
                        ItemId = reader["ItemID"] != DBNull.Value ? Convert.ToInt32(reader["ItemID"]) : 0,
                        ExItemInspectionId = reader["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["ExItemInspectionId"]) : 0,
                        Observation = reader["Observation"] != DBNull.Value ? reader["Observation"].ToString() : string.Empty,
                        RecomendedActions = reader["RecomendedActions"] != DBNull.Value ? reader["RecomendedActions"].ToString() : string.Empty,
                        Status = reader["Status"] != DBNull.Value ? Convert.ToInt32(reader["Status"]) : 0,
                        Comments = reader["Comments"] != DBNull.Value ? reader["Comments"].ToString() : string.Empty,
                        CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                        CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                        ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                        JobNo = reader["JobNo"] != DBNull.Value ? Convert.ToInt32(reader["JobNo"]) : 0,
                        CriticalityId = reader["CriticalityId"] != DBNull.Value ? Convert.ToInt32(reader["CriticalityId"]) : 0,
                        LocalInspectionPromptResultId = reader["LocalInspectionPromptResultId"] != DBNull.Value ? Convert.ToInt32(reader["LocalInspectionPromptResultId"]) : 0,
                        InspectionPromptResultId = reader["InspectionPromptResultId"] != DBNull.Value ? Convert.ToInt32(reader["InspectionPromptResultId"]) : 0,
                        SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                        IsDeleted = reader["IsDeleted"] != DBNull.Value ? Convert.ToBoolean(reader["IsDeleted"]) : false,
                        IsUpdated = reader["IsUpdated"] != DBNull.Value ? Convert.ToInt32(reader["IsUpdated"]) : 0,
                        ActiveSince = reader["ActiveSince"] != DBNull.Value ? Convert.ToDateTime(reader["ActiveSince"]) : DateTime.MinValue,
                        ActionNumber = reader["ActionNumber"] != DBNull.Value ? Convert.ToInt32(reader["ActionNumber"]) : 0,
                        ImageBase64 = reader["ImageBase64"] != DBNull.Value ? reader["ImageBase64"].ToString() : string.Empty,
                        CreatedByName = reader["CreatedByName"] != DBNull.Value ? reader["CreatedByName"].ToString() : string.Empty,
                        ModifiedByName = reader["ModifiedByName"] != DBNull.Value ? reader["ModifiedByName"].ToString() : string.Empty
                    };

                    correctiveActions.Add(action);
                }
            }

            return correctiveActions;
        }

        /// <summary>
        /// Writes entityId into ExPictureId on every ExItemPictures row whose SyncId equals syncid.
        /// If no row matches, nothing changes. Any failure is reported in a message box and not
        /// rethrown, so the awaiting caller carries on as if the update succeeded.
        /// </summary>
        private async Task UpdatePictureIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE ExItemPictures SET ExPictureId = @entityId WHERE SyncId = @syncid";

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
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the file's bytes as Base64, or null on any failure such as a missing or locked
        /// file. The failure is only written to the console, so callers must check for null.
        /// </summary>
        private async Task<string> ConvertImageToBase64(string imagePath)
        {
            try
            {
                using (FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true))
                {
                    // The buffer is sized to the whole file, so the entire image is held in
                    // memory. The Base64 text is about four thirds of that size: for example, 3000
                    // bytes become 4000 characters.
                    byte[] imageBytes = new byte[fileStream.Length];
                    await fileStream.ReadAsync(imageBytes, 0, imageBytes.Length);

                    return System.Convert.ToBase64String(imageBytes);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error converting image to Base64: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Only the first row of FetchDataParam is used. An empty table leaves the static
        /// Validations ids at whatever values they already held.
        /// </summary>
        public void RetrieveIDs()
        {
            try
            {
                var query = "Select * from FetchDataParam";
                var fetchParams = DataAccess.GetDataTable(query);
                if (fetchParams.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws on a DBNull value. A null in any of these three
                    // columns ends the copy there, leaving the remaining ids unset, and the
                    // exception is shown by the catch below.
                    Validations.ComboJobID = Convert.ToInt32(fetchParams.Rows[0]["jobNo"]);
                    Validations.ComboRigID = Convert.ToInt32(fetchParams.Rows[0]["rigId"]);
                    Validations.ClientID = Convert.ToInt32(fetchParams.Rows[0]["clientId"]);
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }
        /// <summary>
        /// Refreshes the saved ids first, then shows the inventory view only when DataChecker
        /// returns 1 for the inspections query. Otherwise the main menu content is left unchanged.
        /// </summary>
        public void InventoryItemInspections()
        {
            try
            {
                RetrieveIDs();
                var queryInspections = "Select * from ExItemInspections";
                if (DataAccess.DataChecker(queryInspections) == 1)
                {
                    var dtInspections = DataAccess.GetDataTable(queryInspections);
                    if (dtInspections.Rows.Count > 0)
                    {
                    }

                    // Set UI
                    var control = new ItemInventory();
                    // This window is a dialog of its own, so the visible MainMenu is looked up
                    // among the application's windows; without one the control is not shown.
                    var mainWindow = Application.Current.Windows.OfType<MainMenu>().FirstOrDefault();
                    if (mainWindow != null)
                    {
                        mainWindow.contentControl.Content = control;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors from the id lookup are caught inside RetrieveIDs, so this handler covers
                // the inspections query and the UI switch.
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Reloads the inventory view by repeating the full id refresh and content swap in
        /// InventoryItemInspections.
        /// </summary>
        private void RefreshInventoryData()
        {

            InventoryItemInspections();
        }
    }
}
