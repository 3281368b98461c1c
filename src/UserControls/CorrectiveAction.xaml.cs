/*
 * Shows every corrective action stored in the local SQLite database in a grid. Each row is
 * enriched with its item type, serial number, status name, criticality name and colour, and
 * pictures, using separate lookups per row. When online, deletion removes each picture and then
 * the action on the server before removing the local rows; offline, it removes only actions that
 * never received a server CarID. SendUnsyncedDataAsync posts NOT SYNCED actions, writes the
 * returned server ids back into Corrective_Actions and their pictures, marks them SYNCED and then
 * posts NOT SYNCED pictures the same way. A refresh replaces this control in the hosting MainMenu
 * with a freshly built instance, and an export writes the grid's current rows, with up to four
 * pictures each, to an Excel file.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionResponse;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionsPicturesResponse;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ExInspectionSurveyApp.UserControls
{
    public partial class CorrectiveAction : UserControl
    {
        /// <summary>
        /// Handed as-is to CorrectiveActionDetails by the add button. This control never assigns
        /// it, so it stays null unless something outside sets it before the button is pressed.
        /// </summary>
        public CorrectiveActionList selectedRow2 = null;
        public ExItemInspectionsList selectedRow = null;
        /// <summary>
        /// The last trimmed search text, compared in txtSearchBox_TextChanged to tell whether the
        /// text got shorter. It starts empty, so the first search can never count as shorter.
        /// </summary>
        private string _previousSearchText = "";

        /// <summary>
        /// Building the control is also the reload path: RefreshInventoryData constructs a new
        /// instance, so this constructor runs the full database load each time. The grid is filled
        /// first, then the header panel, then the count labels and finally their colours.
        /// DataContext is set to the control itself so XAML bindings resolve against its public
        /// members.
        /// </summary>
        public CorrectiveAction()
        {
            InitializeComponent();
            LoadData();
            DisplayClients();
            // Each label runs two COUNT queries, one for synced rows and one for all rows. With 3
            // of 5 actions synced it reads "Synced Items : 3 of 5". SyncedCount reads the column
            // aliased COUNT, so the alias in these queries must stay.
            lblSync.Content = $"Synced Items : {SyncedCount("Select Count(SyncStatus) as COUNT from Corrective_Actions Where SyncStatus='SYNCED'")} of {SyncedCount("Select Count(SyncStatus) as COUNT from Corrective_Actions")}";
            lblImagesSync.Content = $"Synced Corrective Pictures : {SyncedCount("Select Count(SyncStatus) as COUNT from Corrective_Actions_Pictures Where SyncStatus='SYNCED'")} of {SyncedCount("Select Count(SyncStatus) as COUNT from Corrective_Actions_Pictures")}";
            // Called only after both labels exist and hold text, because it recolours them.
            syncLablColorChanged();
            this.DataContext = this;
        }

        /// <summary>
        /// Reads the client, job and rig combo boxes of a newly created FetchData. The header panel
        /// shows only when all three have a selected value; otherwise it is collapsed and the
        /// no-data text shows instead.
        /// </summary>
        public void DisplayClients()
        {
            FetchData fetch = new FetchData();
            bool shouldShowClientPanel = fetch.CmboClient.SelectedValue != null && fetch.CmboJob.SelectedValue != null && fetch.CmboRig.SelectedValue != null;

            ClientRigJobStackPanel.Visibility = shouldShowClientPanel ? Visibility.Visible : Visibility.Collapsed;
            NoDataTextBlock.Visibility = shouldShowClientPanel ? Visibility.Collapsed : Visibility.Visible;

            if (shouldShowClientPanel)
            {
                // The names are looked up by the IDs held in Classes.Validations, not by the combo
                // values just checked. The ID is appended directly to the SQL text, and an ID with
                // no matching row leaves the label content null.
                LblRig.Content = ValueRetrieve("Select RigName as Value from Rigs where RigID=" + Classes.Validations.ComboRigID);
                LblJob.Content = ValueRetrieve("Select JobNumber as Value from JobInfo where JobNo=" + Classes.Validations.ComboJobID);
                LblClient.Content = ValueRetrieve("Select ClientName as Value from Clients where ClientID=" + Classes.Validations.ClientID);
                // Lists every inspector in the Inspector table, with no filter by job, client or
                // rig.
                lblInspector1.Content = GetAllInspectors();
            }
        }

        /// <summary>
        /// Returns the first row's column aliased Value, so every caller's query must alias its
        /// column as Value. It returns null both when no row matches and when the query throws; the
        /// error message is shown before the null is returned.
        /// </summary>
        public string ValueRetrieve(string query)
        {
            string Value = null;
            try
            {
                DataTable Item = DataAccess.GetDataTable(query);
                if (Item.Rows.Count > 0)
                {
                    Value = Item.Rows[0]["Value"].ToString();
                    return Value;
                }
                else
                    return Value;
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox(ex.Message);
                return Value;
            }
        }
        /// <summary>
        /// Joins every inspector name with a comma and a space in the order the table returns them,
        /// for example "A, B". No rows gives an empty string; an exception shows an error and also
        /// gives an empty string.
        /// </summary>
        public string GetAllInspectors()
        {
            try
            {
                string sql = "SELECT InspectorName FROM Inspector";
                DataTable Item = DataAccess.GetDataTable(sql);
                List<string> inspectorNames = new List<string>();

                foreach (DataRow row in Item.Rows)
                {
                    string inspectorName = row["InspectorName"].ToString();
                    inspectorNames.Add(inspectorName);
                }

                return string.Join(", ", inspectorNames);
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return string.Empty;
            }
        }

        /// <summary>
        /// Replaces the grid's source with a freshly built collection, so selections and any search
        /// filter are dropped.
        /// </summary>
        public void LoadData()
        {
            CorrectiveActionsdataGrid.ItemsSource = GetCorrectiveActionsWithDetails();
        }

        /// <summary>
        /// Builds one CorrectiveActionList per row of Corrective_Actions. Each row then gets five
        /// more lookups, each opening its own connection: item type and serial number, type name,
        /// status name, criticality, and pictures. A table of N actions costs about 5N extra
        /// queries. NULL numeric columns become 0 and NULL sync ids become null before the lookups
        /// choose their keys.
        /// </summary>
        public static ObservableCollection<CorrectiveActionList> GetCorrectiveActionsWithDetails()
        {
            var correctiveActionsWithDetails = new ObservableCollection<CorrectiveActionList>();

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                // There is no WHERE clause, so the grid lists every stored action whatever client,
                // job or rig is selected.
                SQLiteCommand selectCommand = new SQLiteCommand("SELECT Id, CarID, LocalItemId, ItemID, ExItemInspectionId, Observation, RecomendedActions, Status, CriticalityId,SyncId, ExItemInspectionSyncId FROM Corrective_Actions", connection);
                SQLiteDataReader reader = selectCommand.ExecuteReader();

                while (reader.Read())
                {
                    // A 0 here later means "no id". For example, an ExItemInspectionId of 0 makes
                    // GetItemTypeAndSerialNumber search by the inspection sync id instead.
                    int status = reader["Status"] != DBNull.Value ? Convert.ToInt32(reader["Status"]) : 0;
                    int exItemInspectionId = reader["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["ExItemInspectionId"]) : 0;
                    // Kept as an object and turned into a string below; a NULL column stays null
                    // rather than becoming an empty string.
                    var exItemInspectionSyncId = reader["ExItemInspectionSyncId"] != DBNull.Value ? reader["ExItemInspectionSyncId"] : null;
                    var syncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"] : null;
                    int criticalityId = reader["CriticalityId"] != DBNull.Value ? Convert.ToInt32(reader["CriticalityId"]) : 0;
                    int carId = reader["CarID"] != DBNull.Value ? Convert.ToInt32(reader["CarID"]) : 0;

                    string syncIdString = exItemInspectionSyncId?.ToString();
                    
                    // For an action whose ExItemInspectionId is 0, the item is found through
                    // ExItemInspectionSyncId. If neither finds a row, the type id is 0 and the
                    // serial number is empty.
                    var (itemTypeId, serialNumber) = GetItemTypeAndSerialNumber(exItemInspectionId, syncIdString);

                    var itemTypeName = GetItemTypeName(itemTypeId);
                    var statusName = GetStatusName(status);
                    // An unknown or 0 criticality gives an empty name and an empty colour code.
                    var (criticalityName, colorHexCode) = GetCriticalityDetails(criticalityId);

                    // Id is converted without a DBNull check, so every row must have an Id.
                    // LocalItemId and ItemId stay nullable. NULL Observation or RecomendedActions
                    // becomes an empty string through DBNull.ToString. Pictures are found by CarID
                    // when it is non-zero, otherwise by the action's SyncId, where a NULL SyncId
                    // reaches the lookup as an empty string.
                    correctiveActionsWithDetails.Add(new CorrectiveActionList
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        CarID = carId,
                        LocalItemId = reader["LocalItemId"] != DBNull.Value ? Convert.ToInt32(reader["LocalItemId"]) : (int?)null,
                        ItemId = reader["ItemID"] != DBNull.Value ? Convert.ToInt32(reader["ItemID"]) : (int?)null,
                        ExItemInspectionId = exItemInspectionId,
                        Observation = reader["Observation"].ToString(),
                        RecomendedActions = reader["RecomendedActions"].ToString(),
                        Status = status,
                        StatusName = statusName,
                        CriticalityId = criticalityId,
                        CriticalityName = criticalityName,
                        ColorCode = colorHexCode,
                        ItemTypeName = itemTypeName,
                        SerialNumber = serialNumber,
                        SyncId = syncId?.ToString(),

                        CorrectiveActionPictures = RetrievePicturesForCorrective(carId, reader["SyncId"].ToString()),
                    });
                }
            }

            return correctiveActionsWithDetails;
        }

        /// <summary>
        /// Reads only PicturePath and turns each path into a BitmapImage. CarID decides the key: a
        /// non-zero CarID matches Corrective_Actions_Pictures.CarID, while 0 matches
        /// ExCorrectiveSyncId against the action's SyncId. Pictures saved before their action
        /// reached the server carry only that ExCorrectiveSyncId link.
        /// </summary>
        public static ObservableCollection<CorrectiveActionPictures> RetrievePicturesForCorrective(int CarID, string syncId)
        {
            var pictures = new ObservableCollection<CorrectiveActionPictures>();

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                string query;
                string paramValue;

                // Example: CarID 42 queries WHERE CarID with the value "42". CarID 0 with SyncId
                // "17" queries WHERE ExCorrectiveSyncId with "17". Both queries share the
                // parameter name @InspectionId.
                if (CarID != 0)
                {
                    query = "SELECT PicturePath FROM Corrective_Actions_Pictures WHERE CarID = @InspectionId";
                    paramValue = CarID.ToString();
                }
                else
                {
                    query = "SELECT PicturePath FROM Corrective_Actions_Pictures WHERE ExCorrectiveSyncId = @InspectionId";
                    paramValue = syncId;
                }

                var selectCommand = new SQLiteCommand(query, connection);
                selectCommand.Parameters.AddWithValue("@InspectionId", paramValue);

                var reader = selectCommand.ExecuteReader();
                while (reader.Read())
                {
                    string picturePath = reader["PicturePath"].ToString();
                    // Built as a relative-or-absolute Uri, so the stored path is used exactly as
                    // saved, whether it is a full file path or a relative one.
                    BitmapImage bitmapImage = new BitmapImage(new Uri(picturePath, UriKind.RelativeOrAbsolute));

                    var picture = new CorrectiveActionPictures
                    {
                        PicturePath = picturePath,
                        BitmapImage = bitmapImage
                    };

                    pictures.Add(picture);
                }
            }

            return pictures;
        }


        /// <summary>
        /// Returns ("", "") when no Criticality row matches, for example for a criticality id of 0
        /// with no such row. When a row exists, a NULL name gives "" and a NULL colour gives
        /// "#FFFFFF", white. So the white fallback applies only to rows that exist.
        /// </summary>
        public static (string criticalityName, string colorHexCode) GetCriticalityDetails(int criticalityId)
        {
            string criticalityName = string.Empty;
            string colorHexCode = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                SQLiteCommand selectCommand = new SQLiteCommand(@"SELECT CriticalityName, ColorHexCode
        FROM Criticality
        WHERE CriticalityId = @CriticalityId", connection);

                selectCommand.Parameters.AddWithValue("@CriticalityId", criticalityId);

                SQLiteDataReader reader = selectCommand.ExecuteReader();

                if (reader.Read())
                {
                    criticalityName = reader["CriticalityName"] != DBNull.Value ? reader["CriticalityName"].ToString() : string.Empty;
                    colorHexCode = reader["ColorHexCode"] != DBNull.Value ? reader["ColorHexCode"].ToString() : "#FFFFFF";
                }
            }

            return (criticalityName, colorHexCode);
        }

        /// <summary>
        /// Maps a status id to its CorrectiveActionStatus name. It returns an empty string when no
        /// row has that Id or the Name is NULL.
        /// </summary>
        public static string GetStatusName(int statusId)
        {
            string statusName = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                SQLiteCommand selectCommand = new SQLiteCommand(@"SELECT Name
        FROM CorrectiveActionStatus
        WHERE Id = @Id", connection);

                selectCommand.Parameters.AddWithValue("@Id", statusId);

                SQLiteDataReader reader = selectCommand.ExecuteReader();

                if (reader.Read())
                {
                    statusName = reader["Name"] != DBNull.Value ? reader["Name"].ToString() : string.Empty;
                }
            }

            return statusName;
        }
        /// <summary>
        /// Maps an item type id to its ExItemTypes name, returning an empty string for no match or
        /// a NULL name. An id of 0, which comes from an inspection that was not found, usually
        /// lands here and shows a blank type.
        /// </summary>
        public static string GetItemTypeName(int itemTypeId)
        {
            string itemTypeName = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                SQLiteCommand selectCommand = new SQLiteCommand(@"SELECT ItemTypeName
        FROM ExItemTypes
        WHERE ItemTypeID = @ItemTypeID", connection);

                selectCommand.Parameters.AddWithValue("@ItemTypeID", itemTypeId);

                SQLiteDataReader reader = selectCommand.ExecuteReader();

                if (reader.Read())
                {
                    itemTypeName = reader["ItemTypeName"] != DBNull.Value ? reader["ItemTypeName"].ToString() : string.Empty;
                }
            }

            return itemTypeName;
        }


        /// <summary>
        /// Looks up the inspection behind an action and returns its item type id and serial number
        /// from the first matching row. It returns (0, "") when nothing matches. NULL columns also
        /// fall back to 0 and "".
        /// </summary>
        public static (int itemTypeId, string serialNumber) GetItemTypeAndSerialNumber(int exItemInspectionId, string syncId)
        {
            int itemTypeId = 0;
            string serialNumber = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                string query;
                string paramValue;

                // Example: id 12 queries WHERE ExItemInspectionId with "12". Id 0 with sync id "5"
                // queries WHERE SyncId with "5".
                if (exItemInspectionId != 0)
                {
                    query = "SELECT ItemtypeId, SerialNumber FROM ExItemInspections WHERE ExItemInspectionId = @InspectionId";
                    paramValue = exItemInspectionId.ToString();
                }
                else
                {
                    query = "SELECT ItemtypeId, SerialNumber FROM ExItemInspections WHERE SyncId = @InspectionId";
                    paramValue = syncId; 
                }

                SQLiteCommand selectCommand = new SQLiteCommand(query, connection);
                selectCommand.Parameters.AddWithValue("@InspectionId", paramValue);

                SQLiteDataReader reader = selectCommand.ExecuteReader();

                if (reader.Read())
                {
                    itemTypeId = reader["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(reader["ItemtypeId"]) : 0;
                    serialNumber = reader["SerialNumber"] != DBNull.Value ? reader["SerialNumber"].ToString() : string.Empty;
                }
            }

            return (itemTypeId, serialNumber);
        }


        /// <summary>
        /// Captures the selected rows first, then asks for confirmation. Online, deletion runs only
        /// when no NOT SYNCED action exists anywhere in the table. Each action's pictures are
        /// deleted one request at a time, then the action on the server, then its local row.
        /// Offline, only actions with CarID 0 are removed locally. The first server-saved action
        /// stops the loop, leaving earlier ones deleted. A successful run ends by rebuilding the
        /// control.
        /// </summary>
        private async void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var selectedCorrectiveActions = CorrectiveActionsdataGrid.SelectedItems.Cast<CorrectiveActionList>().ToList();
            List<int> carIdsToDelete = selectedCorrectiveActions.Select(item => item.CarID).ToList();

            MessageBoxResult result = MessageBox.Show(
                "Are you sure you want to delete selected records?",
                "Confirmation",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // The check covers the whole Corrective_Actions table, not just the selection.
                    // One unsynced action anywhere blocks online deletion of any selected row.
                    bool hasNotSyncedRecords = CheckForNotSyncedRecords();

                    if (InternetChecker.CheckForInternetConnection())
                    {
                        if (!hasNotSyncedRecords)
                        {
                            loadingGrid2.Visibility = Visibility.Visible;
                            TextMessage.Text = "Deleting Record! Please Wait.......";
                            foreach (var correctiveAction in selectedCorrectiveActions)
                            {
                                // Pictures are fetched by the action's server CarID, with full
                                // rows so that each DELETE request carries car_pic_ID and SyncId.
                                var images = RetrievePicturesByCarId(correctiveAction.CarID);
                                foreach (var image in images)
                                {
                                    // Each picture goes in its own request. The returned flag is
                                    // not consulted here: a picture the server refuses shows its
                                    // own message, and the loop goes on to the action.
                                    await DeleteCorrectiveImageAsync(new List<CorrectiveActionPictures> { image });
                                }

                                // DeleteCorrectiveActionAsync throws when the server does not
                                // return success. Control then jumps to the catch below before the
                                // local delete, so that action's local row stays, and later
                                // selected actions are not attempted.
                                await DeleteCorrectiveActionAsync(new List<int?> { correctiveAction.CarID });
                                await DeleteRecordFromDatabase(new List<CorrectiveActionList> { correctiveAction });
                            }
                            loadingGrid2.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Sync First to Delete!!");
                        }
                    }
                    else
                    {
                        // The offline path does not check for unsynced records, because only rows
                        // that never reached the server can be removed.
                        loadingGrid2.Visibility = Visibility.Visible;
                        TextMessage.Text = "Deleting Record! Please Wait.......";
                        foreach (var correctiveAction in selectedCorrectiveActions)
                        {
                            // Convert.ToInt32 turns a null SyncId into 0 and throws
                            // FormatException on non-numeric text. Such an exception lands in the
                            // catch below and ends the whole deletion.
                            var images = CorrectiveActionDetails.RetrievePicturesForCorrective(Convert.ToInt32(correctiveAction.SyncId), true);
                            foreach (var image in images)
                            {
                                // Offline, DeleteCorrectiveImageAsync removes only pictures whose
                                // car_pic_ID and CarID are both 0; pictures already on the server
                                // are kept.
                                await DeleteCorrectiveImageAsync(new List<CorrectiveActionPictures> { image });
                            }

                            // Check if CarID is 0, delete locally; otherwise, show a message
                            if (correctiveAction.CarID == 0)
                            {
                                await DeleteRecordFromDatabase(new List<CorrectiveActionList> { correctiveAction });
                            }
                            else
                            {
                                // Actions earlier in the selection have already been removed
                                // locally and stay removed. The return skips the refresh and the
                                // success message, so the grid keeps showing them until the next
                                // reload.
                                MessageBox.Show("Cannot delete item offline because it is saved on the server.",
                                                "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                loadingGrid2.Visibility = Visibility.Collapsed;
                                return;
                            }
                        }
                        loadingGrid2.Visibility = Visibility.Collapsed;
                    }

                    // Rebuilds the whole control inside MainMenu before the success message
                    // appears, so the message shows over the fresh data.
                    RefreshInventoryData();
                    AnimatedMessageBox.ShowAnimatedMessageBox("Corrective Action Deleted Successfully!");
                }
                catch (Exception ex)
                {
                    // Any failure, including a server refusal rethrown by the delete helpers,
                    // hides the overlay and ends the loop. Actions processed before the failure
                    // stay deleted.
                    loadingGrid2.Visibility = Visibility.Collapsed;
                    AnimatedMessageBox.ShowAnimatedMessageBox("Exception: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns full picture rows for one server CarID, which the online delete sends to the
        /// server. NULL columns become an empty string, 0 or DateTime.MinValue. A BitmapImage is
        /// created only when PicturePath is not NULL.
        /// </summary>
        public static ObservableCollection<CorrectiveActionPictures> RetrievePicturesByCarId(int? correctiveActionId)
        {
            var pictures = new ObservableCollection<CorrectiveActionPictures>();

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                var selectCommand = new SQLiteCommand(
                    "SELECT Id, car_pic_ID, CarID, LocalCarId, PictureName, PicturePath, CreatedOn, ModifiedOn, CreatedById, ModifiedById, SyncId, IsDeleted, ThumbnailPath, IsUpdated, CarImageBinary, ImageBase64, SyncStatus, CreatedByName, ModifiedByName FROM Corrective_Actions_Pictures WHERE CarID = @CarID",
                    connection
                );
                selectCommand.Parameters.AddWithValue("@CarID", correctiveActionId);

                var reader = selectCommand.ExecuteReader();
                while (reader.Read())
                {
                    var picture = new CorrectiveActionPictures
                    {
                        SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                        car_pic_ID = reader["car_pic_ID"] != DBNull.Value ? Convert.ToInt32(reader["car_pic_ID"]) : 0,
                        CarID = reader["CarID"] != DBNull.Value ? Convert.ToInt32(reader["CarID"]) : 0,
                        PicturePath = reader["PicturePath"] != DBNull.Value ? reader["PicturePath"].ToString() : string.Empty,
                        BitmapImage = reader["PicturePath"] != DBNull.Value
                            ? new BitmapImage(new Uri(reader["PicturePath"].ToString(), UriKind.RelativeOrAbsolute))
                            : null,
                        PictureName = reader["PictureName"] != DBNull.Value ? reader["PictureName"].ToString() : string.Empty,
                        ImageBase64 = reader["ImageBase64"] != DBNull.Value ? reader["ImageBase64"].ToString() : string.Empty,
                        CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                        ThumbnailPath = reader["ThumbnailPath"] != DBNull.Value ? reader["ThumbnailPath"].ToString() : string.Empty,
                        CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                        ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                        CreatedByName = reader["CreatedByName"] != DBNull.Value ? reader["CreatedByName"].ToString() : string.Empty,
                        ModifiedByName = reader["ModifiedByName"] != DBNull.Value ? reader["ModifiedByName"].ToString() : string.Empty
                    };
                    pictures.Add(picture);
                }
            }

            return pictures;
        }

        /// <summary>
        /// Online, all given pictures are posted in one request, and only a success status triggers
        /// the local deletes. A failed status or an exception shows a message and returns false.
        /// Offline, only pictures never synced, with both car_pic_ID and CarID equal to 0, are
        /// deleted locally by SyncId. Any other picture is kept and makes the result false.
        /// </summary>
        private async Task<bool> DeleteCorrectiveImageAsync(List<CorrectiveActionPictures> pictures)
        {
            bool allDeleted = true;

            // Internet access is checked again here, separately from the caller's own check, so a
            // connection lost between the two takes the offline branch.
            if (InternetChecker.CheckForInternetConnection())
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/CorrectiveActionPictures/DeleteCorectiveImage";

                // Newtonsoft serializes the anonymous members under their own names. The body is
                // therefore an object with an Images array whose entries have properties such as
                // "car_pic_ID", "CarID" and "SyncId".
                var requestPayload = new
                {
                    Images = pictures.Select(p => new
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
                StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                try
                {
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();
                            foreach (var picture in pictures)
                            {
                                SQLiteCommand command;
                                // A picture without a server id is matched by its SyncId; one with
                                // a server id by car_pic_ID. Example: car_pic_ID 0 with SyncId "9"
                                // deletes the row with SyncId "9", while car_pic_ID 31 deletes row
                                // 31.
                                if (picture.car_pic_ID == 0)
                                {
                                    command = new SQLiteCommand("DELETE FROM Corrective_Actions_Pictures WHERE SyncId = @SyncId", connection);
                                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                }
                                else
                                {
                                    command = new SQLiteCommand("DELETE FROM Corrective_Actions_Pictures WHERE car_pic_ID = @car_pic_ID", connection);
                                    command.Parameters.AddWithValue("@car_pic_ID", picture.car_pic_ID);
                                }
                                await command.ExecuteNonQueryAsync();
                            }
                        }
                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox($"Error deleting image: {response.StatusCode} - {response.ReasonPhrase}");
                        allDeleted = false;
                    }
                }
                catch (Exception ex)
                {
                    AnimatedMessageBox.ShowAnimatedMessageBox($"Exception: {ex.Message}");
                    allDeleted = false;
                }
            }
            else
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    foreach (var picture in pictures)
                    {
                        // Example: offline, a picture with CarID 7 belongs to a server-saved
                        // action, so it is kept and the method returns false.
                        if (picture.car_pic_ID == 0 && picture.CarID == 0)
                        {
                            using (var command = new SQLiteCommand("DELETE FROM Corrective_Actions_Pictures WHERE SyncId = @SyncId", connection))
                            {
                                command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                await command.ExecuteNonQueryAsync();
                            }
                        }
                        else
                        {
                            allDeleted = false;
                        }
                    }
                }
            }

            return allDeleted;
        }

        /// <summary>
        /// Posts the ids wrapped as objects. For CarID 42 the body is
        /// {"Ids":[{"CorrectiveActionId":42}]}. A success body is read and ignored. A failed status
        /// throws, and the catch rewraps every failure, including that one, into a new Exception
        /// with a prefix, so callers see only the message text.
        /// </summary>
        private async Task DeleteCorrectiveActionAsync(List<int?> actionIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = $"{Properties.Settings.Default.IP}/api/correctiveActions/deleteCorrectiveActions";

                    var idsObject = new
                    {
                        Ids = actionIds.Select(id => new { CorrectiveActionId = id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    var response = await httpClient.PostAsync(apiUrl, content);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        throw new Exception($"Error deleting records from server: {response.StatusCode} - {response.ReasonPhrase} - {responseContent}");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error deleting records from server: {ex.Message}");
            }
        }


        /// <summary>
        /// Deletes each action's local row, choosing its key per item. CarID 0 means the row is
        /// matched by SyncId; otherwise it is matched by CarID. The query choice and the parameter
        /// choice below must use the same condition. Any database error is rethrown with a prefix
        /// for the caller's catch.
        /// </summary>
        private async Task DeleteRecordFromDatabase(List<CorrectiveActionList> selectedItems)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in selectedItems)
                    {
                        string deleteQuery;
                        if (item.CarID == 0)
                        {
                            deleteQuery = "DELETE FROM Corrective_Actions WHERE SyncId = @SyncId";
                        }
                        else
                        {
                            deleteQuery = "DELETE FROM Corrective_Actions WHERE CarID = @CarID";
                        }
                        // Example: CarID 0 with SyncId "17" binds @SyncId = "17", while CarID 42
                        // binds @CarID = 42.
                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
                        {
                            if (item.CarID == 0)
                            {
                                command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            }
                            else
                            {
                                command.Parameters.AddWithValue("@CarID", item.CarID);
                            }
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from database: " + ex.Message);
            }
        }


        /// <summary>
        /// Opens the button's own context menu on an ordinary click, anchored to that button so it
        /// appears next to the row's options button.
        /// </summary>
        private void BtnOptions_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null && button.ContextMenu != null)
            {
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Every keystroke reloads all actions from the database, with all per-row lookups, and
        /// then filters in memory. Regex.Escape makes the text literal, so this is a
        /// case-insensitive substring match on ItemTypeName or SerialNumber; "pump" matches "Pump
        /// Motor". Both fields are never null here because the lookups default to empty strings,
        /// and Regex.IsMatch needs a non-null input.
        /// </summary>
        private void txtSearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = txtSearchBox.Text.Trim();

            var correctiveActionsWithDetails = GetCorrectiveActionsWithDetails();
            CorrectiveActionsdataGrid.ItemsSource = correctiveActionsWithDetails;

            if (string.IsNullOrWhiteSpace(searchText))
            {
                CorrectiveActionsdataGrid.ItemsSource = correctiveActionsWithDetails;
            }
            else
            {
                if (searchText.Length < _previousSearchText.Length)
                {
                    // When the text shrinks, for example "pum" after "pump", the grid source is
                    // cleared before the new filtered sequence is assigned.
                    CorrectiveActionsdataGrid.ItemsSource = null;
                }

                string pattern = Regex.Escape(searchText);
                // This is a lazy LINQ query. The grid, and the Excel export that reads
                // ItemsSource, re-run the regex each time they enumerate it.
                var filteredData = correctiveActionsWithDetails
                    .Where(action =>
                        Regex.IsMatch(action.ItemTypeName, pattern, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(action.SerialNumber, pattern, RegexOptions.IgnoreCase)
                    );

                CorrectiveActionsdataGrid.ItemsSource = filteredData;
            }

            // Stored after filtering so the next keystroke compares against this text.
            _previousSearchText = searchText;
        }


        /// <summary>
        /// Matches the given number against ExItemInspections.SyncId, not ExItemInspectionId, and
        /// returns the tag number of the first match. It returns an empty string when no row
        /// matches.
        /// </summary>
        private string GetExTagNumberByExItemInspectionId(int Id)
        {
            string exTagNumber = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                string selectQuery = "SELECT ExTagNumber FROM ExItemInspections WHERE SyncId = @ExItemInspectionId";
                using (SQLiteCommand command = new SQLiteCommand(selectQuery, connection))
                {
                    command.Parameters.AddWithValue("@ExItemInspectionId", Id);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            exTagNumber = reader["ExTagNumber"].ToString();
                        }
                    }
                }
            }

            return exTagNumber;
        }
        /// <summary>
        /// Given an action's SyncId, returns that action's ExItemInspectionSyncId as text. A NULL
        /// value or a missing row both give an empty string.
        /// </summary>
        private string GetExItemInspectionSyncId(string syncId)
        {
            string exItemInspectionSyncId = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                string selectQuery = "SELECT ExItemInspectionSyncId FROM Corrective_Actions WHERE SyncId = @ExItemInspectionId";
                using (SQLiteCommand command = new SQLiteCommand(selectQuery, connection))
                {
                    command.Parameters.AddWithValue("@ExItemInspectionId", syncId);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            exItemInspectionSyncId = reader["ExItemInspectionSyncId"].ToString();
                        }
                    }
                }
            }

            return exItemInspectionSyncId;
        }

        /// <summary>
        /// Looks up an action's CriticalityId by the action's SyncId and returns 0 when no row
        /// matches.
        /// </summary>
        private int GetCriticalityId(int syncId)
        {
            int criticalityId = 0;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                string selectQuery = "SELECT CriticalityId FROM Corrective_Actions WHERE SyncId = @CarID";
                using (SQLiteCommand command = new SQLiteCommand(selectQuery, connection))
                {
                    command.Parameters.AddWithValue("@CarID", syncId);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            criticalityId = Convert.ToInt32(reader["CriticalityId"]);
                        }
                    }
                }
            }

            return criticalityId;
        }


        /// <summary>
        /// Fills a CorrectiveActionDetails window from the selected row, plus three lookups keyed
        /// on the action's SyncId: inspection sync id, tag number and criticality. It then shows
        /// the window modally. The handler attached before showing rebuilds this control when the
        /// window closes, so edits appear in the grid.
        /// </summary>
        private void EditMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var selectedRow = (CorrectiveActionsdataGrid.SelectedItem as CorrectiveActionList);

            if (selectedRow != null)
            {
                var correctiveActionDetails = new CorrectiveActionDetails(selectedRow);


                string inspectionSyncId = GetExItemInspectionSyncId(selectedRow.SyncId);
                // An action without a numeric inspection sync id (for example one whose SyncId is
                // NULL) shows no tag number.
                string exTagNumber = int.TryParse(inspectionSyncId, out int exItemInspectionSyncId) ? GetExTagNumberByExItemInspectionId(exItemInspectionSyncId) : string.Empty;
                // Convert.ToInt32 maps a null SyncId to 0. That matches no action, so criticality
                // 0 is bound to the window.
                int criticalityId = GetCriticalityId(Convert.ToInt32(selectedRow.SyncId));


                correctiveActionDetails.TextItemTypesCorrective.Text = selectedRow.ItemTypeName;
                correctiveActionDetails.Observationtxt.Text = selectedRow.Observation;
                correctiveActionDetails.exTagNumberTxtBox.Text = exTagNumber;
                correctiveActionDetails.txtRecommendedActions.Text = selectedRow.RecomendedActions;
                correctiveActionDetails.cmboCorrectiveStatus.SelectedValue = selectedRow.Status;
                correctiveActionDetails.BindCriticalityToUI(criticalityId);
                correctiveActionDetails.selectedCriticalityId = criticalityId;

                // Actions with a server CarID load their pictures by CarID. Actions with CarID 0
                // load them by the action's SyncId, with the flag set to true.
                if (selectedRow.CarID != 0)
                {
                    correctiveActionDetails.LoadImagesForCorrective(selectedRow.CarID, false);
                }
                else
                {
                    correctiveActionDetails.LoadImagesForCorrective(Convert.ToInt32(selectedRow.SyncId), true);
                }

                // Subscribed before ShowDialog, which blocks until the window closes. The handler
                // then runs once, on close.
                correctiveActionDetails.Closed += CorrectiveActionDetails_Closed;
                correctiveActionDetails.ShowDialog();
            }
            else
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Please select a corrective action to edit.");
            }
        }

        private void CorrectiveActionDetails_Closed(object sender, EventArgs e)
        {
            RefreshInventoryData();
        }

        /// <summary>
        /// Builds a fresh CorrectiveAction, whose constructor reloads everything, and places it in
        /// the hosting MainMenu's content area. All three branches do the same thing, so the
        /// outcome does not depend on DataChecker or the row count. When this control is not inside
        /// a MainMenu, the new instance is built but never shown.
        /// </summary>
        public void InventoryItemInspections()
        {
            try
            {
                CorrectiveAction frm = new CorrectiveAction();
                string SelectQuery = "Select * from Corrective_Actions";
                if (DataAccess.DataChecker(SelectQuery) == 1)
                {
                    DataTable Item = DataAccess.GetDataTable(SelectQuery);
                    if (Item.Rows.Count > 0)
                    {
                        MainMenu frmMainMenu = Window.GetWindow(this) as MainMenu;
                        if (frmMainMenu != null)
                        {
                            frmMainMenu.contentControl.Content = frm;
                        }
                    }
                    else
                    {
                        MainMenu frmMainMenu = Window.GetWindow(this) as MainMenu;
                        if (frmMainMenu != null)
                        {
                            frmMainMenu.contentControl.Content = frm;
                        }
                    }
                }
                else
                {
                    MainMenu frmMainMenu = Window.GetWindow(this) as MainMenu;
                    if (frmMainMenu != null)
                    {
                        frmMainMenu.contentControl.Content = frm;
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Any exception is swallowed here. InventoryItemInspections already catches its own and
        /// shows them.
        /// </summary>
        private void RefreshInventoryData()
        {
            try
            {
                InventoryItemInspections();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the details window modally with selectedRow2. Unlike the edit path, no Closed
        /// handler is attached here.
        /// </summary>
        private void addNewCorrectiveBtn_Click(object sender, RoutedEventArgs e)
        {
            CorrectiveActionDetails correctiveActionDetails = new CorrectiveActionDetails(selectedRow2);
            correctiveActionDetails.ShowDialog();
        }

        /// <summary>
        /// Reads every NOT SYNCED picture and posts them in one body, {"Images":[...]}. The
        /// response is parsed as a list of SyncResponse entries. Each entry's EntityId is written
        /// into car_pic_ID for the row with that SyncId. Then every sent picture is marked SYNCED,
        /// whether or not the response listed it. No unsynced rows shows a message and returns; an
        /// exception anywhere shows an error.
        /// </summary>
        public async Task SendUnsyncedImagesAsync()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/correctiveActionPictures/saveCorrectiveActionPictures";

                string selectQuery = "SELECT * FROM Corrective_Actions_Pictures WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count == 0)
                {
                    AnimatedMessageBox.ShowAnimatedMessageBox("No unsynced images to send.");
                    return;
                }

                List<CorrectiveActionPictures> unsyncedPictures = new List<CorrectiveActionPictures>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // car_pic_ID, CarID, CreatedOn and ModifiedOn are converted without DBNull
                    // checks. A NULL in any of them throws, and the outer catch shows the error
                    // before anything is posted.
                    CorrectiveActionPictures picture = new CorrectiveActionPictures
                    {
                        SyncId = row["SyncId"].ToString(),
                        car_pic_ID = Convert.ToInt32(row["car_pic_ID"]),
                        PicturePath = row["PicturePath"].ToString(),
                        PictureName = row["PictureName"].ToString(),
                        CarID = Convert.ToInt32(row["CarID"]),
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
                    Images = unsyncedPictures
                };

                string jsonPayload = JsonConvert.SerializeObject(payload);

                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    // Example: a response [{"SyncId":5,"EntityId":120}] sets car_pic_ID 120 on the
                    // picture with SyncId 5. An empty or null response marks nothing SYNCED, so
                    // those pictures are sent again next time.
                    if (responseObject != null && responseObject.Count > 0)
                    {
                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];
                            await UpdatePictureIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                        }

                        foreach (var picture in unsyncedPictures)
                        {
                            string updateQuery = "UPDATE Corrective_Actions_Pictures SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@SyncId", picture.SyncId)
                            };
                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }
                        // Recolours the labels; the count text set in the constructor is not
                        // updated here.
                        syncLablColorChanged();
                    }
                }
                else
                {
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Awaited by the sync loop. A failure shows a message box instead of throwing, so the
        /// remaining ids and the SYNCED marking still go ahead.
        /// </summary>
        private async Task UpdatePictureIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE Corrective_Actions_Pictures SET car_pic_ID = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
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
        /// Declared async void, so the sync loop cannot await it. The loop continues once the
        /// connection open yields, and errors surface only as the message shown here.
        /// </summary>
        private async void UpdateCarIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE Corrective_Actions SET CarID = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error updating ExItemInspectionId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Pictures taken before their action reached the server are linked to it only by
        /// ExCorrectiveSyncId. This update stamps them with the server CarID. After that,
        /// RetrievePicturesForCorrective and RetrievePicturesByCarId can find them by CarID.
        /// </summary>
        private async void UpdatePicturesCarIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // Example: syncid 17 with entityId 42 gives CarID 42 to every picture whose
                    // ExCorrectiveSyncId is 17.
                    string updatePicturesQuery = "UPDATE Corrective_Actions_Pictures SET CarID = @entityId WHERE ExCorrectiveSyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updatePicturesQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error updating ExItemInspectionId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the given SQL text and returns the rows in a new DataTable, which is empty when
        /// nothing matches. Exceptions propagate to the caller; both sync methods catch them.
        /// </summary>
        public static DataTable ExecuteSelectQuery(string query)
        {
            DataTable result = new DataTable();
            using (SQLiteConnection conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    conn.Open();
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                    {
                        adapter.Fill(result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Syncs actions first, then pictures. With no NOT SYNCED actions it goes straight to the
        /// pictures. Otherwise it posts {"Corrective":[...]}, writes each returned EntityId as
        /// CarID into the action and its pictures, marks every sent action SYNCED, recolours the
        /// labels and posts the pictures. A failed status or an empty response skips the picture
        /// sync.
        /// </summary>
        public async Task SendUnsyncedDataAsync()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/correctiveActions/saveCorrectiveActions";

                string selectQuery = "SELECT * FROM Corrective_Actions WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count == 0)
                {
                    await SendUnsyncedImagesAsync();
                    return;
                }

                List<CorrectiveActionList> unsyncedCorrective = new List<CorrectiveActionList>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // The "carID" lookup finds the CarID column because DataTable column names
                    // match case-insensitively when there is a single candidate. ItemId is always
                    // sent as null. Other NULL columns fall back to 0, empty strings, null or
                    // DateTime.MinValue.
                    CorrectiveActionList correctiveAction = new CorrectiveActionList
                    {
                        Id = row["Id"] != DBNull.Value ? Convert.ToInt32(row["Id"]) : 0,
                        CarID = row["carID"] != DBNull.Value ? Convert.ToInt32(row["carID"]) : 0,
                        LocalItemId = row["LocalItemId"] != DBNull.Value ? Convert.ToInt32(row["LocalItemId"]) : (int?)null,
                        ItemId = null,
                        ExItemInspectionId = row["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(row["ExItemInspectionId"]) : 0,
                        Observation = row["Observation"] != DBNull.Value ? row["Observation"].ToString() : string.Empty,
                        RecomendedActions = row["RecomendedActions"] != DBNull.Value ? row["RecomendedActions"].ToString() : string.Empty,
                        Status = row["Status"] != DBNull.Value ? Convert.ToInt32(row["Status"]) : 0,
                        Comments = row["Comments"] != DBNull.Value ? row["Comments"].ToString() : string.Empty,
                        CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : (DateTime?)null,
                        CreatedById = row["CreatedById"] != DBNull.Value ? row["CreatedById"].ToString() : string.Empty,
                        ModifiedById = row["ModifiedById"] != DBNull.Value ? row["ModifiedById"].ToString() : string.Empty,
                        JobNo = row["JobNo"] != DBNull.Value ? Convert.ToInt32(row["JobNo"]) : 0,
                        CriticalityId = row["CriticalityId"] != DBNull.Value ? Convert.ToInt32(row["CriticalityId"]) : 0,
                        LocalInspectionPromptResultId = row["LocalInspectionPromptResultId"] != DBNull.Value ? Convert.ToInt32(row["LocalInspectionPromptResultId"]) : 0,
                        InspectionPromptResultId = row["InspectionPromptResultId"] != DBNull.Value ? Convert.ToInt32(row["InspectionPromptResultId"]) : (int?)null,
                        SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                        IsDeleted = row["IsDeleted"] != DBNull.Value ? Convert.ToBoolean(row["IsDeleted"]) : false,
                        IsUpdated = row["IsUpdated"] != DBNull.Value ? Convert.ToInt32(row["IsUpdated"]) : (int?)null,
                        ActiveSince = row["ActiveSince"] != DBNull.Value ? Convert.ToDateTime(row["ActiveSince"]) : (DateTime?)null,
                        ActionNumber = row["ActionNumber"] != DBNull.Value ? Convert.ToInt32(row["ActionNumber"]) : (int?)null,
                        ImageBase64 = row["ImageBase64"] != DBNull.Value ? row["ImageBase64"].ToString() : string.Empty,
                        CreatedByName = row["CreatedByName"] != DBNull.Value ? row["CreatedByName"].ToString() : string.Empty,
                        ModifiedByName = row["ModifiedByName"] != DBNull.Value ? row["ModifiedByName"].ToString() : string.Empty,
                        SyncStatus = row["SyncStatus"] != DBNull.Value ? row["SyncStatus"].ToString() : string.Empty,
                    };
                    unsyncedCorrective.Add(correctiveAction);
                }

                var payload = new
                {
                    Corrective = unsyncedCorrective
                };

                string jsonPayload = JsonConvert.SerializeObject(payload);

                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        foreach (var syncResponse in responseObject)
                        {
                            // Example: a response entry {"SyncId":17,"EntityId":42} sets CarID 42
                            // on the action with SyncId 17 and on its pictures with
                            // ExCorrectiveSyncId 17. Both calls start without being awaited.
                            UpdateCarIdInDatabase(syncResponse.SyncId, syncResponse.EntityId);
                            UpdatePicturesCarIdInDatabase(syncResponse.SyncId, syncResponse.EntityId);
                        }

                        // Every action that was sent is marked SYNCED, whether or not the response
                        // listed its SyncId.
                        foreach (var action in unsyncedCorrective)
                        {
                            string updateQuery = "UPDATE Corrective_Actions SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@SyncId", action.SyncId)
                            };
                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }
                        syncLablColorChanged();
                        // Pictures are posted only after the CarID updates above have been
                        // started, so pictures of newly synced actions are found by CarID
                        // afterwards.
                        await SendUnsyncedImagesAsync();
                    }
                }
                else
                {
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Runs the sync of a newly created ItemInventory, not this control's own
        /// SendUnsyncedDataAsync.
        /// </summary>
        public async Task SendUnsyncedDataBtnAsync()
        {
            ItemInventory itemInventory = new ItemInventory();
            await itemInventory.SendUnsyncedDataAsync();
        }

        /// <summary>
        /// Each label turns red while its table has any NOT SYNCED row and green otherwise. If a
        /// check fails it returns false, so that label shows green.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool hasNotSyncedRecord = CheckForNotSyncedRecords();
            bool hasNotSyncedImage = CheckForNotSyncedImages();
            if (hasNotSyncedRecord)
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Green);
            }

            if (hasNotSyncedImage)
            {
                lblImagesSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblImagesSync.Foreground = new SolidColorBrush(Colors.Green);
            }
        }

        /// <summary>
        /// SQLite returns COUNT(*) as a 64-bit integer, which is why the scalar is cast to long. An
        /// error shows a message and reports false.
        /// </summary>
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    conn.Open();
                    string query = "SELECT COUNT(*) FROM Corrective_Actions WHERE SyncStatus = 'NOT SYNCED'";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        long count = (long)cmd.ExecuteScalar();
                        return (count > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The same check for Corrective_Actions_Pictures; its error message uses the same wording
        /// as the action check.
        /// </summary>
        private bool CheckForNotSyncedImages()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    conn.Open();
                    string query = "SELECT COUNT(*) FROM Corrective_Actions_Pictures WHERE SyncStatus = 'NOT SYNCED'";
                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        long count = (long)cmd.ExecuteScalar();
                        return (count > 0);
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the first row's column aliased COUNT. It returns 0 when there are no rows or when
        /// the query throws; a thrown query also shows an error.
        /// </summary>
        public int SyncedCount(string query)
        {
            int Count = 0;
            try
            {
                DataTable Item = DataAccess.GetDataTable(query);
                if (Item.Rows.Count > 0)
                {
                    Count = Convert.ToInt32(Item.Rows[0]["COUNT"]);
                    return Count;
                }
                else
                    return Count;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return Count;
            }
        }

        /// <summary>
        /// Online, it shows the overlay, runs the sync and rebuilds the control through
        /// RefreshInventoryData. The refresh swaps in a new instance, so the recolouring and
        /// overlay hiding that follow act on this instance, which is no longer displayed. Offline
        /// it only shows a message.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (InternetChecker.CheckForInternetConnection())
            {
                loadingGrid2.Visibility = Visibility.Visible;
                TextMessage.Text = "Saving Data!! Please Wait......";
                await SendUnsyncedDataBtnAsync();
                RefreshInventoryData();
                syncLablColorChanged();
                loadingGrid2.Visibility = Visibility.Collapsed;
            }
            else
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Please connect to internet to sync data! ");
                loadingGrid2.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Exports what the grid currently holds, the full collection or the lazy search result, so
        /// filtered rows export as filtered. The table is written with a header row from A1, so
        /// data starts on row 2. Up to four pictures per row follow in columns after the text
        /// columns. Cancelling the save dialog writes nothing.
        /// </summary>
        public void ExportCorrectiveActionsDataGridToExcel(DataGrid correctiveActionsDataGrid)
        {
            var correctiveActions = correctiveActionsDataGrid.ItemsSource as IEnumerable<CorrectiveActionList>;
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("Description");
            dataTable.Columns.Add("Serial Number");
            dataTable.Columns.Add("Severity");
            dataTable.Columns.Add("Status");
            foreach (var action in correctiveActions)
            {
                DataRow row = dataTable.NewRow();
                row["Description"] = action.ItemTypeName;
                row["Serial Number"] = action.SerialNumber;
                row["Severity"] = action.CriticalityName;
                row["Status"] = action.StatusName;
                dataTable.Rows.Add(row);
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                Title = "Save an Excel File",
                FileName = "Corrective Actions Data"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                using (XLWorkbook wb = new XLWorkbook())
                {
                    IXLWorksheet ws = wb.Worksheets.Add("Corrective Actions Export");

                    ws.Cell(1, 1).InsertTable(dataTable);

                    // Only columns that already hold text are fitted and wrapped; picture columns
                    // get a fixed width below.
                    foreach (var column in ws.ColumnsUsed())
                    {
                        column.AdjustToContents();
                        column.Style.Alignment.WrapText = true;
                    }

                    // The loop enumerates the same sequence in the same order as the table fill
                    // above. Row 2 therefore belongs to the first action, row 3 to the second, and
                    // so on.
                    int rowIndex = 2;
                    foreach (var action in correctiveActions)
                    {
                        // With four text columns the first picture goes in column 5 (E), and the
                        // next ones go in F, G and H.
                        int columnIndex = dataTable.Columns.Count + 1;
                        var pictures = action.CorrectiveActionPictures;

                        if (pictures != null)
                        {
                            int pictureCount = 0;
                            foreach (var picture in pictures.Take(4))
                            {
                                // Each picture is reloaded from its stored path and not taken from
                                // the BitmapImage already on the row.
                                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(picture.PicturePath, UriKind.RelativeOrAbsolute));
                                var imageData = BitmapImageToByteArray(bitmapImage);

                                // A picture that could not be encoded returns null and is skipped
                                // without advancing the column, so the next picture takes that
                                // cell.
                                if (imageData != null)
                                {
                                    using (var stream = new MemoryStream(imageData))
                                    {
                                        var excelPicture = ws.AddPicture(stream).MoveTo(ws.Cell(rowIndex, columnIndex));
                                        excelPicture.Width = 80;
                                        excelPicture.Height = 80;

                                        // Sets column width and row height so a 80 by 80 picture
                                        // roughly fits its cell. The row height also overrides any
                                        // height from wrapped text in that row.
                                        ws.Column(columnIndex).Width = 12;
                                        ws.Row(rowIndex).Height = 60;
                                    }

                                    columnIndex++;
                                    pictureCount++;
                                }
                            }
                        }

                        rowIndex++;
                    }



                    // Saves to the path chosen in the dialog, whose filter supplies the .xlsx
                    // extension.
                    wb.SaveAs(saveFileDialog.FileName);
                }
            }
        }
        /// <summary>
        /// Re-encodes the image as PNG bytes for ClosedXML. Any failure, such as an unreadable file
        /// or path, is caught and gives null, which the export treats as a picture to skip.
        /// </summary>
        private static byte[] BitmapImageToByteArray(System.Windows.Media.Imaging.BitmapImage bitmapImage)
        {
            byte[] imageArray = null;
            try
            {
                using (var outStream = new MemoryStream())
                {
                    var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                    encoder.Save(outStream);
                    imageArray = outStream.ToArray();
                }
            }
            catch (Exception)
            {
            }
            return imageArray;
        }

        /// <summary>
        /// Exports the grid exactly as currently shown, including any active search filter.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            ExportCorrectiveActionsDataGridToExcel(CorrectiveActionsdataGrid);
        }
    }
}
