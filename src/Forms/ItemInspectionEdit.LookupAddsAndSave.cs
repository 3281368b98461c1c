/*
 * Adds item types and zones from a shared popup on the inspection edit window, checks names and
 * numbers for duplicates in the local SQLite store, hands out sync IDs, saves the inspection and
 * fills the form from a selected row. With a connection, a new item type or zone is posted as JSON
 * to the server, then written locally as SYNCED. Its local id is then replaced by the EntityId the
 * server returns, matched on the SyncId that was sent. Without a connection it is written locally
 * with id 0 and NOT SYNCED. Sync IDs are the largest numeric SyncId in the local table plus one,
 * so the server reply and the local row share one key before the real id is known. The isItemType
 * and isZone flags, Checker, selectedRow and ItemIdforImage are shared with the rest of the window
 * and steer which path runs.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.UserControls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ZonesResponse;

namespace ExInspectionSurveyApp.Forms
{
    public partial class ItemInspectionEdit : Window
    {


        #region Addition in Comboboxes Code

        // Save new item type or zone to database
        private async void saveItemTypeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled while the save is running. Each early return re-enables
            // it, and so does the final line, also after a failure.
            saveItemTypeBtn.IsEnabled = false;
            // Both branches run inside this one try. An HTTP, JSON or SQLite exception from either
            // lands in the catch below, and because every popup close comes after the inserts, the
            // popup stays open with the typed name still in it.
            try
            {
                // The timestamp is taken once per save, so CreatedOn and ModifiedOn match each
                // other, in the local rows and in the zone JSON alike.
                DateTime dateTime = DateTime.Now;
                string userId = LoginModel.ID;
                string newName = txtBoxNewName.Text;
                // isItemType and isZone pick which entity the shared popup is adding. When neither
                // is set, nothing is saved and only the final line of the method runs, re-enabling
                // the button.
                if (isItemType)
                {
                    // The connection check picks one of two paths. Online, the row is written
                    // locally as SYNCED only after the POST succeeds. Offline, below, a NOT SYNCED
                    // row with ItemTypeID 0 is written straight away.
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // The duplicate test ignores spaces on both sides, so typing 'Junction
                        // Box' is refused when 'JunctionBox' is already stored.
                        if (await ItemTypeExistsAsync(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("This Item Type number already exists!");
                            saveItemTypeBtn.IsEnabled = true;
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Validations, Please enter a Item Type Name.");
                            saveItemTypeBtn.IsEnabled = true;
                            return;
                        }

                        // The same number goes into the JSON and into the local row, and the
                        // server echoes it back, which is how the reply is tied to that local row.
                        int newSyncId = await GetNextSyncIdForItemTypeAsync(); // Sync ID ko server ko saath bhejne ke liye tayyar karo
                        // The endpoint takes a list, so the single new item type is wrapped in a
                        // one-element list. The fixed category values here are repeated in the
                        // local insert below and have to stay in step with it.
                        var Data = new List<ItemTypeList>
                        {
                                new ItemTypeList
                                {
                                    ItemTypeID = 0,// Item Type ID=0 k ketay or syncs da foran multiple records bytch Insert ho jatay hain.
                                    itemTypeName = newName, // Yahan naye Item Type ka naam bhejte hain
                                    categoryID = new int[] { 23 }, // Itemtype for well Exdetailservey
                                    categoryTypeId = 17, // Inspection category
                                    categoryTypeName = "Ex Inspection Survey", // Inspection type name
                                    modifiedBy = userId, // User jo modify kar raha hai
                                    syncId = newSyncId.ToString(),
                                    Categories = "Ex Items Register"
                                }
                        };
                        // The anonymous wrapper makes Json.NET produce an object with a single
                        // itemTypeJson property holding the list.
                        var itemTypeData = new
                        {
                            itemTypeJson = Data
                        };
                        // A new HttpClient is created for this one request and disposed when the
                        // block ends.
                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(itemTypeData); // Convert itemTypeData to JSON
                            // This HttpClient has no BaseAddress, so the IP setting has to hold an
                            // absolute base with scheme and host for PostAsync to accept the
                            // joined URL.
                            string apiUrl = Properties.Settings.Default.IP + "/api/itemTypes/saveItemTypeForMobile"; // API ka endpoint

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                            var response = await httpClient.PostAsync(apiUrl, content); // API ko POST request bhejte hain

                            // On a non-success status code, nothing is written locally, the popup
                            // stays open, and the status code and reason phrase are shown in a
                            // message box.
                            if (response.IsSuccessStatusCode)
                            {
                                var responseContent = await response.Content.ReadAsStringAsync(); // API se wapas ane wala data read karte hain
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Item Type Added Successfully!");

                                // The reply is read as a list of SyncResponse entries. Only the
                                // first entry is used below.
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                // With an empty list, the local insert and the id update are
                                // skipped, yet the popup still closes after the success message.
                                if (responseObject.Count > 0)
                                {
                                    {
                                        // The local row is written only after the server has
                                        // accepted the item type, so a failed POST leaves no local
                                        // copy.
                                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                        {
                                            await connection.OpenAsync();

                                            // ItemTypeID is left out of this column list. The
                                            // server's id is put in right after by
                                            // UpdateItemTypeIdInDatabase, matched on the SyncId
                                            // written here.
                                            string insertQuery = @"INSERT INTO ExItemTypes (ItemTypeName,CategoryID,CategoryTypeId, ModifiedBy, SyncId,Categories,CategoryTypeName,CreatedByName,ModifiedByName,CreatedOn,ModifiedOn, SyncStatus) 
                                       VALUES (@ItemTypeName, @CategoryID, @CategoryTypeId, @ModifiedBy, @SyncId,@Categories,@CategoryTypeName,@CreatedByName,@ModifiedByName, @CreatedOn, @ModifiedOn, @SyncStatus)";

                                            // Execute the insert query
                                            using (var command = new SQLiteCommand(insertQuery, connection))
                                            {

                                                command.Parameters.AddWithValue("@ItemTypeName", newName); // Assuming newName is your new Item Type
                                                command.Parameters.AddWithValue("@CategoryID", 23); // Keep Same
                                                command.Parameters.AddWithValue("@CategoryTypeId", 17); // Keep Same
                                                command.Parameters.AddWithValue("@ModifiedBy", userId); // Assuming userId is the user who modified the record
                                                command.Parameters.AddWithValue("@SyncId", newSyncId.ToString()); // Assuming newSyncId is the sync ID
                                                command.Parameters.AddWithValue("@Categories", "Ex Items Register"); // Keep Same
                                                command.Parameters.AddWithValue("@CategoryTypeName", "Ex Inspection Survey"); // Keep Same
                                                command.Parameters.AddWithValue("@CreatedByName", LoginModel.Username);
                                                command.Parameters.AddWithValue("@ModifiedByName", LoginModel.Username);
                                                command.Parameters.AddWithValue("@CreatedOn", dateTime); // Assuming dateTime is DateTime.Now
                                                command.Parameters.AddWithValue("@ModifiedOn", dateTime); // Assuming dateTime is DateTime.Now
                                                command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                                await command.ExecuteNonQueryAsync();

                                            }
                                        }

                                    }
                                    // The first entry carries the SyncId that the server echoes
                                    // back and the EntityId it assigned.
                                    var syncResponse = responseObject[0];
                                    int entityId = syncResponse.EntityId;
                                    // UpdateItemTypeIdInDatabase is async void, so this call
                                    // returns at its first await. The combo box rebinds without
                                    // waiting for the id update, and any error in the update is
                                    // shown by that method itself.
                                    UpdateItemTypeIdInDatabase(syncResponse.SyncId, entityId); // Update Item Type ID if different or equal both cases
                                    await BindExItemTypesToComboBox();
                                }
                                // The popup closes for any success status, including when the
                                // reply list was empty.
                                AddItemTypePopup.IsOpen = false; // Popup close karna
                            }
                            else
                            {
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {


                        // Offline, the sync ID comes from the same local maximum. Several offline
                        // additions in a row therefore get consecutive values: 13, 14 and 15 after
                        // a stored maximum of 12.
                        int newSyncId = await GetNextSyncIdForItemTypeAsync();
                        if (await ItemTypeExistsAsync(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("This Item Type number already exists!");
                            saveItemTypeBtn.IsEnabled = true;
                            return;
                        }
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Validations, Please enter a Item Type Name.");
                            saveItemTypeBtn.IsEnabled = true;
                            return;
                        }

                        // No internet, toh data offline mode mein save karo

                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();
                            // Here ItemTypeID is written explicitly as 0 and SyncStatus as NOT
                            // SYNCED. This keeps the row apart from the ones saved through the
                            // server, which are written as SYNCED.
                            string insertQuery = @"INSERT INTO ExItemTypes (ItemTypeID,ItemTypeName,CategoryID,CategoryTypeId, ModifiedBy, SyncId,Categories,CategoryTypeName,CreatedByName,ModifiedByName,CreatedOn,ModifiedOn, SyncStatus) 
                                       VALUES (@ItemTypeID, @ItemTypeName, @CategoryID, @CategoryTypeId, @ModifiedBy, @SyncId,@Categories,@CategoryTypeName,@CreatedByName,@ModifiedByName, @CreatedOn, @ModifiedOn, @SyncStatus)";

                            // Execute the insert query
                            using (var command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@ItemTypeID", 0); // Item Type ID=0 k ketay or syncs da foran multiple records bytch Insert ho jatay hain.
                                command.Parameters.AddWithValue("@ItemTypeName", newName); // Assuming newName (Item Type Name) your new Item Type
                                command.Parameters.AddWithValue("@CategoryID", 23); // Keep Same
                                command.Parameters.AddWithValue("@CategoryTypeId", 17); // Keep Same
                                command.Parameters.AddWithValue("@ModifiedBy", userId); // Assuming userId is the user who modified the record
                                command.Parameters.AddWithValue("@SyncId", newSyncId.ToString()); // Assuming newSyncId is the sync ID
                                command.Parameters.AddWithValue("@Categories", "Ex Items Register"); // Keep Same
                                command.Parameters.AddWithValue("@CategoryTypeName", "Ex Inspection Survey"); // Keep Same
                                command.Parameters.AddWithValue("@CreatedByName", LoginModel.Username);
                                command.Parameters.AddWithValue("@ModifiedByName", LoginModel.Username);
                                command.Parameters.AddWithValue("@CreatedOn", dateTime); // Assuming dateTime is DateTime.Now
                                command.Parameters.AddWithValue("@ModifiedOn", dateTime); // Assuming dateTime is DateTime.Now
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED"); // Assuming "NOT SYNCED" as the sync status

                                await command.ExecuteNonQueryAsync(); // Insert the new Item Type into the database

                            }
                            // The combo box is rebound before the popup closes, so the new entry
                            // is already listed when the popup disappears.
                            await BindExItemTypesToComboBox(); // ComboBox update karna
                            AddItemTypePopup.IsOpen = false; // Popup close karna
                        }

                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Item Type Saved Locally");
                    }
                }

                else if (isZone)
                {
                    // The zone branch follows the same online and offline split. Its only
                    // validation is that the name is neither empty nor whitespace.
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Validations, Please Enter a Zone Name.");
                            saveItemTypeBtn.IsEnabled = true;
                            return;
                        }
                        FetchData data = new FetchData();
                        // RigID comes from CmboRig on a newly created FetchData instance, not from
                        // a control of this window. Convert.ToInt32 turns a null SelectedValue
                        // into 0.
                        int rigId = Convert.ToInt32(data.CmboRig.SelectedValue);
                        // Zone sync IDs come from helperClass rather than from a query in this
                        // class. They are used the same way: sent in the JSON and written to the
                        // local row.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForExZones(); // Sync ID ko server ko saath bhejne ke liye tayyar karo
                        var zoneList = new List<ExInspectionZoneList>
                        {
                                new ExInspectionZoneList
                                {
                                    ZoneID = 0,// Zone ID=0 k ketay or syncs da foran multiple records bytch Insert ho jatay hain.
                                    ZoneName = newName, // Yahan naye Zone ka naam bhejte hain
                                    SyncId = newSyncId.ToString(),
                                    RigID =rigId,
                                    ZoneOrder = 1,
                                    CreatedBy =userId ,
                                    CreatedOn = dateTime,
                                    ModifiedBy = userId,
                                    ModifiedOn = dateTime,
                                    ModifiedById = userId,
                                    CreatedById = userId,
                                }
                        };
                        // The wrapper gives the JSON a single zoneJson property holding the list.
                        // ZoneID 0 and ZoneOrder 1 are fixed for every new zone.
                        var zoneData = new
                        {
                            zoneJson = zoneList
                        };
                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(zoneData); // Convert zoneData to JSON
                            string apiUrl = Properties.Settings.Default.IP + "/api/ExInspectionZones/SaveExInspectionZone"; // API ka endpoint

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                            var response = await httpClient.PostAsync(apiUrl, content); // API ko POST request bhejte hain

                            if (response.IsSuccessStatusCode)
                            {
                                var responseContent = await response.Content.ReadAsStringAsync(); // API se wapas ane wala data read karte hain
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Zone Added Successfully!");

                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                // As with item types, an empty reply skips the local insert and
                                // the id update, but the popup still closes.
                                if (responseObject.Count > 0)
                                {
                                    using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // ZoneID is left out of this insert. The SyncId and
                                        // EntityId from the reply are then handed to
                                        // helperClass.UpdateZoneIdInDatabase.
                                        string insertQuery = @"INSERT INTO ExInspectionZone (ZoneName,RigID, ZoneOrder,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, CreatedById, ModifiedById, SyncStatus) 
                                       VALUES (@ZoneName, @RigID, @ZoneOrder, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @CreatedById, @ModifiedById, @SyncStatus)";


                                        // Execute the insert query
                                        using (var command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ZoneName", newName);
                                            command.Parameters.AddWithValue("@RigID", rigId);
                                            command.Parameters.AddWithValue("@ZoneOrder", 1);
                                            command.Parameters.AddWithValue("@CreatedBy", userId); // Assuming userId is the user who created the record
                                            command.Parameters.AddWithValue("@CreatedOn", dateTime); // Assuming dateTime is DateTime.Now
                                            command.Parameters.AddWithValue("@ModifiedBy", userId);
                                            command.Parameters.AddWithValue("@ModifiedOn", dateTime); // Assuming dateTime is DateTime.Now
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@CreatedById", userId);   // Keep Same
                                            command.Parameters.AddWithValue("@ModifiedById", userId); // Keep Same
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync(); // Insert the new Zone into the database

                                        }
                                    }
                                    // The SyncId in the first reply entry is expected to equal the
                                    // newSyncId just inserted, since that is the value the server
                                    // was sent.
                                    var syncResponse = responseObject[0];
                                    int entityId = syncResponse.EntityId;
                                    helperClass.UpdateZoneIdInDatabase(syncResponse.SyncId, entityId); // Update Zone ID if different or equal both cases
                                    await BindZonesToComboBox();

                                }
                                AddItemTypePopup.IsOpen = false; // Popup close karna
                            }
                            else
                            {
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline zones use the same rig lookup and the same sync ID source as the
                        // online path.
                        FetchData data = new FetchData();
                        int rigId = Convert.ToInt32(data.CmboRig.SelectedValue);
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForExZones();
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Validations, Please Enter a Zone Name.");
                            saveItemTypeBtn.IsEnabled = true;
                            return;
                        }

                        // No internet, toh data offline mode mein save karo

                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();
                            // ZoneID 0 and NOT SYNCED are written explicitly here, as for offline
                            // item types.
                            string insertQuery = @"INSERT INTO ExInspectionZone (ZoneID,ZoneName,RigID, ZoneOrder,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, CreatedById, ModifiedById, SyncStatus) 
                                       VALUES (@ZoneID,@ZoneName, @RigID, @ZoneOrder, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @CreatedById, @ModifiedById, @SyncStatus)";


                            // Execute the insert query
                            using (var command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@ZoneID", 0); // Zone ID=0 k ketay or syncs da foran multiple records bytch Insert ho jatay hain.
                                command.Parameters.AddWithValue("@ZoneName",newName);
                                command.Parameters.AddWithValue("@RigID", rigId);
                                command.Parameters.AddWithValue("@ZoneOrder", 1);
                                command.Parameters.AddWithValue("@CreatedBy", userId); // Assuming userId is the user who created the record
                                command.Parameters.AddWithValue("@CreatedOn", dateTime); // Assuming dateTime is DateTime.Now
                                command.Parameters.AddWithValue("@ModifiedBy",userId);
                                command.Parameters.AddWithValue("@ModifiedOn", dateTime); // Assuming dateTime is DateTime.Now
                                command.Parameters.AddWithValue("@SyncId",  newSyncId);
                                command.Parameters.AddWithValue("@CreatedById",  userId);   // Keep Same
                                command.Parameters.AddWithValue("@ModifiedById", userId); // Keep Same
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED"); // Assuming "NOT SYNCED" as the sync status

                                await command.ExecuteNonQueryAsync(); // Insert the new Zone into the database

                            }
                            // Rebinding before closing the popup makes the new zone selectable at
                            // once.
                            await BindZonesToComboBox(); // ComboBox update karna
                            AddItemTypePopup.IsOpen = false; // Popup close karna
                        }

                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Zone Saved Locally");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed request, such as an unreachable server, or a failed local write is shown
                // here, and the button is re-enabled below.
                MyMessage.Show("Exception", ex.Message, "Error");
            }
            // This runs after success, after a non-success status, after a caught exception and
            // when neither flag is set, so the button is enabled again in each of those cases.
            saveItemTypeBtn.IsEnabled = true;
        }

        /// <summary>
        /// Returns one more than the largest SyncId in ExItemTypes, compared as integers. With
        /// stored SyncIds '9' and '10', the cast makes MAX return 10 rather than the text maximum
        /// '9', and the method returns 11. An empty table gives NULL, which leaves 0 and returns 1.
        /// </summary>
        private async Task<int> GetNextSyncIdForItemTypeAsync()
        {
            int maxSyncId = 0;
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // SQLite casts text without a leading number to 0, so such SyncIds never raise the
                // maximum.
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExItemTypes";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync(); // Sab se max SyncId return hoga
                    // The null and DBNull checks cover the empty table, where MAX yields NULL.
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        // Parsing through the string form accepts the 64-bit value SQLite returns.
                        // A maximum beyond the int range fails TryParse, leaving 0, so the method
                        // returns 1.
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }
            return maxSyncId + 1; // Sync Id ko 1 barha do
        }
        /// <summary>
        /// Same scheme as GetNextSyncIdForItemTypeAsync, applied to ExItemInspections.
        /// </summary>
        private async Task<int> GetNextSyncIdAsync()
        {
            int maxSyncId = 0;
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExItemInspections";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync(); // Sab se max SyncId return hoga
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
            return maxSyncId + 1; // Sync Id ko 1 barha do
        }
        /// <summary>
        /// Same scheme again, for ExItemPictures. Each table keeps its own sequence, so equal
        /// values can appear in different tables.
        /// </summary>
        private async Task<int> GetNextSyncIdForPictureAsync()
        {
            int maxSyncId = 0;
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM ExItemPictures";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync(); // Sab se max SyncId return hoga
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
            return maxSyncId + 1; // Sync Id ko 1 barha do
        }
        /// <summary>
        /// Counts rows in ExItemTypes whose name matches the given one once every space character
        /// is removed on both sides. Only ' ' is removed, so tabs or other whitespace still count
        /// as differences. Unlike ConditionExistsAsync, no LOWER is applied to either side.
        /// </summary>
        private async Task<bool> ItemTypeExistsAsync(string itemType)
        {
            string trimmedItemType = itemType.Replace(" ", "");

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // REPLACE on the stored column mirrors the Replace on the input, so the comparison
                // is made between two space-free strings.
                string query = "SELECT COUNT(*) FROM ExItemTypes WHERE REPLACE(ItemTypeName, ' ', '') = @ItemTypeName";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ItemTypeName", trimmedItemType);

                    // System.Data.SQLite returns COUNT(*) as a 64-bit integer, so the unboxing
                    // cast has to be to long, not int.
                    long count = (long)await command.ExecuteScalarAsync(); // ExecuteScalarAsync se count return karein
                    return count > 0; // Agar count 0 se zyada hai, toh Item Type already exist karti hai
                }
            }
        }
        /// <summary>
        /// Works like ItemTypeExistsAsync but also lowercases both sides, so 'Pass ' and 'PASS'
        /// count as the same name in ExPassFail.
        /// </summary>
        private async Task<bool> ConditionExistsAsync(string condition)
        {
            string trimmedCondition = condition.Replace(" ", "").ToLower();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT COUNT(*) FROM ExPassFail WHERE LOWER(REPLACE(ExPassFailName, ' ', '')) = @ExPassFailName";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExPassFailName", trimmedCondition);

                    long count = (long)await command.ExecuteScalarAsync(); // ExecuteScalarAsync se count return karein
                    return count > 0; // Agar count 0 se zyada hai, toh Condition already exist karti hai
                }
            }
        }
        /// <summary>
        /// Writes the server-assigned EntityId into ItemTypeID of every ExItemTypes row with the
        /// given SyncId. If no row matches, nothing changes and no error is raised. Being async
        /// void, it cannot be awaited, and its failures appear in its own message box instead of
        /// reaching the caller.
        /// </summary>
        private async void UpdateItemTypeIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    //  Online save hone per server ki insert ki huwi Item Type Id local record mein Update hogi
                    string updateQuery = "UPDATE ExItemTypes SET ItemTypeID = @entityId WHERE SyncId = @syncid";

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

                MessageBox.Show("Error updating WellId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same pattern for ExItemInspections: sets ExItemInspectionId from the server id on the
        /// rows with the given SyncId.
        /// </summary>
        private async void UpdateExItemIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE ExItemInspections SET ExItemInspectionId = @entityId WHERE SyncId = @syncid";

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

                MessageBox.Show("Error updating WellId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Same pattern for Corrective_Actions: sets carID on the rows with the given SyncId.
        /// </summary>
        private async void UpdateCarIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE Corrective_Actions SET carID = @entityId WHERE SyncId = @syncid";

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

                MessageBox.Show("Error updating WellId in database: " + ex.Message);
            }
        }

        #endregion


        #region TagNumber-ItemNumber Duplication Code

        /// <summary>
        /// Duplicate test for tag numbers in ExItemInspections that ignores spaces on both sides,
        /// so 'EX 101' matches a stored 'EX101'. The query has no other filter, so a match in any
        /// inspection row counts.
        /// </summary>
        private async Task<bool> ExTagNumberExistsAsync(string tagNumber)
        {
            string trimmedTagNumber = tagNumber.Replace(" ", "");

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT COUNT(*) FROM ExItemInspections WHERE REPLACE(ExTagNumber, ' ', '') = @ExTagNumber";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExTagNumber", trimmedTagNumber);

                    long count = (long)await command.ExecuteScalarAsync(); // ExecuteScalarAsync se count return karein
                    return count > 0; // Agar count 0 se zyada hai, toh Tag Number already exist karta hai
                }
            }
        }

        /// <summary>
        /// Same space-insensitive duplicate test as for tag numbers, applied to SerialNumber across
        /// all rows of ExItemInspections.
        /// </summary>
        private async Task<bool> SerialNumberExistsAsync(string serialNumber)
        {
            string trimmedSerialNumber = serialNumber.Replace(" ", "");

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT COUNT(*) FROM ExItemInspections WHERE REPLACE(SerialNumber, ' ', '') = @SerialNumber";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@SerialNumber", trimmedSerialNumber);

                    long count = (long)await command.ExecuteScalarAsync(); // ExecuteScalarAsync se count return karein
                    return count > 0; // Agar count 0 se zyada hai, toh Serial Number already exist karta hai
                }
            }
        }



        #endregion


        #region Manufactures


        // Method to handle Cancel button click

        private void CancelItemTypePopup_Click(object sender, RoutedEventArgs e)
        {

            // Only closes the popup. The typed name is left in the text box and shows again the
            // next time the popup opens.
            AddItemTypePopup.IsOpen = false; // Close the popup without saving
        }

        /// <summary>
        /// Prepares and opens the manufacturer popup. Earlier list entries and text are cleared
        /// before the item types are loaded again.
        /// </summary>
        private void BtnaddManufacture_Click(object sender, RoutedEventArgs e)
        {
            ManufacturersListBox.Items.Clear();
            manufacturerTextBox.Text = string.Empty;
            // ItemTypes is reassigned from GetItemTypes on each opening and bound again, replacing
            // any earlier source.
            ItemTypes = GetItemTypes();

            // The combo shows each entry's Name and yields its ItemTypeID as SelectedValue.
            CombItemTypes_Manufactures.ItemsSource = ItemTypes;
            CombItemTypes_Manufactures.DisplayMemberPath = "Name";
            CombItemTypes_Manufactures.SelectedValuePath = "ItemTypeID";
            manufacturerTextBox.Focus();
            ManufacturePopup.IsOpen = true;
            // The window itself is disabled after the popup opens, and it stays disabled until
            // IsEnabled is set back to true.
            this.IsEnabled = false;
        }

        #endregion

        #region Submit and Clear Fields

        // Save Button click event

        private async void BtnSaveItemInspection_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Checker picks the mode. With 0, the save runs straight away. With 1, tag,
                // equipment ID and serial number are required first, and the save runs with the id
                // reset to 0. Any other value only shows a validation message.
                if (Checker == 0)
                {
                    loadingGrid2.Visibility = Visibility.Visible;
                    Save();
                    await SavetoServerAndUploadImagesAsync();
                    // The loading overlay is hidden only after both the local save and the server
                    // step have finished.
                    loadingGrid2.Visibility = Visibility.Collapsed;

                }
                else if (Checker == 1)
                {
                    // The serial number must be neither empty nor whitespace, while tag and
                    // equipment ID only need to be non-empty. A tag made only of spaces therefore
                    // passes.
                    if (!string.IsNullOrEmpty(TxtExTagNumber.Text) && !string.IsNullOrEmpty(TxtEquipmentID.Text) && !string.IsNullOrEmpty(TxtSerialNumber.Text) && !string.IsNullOrWhiteSpace(TxtSerialNumber.Text))
                    {
                        loadingGrid2.Visibility = Visibility.Visible;

                        // Save() runs while selectedRow still holds its original id. Only the
                        // server step that follows sees the id reset to 0 and JobNo taken from
                        // Validations.ComboJobID.
                        Save();
                        // Force a new insert so that a new ExItemInspectionId
                        // will be generated by the database or server.
                        selectedRow.ExItemInspectionId = 0;
                        selectedRow.JobNo = Validations.ComboJobID;
                        await SavetoServerAndUploadImagesAsync();
                        loadingGrid2.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("Fill Tag Number,Equipment ID and Serial Number");

                    }

                }
                else
                {
                    AnimatedMessageBox.ShowAnimatedMessageBox("Validation Error, Resolve Errors Please");

                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }



        /// <summary>
        /// Online, the record is saved to the server and its pictures are then uploaded under an
        /// item id. Offline, only SavetoServer runs. Exceptions are caught here, so a caller such
        /// as BtnSaveItemInspection_Click does not see them.
        /// </summary>
        public async Task SavetoServerAndUploadImagesAsync()
        {
            {
                try
                {
                    // Check for internet connection
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // The save has to finish before the upload, because the id used for the
                        // pictures is checked only after it returns.
                        await SavetoServer(); // Pehle item save karo

                        // Now, upload via API if we have a valid item id
                        if (selectedRow.ExItemInspectionId != 0 || ItemIdforImage != 0) // Check for a valid item id
                        {
                            // ItemIdforImage takes precedence when it is set. With ItemIdforImage
                            // 0 and a row id of 57, the pictures go to 57. With ItemIdforImage 90,
                            // they go to 90 whatever the row id.
                            await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.ExItemInspectionId); // Pass item id to UploadImagesAsync
                        }
                        else
                        {
                            // Reached when both ids are still 0 after the save, so no upload is
                            // attempted.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Failed to save item picture. Please try again.");
                        }
                    }
                    else
                    {
                         // SavetoServer is still called without a connection, but no pictures are
                         // uploaded on this path.
                         await SavetoServer();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies selectedRow into the form: text boxes and date pickers first, then each combo box
        /// by setting its SelectedValue to the matching id on the row.
        /// </summary>
        public void FillFormFromSelectedRow()
        {
            try
            {
                // The empty catch below swallows any failure. With a null selectedRow nothing is
                // filled, and an exception partway through leaves the earlier fields set and the
                // later ones unchanged.
                TxtExTagNumber.Text = selectedRow.ExTagNumber;
                TxtEquipmentID.Text = selectedRow.EquipmentID;
                TxtSerialNumber.Text = selectedRow.SerialNumber;
                TxtModelPartNumber.Text = selectedRow.ModelPartNumber;
                TxtLayoutDrawingNumber.Text = selectedRow.LayoutDrawingNumber;
                TxtHADrawingNumber2.Text = selectedRow.HADrawingNumber2;
                txtCertificationNumber.Text = selectedRow.CertificationNumber;
                dpInitialInspectionDate.SelectedDate = selectedRow.InitialInspectionDate;
                dpRemedialInspectionDate.SelectedDate = selectedRow.RemedialInspectionDate;


                CombItemTypes.SelectedValue = selectedRow.ItemtypeId;
                CombManufactures.SelectedValue = selectedRow.ManufactureId;
                exZones.SelectedValue = selectedRow.ZoneID;
                CombLocations.SelectedValue = selectedRow.LocationId;
                cbExGroupClass.SelectedValue = selectedRow.ExGroupClassId;
                cbZone2.SelectedValue = selectedRow.ExZone2Id;
                cbExType.SelectedValue = selectedRow.ExTypeId;
                cbGasGroup.SelectedValue = selectedRow.ExGasGroupId;
                cbCatNumber.SelectedValue = selectedRow.ExCatNumberId;
                cbTRating.SelectedValue = selectedRow.ExTRatingId;
                cbCertifyingAuthority.SelectedValue = selectedRow.ExCertAuthorityId;
                cbInspectType.SelectedValue = selectedRow.ExInspectTypeId;
                cbIPName.SelectedValue = selectedRow.ExIPNameId;

                cbInspectors.SelectedValue = selectedRow.InspectorId;
                cbCondition.SelectedValue = selectedRow.ExPassFailId;
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
