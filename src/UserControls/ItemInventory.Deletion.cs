/*
 * Deletes the item inspections selected in the inventory grid from the server and the local SQLite
 * database, together with their pictures. The click handler takes the selected rows one at a time.
 * It refuses any inspection that still has corrective actions and removes its pictures through
 * DeleteImageAsync. Online, it then posts the id to the server before removing the local row;
 * offline, it removes only inspections never synced, whose id is 0. The lookups RetrieveCorrective
 * and RetrievePicturesForInspections match rows by server id and fall back to SyncId when that id
 * is 0, the same rule the delete methods use to pick their key. Server and database failures come
 * back as exceptions, which the handler catches and reports.
 */
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionResponse;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Data;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.Classes;
using System.Data.SQLite.Generic;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for ItemInventory.xaml
    /// </summary>
    public partial class ItemInventory : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Handles the delete menu command for the inspection grid. After a Yes confirmation it
        /// deletes the selected inspections one by one, so when a check fails or a call throws part
        /// way, items earlier in the selection stay deleted and the rest are left untouched.
        /// </summary>
        private async void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (ItemInspectionsdataGrid.SelectedItem != null)
            {
                // ToList takes a snapshot of the selection, so the loop below keeps the same items
                // even if the grid selection changes while deletions are awaited.
                var selectedInspectionItems = ItemInspectionsdataGrid.SelectedItems.Cast<ExItemInspectionsList>().ToList();

                var result = MessageBox.Show("Are you sure you want to delete selected records?", "Confirmation",
                             MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Set to false by any check that stops the loop. It only decides whether
                        // the grid is reloaded and the success message is shown, and it does not
                        // undo deletions already done.
                        bool deletionSuccessful = true;

                        // Connectivity is checked once here to pick a branch. DeleteImageAsync
                        // checks it again for each picture, so its online or offline path can
                        // differ from the branch chosen here.
                        if (InternetChecker.CheckForInternetConnection())
                        {
                            // The loading overlay is shown before the loop and hidden after it,
                            // and again in the catch block.
                            loadingGrid.Visibility = Visibility.Visible;
                            TxtMessage.Text = "Deleting Record! Please Wait.....";
                            // For each item the order is corrective-action check, pictures, server
                            // delete, then local delete.
                            foreach (var inspectionItem in selectedInspectionItems)
                            {
                                // Any linked corrective action blocks this inspection and stops
                                // the whole loop, so later selected items are not processed
                                // either.
                                var correctiveActions = RetrieveCorrective(inspectionItem.ExItemInspectionId, inspectionItem.SyncId);
                                if (correctiveActions.Any())
                                {
                                    // The message names the inspection by its server id, which
                                    // reads 0 for an item never synced.
                                    MessageBox.Show($"Cannot delete item inspection with ID {inspectionItem.ExItemInspectionId} because there are associated corrective actions.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    deletionSuccessful = false;
                                    loadingGrid.Visibility = Visibility.Hidden;
                                    break;
                                }

                                // Pictures are removed before the inspection itself, each one
                                // through its own server call and local delete.
                                var images = RetrievePicturesForInspections(inspectionItem.ExItemInspectionId, inspectionItem.SyncId);
                                foreach (var image in images)
                                {
                                    await DeleteImageAsync(image);
                                }
                                // The server call comes before the local delete. If it throws, the
                                // catch below reports it and the local row stays. Each call sends
                                // a one-element id list.
                                await DeleteRecordFromServer(new List<int> { inspectionItem.ExItemInspectionId });

                                // Runs only after the server accepted the delete, and removes the
                                // local inspection row by server id, or by SyncId when that id is
                                // 0.
                                await DeleteRecordFromDatabase(new List<ExItemInspectionsList> { inspectionItem });
                            }
                            loadingGrid.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // Offline, the same corrective-action check and picture removal run,
                            // but only inspections that exist only locally can be deleted.
                            loadingGrid.Visibility = Visibility.Visible;
                            TxtMessage.Text = "Deleting Record! Please Wait.....";
                            foreach (var inspectionItem in selectedInspectionItems)
                            {
                                var correctiveActions = RetrieveCorrective(inspectionItem.ExItemInspectionId, inspectionItem.SyncId);
                                if (correctiveActions.Any())
                                {
                                    MessageBox.Show($"Cannot delete item inspection with ID {inspectionItem.ExItemInspectionId} because there are associated corrective actions.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    deletionSuccessful = false;
                                    break;
                                }

                                // DeleteImageAsync offline removes only pictures whose picture id
                                // and inspection id are both 0, so any picture carrying a server
                                // id stays in the local table.
                                var images = RetrievePicturesForInspections(inspectionItem.ExItemInspectionId, inspectionItem.SyncId);
                                foreach (var image in images)
                                {
                                    await DeleteImageAsync(image);
                                }

                                // An id of 0 marks an inspection that exists only locally. Any
                                // other id means the server holds it, so it is refused and the
                                // loop stops. This check follows the picture loop, so a refused
                                // item's pictures have already gone through DeleteImageAsync.
                                if(inspectionItem.ExItemInspectionId == 0)
                                {
                                    await DeleteRecordFromDatabase(new List<ExItemInspectionsList> { inspectionItem });
                                }
                                else
                                {
                                    MessageBox.Show($"Cannot delete item offline because it is saved on the server.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    deletionSuccessful = false;
                                    loadingGrid.Visibility = Visibility.Hidden;
                                    break;
                                }
                            }
                            loadingGrid.Visibility = Visibility.Hidden;
                        }

                        // RefreshInventoryData runs only on this path, so after a stopped loop the
                        // grid is not reloaded here even if earlier items were deleted.
                        if (deletionSuccessful)
                        {
                            RefreshInventoryData();
                            AnimatedMessageBox.ShowAnimatedMessageBox("Inspection Item Deleted Successfully!");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown by the server or database helpers ends the loop
                        // here. Its message is shown, and items deleted before the failure remain
                        // deleted.
                        loadingGrid.Visibility = Visibility.Hidden;
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error deleting records: " + ex.Message); 
                    }
                }
            }
            else
            {
                // SelectedItem is null when no row is selected, so nothing is asked and nothing is
                // deleted.
                AnimatedMessageBox.ShowAnimatedMessageBox("Please select a record to delete.");
            }
        }

        /// <summary>
        /// Returns every Corrective_Actions row linked to the given inspection: by its server id, or
        /// by its SyncId when the server id is 0 (not yet synced). Rows flagged
        /// IsDeleted are included, since the query does not filter on that column. Null columns
        /// become 0, an empty string, DateTime.MinValue or null, depending on the field. An empty
        /// collection means no linked actions.
        /// </summary>
        public static ObservableCollection<CorrectiveActionList> RetrieveCorrective(int exItemInspectionId, string syncId)
        {
            var actions = new ObservableCollection<CorrectiveActionList>();

            // Each call opens its own connection from the shared connection string, and the using
            // block closes it when reading ends.
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                // Only the column name is spliced into the SQL text, and it is one of two fixed
                // names; the value goes in as a parameter. For example, id 42 filters on
                // ExItemInspectionId, while id 0 with SyncId "abc" filters on
                // ExItemInspectionSyncId.
                var query = "SELECT Id, CarID, LocalItemId, ItemId, ExItemInspectionId, Observation, RecomendedActions, Status, Comments, CreatedOn, ModifiedOn, CreatedById, ModifiedById, CreatedByName, ModifiedByName, JobNo, ImageBase64, CriticalityId, LocalInspectionPromptResultId, InspectionPromptResultId, SyncId, IsDeleted, IsUpdated, ActiveSince, ActionNumber FROM Corrective_Actions WHERE " + (exItemInspectionId != 0 ? "ExItemInspectionId" : "ExItemInspectionSyncId") + " = @ExItemInspectionId";

                var command = new SQLiteCommand(query, connection);
                // The server id is bound as its string form, so both branches bind a string to the
                // same parameter name.
                command.Parameters.AddWithValue("@ExItemInspectionId", exItemInspectionId != 0 ? exItemInspectionId.ToString() : syncId);

                var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var action = new CorrectiveActionList
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        CarID = reader["CarID"] != DBNull.Value ? Convert.ToInt32(reader["CarID"]) : 0,
                        LocalItemId = reader["LocalItemId"] != DBNull.Value ? Convert.ToInt32(reader["LocalItemId"]) : 0,
                        ItemId = reader["ItemId"] != DBNull.Value ? Convert.ToInt32(reader["ItemId"]) : (int?)null,
                        ExItemInspectionId = reader["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["ExItemInspectionId"]) : 0,
                        Observation = reader["Observation"] != DBNull.Value ? reader["Observation"].ToString() : string.Empty,
                        RecomendedActions = reader["RecomendedActions"] != DBNull.Value ? reader["RecomendedActions"].ToString() : string.Empty,
                        Status = reader["Status"] != DBNull.Value ? Convert.ToInt32(reader["Status"]) : 0,
                        Comments = reader["Comments"] != DBNull.Value ? reader["Comments"].ToString() : string.Empty,
                        CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? (DateTime?)Convert.ToDateTime(reader["ModifiedOn"]) : null,
                        CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                        ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                        CreatedByName = reader["CreatedByName"] != DBNull.Value ? reader["CreatedByName"].ToString() : string.Empty,
                        ModifiedByName = reader["ModifiedByName"] != DBNull.Value ? reader["ModifiedByName"].ToString() : string.Empty,
                        JobNo = reader["JobNo"] != DBNull.Value ? Convert.ToInt32(reader["JobNo"]) : 0,
                        ImageBase64 = reader["ImageBase64"] != DBNull.Value ? reader["ImageBase64"].ToString() : string.Empty,
                        CriticalityId = reader["CriticalityId"] != DBNull.Value ? Convert.ToInt32(reader["CriticalityId"]) : 0,
                        LocalInspectionPromptResultId = reader["LocalInspectionPromptResultId"] != DBNull.Value ? Convert.ToInt32(reader["LocalInspectionPromptResultId"]) : 0,
                        InspectionPromptResultId = reader["InspectionPromptResultId"] != DBNull.Value ? Convert.ToInt32(reader["InspectionPromptResultId"]) : (int?)null,
                        SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                        IsDeleted = reader["IsDeleted"] != DBNull.Value ? Convert.ToBoolean(reader["IsDeleted"]) : false,
                        IsUpdated = reader["IsUpdated"] != DBNull.Value ? Convert.ToInt32(reader["IsUpdated"]) : (int?)null,
                        ActiveSince = reader["ActiveSince"] != DBNull.Value ? (DateTime?)Convert.ToDateTime(reader["ActiveSince"]) : null,
                        ActionNumber = reader["ActionNumber"] != DBNull.Value ? (int?)Convert.ToInt32(reader["ActionNumber"]) : null
                    };
                    actions.Add(action);
                }
            }
            // The click handler only tests Any() on this result, so an empty collection lets the
            // deletion go on.
            return actions;
        }

        /// <summary>
        /// Removes one picture and reports the outcome as a bool. Online, it posts the picture to
        /// the server and deletes the local ExItemPictures row only after a success status.
        /// Offline, it deletes locally only a picture whose picture id and inspection id are both
        /// 0, and returns false for any other picture.
        /// </summary>
        private async Task<bool> DeleteImageAsync(ExInspection_Item_Pictures picture)
        {
            if (InternetChecker.CheckForInternetConnection())
            {
                HttpClient client = new HttpClient();
                // The URL is built on each call from the configured IP setting plus the
                // DeleteExItemImage route.
                string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/DeleteExItemImage";

                // Every picture field, ImageBase64 included, goes into the JSON body, which
                // Json.NET serializes with the property names shown.
                var requestPayload = new
                {
                    SyncId = picture.SyncId,
                    ExPictureId = picture.ExPictureId,
                    PicturePath = picture.PicturePath,
                    PictureName = picture.PictureName,
                    ExItemInspectionId = picture.ExItemInspectionId,
                    ImageBase64 = picture.ImageBase64,
                    CreatedOn = picture.CreatedOn,
                    ModifiedOn = picture.ModifiedOn,
                    ThumbnailPath = picture.ThumbnailPath,
                    CreatedById = picture.CreatedById,
                    ModifiedById = picture.ModifiedById,
                    CreatedByName = picture.CreatedByName,
                    ModifiedByName = picture.ModifiedByName
                };

                string jsonPayload = JsonConvert.SerializeObject(requestPayload);

                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                try
                {
                    var response = await client.PostAsync(apiUrl, content);

                    // The local row is removed only after the server accepts the request, so a
                    // failed request leaves the local copy in place.
                    if (response.IsSuccessStatusCode)
                    {
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();
                            string deleteQuery;
                            // A picture with no server id is keyed by SyncId. Otherwise it is
                            // keyed by its server ExPictureId.
                            if (picture.ExPictureId == 0)
                            {
                                deleteQuery = "DELETE FROM ExItemPictures WHERE SyncId = @SyncId";
                            }
                            else
                            {
                                deleteQuery = "DELETE FROM ExItemPictures WHERE ExPictureId = @ExPictureId";
                            }
                            // The parameter bound below must match the key picked above: SyncId
                            // when ExPictureId is 0, and ExPictureId otherwise.
                            using (var command = new SQLiteCommand(deleteQuery, connection))
                            {
                                if(picture.ExPictureId == 0)
                                {
                                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                }
                                else
                                {
                                    command.Parameters.AddWithValue("@ExPictureId", picture.ExPictureId);
                                }
                                command.ExecuteNonQuery();
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // A failed status is shown in a message box and returned as false rather
                        // than thrown, so the caller's try/catch is not triggered by it.
                        MessageBox.Show($"Error deleting image: {response.StatusCode} - {response.ReasonPhrase}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Network errors and errors from the local delete both land here, and both
                    // also yield false.
                    MessageBox.Show("Exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            else
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();

                    string deleteQuery = null;

                    // Only a picture never synced, with both ExItemInspectionId and ExPictureId
                    // equal to 0, gets a query. For any other picture the query stays null.
                    if (picture.ExItemInspectionId == 0 && picture.ExPictureId == 0)
                    {
                        deleteQuery = "DELETE FROM ExItemPictures WHERE SyncId = @SyncId";
                    }

                    // A null query leaves the row in place and returns false, because without a
                    // connection the server copy cannot be removed.
                    if (!string.IsNullOrEmpty(deleteQuery))
                    {
                        using (var command = new SQLiteCommand(deleteQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                            command.ExecuteNonQuery();
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Loads every ExItemPictures row for one inspection, by server id or, when that id is 0,
        /// by the inspection's SyncId. An empty collection means there are no pictures. Null text
        /// columns become empty strings, a null picture or inspection id becomes 0, and both null
        /// dates become DateTime.MinValue.
        /// </summary>
        public static ObservableCollection<ExInspection_Item_Pictures> RetrievePicturesForInspections(int inspectionId, string inspectionSyncId)
        {
            var pictures = new ObservableCollection<ExInspection_Item_Pictures>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                SQLiteCommand command;

                // Unlike RetrieveCorrective, each branch builds its own query text, and the server
                // id is bound as an integer.
                if (inspectionId != 0)
                {
                    var query = "SELECT SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName FROM ExItemPictures WHERE ExItemInspectionId = @InspectionId";
                    command = new SQLiteCommand(query, connection);
                    command.Parameters.AddWithValue("@InspectionId", inspectionId);
                }
                else
                {
                    var query = "SELECT SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName FROM ExItemPictures WHERE ExItemInspectionSyncId = @InspectionSyncId";
                    command = new SQLiteCommand(query, connection);
                    command.Parameters.AddWithValue("@InspectionSyncId", inspectionSyncId);
                }

                // Rows come back in whatever order SQLite returns them, since the query has no
                // ORDER BY.
                var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // BitmapImage is created from PicturePath as a relative or absolute Uri. When
                    // the path column is null, BitmapImage stays null.
                    var picture = new ExInspection_Item_Pictures
                    {
                        SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                        ExPictureId = reader["ExPictureId"] != DBNull.Value ? Convert.ToInt32(reader["ExPictureId"]) : 0,
                        PicturePath = reader["PicturePath"] != DBNull.Value ? reader["PicturePath"].ToString() : string.Empty,
                        PictureName = reader["PictureName"] != DBNull.Value ? reader["PictureName"].ToString() : string.Empty,
                        ExItemInspectionId = reader["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["ExItemInspectionId"]) : 0,
                        ImageBase64 = reader["ImageBase64"] != DBNull.Value ? reader["ImageBase64"].ToString() : string.Empty,
                        CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                        ThumbnailPath = reader["ThumbnailPath"] != DBNull.Value ? reader["ThumbnailPath"].ToString() : string.Empty,
                        CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                        ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                        CreatedByName = reader["CreatedByName"] != DBNull.Value ? reader["CreatedByName"].ToString() : string.Empty,
                        ModifiedByName = reader["ModifiedByName"] != DBNull.Value ? reader["ModifiedByName"].ToString() : string.Empty,
                        BitmapImage = reader["PicturePath"] != DBNull.Value ? new BitmapImage(new Uri(reader["PicturePath"].ToString(), UriKind.RelativeOrAbsolute)) : null
                    };

                    pictures.Add(picture);
                }
            }
            return pictures;
        }

        /// <summary>
        /// Posts the given ids to the deleteExInspectionItems route and throws on any failure. For
        /// ids [7] the body is {"ExItemInspectionsList":[{"ExItemInspectionId":7}]}.
        /// </summary>
        private async Task DeleteRecordFromServer(List<int> inspectionIds)
        {
            try
            {
                // The client is disposed when this using block ends, after the response has been
                // read.
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/deleteExInspectionItems";
                    var idsObject = new
                    {
                        ExItemInspectionsList = inspectionIds.Select(id => new { ExItemInspectionId = id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);

                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                    
                    var response = await httpClient.PostAsync(apiUrl, content);
                    
                    if (response.IsSuccessStatusCode)
                    {
                        // A success body is read but not used. Only the status code decides the
                        // outcome.
                        string responseContent = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // A failed status becomes an exception that carries the status code, the
                        // reason phrase and the response body.
                        throw new Exception($"Error deleting records from server: {response.StatusCode} - {response.ReasonPhrase} - {responseContent}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the one thrown just above, is rewrapped here as a plain
                // Exception with this prefix in front of the inner message.
                throw new Exception("Error deleting records from server: " + ex.Message);
            }
        }

        /// <summary>
        /// Keys each row by SyncId when ExItemInspectionId is 0, by the server id otherwise. All
        /// items share one connection with no transaction, so a failure
        /// part way leaves the rows already deleted removed. The failure is rethrown as a plain
        /// Exception with the message.
        /// </summary>
        private async Task DeleteRecordFromDatabase(List<ExItemInspectionsList> selectedItems)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    // A single connection is opened for all items in the list, and the click
                    // handler passes a one-item list on each call.
                    await connection.OpenAsync();

                    foreach(var item in selectedItems)
                    {
                        string deleteQuery;
                        if(item.ExItemInspectionId == 0)
                        {
                            deleteQuery = "DELETE FROM ExItemInspections WHERE SyncId = @SyncId";
                        }
                        else
                        {
                            deleteQuery = "DELETE FROM ExItemInspections WHERE ExItemInspectionId = @ExItemInspectionId";
                        }
                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
                        {
                            if(item.ExItemInspectionId == 0)
                            {
                                command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            }
                            else
                            {
                                command.Parameters.AddWithValue("@ExItemInspectionId", item.ExItemInspectionId);
                            }
                            // Deleting a row that is not present affects zero rows and raises no
                            // error.
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception type is replaced by a plain Exception, which the click
                // handler catches and shows.
                throw new Exception("Error deleting records from database: " + ex.Message);
            }
        }
    }
}
