/*
 * Adds a manufacturer for a chosen item type, working against a local SQLite store and, when a
 * connection is available, a server API. The constructor loads item types from the local
 * ExItemTypes table. Choosing one fills the list box with that type's rows from
 * ItemTypeManufacturer. Saving checks the input and numbers the new row with the next SyncId.
 * Online, it posts to the server, stores the row locally with the returned id and reloads
 * ItemTypeManufacturer from the API. Offline, it stores a NOT SYNCED row for a later sync.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse;
using static ExInspectionSurveyApp.APIResponses.ManufactureResponse;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for AddManufacture.xaml
    /// </summary>
    public partial class AddManufacture : UserControl
    {
        /// <summary>
        /// Filled once, by the constructor. It holds an empty collection when ExItemTypes has no
        /// rows or its query fails, and is never null.
        /// </summary>
        public ObservableCollection<ItemTypeList> ItemTypes { get; set; }
        public ObservableCollection<ItemTypeManufacturer> Manufactures { get; set; }

        public AddManufacture()
        {
            InitializeComponent();
            // Runs a synchronous SQLite query on the UI thread while the control is being built.
            ItemTypes = GetItemTypes();
        }
        private void PopulateInspectionManufacturers()
        {
            // Obtain the value of int ID from the combobox upon button click
            var selectedItemType = CombItemTypes.SelectedItem as ItemTypeList;
            // -1 is passed on to PopulateManufacturers unchanged when nothing is selected.
            int itemTypeId = selectedItemType?.ItemTypeID ?? -1; // Use a default value if selectedItemType is null

            // Create an instance of ItemInspectionEdit
            ExItemInspectionsList exItemInspectionsItem = new ExItemInspectionsList();
            // The edit form is built around a new, empty ExItemInspectionsList, and only its
            // PopulateManufacturers call is made here.
            ItemInspectionEdit itemInspectionEdit = new ItemInspectionEdit(exItemInspectionsItem);

            // Call the method with the retrieved ID as a parameter
            itemInspectionEdit.PopulateManufacturers(itemTypeId);

        }
        private ObservableCollection<ItemTypeManufacturer> GetManufactures()
        {
            // Reads every row of ItemTypeManufacturer, with no filter by item type.
            ObservableCollection<ItemTypeManufacturer> itemTypeManufacturers = new ObservableCollection<ItemTypeManufacturer>();
            var itemTypeManufacturerdata = RetrieveValuesForCombo("Select * from ItemTypeManufacturer");
            foreach (DataRow row in itemTypeManufacturerdata.Rows)
            {
                itemTypeManufacturers.Add(new ItemTypeManufacturer
                {
                    ManufactureId = Convert.ToInt32(row["ManufactureId"]),
                    ManufactureName = Convert.ToString(row["ManufactureName"]),
                    ItemTypeId = Convert.ToInt32(row["ItemtypeId"])
                });
            }

            return itemTypeManufacturers;
        }
        private ObservableCollection<ItemTypeList> GetItemTypes()
        {
            ObservableCollection<ItemTypeList> itemTypes = new ObservableCollection<ItemTypeList>();
            var itemTypedata = RetrieveValuesForCombo("Select * from ExItemTypes");
            // Null covers both an empty table and a failed query, because RetrieveValuesForCombo
            // folds the two together.
            if (itemTypedata == null)
            {
                return itemTypes;
            }
            foreach (DataRow row in itemTypedata.Rows)
            {
                // Convert.ToInt32 throws on a DBNull ItemTypeID here. GetManufacturersForItemType
                // maps DBNull columns to defaults instead.
                itemTypes.Add(new ItemTypeList
                {
                    ItemTypeID = Convert.ToInt32(row["ItemTypeID"]),
                    Name = Convert.ToString(row["ItemTypeName"])
                });
            }

            return itemTypes;
        }

        /// <summary>
        /// Returns the table only when it has at least one row. It returns null for zero rows and
        /// for any exception, so callers cannot tell "no data" from "query failed". Callers that
        /// loop over the result need a null check.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query)
        {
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

        private void CombItemTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = CombItemTypes.SelectedItem as ItemTypeList;
            // -1 covers a cleared selection and a selected item that is not an ItemTypeList.
            int itemTypeId = selectedItem?.ItemTypeID ?? -1;

            if (itemTypeId != -1)
            {
                PopulateManufacturersForListBox(itemTypeId);
            }
            else
            {
                // With no valid type, the list box is emptied rather than left showing the
                // previous type's manufacturers.
                ManufacturersListBox.Items.Clear();
            }
        }
        private void PopulateManufacturersForListBox(int itemTypeId)
        {
            // Cleared first, so that a repeated selection or a refresh after saving does not add
            // duplicate entries.
            ManufacturersListBox.Items.Clear();

            // Fetch manufacturers based on the itemTypeId from the ItemTypeManufacturer table
            List<ItemTypeManufacturer> manufacturers = GetManufacturersForItemType(itemTypeId);

            foreach (var manufacturer in manufacturers)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = manufacturer.ManufactureName;
                item.Tag = manufacturer.ManufactureId; // Store the ManufactureId in the Tag property
                ManufacturersListBox.Items.Add(item);
            }

            // Select the first item in the ListBox if it's not empty
            if (ManufacturersListBox.Items.Count > 0)
            {
                // Index 0 is the first row in the order the query returned them.
                ManufacturersListBox.SelectedIndex = 0;
            }
        }

        private List<ItemTypeManufacturer> GetManufacturersForItemType(int itemTypeId)
        {
            List<ItemTypeManufacturer> manufacturers = new List<ItemTypeManufacturer>();
            // The id is an int and is placed straight into the query text. A type with no
            // manufacturers returns null here.
            DataTable dataTable = RetrieveValuesForCombo($"SELECT * FROM ItemTypeManufacturer WHERE ItemTypeId = {itemTypeId}");

            // A null table gives an empty list, so the list box ends up empty.
            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // Each DBNull column becomes 0 or an empty string, so rows with missing values
                    // still load.
                    manufacturers.Add(new ItemTypeManufacturer
                    {
                        ItemTypeManufactureId = row["ItemTypeManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ItemTypeManufactureId"]) : 0,
                        ManufactureId = row["ManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ManufactureId"]) : 0,
                        ManufactureName = row["ManufactureName"] != DBNull.Value ? Convert.ToString(row["ManufactureName"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        ItemTypeId = row["ItemTypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemTypeId"]) : 0,
                    });
                }
            }

            return manufacturers;
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not hosted in a window, and the
            // null-conditional call then skips the close.
            Window parentWindow = Window.GetWindow(this);
            parentWindow?.Close();
        }
        private async Task ExItemTypeManufacturerAPI()
        {
            // The table is emptied only once the reply holds the list. A failed status, an empty
            // response or a network exception leaves the stored rows as they were.
            string apiUrl = Properties.Settings.Default.IP + "/api/itemTypeManufacturer/getAllItemTypesManufacturer";

            using (var httpClient = new HttpClient())
            {
                // Network exceptions are not caught here and propagate to the awaiting save.
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // A malformed body makes JsonConvert throw, and that exception also reaches
                    // the awaiting save.
                    var itemTypeResponse = JsonConvert.DeserializeObject<ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse.Root>(responseContent);

                    if (itemTypeResponse != null && itemTypeResponse.ItemType_M_List != null)
                    {
                        // Deletion happens only after the list has been confirmed present. The
                        // rows are then inserted one at a time, each through its own parameterized
                        // call.
                        ClearDataBase.DeleteTable("ItemTypeManufacturer");
                        foreach (var manufacturer in itemTypeResponse.ItemType_M_List)
                        {
                            string insertQuery = "INSERT INTO ItemTypeManufacturer (ItemTypeManufactureId, ManufactureId, ManufactureName, ItemTypeId, ItemTypeName, SyncId) " +
                                                 "VALUES (@ItemTypeManufactureId, @ManufactureId, @ManufactureName, @ItemTypeId, @ItemTypeName, @SyncId)";

                            List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                            paramList.Add(new SQLiteParameter("@ItemTypeManufactureId", manufacturer.ItemTypeManufactureId));
                            paramList.Add(new SQLiteParameter("@ManufactureId", manufacturer.ManufactureId));
                            paramList.Add(new SQLiteParameter("@ManufactureName", manufacturer.ManufactureName));
                            paramList.Add(new SQLiteParameter("@ItemTypeId", manufacturer.ItemTypeId));
                            paramList.Add(new SQLiteParameter("@ItemTypeName", manufacturer.ItemTypeName));
                            // Each row's values are copied as the server sent them, including
                            // ItemTypeName and SyncId.
                            paramList.Add(new SQLiteParameter("@SyncId", manufacturer.SyncId));
                            DataAccess.ExecuteSQLParameterized(insertQuery, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", $"{response.StatusCode} - {response.ReasonPhrase}", "Error");
                }
            }
        }

        /// <summary>
        /// The overlay stays visible while the save is awaited. On success the parent window is
        /// closed before the overlay is hidden again; otherwise the popup stays open.
        /// </summary>
        private async void saveManufactureBtn_Click(object sender, RoutedEventArgs e)
        {
            // Show loading animation
            loadingGrid.Visibility = Visibility.Visible;

            // Any exception from SaveManufacture is shown as a message, including network and JSON
            // errors from the post or the table refresh. Either way, the overlay is hidden,
            // because the hide runs after the try/catch.
            try
            {
                // Perform the save operation asynchronously
                if (await SaveManufacture())
                {
                    // Reads CombItemTypes' selection, so it has to run before the window closes.
                    PopulateInspectionManufacturers();
                    MyMessage.Show("Success", "New Manufacturer Added Successfully!", "Ok");
                    Window.GetWindow(this)?.Close();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }

            // Hide loading animation when the save operation is complete
            loadingGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns true once the manufacturer is saved, on the server or, offline, locally.
        /// </summary>
        private async Task<bool> SaveManufacture()
        {
            // Neither value is used by the save that follows.
            DateTime currentDateTime = DateTime.Now;
            string userId = LoginModel.ID;
            // Get the new ItemTypeManufacture
            string newManufacturerName = manufacturerTextBox.Text;
            // The item type comes from the combo box's current selection, not from the list box.
            var selectedItem = CombItemTypes.SelectedItem as ItemTypeList;

            // Either failed check returns false without saving, and control goes back to the
            // click handler.
            if (selectedItem == null)
            {
                MessageBox.Show("Please select an item type.");
                return false;
            }
            if (string.IsNullOrWhiteSpace(newManufacturerName))
            {
                MessageBox.Show("Please enter a manufacturer name.");
                return false;
            }
            // Computed before the connection check, so both paths number the row the same way. For
            // example, with a largest stored SyncId of 41, the new row gets 42.
            int newSyncId = await GetNextSyncIdForManufactureAsync();

            // The connectivity result alone picks the branch. A failure after a positive check
            // surfaces as an exception in the click handler.
            if (InternetChecker.CheckForInternetConnection())
            {
                List<Manufacture> manufacturelist = new List<Manufacture>();
                // ManufactureId 0 leaves the id for the server to assign. ItemTypeID is nullable
                // here, and .Value throws InvalidOperationException if it is null.
                manufacturelist.Add(new Manufacture
                {
                    ManufactureId = 0,
                    ManufactureName = newManufacturerName,
                    ItemtypeId = selectedItem.ItemTypeID,
                    ItemtypeIdlist = new List<int> { selectedItem.ItemTypeID.Value },
                    SyncId = newSyncId.ToString(),
                    Address = "",
                    ClientID = null,
                    ItemTypeManufacture = new List<ItemTypeManufacturer>
                {
                    new ItemTypeManufacturer
                    {
                        // The nested link row also carries id 0, with the type's name taken from
                        // the selection.
                        ItemTypeManufactureId = 0,
                        ManufactureId = 0,
                        ItemTypeId = selectedItem.ItemTypeID,
                        ManufactureName = newManufacturerName,
                        ItemTypeName = selectedItem.Name
                    }
                }
                });

                // Convert the manufacture list to a JSON string and send it to the API
                var manufactureData = new { Manufacture = manufacturelist };

                // Convert the data to JSON
                using (var httpClient = new HttpClient())
                {
                    // Serialized as an object with one Manufacture array property that holds the
                    // single entry.
                    string jsonData = JsonConvert.SerializeObject(manufactureData);

                    string apiUrl = Properties.Settings.Default.IP + "/api/manufacturer/saveManufacturer";

                    var content = new System.Net.Http.StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");
                    var response = await httpClient.PostAsync(apiUrl, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // Deserialize the response content into a SyncResponse object
                        var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        // Check if the response contains data and retrieve the entityId
                        if (responseObject.Count > 0)
                        {
                            // A local row is written only when the reply list has at least one
                            // entry. It stores just the name and SyncId, without item type or
                            // SyncStatus.
                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();

                                // Insert new Manufacture into the database
                                string insertQuery = @"INSERT INTO Manufacture(ManufactureName,SyncId) 
                               VALUES (@ManufactureName,@SyncId)";
                                using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                {
                                    // Set parameter values for the new Manufacture
                                    command.Parameters.AddWithValue("@ManufactureName", newManufacturerName);
                                    command.Parameters.AddWithValue("@SyncId", newSyncId);

                                    await command.ExecuteNonQueryAsync();
                                }
                            }


                            // Only the first reply entry is used. Its SyncId, not newSyncId,
                            // decides which local row gets the server id.
                            SyncResponse syncResponse = responseObject[0];

                            // Retrieve the entityId from the response
                            int entityId = syncResponse.EntityId;
                            // The update method is async void, so it is not awaited. It may still
                            // be running when the refresh below starts, and it reports its own
                            // errors in a message box.
                            UpdateManufactureIdInDatabase(syncResponse.SyncId, entityId);
                        }
                        // Reloads the whole ItemTypeManufacturer table from the server, so the new
                        // pairing appears in the list box rebuilt next.
                        await ExItemTypeManufacturerAPI();
                        int itemTypeId = selectedItem?.ItemTypeID ?? -1;
                        PopulateManufacturersForListBox(itemTypeId);
                        // Returns true after any success status, even when the reply list was
                        // empty and no local row was written.
                        return true;
                    }
                    else
                    {
                        // Handle the error if the request failed
                        MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                        // False keeps the popup open, because the click handler closes the window
                        // only on true.
                        return false;
                    }
                }
            }
            else
            {
                // Insert new Manufacture into the database
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    // Unlike the online path, this row keeps its item type and name, because no
                    // server copy exists yet.
                    await connection.OpenAsync();

                    // Insert new Manufacture into the database
                    string insertQuery = @"INSERT INTO Manufacture(ManufactureName,ItemtypeId,ItemtypeName,SyncId,SyncStatus) 
                               VALUES (@ManufactureName,@ItemtypeId,@ItemtypeName,@SyncId,@SyncStatus)";
                    using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                    {
                        // Set parameter values for the new Manufacture
                        command.Parameters.AddWithValue("@ManufactureName", newManufacturerName);
                        command.Parameters.AddWithValue("@ItemtypeId", selectedItem.ItemTypeID);
                        command.Parameters.AddWithValue("@ItemtypeName", selectedItem.Name);
                        command.Parameters.AddWithValue("@SyncId", newSyncId);
                        // The NOT SYNCED marker flags the row for the next sync.
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                        await command.ExecuteNonQueryAsync();
                    }

                    // Offline, no ManufactureId is set here. The row is stored NOT SYNCED with its
                    // item type, so the next sync sends it.
                    MyMessage.Show("No Internet", "Manufacture Saved Locally!! ", "OK");
                }
                // True here makes the click handler show its success message and close the window
                // after the offline notice.
                return true;
            }

        }
        /// <summary>
        /// Opens its own connection. If no row has the given SyncId, the update changes nothing and
        /// raises no error.
        /// </summary>
        private async void UpdateManufactureIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE Manufacture SET ManufactureId=@entityId WHERE SyncId=@syncid";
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
                // Handle any errors
                MessageBox.Show("Error updating ItemTypeID in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns one more than the largest SyncId in Manufacture. It reads only local rows, so it
        /// does not coordinate with other machines.
        /// </summary>
        private async Task<int> GetNextSyncIdForManufactureAsync()
        {
            int maxSyncId = 0;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // Casting to INT compares numerically, so "10" beats "9", where a text comparison
                // would pick "9".
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM Manufacture";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    // MAX over an empty table yields NULL, which arrives as DBNull, so maxSyncId
                    // stays 0.
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        // A result that does not parse as an int also leaves maxSyncId at 0.
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            // For example, with an empty table this returns 1, and with a largest SyncId of 7 it
            // returns 8.
            return maxSyncId + 1;
        }


    }
}
