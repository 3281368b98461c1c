/*
 * Fills the inspection-edit window's lookup combo boxes, shows and deletes item pictures, and
 * reacts when an item type is chosen. Most combo lists come from helperClass loaders, while
 * pass/fail conditions, pictures, sections, manufacturers and locations are read from the local
 * SQLite database on each call. Choosing an entry in CombItemTypes drives PopulateManufacturers
 * and BindSectionsToVerticalTabsAsync, and the section ids those tabs carry are what
 * VerticalTabs_SelectionChanged reads. Picture rows become image tiles in ImagesPanel; each tile's
 * delete button goes through DeleteImageAsync, which posts to the server API before removing the
 * local row when online, and when offline removes only rows whose ExPictureId is zero. isItemType
 * and isZone record which kind of entry the shared add popup is creating.
 */
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ExInspectionSurveyApp.Forms
{
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Cleared when the item-type selection changes; PopulateManufacturers binds
        /// CombManufactures to a freshly built list rather than to this collection.
        /// </summary>
        public ObservableCollection<ItemTypeManufactureResponse.ItemTypeManufacturer> Manufactures { get; set; }
        public DataTable ExPassFail { get; set; }
        public ObservableCollection<ExZones2Response.Zones2List> Zones2List { get; set; }
        public ObservableCollection<ExTRatingResponse.ExTRatingList> ExTRatingList { get; set; }
        /// <summary>
        /// BtnAddItemType_Click sets this true and isZone false together, marking the shared popup
        /// as adding an item type.
        /// </summary>
        private bool isItemType = false;
        private bool isZone = false; // Track whether we are updating Zone or Item Type
        /// <summary>
        /// One instance per window; it supplies the lookup lists that the Bind...ToComboBox methods
        /// await.
        /// </summary>
        public HelperClass helperClass = new HelperClass();

        /// <summary>
        /// Each Bind method follows the same pattern: await the loader, set ItemsSource, then name
        /// the shown property and the id property, so the combo's SelectedValue is the id of the
        /// chosen entry.
        /// </summary>
        private async Task BindZonesToComboBox()
        {
            var zones = await helperClass.LoadZonesAsync();

            // Unlike BindExItemTypesToComboBox, no earlier selection is saved and set again after
            // the list is replaced.
            exZones.ItemsSource = zones;
            exZones.DisplayMemberPath = "ZoneName";
            exZones.SelectedValuePath = "ZoneID";
        }

        private async Task BindGasGroupsToComboBox()
        {

            var gasGroups = await helperClass.LoadGasGroupsAsync();

            cbGasGroup.ItemsSource = gasGroups;
            // The list shows ExGasGroupName while SelectedValue gives ExGasGroupId.
            cbGasGroup.DisplayMemberPath = "ExGasGroupName";
            cbGasGroup.SelectedValuePath = "ExGasGroupId";
        }

        private async Task BindGroupClassToComboBox()
        {

            var groupClass = await helperClass.LoadGroupClassAsync();

            cbExGroupClass.ItemsSource = groupClass;
            // SelectedValue gives ExGroupClassId, not the displayed class name.
            cbExGroupClass.DisplayMemberPath = "ExGroupClassName";
            cbExGroupClass.SelectedValuePath = "ExGroupClassId";
        }

        private async Task BindZones2ToComboBox()
        {

            // The loaded list replaces any earlier ItemsSource of cbZone2; the Zones2List property
            // is not touched here.
            var zones2 = await helperClass.LoadZone2Async();

            cbZone2.ItemsSource = zones2;
            cbZone2.DisplayMemberPath = "ExZone2Name";
            cbZone2.SelectedValuePath = "ExZone2Id";
        }

        private async Task BindExTypesToComboBox()
        {

            var exTypes = await helperClass.LoadExTypesAsync();

            cbExType.ItemsSource = exTypes;
            // SelectedValue gives ExTypeId of the chosen entry.
            cbExType.DisplayMemberPath = "ExTypeName";
            cbExType.SelectedValuePath = "ExTypeId";
        }

        private async Task BindExCatNumbersToComboBox()
        {

            var catNumbers = await helperClass.LoadExCatNumbersAsync();

            cbCatNumber.ItemsSource = catNumbers;
            // SelectedValue gives ExCatNumberId; ExCatNumberName is what the user sees.
            cbCatNumber.DisplayMemberPath = "ExCatNumberName";
            cbCatNumber.SelectedValuePath = "ExCatNumberId";
        }

        private async Task BindExTRatingToComboBox()
        {

            var tRatings = await helperClass.LoadExTRatingAsync();

            // The ExTRatingList property is not updated here; only cbTRating gets the new list.
            cbTRating.ItemsSource = tRatings;
            cbTRating.DisplayMemberPath = "ExTRatingName";
            cbTRating.SelectedValuePath = "ExTRatingId";
        }

        private async Task BindExCertToComboBox()
        {

            var certAuthorities = await helperClass.LoadExCertAuthorityAsync();

            cbCertifyingAuthority.ItemsSource = certAuthorities;
            // SelectedValue gives ExCertAuthorityId of the chosen authority.
            cbCertifyingAuthority.DisplayMemberPath = "ExCertAuthorityName";
            cbCertifyingAuthority.SelectedValuePath = "ExCertAuthorityId";
        }

        private async Task BindExInspectTypeToComboBox()
        {

            var inspectTypes = await helperClass.LoadExInspectTypeAsync();

            cbInspectType.ItemsSource = inspectTypes;
            // SelectedValue gives ExInspectTypeId.
            cbInspectType.DisplayMemberPath = "ExInspectTypeName";
            cbInspectType.SelectedValuePath = "ExInspectTypeId";
        }

        private async Task BindExIPNameToComboBox()
        {

            var ipNames = await helperClass.LoadExIPNameAsync();

            cbIPName.ItemsSource = ipNames;
            // The displayed property is ExName, not a name ending in IPName like the id path.
            cbIPName.DisplayMemberPath = "ExName";
            cbIPName.SelectedValuePath = "ExIPNameId";
        }

        /// <summary>
        /// PopulatePassFailAsync binds cbCondition with the same display and value paths, so
        /// whichever of the two runs last decides which list the combo holds.
        /// </summary>
        private async Task BindExConditionToComboBox()
        {

            var conditions = await helperClass.LoadExConditionAsync();

            cbCondition.ItemsSource = conditions;
            cbCondition.DisplayMemberPath = "ExPassFailName";
            cbCondition.SelectedValuePath = "ExPassFailId";
        }

        private async Task BindExItemTypesToComboBox()
        {
            var itemTypes = await helperClass.LoadItemTypesAsync();
            // ItemTypes is kept in step so the item-type filter also finds a newly added type, and
            // the chosen item type is selected again in the new list.
            ItemTypes = new ObservableCollection<ItemTypeResponse.ItemTypeList>(itemTypes);
            // The current id is captured before ItemsSource is replaced, because swapping the
            // source can drop the selection; e.g. with type 7 chosen, the item whose ItemTypeID is
            // 7 in the new list is selected again, and if no such item exists the combo ends with
            // no selection.
            object selectedItemTypeId = CombItemTypes.SelectedValue;

            CombItemTypes.ItemsSource = itemTypes;
            CombItemTypes.DisplayMemberPath = "Name";
            // SelectedValue yields ItemTypeID, the same id the selection handler reads from the
            // selected item itself.
            CombItemTypes.SelectedValuePath = "ItemTypeID";
            // Restoring the value may raise CombItemTypes_SelectionChanged, which reloads
            // manufacturers and sections for that type.
            CombItemTypes.SelectedValue = selectedItemTypeId;
        }

        /// <summary>
        /// Reads every ExPassFail row straight from the local database and binds the result to
        /// cbCondition.
        /// </summary>
        public async Task PopulatePassFailAsync()
        {
            var passFailList = new List<ExPassFailResponse.ExPassFailList>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                using (var command = new SQLiteCommand(connection))
                {
                    // SELECT * is enough because each column is found by name with GetOrdinal, so
                    // column order does not matter, but ExPassFailId, ExPassFailName and SyncId
                    // must all exist or GetOrdinal throws.
                    command.CommandText = "SELECT * FROM ExPassFail";

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        while (await reader.ReadAsync())
                        {
                            // A null cell becomes null in the item; SyncId is read with GetInt32
                            // and turned into text, so the column must hold integers, e.g. 42
                            // becomes "42".
                            var passFailItem = new ExPassFailResponse.ExPassFailList
                            {
                                ExPassFailId = !reader.IsDBNull(reader.GetOrdinal("ExPassFailId"))
                                    ? (int?)reader.GetInt32(reader.GetOrdinal("ExPassFailId"))
                                    : null,

                                ExPassFailName = !reader.IsDBNull(reader.GetOrdinal("ExPassFailName"))
                                    ? reader.GetString(reader.GetOrdinal("ExPassFailName"))
                                    : null,

                                SyncId = !reader.IsDBNull(reader.GetOrdinal("SyncId"))
                                    ? reader.GetInt32(reader.GetOrdinal("SyncId")).ToString()
                                    : null,
                            };

                            passFailList.Add(passFailItem);
                        }
                    }
                }
            }

            // The binding is set only after the reader and connection are disposed; an exception
            // while reading leaves cbCondition unchanged.
            cbCondition.ItemsSource = passFailList;
            cbCondition.DisplayMemberPath = "ExPassFailName";
            cbCondition.SelectedValuePath = "ExPassFailId";
        }

        /// <summary>
        /// Rebuilds ImagesPanel from the database rows of one inspection; inspectionId takes
        /// priority and syncId is used only when inspectionId is 0.
        /// </summary>
        public void LoadImages(int inspectionId, string syncId)
        {
            var pictures = RetrievePicturesForInspections(inspectionId, syncId);

            // Clear existing images before loading new ones (prevents duplication)
            ImagesPanel.Children.Clear();

            // Each tile is a horizontal StackPanel holding a 100x100 thumbnail and a 30x30
            // transparent delete button with a 16x16 icon.
            foreach (var picture in pictures)
            {
                // Container for each image
                StackPanel imageContainer = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };

                // Create the image
                Image imageControl = new Image
                {
                    Source = picture.BitmapImage,
                    Width = 100,
                    Height = 100,
                    Margin = new Thickness(5)
                };

                // Create the delete button
                Button deleteButton = new Button
                {
                    Margin = new Thickness(5),
                    Tag = picture, // Store image reference for deletion
                    Width = 30,
                    Height = 30,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0)
                };

                // Delete icon
                Image deleteIcon = new Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.png")),
                    Width = 16,
                    Height = 16
                };
                // The icon is loaded from a pack URI, so Images/delete.png must be built into the
                // application as a resource.
                deleteButton.Content = deleteIcon;

                // Handle delete button click
                deleteButton.Click += async (sender, e) =>
                {
                    // The lambda also captures this iteration's imageContainer, so a click removes
                    // exactly the tile it belongs to.
                    var btn = sender as Button;
                    var imgToDelete = btn?.Tag as ExItemInspectionsResponse.ExInspection_Item_Pictures;

                    if (imgToDelete != null)
                    {
                        MessageBoxResult confirm = MessageBox.Show("Are you sure you want to delete this picture?",
                            "Delete Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                        if (confirm == MessageBoxResult.Yes)
                        {
                            // The loading overlay stays visible while DeleteImageAsync awaits the
                            // server and the local delete.
                            loadingGrid2.Visibility = Visibility.Visible;
                            bool isDeleted = await DeleteImageAsync(imgToDelete);
                            loadingGrid2.Visibility = Visibility.Collapsed;

                            // On false, DeleteImageAsync has already shown its message, and the
                            // tile and SelectedImages keep the picture.
                            if (isDeleted)
                            {
                                ImagesPanel.Children.Remove(imageContainer); // Remove from UI
                                SelectedImages.Remove(imgToDelete);
                            }
                        }
                    }
                };

                // Add image and delete button to container
                imageContainer.Children.Add(imageControl);
                imageContainer.Children.Add(deleteButton);

                // Add container to StackPanel
                ImagesPanel.Children.Add(imageContainer);
            }
        }

        /// <summary>
        /// Static and synchronous; it picks the filter column from the arguments and returns one
        /// picture object per matching ExItemPictures row, or an empty collection when none match.
        /// </summary>
        public static ObservableCollection<ExItemInspectionsResponse.ExInspection_Item_Pictures> RetrievePicturesForInspections(int inspectionId, string syncId)
        {
            var images = new ObservableCollection<ExItemInspectionsResponse.ExInspection_Item_Pictures>();

            using (var conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                conn.Open();
                string cmdText;
                string paramValue;

                // E.g. (15, "abc") filters on ExItemInspectionId and ignores "abc", while (0,
                // "abc") filters on ExItemInspectionSyncId = "abc".
                if (inspectionId != 0)
                {
                    cmdText = @"SELECT SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, 
                           CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName 
                           FROM ExItemPictures WHERE ExItemInspectionId = @InspectionId";
                    paramValue = inspectionId.ToString(); // Use ExItemInspectionId if provided
                }
                else
                {
                    cmdText = @"SELECT SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, 
                           CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName 
                           FROM ExItemPictures WHERE ExItemInspectionSyncId = @InspectionId";
                    paramValue = syncId; // Use ExItemInspectionSyncId if ExItemInspectionId is zero
                }

                using var cmd = new SQLiteCommand(cmdText, conn);
                // Both branches bind the parameter as text, the id included.
                cmd.Parameters.AddWithValue("@InspectionId", paramValue); // Pass the appropriate value

                // The using declarations dispose the reader and command at the end of the
                // connection's block, before the connection itself.
                using var reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // Null cells become empty strings, 0 or DateTime.MinValue, so callers never
                    // see DBNull; BitmapImage is built only when PicturePath is not null, from
                    // that path taken as relative or absolute.
                    var picture = new ExItemInspectionsResponse.ExInspection_Item_Pictures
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
                        BitmapImage = reader["PicturePath"] != DBNull.Value
                            ? new BitmapImage(new Uri(reader["PicturePath"].ToString(), UriKind.RelativeOrAbsolute))
                            : null
                    };

                    images.Add(picture);
                }
            }

            return images;
        }
        /// <summary>
        /// Returns true once the local delete has run; the affected row count is not checked, so
        /// true is also returned when no row matched.
        /// </summary>
        private async Task<bool> DeleteImageAsync(ExItemInspectionsResponse.ExInspection_Item_Pictures picture)
        {
            if (InternetChecker.CheckForInternetConnection()) // ONLINE: Call API, then delete locally
            {
                using (var client = new HttpClient())
                {
                    // HttpClient here has no BaseAddress, so Settings.Default.IP must hold an
                    // absolute base including scheme and host for PostAsync to accept the URL.
                    string apiUrl = Settings.Default.IP + "/api/ExSurvey/DeleteExItemImage";

                    // Every field of the picture is sent, serialized by Newtonsoft.Json under the
                    // property names written here.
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
                        // The try covers both the post and the local delete, so any exception from
                        // either is shown and turns into false.
                        HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                        // The local row is removed only after the server reports success; on
                        // failure both copies stay.
                        if (response.IsSuccessStatusCode) // API Success -> Delete from local DB
                        {
                            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                connection.Open();

                                // A zero ExPictureId, which RetrievePicturesForInspections also
                                // gives for a null column, makes SyncId the key; otherwise the row
                                // is matched by ExPictureId.
                                if (picture.ExPictureId == 0)
                                {
                                    var command = new SQLiteCommand("DELETE FROM ExItemPictures WHERE SyncId = @SyncId", connection);
                                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                    command.ExecuteNonQuery();
                                }
                                else
                                {
                                    var command = new SQLiteCommand("DELETE FROM ExItemPictures WHERE ExPictureId = @ExPictureId", connection);
                                    command.Parameters.AddWithValue("@ExPictureId", picture.ExPictureId);
                                    command.ExecuteNonQuery();
                                }

                            }

                            return true;
                        }
                        else
                        {
                            // Status code and reason phrase are shown and false returned, leaving
                            // the local row in place.
                            MessageBox.Show($"Error deleting image: {response.StatusCode} - {response.ReasonPhrase}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            else // OFFLINE: Delete from local DB only
            {
                // Without a connection only rows with ExPictureId 0 can go; those are removed by
                // SyncId.
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();

                    if (picture.ExPictureId == 0)
                    {
                        var command = new SQLiteCommand("DELETE FROM ExItemPictures WHERE SyncId = @SyncId", connection);
                        command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        // A picture with a non-zero ExPictureId is refused here and nothing is
                        // deleted.
                        MessageBox.Show("Cannot delete picture offline because it is saved on the server.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// async void, as an event handler must be; a null or non-ItemTypeList selection maps to
        /// the -1 sentinel.
        /// </summary>
        private async void CombItemTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList;

            // Get the ItemTypeId of the selected item
            int selectedItemTypeId = selectedItem?.ItemTypeID ?? -1; // Handle null

            // Check if a valid item is selected
            if (selectedItemTypeId != -1)
            {
                // Populate manufacturers based on selected item type
                PopulateManufacturers(selectedItemTypeId);
                // The sections of the corrective-actions tab follow the item type as well.
                await BindSectionsToVerticalTabsAsync(selectedItemTypeId);
            }
            else
            {
                // Clear the manufacturers ComboBox if no valid item is selected
                Manufactures.Clear();
                // Only the no-selection branch sets this; choosing a valid type leaves it as it
                // was.
                ShowCorrectiveActionTab = false;
            }
        }

        /// <summary>
        /// Looks up the tab by header text via ToString, so the header must equal "Corrective
        /// Actions" exactly; if no tab matches, nothing changes.
        /// </summary>
        private void OpenCorrectiveActionTab()
        {
            var correctiveActionTab = inspectionTabControl.Items
                .OfType<TabItem>()
                .FirstOrDefault(tab => tab.Header.ToString() == "Corrective Actions");

            if (correctiveActionTab != null)
            {
                // Select the corrective action tab
                inspectionTabControl.SelectedItem = correctiveActionTab;

                // Also select the first vertical tab inside it
                if (VerticalTabs.Items.Count > 0)
                {
                    // VerticalTabs entries are the ListBoxItems added by
                    // BindSectionsToVerticalTabsAsync, so the first one is the lowest
                    // SectionOrder.
                    var firstVerticalTab = VerticalTabs.Items[0] as ListBoxItem;
                    if (firstVerticalTab != null)
                    {
                        VerticalTabs.SelectedItem = firstVerticalTab;
                    }
                }
            }
        }

        /// <summary>
        /// Fills VerticalTabs with one ListBoxItem per shown Section row of the item type, in
        /// SectionOrder, with SectionName as content and SectionId as Tag, the id that
        /// VerticalTabs_SelectionChanged reads.
        /// </summary>
        private async Task BindSectionsToVerticalTabsAsync(int itemTypeId)
        {
            // The CAST sorts numerically, so a SectionOrder of "10" comes after "2" rather than
            // before it as text would; sections with IsShowSection other than 1 are left out.
            string query = "SELECT SectionId, SectionName FROM Section WHERE ItemTypeId = @ItemTypeId AND IsShowSection = 1 ORDER BY CAST(SectionOrder AS INT)";
            // GetDataTableAsync reports errors itself and returns an empty table, so a failed
            // query leaves VerticalTabs cleared with no entries.
            DataTable sections = await GetDataTableAsync(query, new SQLiteParameter("@ItemTypeId", itemTypeId));

            VerticalTabs.Items.Clear();
            foreach (DataRow row in sections.Rows)
            {
                // Tag holds the raw cell object, not converted to int.
                VerticalTabs.Items.Add(new ListBoxItem { Content = row["SectionName"].ToString(), Tag = row["SectionId"] });
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when no row comes back; unlike
        /// GetDataTableAsync, exceptions reach the caller.
        /// </summary>
        public static async Task<object> ExecuteSQLQueryAsync(string query, params SQLiteParameter[] parameters)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                using (var command = new SQLiteCommand(query, connection))
                {
                    // An empty params array adds nothing, so queries without parameters work
                    // unchanged.
                    command.Parameters.AddRange(parameters);
                    var result = await command.ExecuteScalarAsync();
                    return result;
                }
            }
        }
        /// <summary>
        /// Errors are shown through MyMessage and the table is returned anyway, empty or partly
        /// filled, so a caller cannot tell a failure from a query with no rows.
        /// </summary>
        public static async Task<DataTable> GetDataTableAsync(string query, params SQLiteParameter[] parameters)
        {
            DataTable dataTable = new DataTable();
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddRange(parameters);
                        using (var adapter = new SQLiteDataAdapter(command))
                        {
                            // The connection is already open, so Fill runs the command on it and
                            // adds one DataRow per result row.
                            adapter.Fill(dataTable);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Error", ex.Message, "Error");
            }

            return dataTable;
        }
        /// <summary>
        /// Synchronous; CombManufactures' SelectedValue gives ManufactureId, not
        /// ItemTypeManufactureId.
        /// </summary>
        public void PopulateManufacturers(int itemTypeId)
        {
            Manufactures.Clear(); // Clear existing items
            var manufacturerList = GetManufacturersForItemType(itemTypeId);
            CombManufactures.ItemsSource = manufacturerList; // Set the ItemsSource
            CombManufactures.SelectedValuePath = "ManufactureId";
            CombManufactures.DisplayMemberPath = "ManufactureName"; // Display member path for ComboBox
        }

        public void PopulateLocations()
        {
            // Locations is replaced by a new collection copied from the list, while the combo is
            // bound to the list itself.
            var locationList = GetLocationsForComb(); // Get all locations
            // Locations is kept in step so the location filter also finds a newly added location.
            Locations = new ObservableCollection<InternalRigLocationResponse.LocationList>(locationList);
            CombLocations.ItemsSource = locationList; // Set the ItemsSource
            CombLocations.SelectedValuePath = "id"; // Set the property to be used as the selected value
            CombLocations.DisplayMemberPath = "name"; // Display member path for ComboBox

            // A location is preselected whenever any exist; an empty table leaves no selection.
            if (CombLocations.Items.Count > 0)
            {
                CombLocations.SelectedIndex = 0;
            }
        }

        private List<ItemTypeManufactureResponse.ItemTypeManufacturer> GetManufacturersForItemType(int itemTypeId)
        {
            var manufacturers = new List<ItemTypeManufactureResponse.ItemTypeManufacturer>();
            // The id is formatted straight into the SQL text; a null result from
            // RetrieveValuesForCombo ends in an empty list.
            var dataTable = RetrieveValuesForCombo($"SELECT * FROM ItemTypeManufacturer WHERE ItemTypeId = {itemTypeId}");

            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    manufacturers.Add(new ItemTypeManufactureResponse.ItemTypeManufacturer
                    {
                        ItemTypeManufactureId = row["ItemTypeManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ItemTypeManufactureId"]) : 0,
                        ManufactureId = row["ManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ManufactureId"]) : 0,
                        ManufactureName = row["ManufactureName"] != DBNull.Value ? Convert.ToString(row["ManufactureName"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        ItemTypeId = row["ItemTypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemTypeId"]) : 0
                    });
                }
            }

            return manufacturers;
        }

        private List<InternalRigLocationResponse.LocationList> GetLocationsForComb()
        {
            var locations = new List<InternalRigLocationResponse.LocationList>();
            // All locations are read without a filter, each row mapped to the lower-case id and
            // name that PopulateLocations uses as value and display paths.
            var dataTable = RetrieveValuesForCombo("SELECT * FROM ExInternalRigLocations");

            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    locations.Add(new InternalRigLocationResponse.LocationList
                    {
                        id = row["Id"] != DBNull.Value ? Convert.ToInt32(row["Id"]) : 0,
                        name = row["Name"] != DBNull.Value ? Convert.ToString(row["Name"]) : string.Empty,
                        RigTypeName = row["RigTypeName"] != DBNull.Value ? Convert.ToString(row["RigTypeName"]) : string.Empty,
                        RigsTypeId = row["RigsTypeId"] != DBNull.Value ? Convert.ToInt32(row["RigsTypeId"]) : 0,
                        createdBy = row["CreatedBy"] != DBNull.Value ? Convert.ToString(row["CreatedBy"]) : string.Empty,
                        SelectedRigTypes = row["SelectedRigTypes"] != DBNull.Value ? Convert.ToString(row["SelectedRigTypes"]) : string.Empty,
                        createdOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                        modifiedBy = row["ModifiedBy"] != DBNull.Value ? Convert.ToString(row["ModifiedBy"]) : string.Empty,
                        modifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                        rigId = row["RigId"] != DBNull.Value ? Convert.ToInt32(row["RigId"]) : 0,
                        RigTypes = row["RigTypes"] != DBNull.Value ? Convert.ToString(row["RigTypes"]) : string.Empty,
                        RigTypesId = row["RigTypesId"] != DBNull.Value ? Convert.ToString(row["RigTypesId"]) : string.Empty,
                        syncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty
                    });
                }
            }

            return locations;
        }


        private void BtnAddItemType_Click(object sender, RoutedEventArgs e)
        {
            // The popup is shared, so the flags and labels below decide what its save action
            // treats the text as.
            AddItemTypePopup.IsOpen = true; // Show Popup
            saveItemTypeBtn.IsEnabled = true; // Enable Save
            isItemType = true; // Indicate we are adding an Item Type
            isZone = false;

            // The box is emptied so a name typed for an earlier entry is not reused, then focused
            // for typing.
            txtBoxNewName.Text = "";
            txtBoxNewName.Focus();

            // Label and heading are set each time because the same popup shows other captions for
            // other entity kinds.
            editLabel.Content = "Item Type: ";
            headingTextblock.Text = "Add New Item Type: ";
        }
    }
}
