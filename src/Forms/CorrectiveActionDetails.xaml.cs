/*
 * Edits one corrective action in a WPF window and stores the result on the server when a
 * connection is found, and always in the local SQLite database. The constructor binds the passed
 * action as DataContext, fills the status combo from the local CorrectiveActionStatus table and
 * builds one clickable tile per criticality. Pictures already stored show in ImagesPanel2 only
 * after LoadImagesForCorrective is called, while newly picked files collect in
 * SelectedCorrectiveImages and are written only when the save button runs
 * SendJsonDataAsyncForCorrectiveActions, which then calls UploadImagesAsyncForCorrective. Tile
 * clicks set selectedCriticalityId, which the save path requires, and the online save replaces
 * CorrectiveAction.CarID with the id the server returns before the pictures are stored against it.
 * After a save the window closes and the corrective-action view in the main menu is reloaded.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.UserControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for CorrectiveActionDetails.xaml
    /// </summary>
    public partial class CorrectiveActionDetails : Window
    {
        /// <summary>
        /// Holds the Base64 text of the most recently picked file; SelectCorrectiveImages
        /// overwrites it once per file, so after a multi-file pick it holds the last one.
        /// </summary>
        public string base64img { get; set; }
        /// <summary>
        /// Rows of the CorrectiveActionStatus table, or null when that table is empty or the query
        /// fails, in which case the combo has no items and the save path stops at its status check.
        /// </summary>
        public DataTable CorrectiveActionStatus { get; set; }
        /// <summary>
        /// The action being edited; it is also the DataContext, so bound controls show its fields.
        /// The save path reads its Id, CarID, SyncId, ItemId and ExItemInspectionId, and the online
        /// branch overwrites CarID with the server's EntityId.
        /// </summary>
        public CorrectiveActionResponse.CorrectiveActionList CorrectiveAction { get; set; }
        /// <summary>
        /// Pictures picked in this session and not yet stored; UploadImagesAsyncForCorrective
        /// writes every entry it holds, and the delete buttons remove entries from it. Pictures
        /// loaded by LoadImagesForCorrective are not added here.
        /// </summary>
        public ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures> SelectedCorrectiveImages { get; set; } = new ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures>();
        public CorrectiveActionResponse.CorrectiveActionList selectedRow2;
        /// <summary>
        /// Stays null until a criticality tile is clicked; the save path rejects null and 0.
        /// BindCriticalityToUI only recolours tiles and does not set this field, so a preselected
        /// criticality must also be stored here for a save to pass.
        /// </summary>
        public int? selectedCriticalityId = null;
        /// <summary>
        /// InitializeComponent must run first so the named controls such as cmboCorrectiveStatus
        /// and stackPanelBorders exist before they are filled. Stored pictures are not loaded here.
        /// </summary>
        public CorrectiveActionDetails(CorrectiveActionResponse.CorrectiveActionList correctiveAction)
        {
            InitializeComponent();
            CorrectiveAction = correctiveAction;
            DataContext = correctiveAction;
            // Returns null for an empty table as well as for a failed query, hence the
            // null-conditional access on the next line.
            CorrectiveActionStatus = RetrieveValuesForCombo("Select * from CorrectiveActionStatus");
            cmboCorrectiveStatus.ItemsSource = CorrectiveActionStatus?.DefaultView;
            cmboCorrectiveStatus.DisplayMemberPath = "Name";
            // SelectedValue is then the row's Id, which Save casts to int.
            cmboCorrectiveStatus.SelectedValuePath = "Id";
            // Appends tiles to stackPanelBorders without clearing it, so it is meant to run once
            // per window.
            LoadCriticalityData();
        }

        /// <summary>
        /// Returns the table only when it has at least one row. Zero rows and any exception both
        /// give null, and the exception is swallowed, so a caller cannot tell an empty table from a
        /// failed query.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query)
        {
            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    return dt;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public void LoadImagesForCorrective(int correctiveActionId, bool offline = false)
        {
            // Retrieve the images based on whether it’s an offline or online load
            var pictures = offline
                ? RetrievePicturesForCorrective(correctiveActionId, true)
                : RetrievePicturesForCorrective(correctiveActionId);

            // Clear existing images in ImagesPanel to avoid duplication
            ImagesPanel2.Children.Clear();

            // Iterate through retrieved images and add them to the UI
            foreach (var picture in pictures)
            {
                // Create a StackPanel to hold each image and its delete button horizontally
                var imageContainer = new StackPanel { Orientation = Orientation.Horizontal };

                // Create an Image control to display the image
                var image = new Image
                {
                    Source = picture.BitmapImage,
                    Width = 100,
                    Height = 100,
                    Margin = new Thickness(5)
                };
                // Create a delete button
                var deleteButton = new Button
                {
                    Margin = new Thickness(5),
                    Tag = picture,
                    Width = 30,
                    Height = 30,
                    Background = Brushes.Transparent, // Transparent background
                    BorderThickness = new Thickness(0) // No border
                };
                // Each button gets its own icon instance; a WPF element can have only one parent,
                // so one shared Image could not sit in several buttons.
                var deleteIcon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.png")),
                    Width = 16,
                    Height = 16,
                };
                deleteButton.Content = deleteIcon;
                // imageContainer is declared inside the loop body, so each handler captures its
                // own container and removes only its own tile.
                deleteButton.Click += async (sender, e) =>
                {
                    // Get the image details
                    if (sender is Button btn && btn.Tag is CorrectiveActionsPicturesResponse.CorrectiveActionPictures imgToDelete)
                    {
                        // Confirm delete
                        MessageBoxResult result = MessageBox.Show("Are you sure you want to delete this picture?", "Delete Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (result == MessageBoxResult.Yes)
                        {
                            // The overlay covers the window while the delete awaits;
                            // DeleteCorrectiveImageAsync shows its own messages, so this handler
                            // only decides whether the tile goes.
                            loadingGrid2.Visibility = Visibility.Visible;
                            // The single picture is wrapped in a list because the delete method
                            // works on a batch.
                            bool isDeleted = await DeleteCorrectiveImageAsync(new List<CorrectiveActionsPicturesResponse.CorrectiveActionPictures> { imgToDelete });
                            loadingGrid2.Visibility = Visibility.Collapsed;
                            // The tile is removed only after the store reports success; on failure
                            // it stays so the screen still matches the stored rows.
                            if (isDeleted)
                            {
                                // Remove from UI
                                ImagesPanel2.Children.Remove(imageContainer);
                                // Loaded pictures are not in SelectedCorrectiveImages, so for them
                                // this Remove finds nothing and returns false without effect.
                                SelectedCorrectiveImages.Remove(imgToDelete);
                            }
                            else
                            {

                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                };
                imageContainer.Children.Add(image);
                imageContainer.Children.Add(deleteButton);
                ImagesPanel2.Children.Add(imageContainer);

            }
        }
        /// <summary>
        /// Deletes pictures on the server and then locally. Online, one POST carries the whole
        /// batch; only on a success status are the local rows removed, and a failed status or any
        /// exception shows a message and returns false. Offline, only pictures without a server id
        /// can go. Example offline with [unsynced, synced, unsynced]: the first row is deleted, the
        /// warning is shown and false is returned, and the third row is never reached.
        /// </summary>
        private async Task<bool> DeleteCorrectiveImageAsync(List<CorrectiveActionsPicturesResponse.CorrectiveActionPictures> pictures)
        {
            bool allDeleted = true;

            if (InternetChecker.CheckForInternetConnection())
            {
                HttpClient client = new HttpClient();
                // The client has no BaseAddress, so Settings.Default.IP must hold an absolute base
                // address; a relative one makes PostAsync throw, which the catch below turns into
                // a message and false.
                string apiUrl = Properties.Settings.Default.IP + "/api/CorrectiveActionPictures/DeleteCorectiveImage";

                // The records are wrapped in a "details" list, and the JSON property names follow
                // the member names. Json.NET writes the byte array CarImageBinary as a Base64
                // string.
                var requestPayload = new
                {
                    details = pictures.Select(p => new
                    {
                        p.Id,
                        p.car_pic_ID,
                        p.CarID,
                        p.LocalCarId,
                        p.PictureName,
                        p.PicturePath,
                        p.CreatedOn,
                        p.ModifiedOn,
                        p.CreatedByName,
                        p.ModifiedByName,
                        p.CreatedById,
                        p.ModifiedById,
                        p.SyncId,
                        p.IsDeleted,
                        p.ThumbnailPath,
                        p.IsUpdated,
                        p.CarImageBinary,
                        p.ImageBase64,
                    }).ToList()
                };

                string jsonPayload = JsonConvert.SerializeObject(requestPayload);
                StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                try
                {
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    // Local rows are touched only after the server accepted the delete, so a
                    // failed request leaves both stores unchanged.
                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();
                            foreach (var picture in pictures)
                            {
                                // car_pic_ID is 0 for a picture that never got a server id, as set
                                // when picking and when a stored value is NULL, so such rows can
                                // be found only by SyncId; synced rows are deleted by their server
                                // id.
                                if (picture.car_pic_ID == 0)
                                {
                                    SQLiteCommand command = new SQLiteCommand(
                                        "DELETE FROM Corrective_Actions_Pictures WHERE SyncId = @SyncId", connection);
                                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                    command.ExecuteNonQuery();
                                }

                                else
                                {
                                    SQLiteCommand command = new SQLiteCommand(
                                    "DELETE FROM Corrective_Actions_Pictures WHERE car_pic_ID = @car_pic_ID", connection);
                                    command.Parameters.AddWithValue("@car_pic_ID", picture.car_pic_ID);
                                    command.ExecuteNonQuery();

                                }
                            }
                        }
                    }
                    else
                    {
                        // Only a non-success status reaches this branch; network errors land in
                        // the catch below.
                        AnimatedMessageBox.ShowAnimatedMessageBox($"Error deleting image: {response.StatusCode} - {response.ReasonPhrase}");
                        allDeleted = false;
                    }
                }
                catch (Exception ex)
                {
                    AnimatedMessageBox.ShowAnimatedMessageBox("Exception: " + ex.Message);
                    allDeleted = false;
                }
            }
            else // Offline Deletion
            {
                // No server call is possible, so only rows created locally can be removed.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();
                    foreach (var picture in pictures)
                    {
                        // Same key rule as the online branch: rows without a server id are found
                        // by SyncId.
                        if (picture.car_pic_ID == 0)
                        {
                            // Delete locally using SyncId
                            SQLiteCommand command = new SQLiteCommand(
                                "DELETE FROM Corrective_Actions_Pictures WHERE SyncId = @SyncId", connection);
                            command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            // A synced picture would need the server to delete it, so the batch
                            // stops here; rows deleted earlier in this loop stay deleted.
                            MessageBox.Show("Cannot delete picture offline because it is saved on the server.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false; // If it's already synced, we can't delete it offline
                        }
                    }
                }
            }

            // True after an online success or after an offline loop with no synced picture.
            return allDeleted;
        }
        /// <summary>
        /// Reads stored pictures for one action into new records. NULL columns become empty
        /// strings, 0 or DateTime.MinValue, and BitmapImage is built from PicturePath for direct
        /// display. Id, LocalCarId, IsDeleted, IsUpdated, CarImageBinary and SyncStatus are
        /// selected but not copied, so those properties keep whatever the record type gives them by
        /// default.
        /// </summary>
        public static ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures> RetrievePicturesForCorrective(int correctiveActionId, bool offline = false)
        {
            var pictures = new ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures>();

            // The offline query matches ExCorrectiveSyncId, the column
            // UploadImagesAsyncForCorrective fills with the action's SyncId, while the online
            // query matches the server id in CarID.
            string query = offline
                ? "SELECT Id, car_pic_ID, CarID, LocalCarId, PictureName, PicturePath, CreatedOn, ModifiedOn, CreatedById, ModifiedById, SyncId, IsDeleted, ThumbnailPath, IsUpdated, CarImageBinary, ImageBase64, SyncStatus, CreatedByName, ModifiedByName FROM Corrective_Actions_Pictures WHERE ExCorrectiveSyncId = @CarID"
                : "SELECT Id, car_pic_ID, CarID, LocalCarId, PictureName, PicturePath, CreatedOn, ModifiedOn, CreatedById, ModifiedById, SyncId, IsDeleted, ThumbnailPath, IsUpdated, CarImageBinary, ImageBase64, SyncStatus, CreatedByName, ModifiedByName FROM Corrective_Actions_Pictures WHERE CarID = @CarID";

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(query, connection);
                // One parameter name serves both queries, so the same value is bound whichever
                // query was chosen.
                command.Parameters.AddWithValue("@CarID", correctiveActionId);

                SQLiteDataReader reader = command.ExecuteReader();
                // Rows are added in the order the reader returns them; no ORDER BY is given.
                while (reader.Read())
                {
                    var picture = new CorrectiveActionsPicturesResponse.CorrectiveActionPictures
                    {
                        SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                        car_pic_ID = reader["car_pic_ID"] != DBNull.Value ? Convert.ToInt32(reader["car_pic_ID"]) : 0,
                        CarID = reader["CarID"] != DBNull.Value ? Convert.ToInt32(reader["CarID"]) : 0,
                        PicturePath = reader["PicturePath"] != DBNull.Value ? reader["PicturePath"].ToString() : string.Empty,
                        BitmapImage = reader["PicturePath"] != DBNull.Value ? new System.Windows.Media.Imaging.BitmapImage(new Uri(reader["PicturePath"].ToString(), UriKind.RelativeOrAbsolute)) : null, // Pre-load the image
                        PictureName = reader["PictureName"] != DBNull.Value ? reader["PictureName"].ToString() : string.Empty,
                        ImageBase64 = reader["ImageBase64"] != DBNull.Value ? reader["ImageBase64"].ToString() : string.Empty,
                        CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                        ThumbnailPath = reader["ThumbnailPath"] != DBNull.Value ? reader["ThumbnailPath"].ToString() : string.Empty,
                        CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                        ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                        CreatedByName = reader["CreatedByName"] != DBNull.Value ? reader["CreatedByName"].ToString() : string.Empty,
                        ModifiedByName = reader["ModifiedByName"] != DBNull.Value ? reader["ModifiedByName"].ToString() : string.Empty,

                    };
                    pictures.Add(picture);
                }
            }

            // An empty collection is returned when no row matches.
            return pictures;
        }
        /// <summary>
        /// Highlights the tile for a given criticality: a null id changes nothing, otherwise every
        /// tile goes back to LightGray and the first tile whose record has that id gets its
        /// ColorHexCode colour. An id with no tile leaves all tiles grey. ColorHexCode must be a
        /// string ColorConverter accepts, for example "#FF0000", or the conversion throws.
        /// </summary>
        public void BindCriticalityToUI(int? criticalityId)
        {
            if (criticalityId == null)
                return;

            // Reset all borders to default color (LightGray)
            foreach (var child in stackPanelBorders.Children)
            {
                if (child is Border border)
                {
                    border.Background = new SolidColorBrush(Colors.LightGray);
                }
            }
            // The second pass runs only after every tile is grey, so at most one tile is coloured
            // when it stops.
            foreach (var child in stackPanelBorders.Children)
            {
                if (child is Border border && border.Tag is CriticalityResponse.CriticalityList criticality && criticality.CriticalityId == criticalityId)
                {
                    border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(criticality.ColorHexCode));
                    break;
                }
            }
        }
        /// <summary>
        /// Builds one 200x50 tile per criticality returned by
        /// CriticalityResponse.RetrieveCriticalities, in that order. The record kept in each tile's
        /// Tag is what Border_Click and BindCriticalityToUI read the id and colour from.
        /// </summary>
        public void LoadCriticalityData()
        {
            // Fetch criticality data
            var criticalityList = CriticalityResponse.RetrieveCriticalities();

            foreach (var criticality in criticalityList)
            {
                // Create a border that contains the TextBlock
                var border = new Border
                {
                    Width = 200,
                    Height = 50,
                    Background = new SolidColorBrush(Colors.LightGray),  // Default color
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(2),
                    Margin = new Thickness(5),
                    CornerRadius = new CornerRadius(5),
                    Tag = criticality  // Store the criticality for reference
                };

                // Create a TextBlock to show the name inside the border
                var textBlock = new TextBlock
                {
                    Text = criticality.CriticalityName,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontSize = 16,
                    Foreground = Brushes.Black
                };

                // Add TextBlock inside Border
                border.Child = textBlock;

                // Add click event to change color and store ID
                border.MouseLeftButtonUp += Border_Click;

                // Add the border to the StackPanel
                stackPanelBorders.Children.Add(border);
            }
        }

        /// <summary>
        /// Selection handler for the criticality tiles: all tiles go grey, the clicked one takes
        /// its own colour and its id becomes selectedCriticalityId. Clicking the selected tile
        /// again keeps it selected; there is no way back to no selection.
        /// </summary>
        private void Border_Click(object sender, MouseButtonEventArgs e)
        {
            // Reset all borders back to default color
            foreach (var child in stackPanelBorders.Children)
            {
                if (child is Border border)
                {
                    border.Background = new SolidColorBrush(Colors.LightGray);  // Default color
                }
            }

            // Get the clicked border
            if (sender is Border clickedBorder)
            {
                // Get the criticality ID
                if (clickedBorder.Tag is CriticalityResponse.CriticalityList criticality)
                {
                    // Update border color based on criticality
                    clickedBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(criticality.ColorHexCode));
                    
                    // Store selected criticality
                    selectedCriticalityId = criticality.CriticalityId;

                }
            }
        }

        /// <summary>
        /// Looks up the action's SyncId in Corrective_Actions, keyed by CarID when the server id is
        /// known and by the local Id when CarID is 0. Example: CarID 0 and Id 7 query Id = 7.
        /// ExecuteScalar takes the first column of the first row, and an empty string is returned
        /// when no row matches or SyncId is NULL.
        /// </summary>
        private async Task<string> GetCorrectiveActionSyncIdAsync(int carID, int id)
        {
            string syncId = string.Empty;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync(); // Open asynchronously

                string query;
                // The same test chooses both the SQL text and the parameter below, so both must
                // stay in step.
                if (carID != 0)
                {
                    query = "SELECT SyncId FROM Corrective_Actions WHERE CarID = @CarID";
                }
                else
                {
                    query = "SELECT SyncId FROM Corrective_Actions WHERE Id = @Id";
                }

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    if (carID != 0)
                    {
                        command.Parameters.AddWithValue("@CarID", carID);
                    }
                    else
                    {
                        command.Parameters.AddWithValue("@Id", id);
                    }

                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }

                }
            }

            return syncId;
        }
        /// <summary>
        /// Returns the ExItemInspectionSyncId of the action with the given SyncId. No row gives
        /// null; a NULL column comes back as DBNull.Value, which passes the check and turns into an
        /// empty string.
        /// </summary>
        public string GetExItemInspectionSyncId(string syncId)
        {
            string exItemInspectionSyncId = null;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = @"
                SELECT ExItemInspectionSyncId 
                FROM Corrective_Actions 
                WHERE SyncId = @SyncId";

                    command.Parameters.AddWithValue("@SyncId", syncId);

                    object result = command.ExecuteScalar();
                    if (result != null)
                    {
                        exItemInspectionSyncId = result.ToString();
                    }
                }
            }

            return exItemInspectionSyncId;
        }

        /// <summary>
        /// Saves the form. Both lookups run first, then status, text and criticality are checked.
        /// Online, the action is posted; from a non-empty reply the first EntityId becomes CarID,
        /// the local row with the same Id is updated as well as its offline pictures, the picked
        /// images are uploaded, and the window closes and refreshes the main view. Offline, the
        /// local row is updated as NOT SYNCED and the images are stored locally. Any exception
        /// inside the try is shown and the window stays open.
        /// </summary>
        public async Task SendJsonDataAsyncForCorrectiveActions()
        {
            // One timestamp serves CreatedOn and ModifiedOn in the payload and in the local
            // update.
            DateTime date = DateTime.Now;
            string userId = LoginModel.ID;
            // May be null or empty; it is written to ExItemInspectionSyncId by the online update.
            string exItemInspectionSyncId = this.GetExItemInspectionSyncId(CorrectiveAction.SyncId);
            string syncId = await GetCorrectiveActionSyncIdAsync(CorrectiveAction.CarID, CorrectiveAction.Id);
            string observationText = Observationtxt.Text;
            string recommendedActions = txtRecommendedActions.Text;
            // Must precede the cast below, since unboxing a null SelectedValue to int throws.
            if (cmboCorrectiveStatus.SelectedValue == null)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Observation, Recommendations and Status is mendatory!");
                return;
            }
            int selectedStatusId = (int)cmboCorrectiveStatus.SelectedValue;

            FetchData fetchData = new FetchData();

            // Rejects only when both fields are empty: Observation "Leak" with empty
            // recommendations passes.
            if (string.IsNullOrEmpty(observationText) && string.IsNullOrEmpty(recommendedActions))
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Observation, Recommendations and Status is mendatory!");
                return;
            }

            // 0 is treated as no selection as well as null.
            if (selectedCriticalityId == null || selectedCriticalityId == 0)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Please select a Criticality.");
                return;
            }

            try
            {
                // The connectivity check picks the branch; UploadImagesAsyncForCorrective repeats
                // the check on its own, so both steps can take different branches.
                if (InternetChecker.CheckForInternetConnection())
                {
                    // Send data to the server
                    HttpClient client = new HttpClient();
                    string apiUrl = Properties.Settings.Default.IP + "/api/correctiveActions/saveCorrectiveActions";

                    // The server receives a one-item "details" list and answers with a list of
                    // SyncResponse records, of which only the first is used.
                    var payload = new
                    {
                        details = new ObservableCollection<CorrectiveActionResponse.CorrectiveActionList>
                {
                    new CorrectiveActionResponse.CorrectiveActionList
                    {
                        // CarID goes out as 0 even when the action already has one; the EntityId
                        // in the reply replaces CorrectiveAction.CarID afterwards.
                        CarID = 0,
                        SyncId = syncId,
                        JobNo = Validations.ComboJobID,
                        ItemId = null,
                        ExItemInspectionId = CorrectiveAction.ExItemInspectionId,
                        Observation = observationText,
                        RecomendedActions = recommendedActions,
                        Status = selectedStatusId,
                        CriticalityId = (int)selectedCriticalityId,
                        Comments = "",
                        CreatedOn = date,
                        ModifiedOn = date,
                        ImageBase64 = "",
                        IsDeleted = false,
                        ActiveSince = null,
                        CreatedById = LoginModel.ID,
                        ModifiedById = LoginModel.ID,
                        CreatedByName = LoginModel.Username,
                        ModifiedByName = LoginModel.Username,
                    }
                }
                    };

                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);


                        // An empty reply list shows the error message and returns without touching
                        // local data or closing the window.
                        if (responseObject.Count > 0)
                        {
                            SyncResponse res = responseObject[0]; // Get the first response object

                            // Set before the local writes so the update, the picture relink and
                            // UploadImagesAsyncForCorrective all use the server's id.
                            CorrectiveAction.CarID = res.EntityId;

                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                connection.Open();
                                using (SQLiteCommand command = new SQLiteCommand(connection))
                                {
                                    // First, check if the record exists using its Id
                                    command.CommandText = @"
                                SELECT Id 
                                FROM Corrective_Actions 
                                WHERE Id = @Id";

                                    // The existence check uses the local Id. When no row has it,
                                    // the update is skipped, but the image upload, the success
                                    // message and the close below still run.
                                    command.Parameters.AddWithValue("@Id", CorrectiveAction.Id);

                                    object result = command.ExecuteScalar();
                                    int? existingId = result != null ? Convert.ToInt32(result) : (int?)null;

                                    if (existingId != null)
                                    {
                                        // Update the record using its Id
                                        command.CommandText = @"
                                    UPDATE Corrective_Actions SET
                                        CarID = @CarID,
                                        SyncId = @SyncId,
                                        JobNo = @JobNo,
                                        ItemID = @ItemID,
                                        Observation = @Observation,
                                        RecomendedActions = @RecomendedActions,
                                        Status = @Status,
                                        CriticalityId = @CriticalityId,
                                        Comments = @Comments,
                                        ModifiedOn = @ModifiedOn,
                                        ImageBase64 = @ImageBase64,
                                        IsDeleted = @IsDeleted,
                                        ActiveSince = @ActiveSince,
                                        ModifiedById = @ModifiedById,
                                        ModifiedByName = @ModifiedByName,
                                        SyncStatus = @SyncStatus,
                                        ExItemInspectionSyncId = @ExItemInspectionSyncId
                                         
                                    WHERE Id = @Id";

                                        command.Parameters.AddWithValue("@CarID", CorrectiveAction.CarID);
                                        // The online update writes CorrectiveAction.SyncId, while
                                        // the offline update writes the looked-up syncId.
                                        command.Parameters.AddWithValue("@SyncId", CorrectiveAction.SyncId); // Use existing SyncId
                                        command.Parameters.AddWithValue("@JobNo", Validations.ComboJobID);
                                        command.Parameters.AddWithValue("@ItemID", CorrectiveAction.ItemId);
                                        command.Parameters.AddWithValue("@ExItemInspectionId", CorrectiveAction.ExItemInspectionId);
                                        command.Parameters.AddWithValue("@ExItemInspectionSyncId", exItemInspectionSyncId);
                                        command.Parameters.AddWithValue("@Observation", observationText);
                                        command.Parameters.AddWithValue("@RecomendedActions", recommendedActions);
                                        command.Parameters.AddWithValue("@Status", selectedStatusId);
                                        command.Parameters.AddWithValue("@CriticalityId", selectedCriticalityId);
                                        command.Parameters.AddWithValue("@Comments", "");
                                        command.Parameters.AddWithValue("@CreatedOn", date);
                                        command.Parameters.AddWithValue("@ModifiedOn", date);
                                        command.Parameters.AddWithValue("@ImageBase64", "");
                                        command.Parameters.AddWithValue("@IsDeleted", false);
                                        command.Parameters.AddWithValue("@ActiveSince", DBNull.Value);
                                        command.Parameters.AddWithValue("@CreatedById", LoginModel.ID);
                                        command.Parameters.AddWithValue("@ModifiedById", LoginModel.ID);
                                        command.Parameters.AddWithValue("@CreatedByName", LoginModel.Username);
                                        command.Parameters.AddWithValue("@ModifiedByName", LoginModel.Username);
                                        // SYNCED here versus NOT SYNCED offline tells a later sync
                                        // which rows still need sending. An action whose
                                        // inspection has no server id yet stays NOT SYNCED, so
                                        // Sync sends it again with that id.
                                        command.Parameters.AddWithValue("@SyncStatus", CorrectiveAction.ExItemInspectionId != 0 ? "SYNCED" : "NOT SYNCED");
                                        command.ExecuteNonQuery();

                                        // Pictures added offline are linked only by the action's
                                        // SyncId; they take its CarID now that it is set.
                                        command.CommandText = "UPDATE Corrective_Actions_Pictures SET CarID = @CarID WHERE ExCorrectiveSyncId = @SyncId";
                                        // Runs on the same command object, so it reuses the @CarID
                                        // and @SyncId values bound for the update above; it must
                                        // stay after those parameters are added.
                                        command.ExecuteNonQuery();
                                    }

                                }
                            }

                            // Save images
                            await UploadImagesAsyncForCorrective(CorrectiveAction.CarID);
                            // Shown after all picked images were handled; an image whose upload
                            // failed has already shown its own message.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Data Updated Successfully");
                            this.Close();
                            // The main view is reloaded after closing so the list reflects the new
                            // values and server id.
                            RefreshInventoryData();
                        }
                        else
                        {

                            // Reached only for an empty reply list, so the status shown here is a
                            // success status.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                        }
                    }
                }
                else
                {
                    // Save to the local database if offline
                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        // Offline branch: same existence check by local Id, after which only the
                        // local row is written.
                        connection.Open();
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            // First, check if the record exists using its Id
                            command.CommandText = @"
                        SELECT Id 
                        FROM Corrective_Actions 
                        WHERE Id = @Id";

                            command.Parameters.AddWithValue("@Id", CorrectiveAction.Id);

                            object result = command.ExecuteScalar();
                            int? existingId = result != null ? Convert.ToInt32(result) : (int?)null;

                            // As online, a missing row is not inserted; the images, message and
                            // close still follow.
                            if (existingId != null)
                            {
                                // Update the record using its Id
                                command.CommandText = @"
                            UPDATE Corrective_Actions SET
                                CarID = @CarID,
                                SyncId = @SyncId,
                                JobNo = @JobNo,
                                ItemID = @ItemID,
                                ExItemInspectionId = @ExItemInspectionId,
                                Observation = @Observation,
                                RecomendedActions = @RecomendedActions,
                                Status = @Status,
                                CriticalityId = @CriticalityId,
                                Comments = @Comments,
                                ModifiedOn = @ModifiedOn,
                                ImageBase64 = @ImageBase64,
                                IsDeleted = @IsDeleted,
                                ActiveSince = @ActiveSince,
                                ModifiedById = @ModifiedById,
                                ModifiedByName = @ModifiedByName,
                                SyncStatus = @SyncStatus
                            WHERE Id = @Id";

                                command.Parameters.AddWithValue("@CarID", CorrectiveAction.CarID);
                                // The SyncId found by GetCorrectiveActionSyncIdAsync is written
                                // back, keeping the key that offline pictures use in
                                // ExCorrectiveSyncId.
                                command.Parameters.AddWithValue("@SyncId", syncId); // Use existing SyncId
                                command.Parameters.AddWithValue("@JobNo", Validations.ComboJobID);
                                command.Parameters.AddWithValue("@ItemID", CorrectiveAction.ItemId);
                                command.Parameters.AddWithValue("@ExItemInspectionSyncId", exItemInspectionSyncId);
                                // Unlike the online update, this one also writes
                                // ExItemInspectionId from the edited action.
                                command.Parameters.AddWithValue("@ExItemInspectionId", CorrectiveAction.ExItemInspectionId);
                                command.Parameters.AddWithValue("@Observation", observationText);
                                command.Parameters.AddWithValue("@RecomendedActions", recommendedActions);
                                command.Parameters.AddWithValue("@Status", selectedStatusId);
                                command.Parameters.AddWithValue("@CriticalityId", selectedCriticalityId);
                                command.Parameters.AddWithValue("@Comments", "");
                                command.Parameters.AddWithValue("@CreatedOn", date);
                                command.Parameters.AddWithValue("@ModifiedOn", date);
                                command.Parameters.AddWithValue("@ImageBase64", "");
                                command.Parameters.AddWithValue("@IsDeleted", false);
                                command.Parameters.AddWithValue("@ActiveSince", DBNull.Value);
                                command.Parameters.AddWithValue("@CreatedById", LoginModel.ID);
                                command.Parameters.AddWithValue("@ModifiedById", LoginModel.ID);
                                command.Parameters.AddWithValue("@CreatedByName", LoginModel.Username);
                                command.Parameters.AddWithValue("@ModifiedByName", LoginModel.Username);
                                // NOT SYNCED marks the row for a later sync, whatever its earlier
                                // status was.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");
                                command.ExecuteNonQuery();
                            }
                        }

                        // Save images
                        await UploadImagesAsyncForCorrective(CorrectiveAction.CarID);
                        // The pictures were inserted as NOT SYNCED by the offline branch of the
                        // upload, if it ran offline too.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Data Updated Successfully in Local Database");
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including HTTP and SQLite errors, ends here. The
                // error is shown, and the window stays open.
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Click handler: the loading overlay covers the window while the save runs and is hidden
        /// once it returns, whether the save finished, failed validation or hit an exception inside
        /// its try.
        /// </summary>
        private async void saveCorrectiveActionBtn_Click(object sender, RoutedEventArgs e)
        {
            loadingGrid2.Visibility = Visibility.Visible;
            await SendJsonDataAsyncForCorrectiveActions();
            loadingGrid2.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// Reads the whole file asynchronously into a buffer of the file's length and returns its
        /// Base64 text, about 4/3 of the size: a 30,000-byte file becomes 40,000 characters. Any
        /// error is written to the console and null is returned.
        /// </summary>
        private async Task<string> ConvertImageToBase64(string imagePath)
        {
            try
            {
                using (FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
                {
                    byte[] imageBytes = new byte[fileStream.Length];
                    await fileStream.ReadAsync(imageBytes, 0, imageBytes.Length);
                    return Convert.ToBase64String(imageBytes);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error converting image to Base64: " + ex.Message);
                return null;  // Return null if there’s an issue reading the file
            }
        }

        /// <summary>
        /// Returns one more than the largest SyncId in Corrective_Actions_Pictures, compared as
        /// integers. Example: SyncIds "3", "10" and "7" give 10 and so 11, where a text comparison
        /// would pick "7". An empty table gives NULL and so 1. SQLite casts non-numeric text to 0,
        /// and a maximum beyond int range fails TryParse and also gives 1.
        /// </summary>
        private async Task<int> GetNextSyncIdAsyncCorrectivePicture()
        {
            int maxSyncId = 0;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                // The cast is needed because SyncId is stored as text in this table, as the string
                // values written elsewhere show.
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM Corrective_Actions_Pictures";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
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
            return maxSyncId + 1; // Increment for the next unique SyncId
        }

        /// <summary>
        /// Returns the file's bytes. An empty path or a missing file throws from outside the try,
        /// so those cases reach the caller; only a failure during the read itself is turned into
        /// null.
        /// </summary>
        public byte[] ConvertImageToBinary(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                throw new ArgumentException("Image path cannot be null or empty.", nameof(imagePath));
            }

            if (!File.Exists(imagePath))
            {
                throw new FileNotFoundException("Image file not found.", imagePath);
            }

            try
            {
                // Read the image as a byte array
                return File.ReadAllBytes(imagePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred while converting the image to binary: {ex.Message}");
                return null;
            }
        }
        /// <summary>
        /// Lets the user pick images and adds a tile and a record per file without storing
        /// anything. The limit counts every tile already in ImagesPanel2, loaded or picked: 2 shown
        /// plus 3 picked is 5 and rejects the whole selection with a message, while 2 plus 2
        /// accepts all. The method is async void, so callers do not wait for the records to be
        /// built.
        /// </summary>
        public async void SelectCorrectiveImages()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg|All files (*.*)|*.*",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                int existingImagesCount = ImagesPanel2.Children.Count;
                string[] selectedFiles = openFileDialog.FileNames;

                if (existingImagesCount + selectedFiles.Length > 4) // **Limit is 4**
                {
                    ImageLimitMessage2.Text = "Maximum 4 images are allowed.";
                    ImageLimitMessage2.Visibility = Visibility.Visible;

                    return;
                }

                // The message is hidden only once a selection fits, so it stays visible until the
                // next accepted pick.
                ImageLimitMessage2.Visibility = Visibility.Collapsed;



                // The break below is a second guard; after the check above the whole selection
                // already fits.
                foreach (var fileName in selectedFiles)
                {
                    // **STOP adding images if limit reached**
                    if (ImagesPanel2.Children.Count >= 4)
                        break;

                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(fileName);
                    bitmap.EndInit();

                    var image = new Image
                    {
                        Source = bitmap,
                        Width = 65,
                        Height = 65,
                        Margin = new Thickness(5)
                    };

                    var deleteIcon = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.png")),
                        Width = 16,
                        Height = 16,
                        Margin = new Thickness(0)
                    };

                    var deleteButton = new Button
                    {
                        Content = deleteIcon,
                        Width = 24,
                        Height = 24,
                        Margin = new Thickness(5),
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Tag = fileName
                    };

                    // Removes the tile and the first record whose PicturePath equals this file; if
                    // the same file was picked twice, each click removes the first such record.
                    deleteButton.Click += (s, e) =>
                    {
                        var button = s as Button;
                        string fileToDelete = button.Tag.ToString();
                        var container = button.Parent as StackPanel;

                        ImagesPanel2.Children.Remove(container);

                        var imageToRemove = SelectedCorrectiveImages.FirstOrDefault(img => img.PicturePath == fileToDelete);
                        if (imageToRemove != null)
                        {
                            SelectedCorrectiveImages.Remove(imageToRemove);
                        }
                    };

                    var imageContainer = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(5)
                    };

                    imageContainer.Children.Add(image);
                    imageContainer.Children.Add(deleteButton);
                    // The tile is added before the awaits, so ImagesPanel2 already counts it while
                    // its record is still being built.
                    ImagesPanel2.Children.Add(imageContainer);
                    // Provisional: no row is inserted while picking, so every pick gets the same
                    // value; UploadImagesAsyncForCorrective reassigns consecutive SyncIds before
                    // storing.
                    int newSyncId = await GetNextSyncIdAsyncCorrectivePicture();
                    // The file is read twice, once as Base64 text and once as raw bytes, and both
                    // go into the record.
                    string imageBase64 = await ConvertImageToBase64(fileName);
                    byte[] imageBinary = ConvertImageToBinary(fileName);
                    base64img = imageBase64;

                    // car_pic_ID 0 marks the picture as not on the server. CarID is copied now,
                    // but the upload uses CorrectiveAction.CarID at save time, so the server id
                    // set during the save wins.
                    var imageDetails = new CorrectiveActionsPicturesResponse.CorrectiveActionPictures
                    {
                        SyncId = newSyncId.ToString(),
                        car_pic_ID = 0,
                        PicturePath = fileName,
                        PictureName = System.IO.Path.GetFileName(fileName),
                        CarID = CorrectiveAction.CarID,
                        ImageBase64 = imageBase64, // Store converted Base64 image
                        CreatedOn = DateTime.Now,
                        ModifiedOn = DateTime.Now,
                        ThumbnailPath = "",
                        CreatedById = LoginModel.ID,
                        ModifiedById = LoginModel.ID,
                        CreatedByName = LoginModel.Username,
                        ModifiedByName = LoginModel.Username,
                        CarImageBinary = imageBinary,
                    };

                    SelectedCorrectiveImages.Add(imageDetails);
                }

            }
        }

        /// <summary>
        /// Returns the SyncId of the first action whose ExItemInspectionSyncId matches, or an empty
        /// string when none does or the column is NULL.
        /// </summary>
        private async Task<string> GetSyncIdForCorrectiveActionAsync(string exItemInspectionSyncId)
        {
            string syncId = string.Empty;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync(); // Open asynchronously
                string query = @"
        SELECT SyncId 
        FROM Corrective_Actions 
        WHERE ExItemInspectionSyncId = @ExCorrectiveSyncId";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExCorrectiveSyncId", exItemInspectionSyncId);

                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }
                }
            }

            return syncId;
        }

        /// <summary>
        /// Stores every entry of SelectedCorrectiveImages against CorrectiveAction.CarID and
        /// CorrectiveAction.SyncId. SyncIds are renumbered from the next free one: with a maximum
        /// of 10, three images get 11, 12 and 13. Online, each image is posted separately; a
        /// success with a reply inserts a SYNCED row and then sets its server id, and a failed
        /// status shows a message and moves on without a local row. Offline, each image is inserted
        /// as NOT SYNCED. The collection is not cleared afterwards.
        /// </summary>
        public async Task UploadImagesAsyncForCorrective(int ItemId)
        {
            // Get the next available SyncId
            int currentSyncId = await GetNextSyncIdAsyncCorrectivePicture();
            if (InternetChecker.CheckForInternetConnection())
            {
                // Iterate over each image in SelectedCorrectiveImages
                foreach (var imageDetails in SelectedCorrectiveImages)
                {
                    // Set the current SyncId
                    imageDetails.SyncId = currentSyncId.ToString();
                    // The counter advances even if this image's upload fails, so a failed image
                    // uses up a number.
                    currentSyncId++;

                    // Prepare the API payload
                    var payload = new
                    {
                        details = new ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures>
                        {
                            new CorrectiveActionsPicturesResponse.CorrectiveActionPictures
                            {
                                SyncId = imageDetails.SyncId,
                                car_pic_ID = imageDetails.car_pic_ID,
                                PicturePath = imageDetails.PicturePath,
                                PictureName = imageDetails.PictureName,
                                CarID = CorrectiveAction.CarID,
                                ImageBase64 = imageDetails.ImageBase64,
                                CreatedOn = imageDetails.CreatedOn,
                                ModifiedOn = imageDetails.ModifiedOn,
                                ThumbnailPath = imageDetails.ThumbnailPath,
                                CreatedById = imageDetails.CreatedById,
                                ModifiedById = imageDetails.ModifiedById,
                                CreatedByName = imageDetails.CreatedByName,
                                ModifiedByName = imageDetails.ModifiedByName,
                                CarImageBinary = imageDetails.CarImageBinary,
                            }
                        }
                    };

                    // A new client per image; each request is independent, so one failure does not
                    // stop the rest.
                    using (HttpClient httpClient = new HttpClient())
                    {
                        // Convert the payload to JSON
                        string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(payload);
                        string apiUrl = $"{Properties.Settings.Default.IP}/api/correctiveActionPictures/saveCorrectiveActionPictures";
                        StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                        // Make the API call
                        var response = await httpClient.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode)
                        {
                            // Parse the API response
                            string responseContent = await response.Content.ReadAsStringAsync();
                            var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                            // A success with an empty or null reply stores nothing locally for
                            // this image.
                            if (responseObject != null && responseObject.Count > 0)
                            {
                                int entityId = responseObject[0].EntityId;

                                // Insert into the local database
                                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    await connection.OpenAsync(); // Open asynchronously
                                    // car_pic_ID is left out of this insert and set just after by
                                    // UpdateCorrectivePictureIdInDatabaseAsync, keyed by the
                                    // SyncId written here.
                                    string insertQuery = @"INSERT INTO Corrective_Actions_Pictures(SyncId, PicturePath, PictureName, CarID, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName,CarImageBinary,SyncStatus,ExCorrectiveSyncId)
                           VALUES (@SyncId, @PicturePath, @PictureName, @CarID, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName,@CarImageBinary,@SyncStatus, @ExCorrectiveSyncId)";

                                    using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                    {
                                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                        command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                                        command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                                        command.Parameters.AddWithValue("@CarID", CorrectiveAction.CarID);
                                        command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                                        command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                                        command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                                        command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                                        command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                                        command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                                        command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                                        command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                                        command.Parameters.AddWithValue("@CarImageBinary", imageDetails.CarImageBinary);
                                        // Links the picture to its action by SyncId, the key used
                                        // by the offline query in RetrievePicturesForCorrective
                                        // and by the relink after an online save.
                                        command.Parameters.AddWithValue("@ExCorrectiveSyncId", CorrectiveAction.SyncId);
                                        command.Parameters.AddWithValue("@SyncStatus", "SYNCED");
                                        await command.ExecuteNonQueryAsync(); // Execute asynchronously
                                    }
                                    // Runs after this command is done; it opens its own connection
                                    // while this one is still open.
                                    await UpdateCorrectivePictureIdInDatabaseAsync(imageDetails.SyncId, entityId);
                                }
                            }
                        }
                        else
                        {
                            // Handle errors
                            MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                        }
                    }
                }
            }
            else
            {
                // Offline functionality
                foreach (var imageDetails in SelectedCorrectiveImages)
                {
                    // Same renumbering as online, so SyncIds stay unique among the new rows.
                    imageDetails.SyncId = currentSyncId.ToString();
                    currentSyncId++;
                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        await connection.OpenAsync(); // Open asynchronously
                        string insertQuery = @"INSERT INTO Corrective_Actions_Pictures(SyncId, car_pic_ID, PicturePath, PictureName, CarID, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName,CarImageBinary,SyncStatus,ExCorrectiveSyncId)
                VALUES (@SyncId, @car_pic_ID, @PicturePath, @PictureName, @CarID, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName,@CarImageBinary,@SyncStatus, @ExCorrectiveSyncId)";
                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                            // Picked images carry 0 here, which the delete path reads as not on
                            // the server.
                            command.Parameters.AddWithValue("@car_pic_ID", imageDetails.car_pic_ID);
                            command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                            command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                            command.Parameters.AddWithValue("@CarID", CorrectiveAction.CarID);
                            command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                            command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                            command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                            command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                            command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                            command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                            command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                            command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                            command.Parameters.AddWithValue("@CarImageBinary", imageDetails.CarImageBinary);
                            command.Parameters.AddWithValue("@ExCorrectiveSyncId", CorrectiveAction.SyncId);
                            command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");
                            await command.ExecuteNonQueryAsync(); // Execute asynchronously
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes the server id into car_pic_ID for every row with the given SyncId. A failure
        /// shows a message and is not passed on, so the upload loop continues.
        /// </summary>
        private async Task UpdateCorrectivePictureIdInDatabaseAsync(string syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync(); // Open asynchronously
                    string updateQuery = "UPDATE Corrective_Actions_Pictures SET car_pic_ID = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync(); // Execute asynchronously
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Starts the async void picker without waiting; the click returns at the first await
        /// inside it.
        /// </summary>
        private void uploadCorrectiveImg_Click(object sender, RoutedEventArgs e)
        {
            SelectCorrectiveImages();
        }

        /// <summary>
        /// Rebuilds the corrective-action view in the main menu: a new view is created and loaded
        /// first, then placed into MainMenu.contentControl. Any exception is shown in a message
        /// rather than thrown.
        /// </summary>
        public void InventoryItemInspections()
        {
            try
            {
                // Load the new UserControl into the ContentControl
                var correctiveActionView = new CorrectiveAction();
                correctiveActionView.LoadData();

                string selectQuery = "Select * from Corrective_Actions";
                // The shown view is only swapped when this check returns 1 and a MainMenu window
                // is open.
                if (DataAccess.DataChecker(selectQuery) == 1)
                {
                    DataTable dt = DataAccess.GetDataTable(selectQuery);

                    var mainWindow = Application.Current.Windows.OfType<MainMenu>().FirstOrDefault();
                    if (mainWindow != null)
                    {
                        mainWindow.contentControl.Content = correctiveActionView;
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Thin wrapper used after an online save and on close.
        /// </summary>
        private void RefreshInventoryData()
        {
            InventoryItemInspections();

        }
        /// <summary>
        /// Closed handler: reloads the main menu's corrective-action view, so edits saved by either
        /// branch show once this window is gone.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            RefreshInventoryData();


        }

    }
}
