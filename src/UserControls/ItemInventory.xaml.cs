/*
 * Shows the locally stored item inspections in a searchable grid and lets the user add or edit
 * them through the ItemInspectionEdit window. The constructor loads every ExItemInspections row
 * from SQLite into the static DisplayList and binds it to the grid. It then starts four lookups
 * that write type, location, condition and zone names onto each item, using the ids the items
 * already hold. Two sync labels compare SYNCED counts with totals for inspections and for
 * pictures, and turn red while any row is still NOT SYNCED. When an add or edit window closes, the
 * control rebuilds itself by putting a fresh ItemInventory into the hosting MainMenu, which reruns
 * all of this loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.UserControls;
using System.Data.SQLite;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics.Tracing;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using MessageBoxResult = System.Windows.MessageBoxResult;
using System.Windows.Media.TextFormatting;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionsPicturesResponse;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for ItemInventory.xaml
    /// </summary>
    public partial class ItemInventory : UserControl, INotifyPropertyChanged
    {
        private ObservableCollection<ExInspection_Item_Pictures> _pictureCollection;
        /// <summary>
        /// Assigning a new collection raises PropertyChanged so bindings pick up the replacement;
        /// adds and removals inside the collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ExInspection_Item_Pictures> PictureCollection
        {
            get => _pictureCollection;
            set
            {
                _pictureCollection = value;
                OnPropertyChanged(nameof(PictureCollection));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property name, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<ExInspection_Item_Pictures> SelectedImages { get; set; } = new ObservableCollection<ExInspection_Item_Pictures>();
        public DataTable Locations { get; set; }
        private HelperClassForUnsyncedRecords HelperClassForUnsynced = new HelperClassForUnsyncedRecords();
        /// <summary>
        /// Static, so it is shared by every ItemInventory instance. Each constructor replaces it,
        /// and the search filter and the four name lookups all read whichever list was assigned
        /// last.
        /// </summary>
        public static ObservableCollection<ExItemInspectionsList> DisplayList { get; set; }
        /// <summary>
        /// Set by the edit menu handler to the grid row being opened for editing.
        /// </summary>
        public ExItemInspectionsList selectedRow;

        public CorrectiveActionPictures selectedRow2;

        /// <summary>
        /// Trimmed search text from the previous keystroke, compared by length on the next one.
        /// </summary>
        private string _previousSearchText = "";
        private int Number = 0;
        public int Checker = 0;
        public string My_Checker = null;
        private int itemIdForImg = 0;
        /// <summary>
        /// Created with the control; the add button reads its Client, Job and Rig combo selections
        /// to decide whether adding is allowed.
        /// </summary>
        FetchData fetchData = new FetchData();
        public ItemInventory()
        {
            InitializeComponent();
            // The list must be assigned before the four lookup calls below, because each of them
            // iterates DisplayList.
            DisplayList = FetchDataFromSQLiteForGrid();
            ItemInspectionsdataGrid.ItemsSource = DisplayList;
            // These are async void and are not awaited, so the constructor finishes and the grid
            // is shown while ids are still being turned into names. Each lookup opens its own
            // connection for every item.
            ItemTypeName();
            LocationName();
            ConditionName();
            ZoneName();
            // Each label shows SYNCED rows against all rows, e.g. "Synced Items : 3 of 10".
            // COUNT(SyncStatus) skips rows whose SyncStatus is NULL, so such rows appear in
            // neither number.
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections Where SyncStatus='SYNCED'").ToString()
                      + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections").ToString();

            lblImagesSync.Content = "Synced Inspection Pictures : " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemPictures Where SyncStatus='SYNCED'").ToString()
        + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemPictures").ToString();
            // Colours the two labels that were just filled in.
            syncLablColorChanged();
            DisplayClients();
            // Set last so that bindings attach to this control once the list and labels exist.
            this.DataContext = this;

        }

        /// <summary>
        /// Shows the Client, Rig and Job panel only when all three combos of a newly created
        /// FetchData have a selection; otherwise it shows the no-data text instead. The rig, job
        /// and client names are read by the ids held in Classes.Validations. An id with no matching
        /// row leaves that label's content null.
        /// </summary>
        public void DisplayClients()
        {
            FetchData fetchData = new FetchData();
            // Check if the checkbox is enabled
            bool isEnabled = fetchData.CmboClient.SelectedValue != null && fetchData.CmboJob.SelectedValue != null && fetchData.CmboRig.SelectedValue != null;

            // Update the visibility of other controls based on the checkbox state
            ClientRigJobStackPanel.Visibility = isEnabled ? Visibility.Visible : Visibility.Collapsed;


            // Update other controls based on their enabled state
            NoDataTextBlock.Visibility = isEnabled ? Visibility.Collapsed : Visibility.Visible;
            if (isEnabled)
            {
                LblRig.Content = ValueRetrieve($"Select RigName as Value from Rigs where RigID={Classes.Validations.ComboRigID.ToString()}");
                LblJob.Content = ValueRetrieve($"Select JobNumber as Value from JobInfo where JobNo={Classes.Validations.ComboJobID.ToString()}");
                LblClient.Content = ValueRetrieve($"Select ClientName as Value from Clients where ClientID={Classes.Validations.ClientID.ToString()}");


                // Retrieve the InspectorName from the Inspector table
                string inspectorName = GetAllInspectors();

                // GetAllInspectors returns an empty string, not null, when there are no inspectors
                // or the query fails, so in those cases the label is set to empty.
                if (inspectorName != null)
                {
                    lblInspector1.Content = inspectorName;
                }
            }
        }

        /// <summary>
        /// Each label is red when at least one of its rows is NOT SYNCED and green otherwise. The
        /// checks return false on a database error, so a failed check also shows green.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool hasNotSyncedRecords = CheckForNotSyncedRecords();
            bool hasNotSyncedImages = CheckForNotSyncedImages();

            if (hasNotSyncedRecords)
            {
                // Set the foreground color to red

                lblSync.Foreground = new SolidColorBrush(Colors.Red);

            }
            else
            {
                // Set the foreground color to green
                lblSync.Foreground = new SolidColorBrush(Colors.Green);

            }

            if (hasNotSyncedImages)
            {
                // Set the foreground color to red

                lblImagesSync.Foreground = new SolidColorBrush(Colors.Red);

            }
            else
            {
                // Set the foreground color to green

                lblImagesSync.Foreground = new SolidColorBrush(Colors.Green);
            }

        }

        /// <summary>
        /// Counts ExItemPictures rows marked NOT SYNCED. SQLite returns COUNT(*) as a 64-bit
        /// integer, which is why the result is cast to long. On any exception it shows a message
        /// and reports false.
        /// </summary>
        private bool CheckForNotSyncedImages()
        {
            try
            {
                // Create a connection using the connection string
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    // Open the connection
                    connection.Open();

                    // SQL query to check for records with SyncStatus = 'NOT SYNCED'
                    string query = "SELECT COUNT(*) FROM ExItemPictures WHERE SyncStatus = 'NOT SYNCED'";

                    // Create a command with the query and connection
                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        // Execute the query and get the count of records
                        long count = (long)command.ExecuteScalar();

                        // Return true if there are any records with SyncStatus = 'NOT SYNCED', otherwise return false
                        return count > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle any exceptions that might occur during database operations
                AnimatedMessageBox.ShowAnimatedMessageBox("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Same check as CheckForNotSyncedImages, run against ExItemInspections; it drives the
        /// colour of the inspection label.
        /// </summary>
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                // Create a connection using the connection string
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    // Open the connection
                    connection.Open();

                    // SQL query to check for records with SyncStatus = 'NOT SYNCED'
                    string query = "SELECT COUNT(*) FROM ExItemInspections WHERE SyncStatus = 'NOT SYNCED'";

                    // Create a command with the query and connection
                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        // Execute the query and get the count of records
                        long count = (long)command.ExecuteScalar();

                        // Return true if there are any records with SyncStatus = 'NOT SYNCED', otherwise return false
                        return count > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle any exceptions that might occur during database operations
                AnimatedMessageBox.ShowAnimatedMessageBox("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Runs a count query and reads the column named COUNT from its first row, so every query
        /// passed in must alias its count AS COUNT. Returns 0 when there is no row, or when the
        /// query fails after the error has been shown.
        /// </summary>
        public int SyncedCount(string query)
        {
            int count = 0;
            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    count = Convert.ToInt32(dt.Rows[0]["COUNT"]);
                    return count;
                }
                else
                {
                    return count;

                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return count;

            }
        }






        /// <summary>
        /// Returns the Value column of the first row as text, so callers must alias their selected
        /// column AS Value. Extra rows are ignored. Returns null when nothing matches, or on error
        /// after a message.
        /// </summary>
        public string ValueRetrieve(string query)
        {
            string data = null;
            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    data = dt.Rows[0]["Value"].ToString();
                    return data;
                }
                else
                {

                    return data;
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return data;
            }


        }

        /// <summary>
        /// Loads every ExItemInspections row and maps the table to the grid's item type. The
        /// display names for the id columns are filled in later by the Populate methods.
        /// </summary>
        public ObservableCollection<ExItemInspectionsList> FetchDataFromSQLiteForGrid()
        {
            
            DataTable dataTable = DataAccess.GetDataTable("SELECT * FROM ExItemInspections");
            return APIResponses.ExItemInspectionsResponse.MapDataTableToRoot(dataTable).InspectionItems;

        }
        /// <summary>
        /// Joins every inspector name with a comma and a space; for example, rows A and B give "A,
        /// B". An empty table gives an empty string.
        /// </summary>
        public string GetAllInspectors()
        {
            try
            {
            
                string query = "SELECT InspectorName FROM Inspector";
                DataTable dt = DataAccess.GetDataTable(query);

                List<string> inspectorList = new List<string>();

                foreach (DataRow row in dt.Rows)
                {
                    string inspectorName = row["InspectorName"].ToString();
                    inspectorList.Add(inspectorName);
                }

                // Concatenate the list of inspectors into a string separated by commas
                return string.Join(", ", inspectorList);
            
}
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return string.Empty;
            }

        }

        /// <summary>
        /// Filters the grid on each keystroke with a case-insensitive substring match over item
        /// type name, serial number and Ex tag number. It always filters the full DisplayList,
        /// never the previous result, so deleting characters widens the match as expected.
        /// </summary>
        private void txtSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = txtSearchBox.Text.Trim();

            // Blank or whitespace-only text restores the full list and resets the remembered
            // search text.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                ItemInspectionsdataGrid.ItemsSource = DisplayList;
                _previousSearchText = searchText;
                return;
            }

            // Reset the ItemsSource if the search text is shorter than the previously searched text
            if (searchText.Length < _previousSearchText.Length)
            {
                ItemInspectionsdataGrid.ItemsSource = null;
            }

            // Escaping makes the typed text match literally, so "a.b" finds only those three
            // characters and not "axb". The filtered result is a deferred LINQ query that is
            // evaluated when the grid enumerates it.
            string pattern = Regex.Escape(searchText);

            // Filter the inspection list based on the search text
            var filteredItems = DisplayList.Where(item =>
                (item.ItemtypeName != null && Regex.IsMatch(item.ItemtypeName, pattern, RegexOptions.IgnoreCase)) ||
                Regex.IsMatch(item.SerialNumber, pattern, RegexOptions.IgnoreCase) ||
                Regex.IsMatch(item.ExTagNumber, pattern, RegexOptions.IgnoreCase));

            // Update the ItemsSource with the filtered collection
            ItemInspectionsdataGrid.ItemsSource = filteredItems;

            _previousSearchText = searchText;
        }



        /// <summary>
        /// Opens a blank ItemInspectionEdit in add mode only when a client, job and rig are all
        /// selected on fetchData. ShowDialog blocks until the window closes. The Closed handler
        /// rebuilds the inventory first, and then this method recolours and recounts the inspection
        /// label on this instance.
        /// </summary>
        private void addItemInspectionBtn_Click(object sender, RoutedEventArgs e)
        {

            if(fetchData.CmboClient.SelectedValue != null && fetchData.CmboJob.SelectedValue != null && fetchData.CmboRig.SelectedValue != null)
            {
                ItemInspectionEdit itemInspectionEdit = new ItemInspectionEdit(new ExItemInspectionsList());
                itemInspectionEdit.isAdding = true;
                itemInspectionEdit.isEditing = false;
                itemInspectionEdit.Checker = 1;
                itemInspectionEdit.Closed += ItemInspectionEdit_Closed;
                itemInspectionEdit.ShowDialog();
                syncLablColorChanged();

                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections Where SyncStatus='SYNCED'").ToString()
                      + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections").ToString();
            }
            else
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Select Client,Rig & Job Please");
            }
          
        }

        /// <summary>
        /// Runs when either the add or the edit window closes.
        /// </summary>
        private void ItemInspectionEdit_Closed(object sender, EventArgs e)
        {
            RefreshInventoryData();
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns an already completed task.
        /// Whichever branch the data checks lead to, it uses the new ItemInventory built at the
        /// start. That instance's constructor reloads all data and replaces the static DisplayList.
        /// It is placed in the hosting MainMenu's content area, and is discarded if there is no
        /// MainMenu.
        /// </summary>
        public async Task InventoryItemInspections()
        {
            try
            {
                ItemInventory itemInventory = new ItemInventory();
                string query = "Select * from ExItemInspections";

                if (DataAccess.DataChecker(query) == 1)
                {
                    DataTable dt = DataAccess.GetDataTable(query);

                    if (dt.Rows.Count > 0)
                    {


                        // Window.GetWindow returns null when the control is not in a window, and
                        // the as-cast gives null for any window that is not a MainMenu.
                        MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                        if (mainMenu != null)
                        {
                            mainMenu.contentControl.Content = itemInventory;
                        }
                    }
                    else
                    {


                        MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                        if (mainMenu != null)
                        {
                            mainMenu.contentControl.Content = itemInventory;
                        }
                    }
                }
                else
                {

                    MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                    if (mainMenu != null)
                    {
                        mainMenu.contentControl.Content = itemInventory;
                    }
                }



            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }
        /// <summary>
        /// Rebuilds the view, then recolours and recounts the inspection label on this instance.
        /// Any exception is caught with no message, so a failed refresh leaves the current view as
        /// it was.
        /// </summary>
        private async void RefreshInventoryData()
        {
            try
            {
                // Call the method to fetch and update the inventory data
                await InventoryItemInspections();
                syncLablColorChanged();

                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections Where SyncStatus='SYNCED'").ToString()
                      + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from ExItemInspections").ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper that lets the constructor start the lookup; the constructor does
        /// not wait for it or observe its errors.
        /// </summary>
        public async void ItemTypeName()
        {
            await PopulateItemTypeNameAsync();
        }

        /// <summary>
        /// Awaits one lookup per item in turn and writes the resulting name onto the item in place.
        /// </summary>
        public async Task PopulateItemTypeNameAsync()
        {
            foreach (var item in DisplayList)
            {
                var itemTypeId = item.ItemtypeId;
                var itemTypeName = await GetItemTypeNameAsync(itemTypeId);
                item.ItemtypeName = itemTypeName;
            }
        }

        /// <summary>
        /// Looks up one item type name by a nullable id and returns null when no row matches.
        /// Errors are not caught here, unlike the int overload further down, which shows a message
        /// and returns an empty string.
        /// </summary>
        public async Task<string> GetItemTypeNameAsync(int? itemTypeId)
        {
            string itemTypeName = null;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = "SELECT ItemTypeName FROM ExItemTypes WHERE ItemTypeID = @ItemTypeId";
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync())
                        {
                            // A NULL name leaves the result null, here and in the location,
                            // condition and zone lookups.
                            if (!reader.IsDBNull(0))
                            {
                                itemTypeName = reader.GetString(0);

                            }
                        }
                    }
                }
            }

            return itemTypeName;
        }

        /// <summary>
        /// Fire-and-forget wrapper for the location lookup, started from the constructor.
        /// </summary>
        public async void LocationName()
        {
            await PopulateLocationNameAsync();
        }

        /// <summary>
        /// Same pattern as the item type lookup, setting Location from ExInternalRigLocations by
        /// each item's LocationId.
        /// </summary>
        public async Task PopulateLocationNameAsync()
        {
            foreach (var item in DisplayList)
            {
                var LocationId = item.LocationId;
                var locationName = await GetLocationNameAsync(LocationId);
                item.Location = locationName;
            }
        }

        /// <summary>
        /// Returns null when the id has no row.
        /// </summary>
        public async Task<string> GetLocationNameAsync(int? LocationId)
        {
            string locationName = null;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = "SELECT Name FROM ExInternalRigLocations WHERE Id = @Id";
                    command.Parameters.AddWithValue("@Id", LocationId);

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync() && !reader.IsDBNull(0))
                        {
                            locationName = reader.GetString(0);
                        }
                    }
                }
            }

            return locationName;
        }

        /// <summary>
        /// Fire-and-forget wrapper for the condition lookup, started from the constructor.
        /// </summary>
        public async void ConditionName()
        {
            await PopulateConditionAsync();
        }

        /// <summary>
        /// Sets PassFail on each item from the ExPassFail table by its ExPassFailId.
        /// </summary>
        public async Task PopulateConditionAsync()
        {
            foreach (var item in DisplayList)
            {
                var ExPassFailId = item.ExPassFailId;
                var ExPassFailName = await GetConditionNameAsync(ExPassFailId);
                item.PassFail = ExPassFailName;
            }
        }

        public async Task<string> GetConditionNameAsync(int? ExPassFailId)
        {
            string ExPassFailName = null;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = "SELECT ExPassFailName FROM ExPassFail WHERE ExPassFailId = @ExPassFailId";
                    command.Parameters.AddWithValue("@ExPassFailId", ExPassFailId);

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync() && !reader.IsDBNull(0))
                        {
                            ExPassFailName = reader.GetString(0);
                        }
                    }
                }
            }

            return ExPassFailName;
        }

        /// <summary>
        /// Fire-and-forget wrapper for the zone lookup, started from the constructor.
        /// </summary>
        public async void ZoneName()
        {
            await PopulateZoneNameAsync();
        }

        /// <summary>
        /// Sets ZoneName on each item from ExInspectionZone by its ZoneID.
        /// </summary>
        public async Task PopulateZoneNameAsync()
        {
            foreach (var item in DisplayList)
            {
                var ZoneID = item.ZoneID;
                var ZoneName = await GetZoneNameAsync(ZoneID);
                item.ZoneName = ZoneName;
            }
        }

        public async Task<string> GetZoneNameAsync(int? ZoneID)
        {
            string ZoneName = null;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = "SELECT ZoneName FROM ExInspectionZone WHERE ZoneID = @ZoneID";
                    command.Parameters.AddWithValue("@ZoneID", ZoneID);

                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync() && !reader.IsDBNull(0))
                        {
                            ZoneName = reader.GetString(0);
                        }
                    }
                }
            }

            return ZoneName;
        }

        /// <summary>
        /// Opens the button's own context menu on an ordinary click, placed relative to that
        /// button. Buttons without a context menu are ignored.
        /// </summary>
        private void BtnOptions_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.ContextMenu != null)
            {
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Returns the pass/fail name for an id, or an empty string when no row matches or the
        /// query fails (after showing an error box). A NULL name also becomes empty through
        /// ToString. editMenuItem_Click compares the result with "Fail".
        /// </summary>
        public async Task<string> GetExPassFailNameAsync(int exPassFailId)
        {
            string exPassFailName = string.Empty;

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync(); // Open the connection asynchronously

                    string query = "SELECT ExPassFailName FROM ExPassFail WHERE ExPassFailId = @ExPassFailId";

                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@ExPassFailId", exPassFailId);

                        using (var reader = await command.ExecuteReaderAsync()) // Execute the command asynchronously
                        {
                            if (reader.Read())
                            {
                                exPassFailName = reader["ExPassFailName"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while fetching ExPassFailName: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Handle any exceptions that may occur during the database operation
            }

            return exPassFailName;
        }

        /// <summary>
        /// Overload taking a non-nullable id. Unlike the nullable one it never returns null: no
        /// match, a NULL name or an error all give an empty string.
        /// </summary>
        public async Task<string> GetItemTypeNameAsync(int itemTypeId)
        {
            string itemTypeName = string.Empty;

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync(); // Open the connection asynchronously

                    string query = "SELECT ItemTypeName FROM ExItemTypes WHERE ItemTypeID = @ItemTypeID";

                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@ItemTypeID", itemTypeId);

                        using (var reader = await command.ExecuteReaderAsync()) // Execute the command asynchronously
                        {
                            if (reader.Read())
                            {
                                itemTypeName = reader["ItemTypeName"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while fetching itemTypeName: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Handle any exceptions that may occur during the database operation
            }

            return itemTypeName;
        }

        private string GetExTagNumberByExItemInspectionId(int Id, string syncId)
        {
            string ExTagNumber = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                // A non-zero inspection id is matched on ExItemInspectionId, zero on the SyncId
                // column. An unmatched value returns an empty string.
                string query = "SELECT ExTagNumber FROM ExItemInspections WHERE " + (Id != 0 ? "ExItemInspectionId" : "SyncId") + " = @ExItemInspectionId";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    // One parameter name serves both columns, and the numeric id is sent as text;
                    // for example, id 42 is bound as "42".
                    command.Parameters.AddWithValue("@ExItemInspectionId", Id != 0 ? Id.ToString() : syncId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            ExTagNumber = reader["ExTagNumber"].ToString();
                        }
                    }
                }
            }

            return ExTagNumber;
        }

        /// <summary>
        /// Finds the SyncId of a corrective action linked to an inspection, matched by
        /// ExItemInspectionId when the id is non-zero and by ExItemInspectionSyncId otherwise.
        /// ExecuteScalar reads only the first row, so when several actions are linked only one
        /// SyncId comes back. The caller passes the result to LoadImagesForCorrective as the
        /// corrective action id.
        /// </summary>
        public static int GetCarIdByExInspectionId(int exInspectionId, string syncId)
        {

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {

                connection.Open();

                string query;
                string correctInspectionId;

                if (exInspectionId != 0)
                {
                    query = "SELECT SyncId FROM Corrective_Actions WHERE ExItemInspectionId = @InspectionId";
                    correctInspectionId = exInspectionId.ToString();
                }
                else
                {
                    query = "SELECT SyncId FROM Corrective_Actions WHERE ExItemInspectionSyncId = @InspectionId";
                    correctInspectionId = syncId;
                }

                SQLiteCommand command = new SQLiteCommand(query, connection);
                command.Parameters.AddWithValue("@InspectionId", correctInspectionId);

                object result = command.ExecuteScalar();

                // ExecuteScalar gives null when no corrective action exists, and DBNull when its
                // SyncId is NULL (not yet synced); both map to 0.
                return result != null && result != DBNull.Value ? Convert.ToInt32(result) : 0;
            }
        }
        /// <summary>
        /// Opens the selected row in ItemInspectionEdit for editing. It loads the row's pictures
        /// and shows the corrective tab when its condition is Fail. It loads corrective pictures
        /// when a linked action has a non-zero SyncId, and fills in the tag number and item type
        /// text. With an internet connection the window is modal; without one it is modeless, so
        /// this method returns while the window is still open. Nothing happens when no row is
        /// selected.
        /// </summary>
        private async void editMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Classes.InternetChecker.CheckForInternetConnection())
                {
                    if (ItemInspectionsdataGrid.SelectedItem != null)
                    {
                        selectedRow = ItemInspectionsdataGrid.SelectedItem as ExItemInspectionsList;
                        ItemInspectionEdit itemInspectionEdit = new ItemInspectionEdit(selectedRow);
                        // Looks up the linked corrective action before the window is shown, so its
                        // pictures can be loaded below.
                        var carId = GetCarIdByExInspectionId(selectedRow.ExItemInspectionId, selectedRow.SyncId);
                        itemInspectionEdit.isEditing = true;
                        itemInspectionEdit.isAdding = false;
                        itemInspectionEdit.LoadImages(selectedRow.ExItemInspectionId, selectedRow.SyncId);

                        // A null condition id is looked up as 0.
                        var exPassFailName = await GetExPassFailNameAsync(selectedRow.ExPassFailId ?? 0);

                        if (exPassFailName.Equals("Fail", StringComparison.OrdinalIgnoreCase))
                        {
                            itemInspectionEdit.correctiveItemTab.Visibility = Visibility.Visible;
                        }
                        if (carId != 0)
                        {
                            itemInspectionEdit.LoadImagesForCorrective(carId);
                        }
                        // Reads the tag number again from the database by id or SyncId, rather
                        // than taking it from the grid row.
                        itemInspectionEdit.exTagNumberTxtBox.Text = GetExTagNumberByExItemInspectionId(selectedRow.ExItemInspectionId, selectedRow.SyncId);

                        itemInspectionEdit.CombItemTypesCorrective.Text = await GetItemTypeNameAsync(selectedRow.ItemtypeId);

                        // Subscribe to the Closed event using ItemInspectionEdit_Closed event handler

                        itemInspectionEdit.Closed += ItemInspectionEdit_Closed;

                        itemInspectionEdit.ShowDialog();

                    }
                }
                else
                {
                    // Same steps as the online branch, except that the corrective action is looked
                    // up before the window is built and the window is opened with Show instead of
                    // ShowDialog.
                    if (ItemInspectionsdataGrid.SelectedItem != null)
                    {
                        selectedRow = ItemInspectionsdataGrid.SelectedItem as ExItemInspectionsList;
                        var carId = GetCarIdByExInspectionId(selectedRow.ExItemInspectionId, selectedRow.SyncId);
                        ItemInspectionEdit itemInspectionEdit = new ItemInspectionEdit(selectedRow);
                        itemInspectionEdit.isEditing = true;
                        itemInspectionEdit.isAdding = false;
                        itemInspectionEdit.LoadImages(selectedRow.ExItemInspectionId, selectedRow.SyncId);
                        var exPassFailName = await GetExPassFailNameAsync(selectedRow.ExPassFailId ?? 0);

                        if (exPassFailName.Equals("Fail", StringComparison.OrdinalIgnoreCase))
                        {
                            itemInspectionEdit.correctiveItemTab.Visibility = Visibility.Visible;
                        }
                        if (carId != 0)
                        {
                            itemInspectionEdit.LoadImagesForCorrective(carId);
                        }
                        itemInspectionEdit.exTagNumberTxtBox.Text = GetExTagNumberByExItemInspectionId(selectedRow.ExItemInspectionId, selectedRow.SyncId);

                        itemInspectionEdit.CombItemTypesCorrective.Text = await GetItemTypeNameAsync(selectedRow.ItemtypeId);

                        // Subscribe to the Closed event using ItemInspectionEdit_Closed event handler

                        itemInspectionEdit.Closed += ItemInspectionEdit_Closed;

                        // Show returns immediately; the Closed handler still refreshes the view
                        // when the user closes the window.
                        itemInspectionEdit.Show();

                    }
                }

            }
            catch (Exception ex)
            {
                // A failure in either branch, including the synchronous lookups, ends here with an
                // error box and no window shown if it happens before Show or ShowDialog.
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



    }
}
