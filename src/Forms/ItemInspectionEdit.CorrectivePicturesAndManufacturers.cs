/*
 * Shows the pictures stored locally for one corrective action, each with its own delete button,
 * and maintains the manufacturer lists for item types. A picture is read from the SQLite table
 * Corrective_Actions_Pictures. When online, deleting posts the picture to the server and then
 * removes its local row. When offline, only rows with no server id (car_pic_ID of 0) can be
 * removed. Saving a manufacturer works the same way: online it posts to the server, writes a
 * SYNCED local row, reloads the ItemTypeManufacturer table from the API and refreshes both
 * manufacturer lists. Offline it inserts NOT SYNCED rows into Manufacture and
 * ItemTypeManufacturer, using sync ids worked out from the local tables before the connectivity
 * check.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionsPicturesResponse;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.HelperMethods;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xaml;
using Path = System.IO.Path;


namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    /// 
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Rebuilds ImagesPanel2 from the database for the given corrective action. Each picture
        /// gets a horizontal container holding a 100x100 thumbnail and a delete button, and the
        /// button's Tag carries the picture record.
        /// </summary>
        public void LoadImagesForCorrective(int correctiveActionId)
        {
            var correctiveActionPictures = RetrievePicturesForCorrective(correctiveActionId);
            // The panel is cleared before the new containers are added, so calling this again
            // replaces the old thumbnails instead of adding copies of them.
            ImagesPanel2.Children.Clear();

            // An empty result leaves the panel empty. A picture whose PicturePath was NULL has a
            // null BitmapImage, so its Image control is blank but it still gets a delete button.
            foreach (var pictureInfo in correctiveActionPictures)
            {
                // Create a panel to hold the image and delete button
                StackPanel imageContainer = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                };

                Image img = new Image
                {
                    Source = pictureInfo.BitmapImage,
                    Width = 100,
                    Height = 100,
                    Margin = new Thickness(5)
                };

                // The Tag holds the picture record so that the click handler can read it back
                // without capturing the loop variable.
                Button deleteButton = new Button
                {
                    Margin = new Thickness(5),
                    Tag = pictureInfo,
                    Width = 30,
                    Height = 30,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0)
                };

                // Create the image for the button
                Image deleteImage = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.png", UriKind.RelativeOrAbsolute)),
                    Width = 16,
                    Height = 16
                };

                deleteButton.Content = deleteImage;

                // Add an event handler for deletion
                deleteButton.Click += async (sender, e) =>
                {
                    Button btn = sender as Button;
                    // A missing or wrongly typed Tag makes imgToDelete null, and the click then
                    // does nothing.
                    var imgToDelete = btn?.Tag as CorrectiveActionPictures;

                    if (imgToDelete != null)
                    {
                        MessageBoxResult result = MessageBox.Show("Are you sure you want to delete this picture?", "Delete Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                        if (result == MessageBoxResult.Yes)
                        {
                            // The loading overlay covers the await. The delete is sent as a list
                            // with a single picture, so an online request deletes exactly that
                            // one.
                            loadingGrid2.Visibility = Visibility.Visible;
                            bool isDeleted = await DeleteCorrectiveImageAsync(new List<CorrectiveActionPictures> { imgToDelete });
                            loadingGrid2.Visibility = Visibility.Collapsed;

                            // The UI and SelectedCorrectiveImages change only after a confirmed
                            // delete. On failure the thumbnail stays, and the error has already
                            // been shown by DeleteCorrectiveImageAsync.
                            if (isDeleted)
                            {
                                // Remove image container from UI
                                ImagesPanel2.Children.Remove(imageContainer);

                                // Remove the deleted image from the collection so it won't be passed to the API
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

                // Add the image and delete button to the container
                imageContainer.Children.Add(img);
                imageContainer.Children.Add(deleteButton);

                // Add the container to the main panel
                ImagesPanel2.Children.Add(imageContainer);
            }
        }

        /// <summary>
        /// Reads every Corrective_Actions_Pictures row whose ExCorrectiveSyncId equals the argument
        /// and maps it into an ObservableCollection. With no matching rows it returns an empty
        /// collection, never null.
        /// </summary>
        public static ObservableCollection<CorrectiveActionPictures> RetrievePicturesForCorrective(int correctiveActionId)
        {
            ObservableCollection<CorrectiveActionPictures> correctiveActionPictures = new ObservableCollection<CorrectiveActionPictures>();

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                using SQLiteCommand command = new SQLiteCommand("SELECT Id, car_pic_ID, carID, LocalCarId, PictureName, PicturePath, CreatedOn, ModifiedOn, CreatedById, ModifiedById, SyncId, IsDeleted, ThumbnailPath, IsUpdated, CarImageBinary, ImageBase64, SyncStatus, CreatedByName, ModifiedByName, ExCorrectiveSyncId FROM Corrective_Actions_Pictures WHERE ExCorrectiveSyncId = @correctiveActionId", connection);
                command.Parameters.AddWithValue("@correctiveActionId", correctiveActionId);
                using SQLiteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // Each NULL column falls back to a default: 0 for ids, string.Empty for text,
                    // DateTime.MinValue for dates and null for BitmapImage. A row with a NULL
                    // car_pic_ID therefore looks like a local-only picture to the delete logic.
                    var pictureInfo = new CorrectiveActionPictures
                    {
                        SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                        car_pic_ID = reader["car_pic_ID"] != DBNull.Value ? Convert.ToInt32(reader["car_pic_ID"]) : 0,
                        Id = reader["Id"] != DBNull.Value ? Convert.ToInt32(reader["Id"]) : 0,
                        CarID = reader["carID"] != DBNull.Value ? Convert.ToInt32(reader["carID"]) : 0,
                        ExCorrectiveSyncId = reader["ExCorrectiveSyncId"] != DBNull.Value ? reader["ExCorrectiveSyncId"].ToString() : string.Empty,
                        PicturePath = reader["PicturePath"] != DBNull.Value ? reader["PicturePath"].ToString() : string.Empty,
                        BitmapImage = reader["PicturePath"] != DBNull.Value ? new BitmapImage(new Uri(reader["PicturePath"].ToString(), UriKind.RelativeOrAbsolute)) : null,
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

                    correctiveActionPictures.Add(pictureInfo);
                }
            }

            return correctiveActionPictures;
        }

        /// <summary>
        /// Returns true when the pictures were removed and false otherwise. The two branches
        /// differ: online, the server is asked first and local rows follow. Offline, only pictures
        /// with car_pic_ID 0 are deleted locally.
        /// </summary>
        private async Task<bool> DeleteCorrectiveImageAsync(List<CorrectiveActionPictures> pictures)
        {
            // The connectivity check picks the branch once per call. Every picture in the list
            // follows the same path.
            if (InternetChecker.CheckForInternetConnection())
            {
                using HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/CorrectiveActionPictures/DeleteCorectiveImage";
                bool allDeleted = true;

                // Every picture in the list goes into a single POST body under Data, so the server
                // either accepts or rejects the whole batch in one response.
                var requestPayload = new
                {
                    Data = pictures.Select(p => new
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
                        p.ImageBase64
                    }).ToList()
                };

                string jsonPayload = JsonConvert.SerializeObject(requestPayload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                try
                {
                    // The request and all of the local deletes sit inside the try. An HTTP failure
                    // or a SQLite error therefore shows the exception message and returns false,
                    // even when the server has already deleted the picture.
                    var response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();
                            // Local rows are deleted only after a success status. Each row is
                            // matched by SyncId when it has no server id (car_pic_ID 0) and by
                            // car_pic_ID otherwise.
                            foreach (var picture in pictures)
                            {
                                if (picture.car_pic_ID == 0)
                                {
                                    SQLiteCommand command = new SQLiteCommand("DELETE FROM Corrective_Actions_Pictures WHERE SyncId = @SyncId", connection);
                                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                    command.ExecuteNonQuery();
                                }
                                else
                                {
                                    SQLiteCommand command = new SQLiteCommand("DELETE FROM Corrective_Actions_Pictures WHERE car_pic_ID = @car_pic_ID", connection);
                                    command.Parameters.AddWithValue("@car_pic_ID", picture.car_pic_ID);
                                    command.ExecuteNonQuery();
                                }
                            }

                        }
                    }
                    else
                    {
                        // A non-success status leaves every local row in place and reports the
                        // status code and reason phrase.
                        MessageBox.Show($"Error deleting image: {response.StatusCode} - {response.ReasonPhrase}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        allDeleted = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Exception: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    allDeleted = false;
                }

                // Online, the result is false only after an error status or an exception.
                // Otherwise it is true.
                return allDeleted;
            }

            else
            {
                // Offline, pictures are processed in list order, and each local-only one is
                // deleted at once.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();
                    foreach (var picture in pictures)
                    {
                        // For example, with the list [A(car_pic_ID 0), B(car_pic_ID 7)], A's row
                        // is deleted, then B stops the loop and false is returned, while A stays
                        // deleted.
                        if(picture.car_pic_ID == 0)
                        {
                            SQLiteCommand command = new SQLiteCommand("DELETE FROM Corrective_Actions_Pictures WHERE SyncId = @SyncId", connection);
                            command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            // A picture that already has a server id cannot be deleted offline.
                            // The loop ends here and any later pictures in the list are skipped.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Can't Delete Picture, It is Saved on Server");
                            return false;
                        }
                    }

                }
            }
            // Reached only offline when every picture had car_pic_ID 0, which includes an empty
            // list.
            return true;

        }

        /// <summary>
        /// Replaces the whole local ItemTypeManufacturer table with the server's list of item type
        /// and manufacturer pairs, one parameterized insert per entry.
        /// </summary>
        private async Task ExItemTypeManufacturerAPI()
        {
            // The table is emptied before the request is made. If the request fails, returns no
            // list or throws, the table stays empty until a later call succeeds.
            ClearDataBase.DeleteTable("ItemTypeManufacturer");
            int Number = 0;
            string apiUrl = Properties.Settings.Default.IP + "/api/itemTypeManufacturer/getAllItemTypesManufacturer";

            using (HttpClient httpClient = new HttpClient())
            {
                // An exception from GetAsync is not caught here. When this runs from
                // SaveManufacture, it ends in the catch of saveManufactureBtn_Click.
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse.Root itemTypeResponse = JsonConvert.DeserializeObject<ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse.Root>(responseContent);

                    // Both a null body and a body without ItemType_M_List are reported as "No Data
                    // Found", and nothing is inserted.
                    if (itemTypeResponse != null && itemTypeResponse.ItemType_M_List != null)
                    {
                        foreach (var manufacturer in itemTypeResponse.ItemType_M_List)
                        {
                            Number++;

                            string insertQuery = "INSERT INTO ItemTypeManufacturer (ItemTypeManufactureId, ManufactureId, ManufactureName, ItemTypeId, ItemTypeName, SyncId) VALUES (@ItemTypeManufactureId, @ManufactureId, @ManufactureName, @ItemTypeId, @ItemTypeName, @SyncId)";

                            List<SQLiteParameter> paramList = new List<SQLiteParameter>();

                            paramList.Add(new SQLiteParameter("@ItemTypeManufactureId", manufacturer.ItemTypeManufactureId));
                            paramList.Add(new SQLiteParameter("@ManufactureId", manufacturer.ManufactureId));
                            paramList.Add(new SQLiteParameter("@ManufactureName", manufacturer.ManufactureName));
                            paramList.Add(new SQLiteParameter("@ItemTypeId", manufacturer.ItemTypeId));
                            paramList.Add(new SQLiteParameter("@ItemTypeName", manufacturer.ItemTypeName));
                            paramList.Add(new SQLiteParameter("@SyncId", manufacturer.SyncId));
                            // Each insert goes through DataAccess.ExecuteSQLParameterized on its
                            // own, so a failure part-way keeps the rows already written.
                            DataAccess.ExecuteSQLParameterized(insertQuery, paramList);
                        }
                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error, Failed to deserialize JSON response - No Data Found");
                    }
                }
                else
                {
                    // A non-success status is reported with its code and reason phrase, and
                    // nothing is inserted.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                }
            }
        }








        /// <summary>
        /// Reloads the manufacturer list box for the item type chosen in the combo box.
        /// </summary>
        private void CombItemTypes_Manufactures_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItemType = CombItemTypes_Manufactures.SelectedItem as ItemTypeResponse.ItemTypeList;
            // A missing selection and a null ItemTypeID both become the sentinel -1.
            int? selectedItemTypeId = selectedItemType?.ItemTypeID ?? -1;
            if (selectedItemTypeId != -1)
            {
                PopulateManufacturersForListBox(selectedItemTypeId.Value);
            }
            else
            {
                // With no usable item type, only the Manufactures collection is cleared.
                // ManufacturersListBox keeps whatever it showed before.
                Manufactures.Clear();
            }
        }

        /// <summary>
        /// Checks the popup's input, runs SaveManufacture behind loadingGrid4 and closes the popup
        /// when it finishes without throwing.
        /// </summary>
        private async void saveManufactureBtn_Click(object sender, RoutedEventArgs e)
        {
            string newManufacturerName = manufacturerTextBox.Text;
            ItemTypeResponse.ItemTypeList selectedItem = CombItemTypes_Manufactures.SelectedItem as ItemTypeResponse.ItemTypeList;
            // The item type is checked before the name, so with both missing only the item type
            // message appears.
            if (selectedItem == null)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Validations, Please select an item type.");
                return;
            }

            // Names that are empty or whitespace only are rejected. The name is otherwise passed
            // through untrimmed.
            if (string.IsNullOrWhiteSpace(newManufacturerName))
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Validations, Please Enter Manufacture.");
                return;
            }
            int? selectedItemTypeId = selectedItem?.ItemTypeID ?? -1;
            try
            {
               
                    // SaveManufacture shows its own messages for HTTP error statuses and returns
                    // normally after them, so the popup also closes in that case.
                    loadingGrid4.Visibility = Visibility.Visible;
                    await SaveManufacture();
                  ManufacturePopup.IsOpen = false;
                    this.IsEnabled = true;
                    loadingGrid4.Visibility = Visibility.Collapsed;

            }
            catch (Exception ex)
            {
                // Handle any exceptions that may occur during the saving process
                loadingGrid4.Visibility = Visibility.Collapsed;
                // After an exception the overlay is hidden but the popup stays open, so the user
                // can retry.
                AnimatedMessageBox.ShowAnimatedMessageBox($"An error occurred: {ex.Message}");
            }
        }

        /// <summary>
        /// Fills ManufacturersListBox with the manufacturers that GetManufacturersForItemType
        /// returns for the given item type id.
        /// </summary>
        private void PopulateManufacturersForListBox(int itemTypeId)
        {
            // Items are cleared first, so each call shows only the manufacturers of this item
            // type.
            ManufacturersListBox.Items.Clear();

            List<ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse.ItemTypeManufacturer> manufacturers = GetManufacturersForItemType(itemTypeId);
            foreach (var manufacturer in manufacturers)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = manufacturer.ManufactureName;
                // The ListBoxItem shows the manufacturer name, and its Tag keeps ManufactureId for
                // code that reads the selected item.
                item.Tag = manufacturer.ManufactureId;
                ManufacturersListBox.Items.Add(item);
            }

            // Select the first item by default
            if (ManufacturersListBox.Items.Count > 0)
            {
                // The first manufacturer is preselected. An empty list leaves nothing selected.
                ManufacturersListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Closes the manufacturer popup without saving and re-enables the window.
        /// </summary>
        private void CancelManufacturePopup_Click(object sender, RoutedEventArgs e)
        {
            ManufacturePopup.IsOpen = false;
            this.IsEnabled = true;
        }

        /// <summary>
        /// Adds the name from manufacturerTextBox for the item type selected in the combo box. The
        /// caller must already have checked that an item type is selected, because selectedItem is
        /// dereferenced without a null check.
        /// </summary>
        private async Task SaveManufacture()
        {
            HelperClassForImportingData helperClassForImporting = new HelperClassForImportingData();
            DateTime currentDateTime = DateTime.Now;
            string userId = LoginModel.ID;

            string newManufacturerName = manufacturerTextBox.Text;
            ItemTypeResponse.ItemTypeList selectedItem = CombItemTypes_Manufactures.SelectedItem as ItemTypeResponse.ItemTypeList;
            // Both sync ids are worked out before the connectivity check, so the offline branch
            // gets them as well. Each one is one more than the highest value currently stored.
            int newSyncId = await GetNextSyncIdForManufactureAsync();
            int newItemTypeManufactureSyncId = await GetNextSyncIdForItemTypeManufactureAsync();
            if (InternetChecker.CheckForInternetConnection())
            {

                // The new manufacturer is sent with ManufactureId 0 and ItemTypeManufactureId 0.
                // The server assigns the real ids, and the local sync id lets its reply be
                // matched.
                var manufactureData = new
                {
                    ManufactureData = new List<ExInspectionSurveyApp.APIResponses.ManufactureResponse.Manufacture>
                    {
                        new ExInspectionSurveyApp.APIResponses.ManufactureResponse.Manufacture
                        {
                            ManufactureId = 0,
                            ManufactureName = newManufacturerName,
                            ItemtypeId = selectedItem.ItemTypeID,
                            ItemtypeIdlist = new List<int> { selectedItem.ItemTypeID.Value },
                            SyncId = newSyncId.ToString(),
                            Address = "",
                            ClientID = null,
                            ItemTypeManufacture = new List<ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse.ItemTypeManufacturer>()
                            {
                                new ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse.ItemTypeManufacturer()
                                {
                                    ItemTypeManufactureId = 0,
                                    ManufactureId = 0,
                                    ItemTypeId = selectedItem.ItemTypeID,
                                    ManufactureName = newManufacturerName,
                                    ItemTypeName = selectedItem.Name
                                }
                            }
                        }
                    }

                };

                using (HttpClient httpClient = new HttpClient())
                {

                    // Serialize the manufacture data to JSON
                    string jsonData = JsonConvert.SerializeObject(manufactureData);

                    string apiUrl = Properties.Settings.Default.IP + "/api/manufacturer/saveManufacturer";
                    var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");
                    // An exception from PostAsync, or from the local writes below, propagates to
                    // the click handler's catch.
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        // Handle success
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                        // The local Manufacture row is written only when the server's reply
                        // contains at least one entry.
                        if (responseObject.Count > 0)
                        {
                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();

                                string insertQuery = @"INSERT INTO Manufacture(ManufactureName,ItemtypeId,ItemtypeName,SyncId,SyncStatus) 
                       VALUES (@ManufactureName,@ItemtypeId,@ItemtypeName,@SyncId, @SyncStatus)";

                                using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                {

                                    command.Parameters.AddWithValue("@ManufactureName", newManufacturerName);
                                    command.Parameters.AddWithValue("@ItemtypeId", selectedItem.ItemTypeID);
                                    command.Parameters.AddWithValue("@ItemtypeName", selectedItem.Name);
                                    command.Parameters.AddWithValue("@SyncId", newSyncId);
                                    // The row is marked SYNCED and carries newSyncId.
                                    // ManufactureId is left out of the insert here.
                                    command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                    await command.ExecuteNonQueryAsync();

                                }
                            }

                            // Only the first entry of the reply is used. Its SyncId and EntityId
                            // go to UpdateManufactureIdInDatabase.
                            SyncResponse syncResponse = responseObject[0];


                            int entityId = syncResponse.EntityId;


                            helperClassForImporting.UpdateManufactureIdInDatabase(syncResponse.SyncId, entityId);
                        }
                        // The success message and the refresh below run even when the reply list
                        // was empty and no local row was written.
                        AnimatedMessageBox.ShowAnimatedMessageBox("New Manufacturer Added Successfully!");

                        // The server's list is reloaded before the two lists are refreshed, so
                        // that PopulateManufacturersForListBox sees the new pair in
                        // ItemTypeManufacturer.
                        await ExItemTypeManufacturerAPI();
                        PopulateManufacturersForListBox(selectedItem.ItemTypeID.Value);
                        PopulateManufacturers(selectedItem.ItemTypeID.Value);
                    }
                    else
                    {
                        // An error status writes nothing locally, and the popup is then closed by
                        // the caller.
                        MessageBox.Show(string.Format("Error: {0} - {1}", response.StatusCode, response.ReasonPhrase));
                    }
                }
            }
            else
            {


                // The offline branch reads the combo box selection again. selectedItemTypeID
                // becomes -1 when there is no selection or ItemTypeID is null.
                ItemTypeResponse.ItemTypeList selectedItem2 = CombItemTypes_Manufactures.SelectedItem != null ? CombItemTypes_Manufactures.SelectedItem as ItemTypeResponse.ItemTypeList : null;
                int selectedItemTypeID = selectedItem2?.ItemTypeID ?? -1;

                // The item type's syncId is stored as ExItemTypeSyncId on both offline rows,
                // linking them to their item type by sync id instead of by server id.
                var ItemTypeSyncId = selectedItem2 != null ? selectedItem.syncId.ToString() : null;
                var selectedItemTypeName = selectedItem2.Name;

                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Offline, the Manufacture row is inserted with ManufactureId 0 and SyncStatus
                    // NOT SYNCED. It keeps newSyncId, the same value an online save would have
                    // sent.
                    string insertQuery = @"INSERT INTO Manufacture(ManufactureId,ManufactureName,ItemtypeId,ItemtypeName,SyncId,SyncStatus,ExItemTypeSyncId) 
                       VALUES (@ManufactureId,@ManufactureName,@ItemtypeId,@ItemtypeName,@SyncId, @SyncStatus,@ExItemTypeSyncId)";

                    using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                    {
                        command.Parameters.AddWithValue("@ManufactureId", 0);
                        command.Parameters.AddWithValue("@ManufactureName", newManufacturerName);
                        command.Parameters.AddWithValue("@ItemtypeId", selectedItem.ItemTypeID);
                        command.Parameters.AddWithValue("@ItemtypeName", selectedItem.Name);
                        command.Parameters.AddWithValue("@SyncId", newSyncId);
                        command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId);
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                        await command.ExecuteNonQueryAsync();
                    }
                }

                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // A matching ItemTypeManufacturer row is also written offline, with both ids
                    // 0, its own sync id from GetNextSyncIdForItemTypeManufactureAsync and status
                    // NOT SYNCED.
                    string insertQuery = @"INSERT INTO ItemTypeManufacturer(ItemTypeManufactureId,ManufactureId,ManufactureName,ItemTypeId,ItemTypeName,SyncId,SyncStatus,ExItemTypeSyncId) 
                       VALUES (@ItemTypeManufactureId,@ManufactureId,@ManufactureName,@ItemTypeId,@ItemTypeName,@SyncId, @SyncStatus,@ExItemTypeSyncId)";

                    using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                    {
                        command.Parameters.AddWithValue("@ItemTypeManufactureId", 0);
                        command.Parameters.AddWithValue("@ManufactureId", 0);
                        command.Parameters.AddWithValue("@ManufactureName", newManufacturerName);
                        command.Parameters.AddWithValue("@ItemTypeId", selectedItem.ItemTypeID);
                        command.Parameters.AddWithValue("@ItemTypeName", selectedItem.Name);
                        command.Parameters.AddWithValue("@SyncId", newItemTypeManufactureSyncId);
                        command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId);
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                        await command.ExecuteNonQueryAsync();
                    }
                }

                // Both lists are refreshed from the local tables, so the unsynced manufacturer
                // appears at once.
                PopulateManufacturers(selectedItemTypeID);
                PopulateManufacturersForListBox(selectedItem.ItemTypeID.Value);

                // This message is shown after the local save has already finished, so offline the
                // data is kept locally even though the text only asks for a connection.
                AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Please Connect To  Internet!! ");
            }
        }

        /// <summary>
        /// Works out the next manufacturer sync id as the highest numeric SyncId in Manufacture
        /// plus one. Rows of every sync status are included.
        /// </summary>
        public async Task<int> GetNextSyncIdForManufactureAsync()
        {
            int maxSyncId = 0;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // The cast makes the maximum numeric instead of textual. For example, with SyncIds
                // "3" and "10", text ordering would give "3", but the cast gives 10, so the method
                // returns 11.
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM Manufacture";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    // An empty table makes MAX return NULL, which arrives as DBNull, so maxSyncId
                    // stays 0 and the method returns 1. A result that fails int.TryParse also
                    // leaves 0.
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        int parsedSyncId;
                        if (int.TryParse(syncIdString, out parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1; // Increment by 1 to get the next available ID
        }
    }
}
