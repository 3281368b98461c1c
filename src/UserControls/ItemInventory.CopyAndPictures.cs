/*
 * Copies a selected inspection into a new-record editor and stores inspection pictures in the
 * local SQLite table ExItemPictures, either sending them to the server first or keeping them
 * locally for a later batch. The copy path round-trips the grid row through JSON, gives it the
 * next SyncId, clears its identifying fields and opens ItemInspectionEdit in add mode before
 * refreshing the synced-count label. UploadImagesAsync posts SelectedImages one by one when online
 * and records each accepted picture as SYNCED, or stores them all as NOT SYNCED when offline.
 * SendUnsyncedImagesAsync later reads the NOT SYNCED rows through ExecuteSelectQuery, posts them
 * in one request, writes back server ids with UpdatePictureIdInDatabaseAsync and flags the rows
 * SYNCED.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.HelperMethods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for ItemInventory.xaml
    /// </summary>
    public partial class ItemInventory : UserControl
    {
        /// <summary>
        /// Opens an add-mode editor prefilled from the selected grid row; with no row selected
        /// nothing happens, and the steps below run alike whether or not a connection is detected.
        /// </summary>
        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            bool hasNotSyncedRecords = CheckForNotSyncedRecords();

            if (InternetChecker.CheckForInternetConnection())
            {
                if (ItemInspectionsdataGrid.SelectedItem != null)
                {
                    // selectedRow is a field of the class, so it keeps pointing at the source row
                    // after this handler returns.
                    selectedRow = ItemInspectionsdataGrid.SelectedItem as ExItemInspectionsResponse.ExItemInspectionsList;
                    // The same settings, with BitmapImageConverter registered, are used for both
                    // serialize and deserialize, so the JSON round trip yields a separate object
                    // graph and edits in the dialog do not change the row shown in the grid.
                    var settings = new JsonSerializerSettings();
                    settings.Converters.Add(new BitmapImageConverter());

                    string jsonString = JsonConvert.SerializeObject(selectedRow, settings);

                    // Deserialize back to a copy of the selected item
                    ExItemInspectionsResponse.ExItemInspectionsList inspectionCopy = JsonConvert.DeserializeObject<ExItemInspectionsResponse.ExItemInspectionsList>(jsonString, settings);
                    // Accessing the item with the maximum SyncId
                    long maxSyncId = DisplayList.Max(item => long.Parse(item.SyncId));


                    // The new SyncId is one above the largest SyncId in DisplayList only, not in
                    // the database; for SyncIds "3", "17" and "9" the copy gets "18". An empty
                    // DisplayList makes Max throw, and a SyncId that is not a whole number makes
                    // long.Parse throw.
                    inspectionCopy.SyncId = (maxSyncId + 1).ToString(); // Since it's a string, convert back to string
                    // Id, tag number and serial number are reset so the copy carries none of the
                    // source row's identifying values into the editor.
                    inspectionCopy.ExItemInspectionId = 0;
                    inspectionCopy.ExTagNumber = string.Empty;
                    inspectionCopy.SerialNumber = string.Empty;


                    // The editor receives the copy, not selectedRow, so cancelling leaves the
                    // original untouched.
                    ItemInspectionEdit itemInspectionEdit = new ItemInspectionEdit(inspectionCopy);

                    // Set isAdding to true
                    itemInspectionEdit.isAdding = true;
                    itemInspectionEdit.isEditing = false;
                    itemInspectionEdit.Checker = 1;
                    // Attach the Closed event handler
                    itemInspectionEdit.Closed += ItemInspectionEdit_Closed;
                    // ShowDialog blocks until the window closes, and Closed fires before it
                    // returns, so ItemInspectionEdit_Closed has run by the time the label below is
                    // refreshed.
                    itemInspectionEdit.ShowDialog();
                    
                    // Builds text of the form "Synced Items : 4 of 6", where the first count is
                    // rows with SyncStatus 'SYNCED' and the second is all rows in
                    // ExItemInspections.
                    lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections").ToString();
                    syncLablColorChanged();
                }
            }
            else
            {
                // Without a detected connection the copy is made and edited exactly as above;
                // nothing in this branch touches the network.
                if (ItemInspectionsdataGrid.SelectedItem != null)
                {
                    selectedRow = ItemInspectionsdataGrid.SelectedItem as ExItemInspectionsResponse.ExItemInspectionsList;
                    var settings = new JsonSerializerSettings();
                    settings.Converters.Add(new BitmapImageConverter());

                    string jsonString = JsonConvert.SerializeObject(selectedRow, settings);

                    // Deserialize back to a copy of the selected item
                    ExItemInspectionsResponse.ExItemInspectionsList inspectionCopy = JsonConvert.DeserializeObject<ExItemInspectionsResponse.ExItemInspectionsList>(jsonString, settings);
                    // Accessing the item with the maximum SyncId
                    long maxSyncId = DisplayList.Max(item => long.Parse(item.SyncId));


                    // Same SyncId rule as the online branch: the largest SyncId in DisplayList
                    // plus one.
                    inspectionCopy.SyncId = (maxSyncId + 1).ToString(); // Since it's a string, convert back to string
                    inspectionCopy.ExItemInspectionId = 0;
                    inspectionCopy.ExTagNumber = string.Empty;
                    inspectionCopy.SerialNumber = string.Empty;


                    ItemInspectionEdit itemInspectionEdit = new ItemInspectionEdit(inspectionCopy);

                    // Set isAdding to true
                    itemInspectionEdit.isAdding = true;
                    itemInspectionEdit.isEditing = false;
                    itemInspectionEdit.Checker = 1;
                    // Attach the Closed event handler
                    itemInspectionEdit.Closed += ItemInspectionEdit_Closed;
                    // Modal as above, so the counts below reflect whatever the dialog saved.
                    itemInspectionEdit.ShowDialog();
                    
                    lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections").ToString();
                    syncLablColorChanged();
                }
            }
        }

        /// <summary>
        /// Writes the server-assigned id into ExPictureId of every local picture row whose SyncId
        /// equals syncid; if no row matches, the update changes nothing and raises no error.
        /// </summary>
        async Task UpdatePictureIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    // Each call opens its own connection, so it can run after another method has
                    // closed its connection.
                    await connection.OpenAsync();

                    // Update query to set the ExPictureId for the newly inserted image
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
                // Failures are reported in a message box and swallowed, so callers carry on and
                // the row keeps its previous ExPictureId.
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Online, each picture in SelectedImages is posted separately and written locally only
        /// after the server accepts it; offline, all are written locally as NOT SYNCED. Network
        /// exceptions in the online path are not caught here and reach the caller.
        /// </summary>
        public async Task UploadImagesAsync()
        {
            if (InternetChecker.CheckForInternetConnection())
            {
                foreach (var imageDetails in SelectedImages)
                {
                    // The server receives a collection under ExInspection_Item_Pictures even for
                    // one picture, the same shape SendUnsyncedImagesAsync sends for a batch.
                    var payload = new
                    {
                        ExInspection_Item_Pictures = new ObservableCollection<ExItemInspectionsResponse.ExInspection_Item_Pictures>
        {
            new ExItemInspectionsResponse.ExInspection_Item_Pictures
            {
                SyncId = imageDetails.SyncId,
                ExPictureId = imageDetails.ExPictureId,
                PicturePath = imageDetails.PicturePath,
                PictureName = imageDetails.PictureName,
                ExItemInspectionId = imageDetails.ExItemInspectionId,
                ImageBase64 = imageDetails.ImageBase64,
                CreatedOn = imageDetails.CreatedOn,
                ModifiedOn = imageDetails.ModifiedOn,
                ThumbnailPath = imageDetails.ThumbnailPath,
                CreatedById = imageDetails.CreatedById,
                ModifiedById = imageDetails.ModifiedById,
                CreatedByName = imageDetails.CreatedByName,
                ModifiedByName = imageDetails.ModifiedByName
            }
        }
                    };

                    // A new HttpClient is created and disposed for each picture in the loop.
                    using (var httpClient = new HttpClient())
                    {
                        string jsonData = JsonConvert.SerializeObject(payload);
                        // The IP setting is concatenated as-is in front of a path that starts with
                        // "/", so it must form an absolute URI for PostAsync to accept it.
                        string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/saveExInspectionitemPictures";

                        var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                        HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode)
                        {
                            string responseContent = await response.Content.ReadAsStringAsync();

                            // Deserialize the JSON response
                            var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                            // A successful status with a null or empty response list stores
                            // nothing locally for this picture.
                            if (responseObject != null && responseObject.Count > 0)
                            {
                                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    await connection.OpenAsync();

                                    string insertQuery = @"INSERT INTO ExItemPictures(SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName,SyncStatus)
                                   VALUES (@SyncId, @ExPictureId, @PicturePath, @PictureName, @ExItemInspectionId, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName,@SyncStatus)";

                                    // The row is inserted before UpdatePictureIdInDatabaseAsync
                                    // runs, so that update has a row whose SyncId it can match.
                                    using (var command = new SQLiteCommand(insertQuery, connection))
                                    {
                                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                        command.Parameters.AddWithValue("@ExPictureId", imageDetails.ExPictureId);
                                        command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                                        command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                                        command.Parameters.AddWithValue("@ExItemInspectionId", imageDetails.ExItemInspectionId);
                                        command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                                        command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                                        command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                                        command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                                        command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                                        command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                                        command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                                        command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                                        // Stored as SYNCED because the server already accepted it,
                                        // so SendUnsyncedImagesAsync will not send it again.
                                        command.Parameters.AddWithValue("@SyncStatus", "SYNCED");


                                        await command.ExecuteNonQueryAsync();
                                    }
                                }

                                // Only the first response entry is used, matching the single
                                // picture in this request.
                                var syncResponse = responseObject[0];

                                // Replaces the local ExPictureId with the server's EntityId for
                                // the SyncId the server echoed back.
                                await UpdatePictureIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }
                        }
                        else
                        {
                            // On a failed status the picture is neither stored locally nor
                            // retried, and the loop moves on to the next picture.
                            AnimatedMessageBox.ShowAnimatedMessageBox($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                        }
                    }
                }
            }
            else
            {
                // One connection serves all offline inserts; an empty SelectedImages opens it and
                // inserts nothing.
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string insertQuery = @"INSERT INTO ExItemPictures(SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName,SyncStatus)
                                   VALUES (@SyncId, @ExPictureId, @PicturePath, @PictureName, @ExItemInspectionId, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName,@SyncStatus)";

                    foreach (var imageDetails in SelectedImages)
                    {
                        // A fresh command per picture keeps the parameter set from carrying over
                        // between rows.
                        using (var command = new SQLiteCommand(insertQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                            command.Parameters.AddWithValue("@ExPictureId", imageDetails.ExPictureId);
                            command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                            command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                            command.Parameters.AddWithValue("@ExItemInspectionId", imageDetails.ExItemInspectionId);
                            command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                            command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                            command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                            command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                            command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                            command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                            command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                            command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                            // NOT SYNCED is the status SendUnsyncedImagesAsync selects on, which
                            // is how these rows get sent later.
                            command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one picture row synchronously with the status the caller passes in. Only
        /// "SYNCED" and "NOT SYNCED" are read elsewhere in this class. The image bytes are stored
        /// as base64 text, as the other writers of ImageBase64 store them.
        /// </summary>
        public void InsertExItemPicture(string syncId, int exPictureId, string picturePath, string pictureName, int exItemInspectionId,
                                      DateTime createdOn, DateTime modifiedOn, string thumbnailPath, string createdById, string modifiedById,
                                      string createdByName, string modifiedByName, byte[] imageBase64, string syncStatus)
        {
            // Unlike the other writers here, this runs synchronously on the caller's thread.
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                string query = @"
            INSERT INTO ExItemPictures (
                SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, 
                CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, 
                CreatedByName, ModifiedByName, ImageBase64, SyncStatus
            ) VALUES (
                @SyncId, @ExPictureId, @PicturePath, @PictureName, @ExItemInspectionId, 
                @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, 
                @CreatedByName, @ModifiedByName, @ImageBase64, @SyncStatus
            )";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    command.Parameters.AddWithValue("@ExPictureId", exPictureId);
                    command.Parameters.AddWithValue("@PicturePath", picturePath);
                    command.Parameters.AddWithValue("@PictureName", pictureName);
                    command.Parameters.AddWithValue("@ExItemInspectionId", exItemInspectionId);
                    command.Parameters.AddWithValue("@CreatedOn", createdOn);
                    command.Parameters.AddWithValue("@ModifiedOn", modifiedOn);
                    command.Parameters.AddWithValue("@ThumbnailPath", thumbnailPath);
                    command.Parameters.AddWithValue("@CreatedById", createdById);
                    command.Parameters.AddWithValue("@ModifiedById", modifiedById);
                    command.Parameters.AddWithValue("@CreatedByName", createdByName);
                    command.Parameters.AddWithValue("@ModifiedByName", modifiedByName);
                    // Bytes are stored as base64 text, for example { 1, 2, 3 } becomes "AQID"; a
                    // null array stores NULL instead of throwing.
                    command.Parameters.AddWithValue("@ImageBase64", imageBase64 != null ? Convert.ToBase64String(imageBase64) : null);
                    command.Parameters.AddWithValue("@SyncStatus", syncStatus);

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sends every NOT SYNCED picture in one request; on a successful non-empty response it
        /// records server ids and flags every sent row SYNCED.
        /// </summary>
        public async Task SendUnsyncedImagesAsync()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/saveExInspectionitemPictures";

                string selectQuery = "SELECT * FROM ExItemPictures WHERE SyncStatus = 'NOT SYNCED'";
                // Reads the whole NOT SYNCED set into memory, including the base64 image text of
                // each row.
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // With no pending rows no request is made and the label colour is left alone.
                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<ExItemInspectionsResponse.ExInspection_Item_Pictures> unsyncedPictures = new List<ExItemInspectionsResponse.ExInspection_Item_Pictures>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // ExPictureId, ExItemInspectionId, CreatedOn and ModifiedOn go through
                        // Convert, which throws on a NULL column and ends the whole batch in the
                        // catch below; text columns that are NULL become empty strings.
                        ExItemInspectionsResponse.ExInspection_Item_Pictures picture = new ExItemInspectionsResponse.ExInspection_Item_Pictures
                        {
                            SyncId = row["SyncId"].ToString(),
                            ExPictureId = Convert.ToInt32(row["ExPictureId"]),
                            PicturePath = row["PicturePath"].ToString(),
                            PictureName = row["PictureName"].ToString(),
                            ExItemInspectionId = Convert.ToInt32(row["ExItemInspectionId"]),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            ThumbnailPath = row["ThumbnailPath"].ToString(),
                            CreatedById = row["CreatedById"].ToString(),
                            ModifiedById = row["ModifiedById"].ToString(),
                            CreatedByName = row["CreatedByName"].ToString(),
                            ModifiedByName = row["ModifiedByName"].ToString(),
                            ImageBase64 = row["ImageBase64"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        unsyncedPictures.Add(picture);
                    }

                    var payload = new
                    {
                        ExInspection_Item_Pictures = unsyncedPictures
                    };

                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    // All pictures travel in one request, so a single failure leaves the whole
                    // batch unsent.
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();

                        var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                        if (responseObject != null && responseObject.Count > 0)
                        {
                            // Each response entry updates the local rows whose SyncId matches its
                            // SyncId, however many entries the server returns.
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                var syncResponse = responseObject[i];
                                await UpdatePictureIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            // Every sent row is flagged SYNCED by its SyncId, based on the list
                            // that was sent rather than on the response entries.
                            foreach (var picture in unsyncedPictures)
                            {
                                string updateQuery = "UPDATE ExItemPictures SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                var updateParams = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", picture.SyncId) };
                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            // Runs only after the SYNCED updates, so the label reflects the new
                            // state.
                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        // A failed status leaves every row NOT SYNCED, so the next call sends the
                        // same set again.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions here, including failed column conversions or a failed request, are
                // shown to the user, and the rows stay NOT SYNCED.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        /// <summary>
        /// Runs the given SQL text as-is with no parameters and returns the rows in a new
        /// DataTable; a query with no matches returns an empty table with the result's columns.
        /// </summary>
        public static DataTable ExecuteSelectQuery(string query)
        {
            DataTable dataTable = new DataTable();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            using (var command = new SQLiteCommand(query, connection))
            {
                // The connection is opened before Fill and disposed with the using block once the
                // table is filled, so the returned table stays usable with no open connection.
                connection.Open();
                using (var dataAdapter = new SQLiteDataAdapter(command))
                {
                    // Column names and types come from the result set, which is why callers index
                    // rows by column name as in SendUnsyncedImagesAsync.
                    dataAdapter.Fill(dataTable);
                }
            }

            return dataTable;
        }
    }
}
