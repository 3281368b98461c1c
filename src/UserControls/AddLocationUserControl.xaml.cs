/*
 * Lets the user add a location for the current rig, either by picking an internal rig location not
 * yet tied to any ExLocations row or by typing a new name under the "Other Location" entry, whose
 * Id is -1. Saving posts the location to the server first. Only when the server answers with at
 * least one sync result is the row inserted into the local ExInternalRigLocations table.
 * ExLocations is then replaced from the server and the combo box is rebuilt without the new name.
 * Local reads go through DataAccess, which opens and closes its shared connection per call.
 */
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.HelperMethods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for AddLocationUserControl.xaml
    /// </summary>
    public partial class AddLocationUserControl : UserControl
    {
        /// <summary>
        /// Both tables are filled once in the constructor and are null when their query returns no
        /// rows or fails.
        /// </summary>
        public DataTable ExLocations { get; set; }
        public DataTable Locations { get; set; }
        public HelperClass helperClass = new HelperClass();
        /// <summary>
        /// Name of the location saved most recently; RefreshLocationComboBox leaves it out of the
        /// list.
        /// </summary>
        private string lastAddedLocationName = string.Empty;

        public AddLocationUserControl()
        {
            InitializeComponent();
            lblEnterlocation.Visibility = Visibility.Collapsed;
            txtOtherLocation.Visibility = Visibility.Collapsed;
            Locations = RetrieveValuesForCombo("Select * from ExInternalRigLocations");
            ExLocations = RetrieveValuesForCombo("Select * from ExLocations");
            // The ids are joined into the SQL text, and ValueRetrieve needs the column aliased as
            // Value. When no row matches it returns null, which leaves the text box empty.
            string RigName = ValueRetrieve("Select RigName as Value from Rigs where RigID=" + Validations.ComboRigID.ToString());
            string ClientName = ValueRetrieve("Select ClientName as Value from Clients where ClientID=" + Validations.ClientID.ToString());
            txtboxRig.Text = RigName;
            txtboxClient.Text = ClientName;
            DataTable availableLocationsTable = RetrieveAvailableLocations();
            // When every internal location is already used, or the query fails, an empty table
            // with Id and Name columns is built so the "Other Location" row can still be added.
            if (availableLocationsTable == null)
            {
                availableLocationsTable = new DataTable();
                availableLocationsTable.Columns.Add("Id", typeof(int));
                availableLocationsTable.Columns.Add("Name", typeof(string));
            }
            var otherLocationRow = availableLocationsTable.NewRow();
            // -1 is the marker that cmbLocation_SelectionChanged and GetLocationName check for a
            // typed-in name.
            otherLocationRow["Id"] = -1;
            otherLocationRow["Name"] = "Other Location";
            availableLocationsTable.Rows.Add(otherLocationRow);
            cmbLocation.ItemsSource = availableLocationsTable.DefaultView;
            cmbLocation.DisplayMemberPath = "Name";
            // SelectedValue therefore carries the row's Id, and SelectedItem is the row's
            // DataRowView.
            cmbLocation.SelectedValuePath = "Id";
        }

        private void PopulateInspectionLocations()
        {
            APIResponses.ExItemInspectionsResponse.ExItemInspectionsList EXP = new APIResponses.ExItemInspectionsResponse.ExItemInspectionsList();
            // Builds an ItemInspectionEdit around an empty inspection list and calls its
            // PopulateLocations; the window is not shown here.
            ItemInspectionEdit win = new ItemInspectionEdit(EXP);
            win.PopulateLocations();
        }

        /// <summary>
        /// The DisplayMemberPath and SelectedValuePath set in the constructor stay in effect, so
        /// only ItemsSource is replaced.
        /// </summary>
        private void RefreshLocationComboBox()
        {
            DataTable availableLocationsTable = RetrieveAvailableLocations();
            if (availableLocationsTable == null)
            {
                availableLocationsTable = new DataTable();
                availableLocationsTable.Columns.Add("Id", typeof(int));
                availableLocationsTable.Columns.Add("Name", typeof(string));
            }
            if (!string.IsNullOrEmpty(lastAddedLocationName))
            {
                // Single quotes are doubled for the DataTable filter syntax. Example: a saved name
                // O'Brien Deck gives Name <> 'O''Brien Deck'.
                var rows = availableLocationsTable.Select($"Name <> '{lastAddedLocationName.Replace("'", "''")}'");
                // CopyToDataTable throws when it is given no rows, so an empty result falls back
                // to an empty copy of the table's columns.
                availableLocationsTable = rows.Length > 0 ? rows.CopyToDataTable() : availableLocationsTable.Clone();
            }
            var otherLocationRow = availableLocationsTable.NewRow();
            otherLocationRow["Id"] = -1;
            otherLocationRow["Name"] = "Other Location";
            availableLocationsTable.Rows.Add(otherLocationRow);
            cmbLocation.ItemsSource = availableLocationsTable.DefaultView;

        }

        /// <summary>
        /// An exception, including the one raised when GetDataTable returns null, gives null, and
        /// so does an empty result; callers cannot tell the two apart.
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
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public DataTable RetrieveAvailableLocations()
        {
            // Lists internal rig locations whose Id does not appear as an InternalRigLocationId in
            // ExLocations.
            string query = @"
        SELECT * FROM ExInternalRigLocations 
        WHERE Id NOT IN (SELECT InternalRigLocationId FROM ExLocations)";


            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    return dt;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public string ValueRetrieve(string query)
        {
            string value = null;
            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    value = dt.Rows[0]["Value"].ToString();
                    return value;
                }
                return value;
            }
            catch (Exception ex)
            {

                // The error is shown to the user and null is returned.
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return value;
            }
        }

        private void cmbLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The typed-name box and its label appear only for the -1 entry, and the box takes
            // focus so the user can type at once.
            if (cmbLocation.SelectedValue != null && (int)cmbLocation.SelectedValue == -1)
            {
                txtOtherLocation.Visibility = Visibility.Visible;
                lblEnterlocation.Visibility = Visibility.Visible;
                txtOtherLocation.Focus();
            }
            else
            {
                txtOtherLocation.Visibility = Visibility.Collapsed;
                lblEnterlocation.Visibility = Visibility.Collapsed;
            }
        }
        private string GetLocationName()
        {
            // Returns the typed text for the -1 entry, the row's Name for a real location, and an
            // empty string when nothing is selected, which SaveLocation rejects.
            if (cmbLocation.SelectedValue != null && (int)cmbLocation.SelectedValue == -1)
            {
                return txtOtherLocation.Text;
            }
            else if (cmbLocation.SelectedValue != null)
            {
                DataRowView selectedRow = cmbLocation.SelectedItem as DataRowView;
                if (selectedRow != null)
                {
                    return selectedRow["Name"].ToString();
                }
            }

            return string.Empty;
        }

        private async void saveRigLocationBtn_Click(object sender, RoutedEventArgs e)
        {
            // The overlay is hidden again whether the save succeeds, returns false or throws,
            // because every exception is caught before the last line. On success the host window
            // is closed first.
            loadingGrid.Visibility = Visibility.Visible;
            try
            {
                if (await SaveLocation())
                {
                    MyMessage.Show("Success", "New Location Added Successfully!", "Ok");
                    Window.GetWindow(this).Close();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
            loadingGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true only when the server has taken the location and it is stored locally.
        /// </summary>
        private async Task<bool> SaveLocation()
        {
            // now and userId go into both the server payload and the local row, so the two carry
            // the same timestamps and user.
            var now = DateTime.Now;
            var userId = LoginModel.ID;
            string locationName = GetLocationName();
            FetchData fetchData = new FetchData();
            // The rig id is read from the combo box of a newly created FetchData object, not from
            // the Validations ids used by the constructor.
            int rigId = Convert.ToInt32(fetchData.CmboRig.SelectedValue);
            // The sync id is requested before the name check, so one is fetched even when the save
            // stops for an empty name.
            int newSyncId = await helperClass.GetNextSyncIdAsyncForInternalRigLocation();
            if (string.IsNullOrWhiteSpace(locationName))
            {
                MessageBox.Show("Please Enter a Location Name.");
                return false;
            }

            var locationData = new
            {
                Data = new List<APIResponses.InternalRigLocationResponse.LocationList>
    {
        new APIResponses.InternalRigLocationResponse.LocationList
        {
            // The payload sends id 0. The first sync response's SyncId and EntityId are later
            // passed to UpdateInternalRigLocationIdInDatabase.
            id = 0,
            name = locationName,
            rigId = rigId,
            createdBy = userId,
            createdOn = now,
            modifiedBy = userId,
            modifiedOn = now,
            syncId = newSyncId.ToString()
        }
    }
            };
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var jsonData = JsonConvert.SerializeObject(locationData);
                var apiUrl = Properties.Settings.Default.IP + "/api/locations/saveLocations";
                var content = new System.Net.Http.StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<List<APIResponses.SyncResponse>>(responseContent);


                    // An empty response list ends in false, as a failed status does, but only the
                    // failed status shows a message.
                    if (responseObject.Count > 0)
                    {
                        // Reading DataAccess.Connection opens the shared connection as a side
                        // effect. Only its connection string is used here, and the insert runs on
                        // a separate connection that the using block closes.
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();
                            string insertQuery = @"INSERT INTO ExInternalRigLocations (Name, RigId,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId) 
                                   VALUES (@Name,@RigId,  @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId)";

                            using (var command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@Name", locationName);
                                command.Parameters.AddWithValue("@RigId", rigId);
                                command.Parameters.AddWithValue("@CreatedBy", userId);
                                command.Parameters.AddWithValue("@CreatedOn", now);
                                command.Parameters.AddWithValue("@ModifiedBy", userId);
                                command.Parameters.AddWithValue("@ModifiedOn", now);
                                // The same newSyncId that was sent to the server is stored in the
                                // local row.
                                command.Parameters.AddWithValue("@SyncId", newSyncId);

                                await command.ExecuteNonQueryAsync();
                            }
                        }
                        // Only the first entry of the response is used.
                        var syncResponse = responseObject[0];
                        helperClass.UpdateInternalRigLocationIdInDatabase(syncResponse.SyncId, syncResponse.EntityId);
                        // The name is recorded before RefreshLocationComboBox runs so that it is
                        // filtered out. ExLocationsAPI runs before the refresh so the available
                        // list is computed against the freshly downloaded ExLocations rows.
                        lastAddedLocationName = locationName;
                        await ExLocationsAPI();
                        RefreshLocationComboBox();
                        PopulateInspectionLocations();
                        return true;
                    }
                }
                else
                {
                    // Shows the HTTP status and reason; nothing is stored locally and the method
                    // returns false.
                    MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                }
            }
            return false;
        }

        /// <summary>
        /// Downloads all locations for the rig selected in a new FetchData's CmboRig and replaces
        /// the local ExLocations table with them.
        /// </summary>
        private async Task ExLocationsAPI()
        {
            FetchData fetchData = new FetchData();

            // Construct the API URL with query parameters from filters

            var apiUrl = Properties.Settings.Default.IP + "/api/locations/getLocations?rigId=" +
                                Convert.ToInt32(fetchData.CmboRig.SelectedValue);

            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var response = await httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    APIResponses.LocationResponse.Root locationResponse = JsonConvert.DeserializeObject<APIResponses.LocationResponse.Root>(responseContent);
                    // When the body holds no list, the existing ExLocations rows are kept and a
                    // message is shown instead.
                    if (locationResponse != null && locationResponse.LocationList != null)
                    {
                        // Clear existing records in the database
                        ClearDataBase.DeleteTable("ExLocations");
                        // Each row is inserted separately, and ExecuteSQLParameterized opens and
                        // closes the shared connection for every row. An insert that throws ends
                        // the loop after the table was cleared, leaving only the rows inserted so
                        // far.
                        foreach (APIResponses.LocationResponse.LocationsList location in locationResponse.LocationList)
                        {

                            // Null strings from the response are bound as DBNull, so those columns
                            // receive SQL NULL.
                            string query = @"
    INSERT INTO ExLocations (
        LocationId, LocationName, InternalRigLocationId, ClientId, ClientName, RigId, 
        RigName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn
    ) VALUES (
        @LocationId, @LocationName, @InternalRigLocationId, @ClientId, @ClientName, @RigId, 
        @RigName, @SyncId, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn
    )";




                            // Prepare parameters
                            var paramList = new List<SQLiteParameter>
{
    new SQLiteParameter("@LocationId", location.LocationId),
    new SQLiteParameter("@LocationName", location.LocationName ?? (object)DBNull.Value),
    new SQLiteParameter("@InternalRigLocationId", location.InternalRigLocationId),
    new SQLiteParameter("@ClientId", location.ClientId),
    new SQLiteParameter("@ClientName", location.ClientName ?? (object)DBNull.Value),
    new SQLiteParameter("@RigId", location.RigId),
    new SQLiteParameter("@RigName", location.RigName ?? (object)DBNull.Value),
    new SQLiteParameter("@SyncId", location.SyncId ?? (object)DBNull.Value),
    new SQLiteParameter("@CreatedBy", location.CreatedBy ?? (object)DBNull.Value),
    new SQLiteParameter("@CreatedOn", location.CreatedOn),
    new SQLiteParameter("@ModifiedBy", location.ModifiedBy ?? (object)DBNull.Value),
    new SQLiteParameter("@ModifiedOn", location.ModifiedOn)
};

                            // Execute query
                            DataAccess.ExecuteSQLParameterized(query, paramList);

                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    // On a failed status the local ExLocations table is left unchanged.
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");

                }
            }
        }

        /// <summary>
        /// Closes the host window without saving anything.
        /// </summary>
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();

        }
    }
}
