/*
 * Runs the popup for adding a rig location, the type-to-filter behaviour of several combo boxes on
 * the item inspection window, and a sync-id helper for the item type manufacturer table.
 * InitializePopup fills the popup combo with internal rig locations not yet linked in ExLocations
 * and appends an Other Location entry with Id -1, which switches on a free-text box.
 * saveRigLocationBtn_Click calls SaveLocation. Online, SaveLocation posts to the server, then
 * writes the row locally as SYNCED, reloads ExLocations from the server and rebuilds the combos;
 * offline, it writes a NOT SYNCED row. Window_Closing blocks closing while any of four popups is
 * open.
 */
using ClosedXML.Excel;
using ExcelDataReader;
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.InternalRigLocationResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.UserControls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Computes the next sync id for ItemTypeManufacturer as one more than the largest stored
        /// value. The CAST makes MAX compare numbers, so stored ids "9" and "12" give 12 and a
        /// result of 13, not the textual maximum "9". An empty table yields NULL, which arrives as
        /// DBNull, so the method returns 1.
        /// </summary>
        async Task<int> GetNextSyncIdForItemTypeManufactureAsync()
        {
            int maxSyncId = 0;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ItemTypeManufacturer";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();

                        // A maximum that does not parse as an int leaves maxSyncId at 0, so the
                        // result is again 1.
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
        /// Only the Other Location entry, whose Id is -1, shows the free-text box and its label;
        /// the box takes focus so the user can type at once. Any other choice, or no selection,
        /// hides them again. Hidden keeps their layout space, unlike Collapsed.
        /// </summary>
        private void PopupcmbLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PopupcmbLocation.SelectedValue != null && (int)PopupcmbLocation.SelectedValue == -1)
            {
                txtOtherLocation.Visibility = System.Windows.Visibility.Visible;
                lblEnterlocation.Visibility = System.Windows.Visibility.Visible;
                txtOtherLocation.Focus();
            }
            else
            {
                txtOtherLocation.Visibility = System.Windows.Visibility.Hidden;
                lblEnterlocation.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// The name is checked before the loading overlay appears, so an empty or whitespace name
        /// gives a message and no overlay. The overlay is hidden after the try block whether the
        /// save succeeded, was refused or threw. Exceptions from the HTTP post or the database are
        /// shown through MyMessage and leave the popup open.
        /// </summary>
        private async void saveRigLocationBtn_Click(object sender, RoutedEventArgs e)
        {
            string locationName = GetLocationName();
            if (string.IsNullOrWhiteSpace(locationName))
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Validations, Please Enter a Location Name.");
                return;
            }
            loadingGrid3.Visibility = System.Windows.Visibility.Visible;
            try
            {
                // Success is reported and the popup closed only when the location was stored. A
                // refusal has shown its own message and leaves the popup open.
                if (await SaveLocation())
                {
                    AnimatedMessageBox.ShowAnimatedMessageBox("New Location Added Successfully!");
                    LocationPopup.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                Classes.MyMessage.Show("Exception", ex.Message, "Error");
            }
            loadingGrid3.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Closes the popup without saving; nothing typed into it is cleared here.
        /// </summary>
        private void cancelLocationPopup_Click(object sender, RoutedEventArgs e)
        {
            LocationPopup.IsOpen = false;
        }
        /// <summary>
        /// Returns the typed text when Other Location (Id -1) is selected, otherwise the Name
        /// column of the selected DataRowView, and an empty string when nothing is selected.
        /// SaveLocation calls this again, so the name stored is the one current when the save runs.
        /// </summary>
        private string GetLocationName()
        {
            if (PopupcmbLocation.SelectedValue != null && (int)PopupcmbLocation.SelectedValue == -1)
            {
                return txtOtherLocation.Text;
            }
            else
            {
                if (PopupcmbLocation.SelectedValue != null)
                {
                    var view = PopupcmbLocation.SelectedItem as DataRowView;
                    if (view != null)
                    {
                        return view["Name"].ToString();
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns internal rig locations whose Id does not appear as an InternalRigLocationId in
        /// ExLocations, that is, ones not yet linked to a location. Zero rows and any exception
        /// both return null, so callers cannot tell them apart; each caller replaces null with an
        /// empty Id/Name table.
        /// </summary>
        public DataTable RetrieveAvailableLocations()
        {
            string query = @"
        SELECT * FROM ExInternalRigLocations 
        WHERE Id NOT IN (SELECT InternalRigLocationId FROM ExLocations)";

            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    return dataTable;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Runs a query that must alias its result column as Value and returns that column from the
        /// first row as a string. No rows gives null; an exception is shown to the user and also
        /// gives null. A NULL cell becomes an empty string, since DBNull.ToString returns empty.
        /// </summary>
        public string ValueRetrieve(string query)
        {
            string value = null;

            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    // Assuming the response returns a "Value" column
                    value = dataTable.Rows[0]["Value"].ToString();
                    return value;
                }
                else
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                Classes.MyMessage.Show("Exception Error", ex.Message, "Error");
                return value;
            }
        }
        /// <summary>
        /// Hides the free-text controls, reloads the Locations list that CombLocations_KeyUp
        /// filters and the ExLocations table, fills the rig and client boxes from the ids in
        /// Validations, then binds the available locations. DisplayMemberPath and SelectedValuePath
        /// are set only here, and RefreshLocationComboBox relies on them staying in place when it
        /// swaps ItemsSource.
        /// </summary>
        public void InitializePopup()
        {
            lblEnterlocation.Visibility = System.Windows.Visibility.Hidden;
            txtOtherLocation.Visibility = System.Windows.Visibility.Hidden;

            DataTable ExInternalLocations = RetrieveValuesForCombo("Select * from ExInternalRigLocations");
            Locations = ConvertDataTableToInternalRigLocations(ExInternalLocations);
            ExLocations = RetrieveValuesForCombo("Select * from ExLocations");

            // Retrieve rig and client names
            string rigName = ValueRetrieve($"Select RigName as Value from Rigs where RigID={Validations.ComboRigID}");
            string clientName = ValueRetrieve($"Select ClientName as Value from Clients where ClientID={Validations.ClientID}");

            // Set text boxes for rig and client
            txtboxRig.Text = rigName;
            // ValueRetrieve returns null when no row is found, and a TextBox shows a null Text as
            // empty.
            txtboxClient.Text = clientName;

            // Retrieve available locations
            DataTable locations = RetrieveAvailableLocations();

            // A null result, from no rows or from an error, is replaced by an empty table with the
            // Id and Name columns the combo binds to, so the Other Location row can still be
            // added.
            if (locations == null)
            {
                locations = new DataTable();
                locations.Columns.Add("Id", typeof(int));
                locations.Columns.Add("Name", typeof(string));
            }

            // The sentinel row with Id -1 goes last; SelectionChanged and GetLocationName both
            // test for -1 to switch to the typed name.
            DataRow newRow = locations.NewRow();
            newRow["Id"] = -1;
            newRow["Name"] = "Other Location";
            locations.Rows.Add(newRow);

            // Bind the DataTable to the combo box
            PopupcmbLocation.ItemsSource = locations.DefaultView;
            PopupcmbLocation.DisplayMemberPath = "Name";
            PopupcmbLocation.SelectedValuePath = "Id";
        }

        /// <summary>
        /// Rebuilds the popup list after a save by reading the available locations afresh, dropping
        /// the name held in lastAddedLocationName and appending Other Location again. Binding a new
        /// DataView also discards any RowFilter that PopupcmbLocation_KeyUp set on the old view.
        /// </summary>
        private void RefreshLocationComboBox()
        {
            // Retrieve the DataTable again (fresh from the database)
            DataTable locations = RetrieveAvailableLocations();

            if (locations == null)
            {
                locations = new DataTable();
                locations.Columns.Add("Id", typeof(int));
                locations.Columns.Add("Name", typeof(string));
            }

            // The name is escaped by doubling single quotes because DataTable.Select parses it as
            // a filter expression; Driller's Cabin becomes Driller''s Cabin inside the quoted
            // literal.
            if (!string.IsNullOrEmpty(lastAddedLocationName))
            {
                // Filter out the newly added location based on its name
                string escapedName = lastAddedLocationName.Replace("'", "''");
                // Select returns the rows whose Name differs from the last added name, so these
                // are the rows kept. For example, with "Deck A", "Pump Room" and a
                // last added "Pump Room", only "Deck A" remains.
                DataRow[] rowsToKeep = locations.Select($"Name <> '{escapedName}'");

                // CopyToDataTable throws when given no rows, so an empty result takes the Clone
                // path, which copies the columns without rows and still lets the Other Location
                // row be added.
                if (rowsToKeep.Length > 0)
                {
                    locations = rowsToKeep.CopyToDataTable();
                }
                else
                {
                    locations = locations.Clone(); // No matching location found, so create an empty DataTable
                }
            }

            // Add the "Other Location" option at the end
            DataRow otherLocationRow = locations.NewRow();
            otherLocationRow["Id"] = -1;
            otherLocationRow["Name"] = "Other Location";
            locations.Rows.Add(otherLocationRow);

            // Replace the ItemsSource with the updated DataTable
            PopupcmbLocation.ItemsSource = locations.DefaultView;
        }


        /// <summary>
        /// Returns true once the location is stored locally, online after the server accepted it
        /// or offline as NOT SYNCED. A refused post or an empty reply returns false.
        /// </summary>
        private async Task<bool> SaveLocation()
        {
            // One timestamp and the logged-in user's ID fill both the created and the modified
            // fields, in the request and in the local row.
            DateTime currentDateTime = DateTime.Now;
            string createdBy = LoginModel.ID;
            string locationName = GetLocationName();
            FetchData fetchData = new FetchData();

            // The rig id comes from the CmboRig of a newly created FetchData; Convert.ToInt32
            // turns a null SelectedValue into 0. The sync id is computed before the connectivity
            // check and both branches use it.
            int rigId = Convert.ToInt32(fetchData.CmboRig.SelectedValue);
            int newSyncId = await helperClass.GetNextSyncIdAsyncForInternalRigLocation();

            // Online, the server must accept the location before anything is written locally;
            // offline, the row is written at once as NOT SYNCED.
            if (InternetChecker.CheckForInternetConnection())
            {
                ////API CALLS 
                var exIpName = new List<LocationList>
         {
            new LocationList
            {
                // Id 0 is sent for the new location; the id kept locally is later taken from
                // EntityId in the reply.
                id = 0,
                name = locationName,     
                rigId =rigId,
                createdBy = createdBy,
                createdOn = currentDateTime,
                modifiedBy = createdBy,
                modifiedOn = currentDateTime,
                syncId = newSyncId.ToString(),
             }
         };
                using (HttpClient httpClient = new HttpClient())
                {
                    string jsonData = JsonConvert.SerializeObject(exIpName);
                    // The body is a JSON array holding the single location, and the URL is built
                    // from the IP setting.
                    string apiUrl = Properties.Settings.Default.IP + "/api/locations/saveLocations";

                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                    if (response.IsSuccessStatusCode)
                    {
                        // Get the response content
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        // An empty reply list falls through to the No Data Found message and the
                        // false return, and nothing is written locally.
                        if (responseObject.Count > 0)
                        {

                            //database save 
                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();

                                // The online insert omits Id and marks the row SYNCED; the
                                // server's id is applied afterwards through
                                // UpdateInternalRigLocationIdInDatabase.
                                string insertQuery = "INSERT INTO ExInternalRigLocations (Name, RigId,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) " +
                                                   "VALUES (@Name,@RigId,  @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                {

                                    command.Parameters.AddWithValue("@Name", locationName);
                                    command.Parameters.AddWithValue("@RigId", rigId);
                                    command.Parameters.AddWithValue("@CreatedBy", createdBy);
                                    command.Parameters.AddWithValue("@CreatedOn", currentDateTime);
                                    command.Parameters.AddWithValue("@ModifiedBy", createdBy);
                                    command.Parameters.AddWithValue("@ModifiedOn", currentDateTime);
                                    command.Parameters.AddWithValue("@SyncId", newSyncId);
                                    command.Parameters.AddWithValue("@SyncStatus", "SYNCED");


                                    await command.ExecuteNonQueryAsync();
                                }
                            }

                            // Only the first SyncResponse is read, matching the single location
                            // sent; its SyncId locates the stored row and its EntityId becomes
                            // that row's id.
                            SyncResponse syncResponse = responseObject[0];
                            int entityId = syncResponse.EntityId;

                            // Update the InternalRigLocationID in the database with the obtained ID
                            helperClass.UpdateInternalRigLocationIdInDatabase(syncResponse.SyncId, entityId);
                            // The order matters: lastAddedLocationName is set before
                            // RefreshLocationComboBox so the new name is filtered out, and
                            // ExLocationsAPI reloads ExLocations first so the available-locations
                            // query sees the fresh links.
                            lastAddedLocationName = locationName;
                            await ExLocationsAPI();
                            RefreshLocationComboBox();
                            PopulateLocations();
                            return true;
                        }
                        Classes.MyMessage.Show("Error", "Location not saved - No Data Found", "Error");
                    }
                    else
                    {
                        // Failure, handle the error
                        MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                    }
                }
                // Both online failure paths reach this point after showing a message, so the click
                // handler leaves the popup open.
                return false;
            }
            else
            {
                ////local save
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // The offline insert passes Id 0 explicitly and marks the row NOT SYNCED.
                    // lastAddedLocationName is not updated on this path, so the refresh filters
                    // out whatever name it already held.
                    string insertQuery = "INSERT INTO ExInternalRigLocations (Id,Name, RigId,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) " +
                                       "VALUES (@Id,@Name,@RigId,  @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                    using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                    {
                        command.Parameters.AddWithValue("@Id", 0);
                        command.Parameters.AddWithValue("@Name", locationName);
                        command.Parameters.AddWithValue("@RigId", rigId);
                        command.Parameters.AddWithValue("@CreatedBy", createdBy);
                        command.Parameters.AddWithValue("@CreatedOn", currentDateTime);
                        command.Parameters.AddWithValue("@ModifiedBy", createdBy);
                        command.Parameters.AddWithValue("@ModifiedOn", currentDateTime);
                        command.Parameters.AddWithValue("@SyncId", newSyncId);
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                        await command.ExecuteNonQueryAsync();
                    }

                    RefreshLocationComboBox();
                    PopulateLocations();


                }
                // The offline path shows its own message and still returns true, so the click
                // handler also shows the success message and closes the popup.
                AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Location Saved Locally!! ");
            }
            return true;



        }
        /// <summary>
        /// Reloads ExLocations with the server's locations for the rig selected in a new FetchData.
        /// ClearDataBase.DeleteTable runs on ExLocations before the request is made, whatever the
        /// request's outcome. A failed status or a reply without LocationList shows an error
        /// instead of throwing.
        /// </summary>
        private async Task ExLocationsAPI()
        {
            FetchData fetchData = new FetchData();
            Classes.ClearDataBase.DeleteTable("ExLocations");
            int Number = 0;

            string apiUrl = Properties.Settings.Default.IP + "/api/locations/getLocations?rigId=" + Convert.ToInt32(fetchData.CmboRig.SelectedValue);
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    APIResponses.LocationResponse.Root zoneResponse = JsonConvert.DeserializeObject<APIResponses.LocationResponse.Root>(responseContent);

                    if (zoneResponse != null && zoneResponse.LocationList != null)
                    {
                        foreach (var location in zoneResponse.LocationList)
                        {
                            Number = Number + 1;
                            string query = @"
    INSERT INTO ExLocations (
        LocationId, LocationName, InternalRigLocationId, ClientId, ClientName, RigId, 
        RigName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn
    ) VALUES (
        @LocationId, @LocationName, @InternalRigLocationId, @ClientId, @ClientName, @RigId, 
        @RigName, @SyncId, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn
    )";

                            // Each returned location gets its own parameterized insert. The ??
                            // (object)DBNull.Value pattern stores null strings as SQL NULL, while
                            // ids and dates are passed as they are.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
{
    new SQLiteParameter("@LocationId", location.LocationId ),
    new SQLiteParameter("@LocationName", location.LocationName ?? (object)DBNull.Value),
    new SQLiteParameter("@InternalRigLocationId", location.InternalRigLocationId ),
    new SQLiteParameter("@ClientId", location.ClientId ),
    new SQLiteParameter("@ClientName", location.ClientName ?? (object)DBNull.Value),
    new SQLiteParameter("@RigId", location.RigId ),
    new SQLiteParameter("@RigName", location.RigName ?? (object)DBNull.Value),
    new SQLiteParameter("@SyncId", location.SyncId ?? (object)DBNull.Value),
    new SQLiteParameter("@CreatedBy", location.CreatedBy ?? (object)DBNull.Value),
    new SQLiteParameter("@CreatedOn", location.CreatedOn ),
    new SQLiteParameter("@ModifiedBy", location.ModifiedBy ?? (object)DBNull.Value),
    new SQLiteParameter("@ModifiedOn", location.ModifiedOn )
};
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        Classes.MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    Classes.MyMessage.Show("Error", $"{response.StatusCode} - {response.ReasonPhrase}", "Error");
                }
            }
        }

        private void cmboCorrectiveStatus_Loaded(object sender, RoutedEventArgs e)
        {
            // The first status is the default only for a combo with nothing selected, so an
            // existing action's status is kept each time the tab loads.
            if (cmboCorrectiveStatus.Items.Count > 0 && cmboCorrectiveStatus.SelectedIndex < 0)
            {
                cmboCorrectiveStatus.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// PreviewKeyDown runs before the key changes the text, so Text holds the text before this
        /// key, and the dropdown opens only if something is already typed. Backspace and Delete
        /// return early, so deleting text does not open the list here.
        /// </summary>
        private void CombItemTypes_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                return;
            }
            if (sender is ComboBox comboBox)
            {
                string text = comboBox.Text;
                if (text.Length > 0)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }

        }

        /// <summary>
        /// Filters the full ItemTypes list on every key release and rebinds ItemsSource to the
        /// result, so a wider search after a deletion brings items back. An empty box matches
        /// everything, because Contains with an empty string is true. For example, typing val shows
        /// Ball Valve and Gate Valve, and a single match is selected automatically.
        /// </summary>
        private void CombItemTypes_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                string searchText = comboBox.Text.ToLower();
                var filteredItems = ItemTypes.Where(item => item.Name.ToLower().Contains(searchText)).ToList();

                comboBox.ItemsSource = filteredItems;
                comboBox.IsDropDownOpen = true; // Optionally, open the dropdown as the user types

                // Optional: Select the first item if only one match is found

                if (filteredItems.Count == 1)
                {
                    comboBox.SelectedItem = filteredItems.First();
                }
            }
        }

        /// <summary>
        /// Same key handling as CombItemTypes_PreviewKeyDown, applied to the manufacturer combo.
        /// </summary>
        private void CombItemTypes_Manufactures_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                return;
            }
            if (sender is ComboBox comboBox)
            {
                string text = comboBox.Text;
                if (text.Length > 0)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }

        /// <summary>
        /// Filters ItemTypes by name with the same lowercase substring test as CombItemTypes_KeyUp,
        /// rebinds the result and selects a sole match.
        /// </summary>
        private void CombItemTypes_Manufactures_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                string searchText = comboBox.Text.ToLower();
                var filteredItems = ItemTypes.Where(item => item.Name.ToLower().Contains(searchText)).ToList();

                comboBox.ItemsSource = filteredItems;
                comboBox.IsDropDownOpen = true; // Optionally, open the dropdown as the user types

                // Optional: Select the first item if only one match is found
                if (filteredItems.Count == 1)
                {
                    comboBox.SelectedItem = filteredItems.First();
                }
            }
        }

        /// <summary>
        /// Same key handling as the item type combo, applied to the locations combo.
        /// </summary>
        private void CombLocations_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                return;
            }
            if (sender is ComboBox comboBox)
            {
                string text = comboBox.Text;
                if (text.Length > 0)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }

        private void CombLocations_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                string searchText = comboBox.Text.ToLower();

                // As with the item types, Locations is filtered by a case-insensitive substring
                // test on the name and ItemsSource is replaced with the result.
                var filteredItems = Locations.Where(item => item.name.ToLower().Contains(searchText)).ToList();

                comboBox.ItemsSource = filteredItems;
                comboBox.IsDropDownOpen = true; // Optionally, open the dropdown as the user types

                // Optional: Select the first item if only one match is found
                if (filteredItems.Count == 1)
                {
                    comboBox.SelectedItem = filteredItems.First();
                }
            }
        }

        /// <summary>
        /// Same key handling as the other combos, applied to the popup location combo.
        /// </summary>
        private void PopupcmbLocation_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                return;
            }
            if (sender is ComboBox comboBox)
            {
                string text = comboBox.Text;
                if (text.Length > 0)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
        }

        /// <summary>
        /// Filters the popup's DataView in place through RowFilter instead of swapping ItemsSource,
        /// so the bound view stays the one InitializePopup or RefreshLocationComboBox set. Single
        /// quotes are doubled for the filter syntax. DataTable comparisons are case-insensitive by
        /// default, so the lowercased text still keeps capitalised names: typing deck keeps Deck A.
        /// The Other Location row is filtered like any other row.
        /// </summary>
        private void PopupcmbLocation_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                string searchText = comboBox.Text.ToLower();
                DataView dataView = comboBox.ItemsSource as DataView;
                if (dataView != null)
                {
                    dataView.RowFilter = $"Name LIKE '%{searchText.Replace("'", "''")}%'";

                    comboBox.IsDropDownOpen = true; // Optionally, open the dropdown as the user types

                    // Optional: Select the first item if only one match is found
                    if (dataView.Count == 1)
                    {
                        // dataView[0] is a DataRowView, the same kind of item the combo already
                        // holds, so GetLocationName can read its Name.
                        comboBox.SelectedItem = dataView[0];
                    }
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Keep the window open while any popup is still open
            if (ManufacturePopup.IsOpen || AddItemTypePopup.IsOpen || LocationPopup.IsOpen || AddInspectionDetailPopup.IsOpen)
            {
                // The close request is dropped, not deferred, so the window needs a second close
                // attempt after the popup is shut.
                e.Cancel = true;
            }
        }
    }
}
