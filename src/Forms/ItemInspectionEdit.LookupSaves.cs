/*
 * Saves a new entry typed into a shared popup text box to one of ten inspection lookup lists. The
 * first true flag in a chain of boolean fields picks the list, and an internet check picks the
 * path. Online, the entry is posted as JSON to a list-specific endpoint. After a success status
 * with a non-empty reply, it is stored locally as SYNCED, the server's entity id goes to a helper,
 * and that list's combo box is rebound. Offline, it is stored locally with id 0 as NOT SYNCED and
 * the combo box is rebound.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Net.Http;
using System.Runtime;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Click handler for the popup's save button. The flags isGasGroup through isCondition
        /// belong to this class and must already say which list the popup is adding to. If none of
        /// them is true, the chain falls through, nothing is saved, and the button is re-enabled at
        /// the end. The handler is async void, so the try block around the whole body is what stops
        /// a failed await from escaping it.
        /// </summary>
        private async void saveInspectionDetailBtn_Click(object sender, RoutedEventArgs e)
        {
            // Disabled first so that a second click cannot start another save while the awaits
            // below are pending. Each validation return and the final line of the handler turn it
            // back on.
            saveInspectionDetailBtn.IsEnabled = false;
            try
            {
                // The time is read once and used for both the created and modified times. A new
                // record therefore starts with equal values in both fields, whether it goes to the
                // server or only to the local table.
                DateTime TodayDate = DateTime.Now;
                // The logged-in user's id fills both the creator and the last-modifier fields,
                // because the record is being created by this user at this moment.
                var createdby = Classes.LoginModel.ID;
                var modifiedby = Classes.LoginModel.ID;
                var createdon = TodayDate;
                var modifiedon = TodayDate;
                // The text is used as typed, with no trimming. A name made only of spaces is
                // rejected by every branch, but leading or trailing spaces around a real name are
                // kept in what is posted and stored, e.g. " IIB " is saved with its spaces.
                string newName = txtCommonTextbox.Text;

                // Only the first true flag in this chain is acted on. The branches exclude each
                // other by their order, not by any check that only one flag is set.
                if (isGasGroup)
                {
                    // The connectivity result decides the path. True means the server is posted to
                    // before any local write; false means the entry is written locally only and
                    // marked as not synced.
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // The name is checked before a sync id is requested and before any
                        // request, so a blank name costs no network call. The button is re-enabled
                        // here because returning from inside the try skips the line at the end of
                        // the handler.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Gas Group Name.");
                            saveInspectionDetailBtn.IsEnabled = true;
                            return;
                        }

                        // The sync id from the helper tags this entry in the request body and in
                        // the local row written after a successful reply.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForGasGroup();

                        // The endpoint receives a list, so the single new gas group is wrapped in
                        // a one-element list. Its id is sent as 0, and the id the server assigns
                        // is read later from the reply's EntityId.
                        List<APIResponses.ExGasClassResponse.ExGasGroupList> exGasGroupLists = new List<APIResponses.ExGasClassResponse.ExGasGroupList>();

                        exGasGroupLists.Add(new APIResponses.ExGasClassResponse.ExGasGroupList
                        {
                            ExGasGroupId = 0,
                            ExGasGroupName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        // Wrapping the list in an anonymous object makes the JSON body an object
                        // whose DATA member holds the array, rather than a bare array.
                        var GasGroupData = new
                        {
                            DATA = exGasGroupLists
                        };

                        // A client is created for this single request and disposed when the block
                        // ends, whichever way the block is left.
                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(GasGroupData);

                            // The address is the IP application setting with the endpoint path
                            // appended directly. The setting must therefore hold everything before
                            // /api, such as scheme, host and port; nothing here adds a slash or a
                            // scheme.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExGasGroup";

                            // The body is sent as UTF-8 with an application/json content type, so
                            // the server reads it as JSON.
                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            // If the server cannot be reached, an exception is thrown here and
                            // handled by the catch at the end. In that case nothing is stored
                            // locally and the popup stays open with the typed name.
                            var response = await httpClient.PostAsync(apiUrl, content);

                            // Only a success status leads to a local write. Any other status shows
                            // the code and reason phrase and leaves the popup open.
                            if (response.IsSuccessStatusCode)
                            {
                                string responseContent = await response.Content.ReadAsStringAsync();
                                // The reply is read as a JSON array of sync results. Only its
                                // first element is used below.
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                            
                                // An empty array skips the local insert, the id update and the
                                // rebind, yet the popup below still closes. The new gas group is
                                // then absent from the local table even though the server returned
                                // success.
                                if (responseObject.Count >0)
                                {
                                    // Each branch opens its own connection from the shared
                                    // connection string, and the using block closes it when the
                                    // insert is done.
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The id column is left out of this insert, so its value
                                        // comes from whatever the table defines for that column.
                                        // The id assigned by the server is handed to the helper
                                        // after the insert.
                                        string insertQuery = @"INSERT INTO ExGasGroup (ExGasGroupName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExGasGroupName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExGasGroupName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            // The sync id is stored in its string form, the same
                                            // form sent in the request body.
                                            command.Parameters.AddWithValue("@SyncId", newSyncId.ToString());
                                            // SYNCED marks a row that the server has already
                                            // accepted, as opposed to the NOT SYNCED rows written
                                            // by the offline path.
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                        // For gas groups, the success message appears only after
                                        // the local insert. The other lists show it as soon as the
                                        // status is a success.
                                        AnimatedMessageBox.ShowAnimatedMessageBox("Gas Group Added Successfully.");
                                    }

                                    // Only the first result is read, which matches the single
                                    // entry that was sent.
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // The sync id and EntityId taken from the reply are passed to
                                    // the helper after the insert's connection has closed. The row
                                    // just inserted carries newSyncId.
                                    helperClass.UpdateGasGroupIdInDatabase(syncResponse.SyncId, entityId);
                                    // Rebinding comes after the insert and the id update, so the
                                    // combo box is refreshed once the new row has been written.
                                    await BindGasGroupsToComboBox();
                                }

                                // Closes the popup for any success status, whether or not the
                                // reply held a result.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // A non-success status is reported in a plain message box. Nothing
                                // is written locally and the popup stays open, so the user can
                                // press save again.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline, the sync id is requested before the name is checked. A blank
                        // name therefore returns after the helper has been awaited, and the id is
                        // not used.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForGasGroup();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Gas Group Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            // Offline rows set the id column to 0 explicitly, because no server id
                            // exists yet. Rows in the same table written by the online path leave
                            // the column out instead.
                            string insertQuery = @"INSERT INTO ExGasGroup (ExGasGroupId, ExGasGroupName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId,SyncStatus) 
                                       VALUES (@ExGasGroupId,@ExGasGroupName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@ExGasGroupId", 0);
                                command.Parameters.AddWithValue("@ExGasGroupName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                // As on the online path, the gas group sync id is bound in its
                                // string form.
                                command.Parameters.AddWithValue("@SyncId", newSyncId.ToString());
                                // NOT SYNCED records that this row was saved without reaching the
                                // server.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }

                            // The rebind and the popup close are inside the using block, so they
                            // run while the connection is still open.
                            await BindGasGroupsToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // The offline notice is shown after the popup has closed and the list has
                        // been rebound.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internat, Gas Group Saved Locally");
                    }
                }
                else if (isGroupClass)
                {
                    // Group classes follow the gas group pattern, using the GroupClassList type,
                    // the SaveExGroupClass endpoint and the ExGroupClass table.
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // A blank or whitespace name is turned away before any sync id or request.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter Group Class");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }
                        // The sync id comes from the group class helper and is used in both the
                        // request body and the local row.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForGroupClass();

                        // A collection initializer builds the same one-element list shape that the
                        // other branches build with Add.
                        List<APIResponses.ExGroupClassResponse.GroupClassList> groupClassLists = new List<APIResponses.ExGroupClassResponse.GroupClassList>
                        {
                            new APIResponses.ExGroupClassResponse.GroupClassList
                            {
                                // Sent as 0. The id the server assigns is read from EntityId in
                                // the reply.
                                ExGroupClassId = 0,
                                ExGroupClassName = newName,
                                SyncId = newSyncId.ToString(),
                                CreatedBy = createdby,
                                CreatedOn = createdon,
                                ModifiedBy = modifiedby,
                                ModifiedOn = modifiedon,
                            }
                        };

                        var GroupClassData = new
                        {
                            DATA = groupClassLists
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(GroupClassData);

                            // The group class endpoint shares the IP setting with every other
                            // list; only the path differs.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExGroupClass";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // The success message is shown before the reply is parsed. It
                                // therefore appears even when the reply holds no results and
                                // nothing is stored locally.
                                AnimatedMessageBox.ShowAnimatedMessageBox("Group Class Added Successfully.");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                // With an empty reply, the local insert, the id update and the
                                // rebind are skipped, but the popup still closes below.
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The columns are in a different order from the gas group
                                        // insert. Values are bound by parameter name, so the order
                                        // does not matter. The id column is again left out.
                                        string insertQuery = @"INSERT INTO ExGroupClass (ExGroupClassName,SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn,SyncStatus) 
                                       VALUES (@ExGroupClassName, @SyncId, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn,@SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExGroupClassName", newName);
                                            // Here the sync id is bound as an int, while the
                                            // request body carried its string form.
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);

                                            // Marks the row as already accepted by the server.
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // Hands the reply's sync id and the server's EntityId to the
                                    // group class helper, after the local row exists.
                                    helperClass.UpdateGroupClassIdInDatabase(syncResponse.SyncId, entityId);
                                    // Refreshes the group class combo box once the insert and id
                                    // update have been done.
                                    await BindGroupClassToComboBox();
                                }

                                // Closes for any success status, even one whose reply held no
                                // results.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // Status code and reason are shown, nothing is stored, and the
                                // popup keeps the typed name.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // As in the gas group branch, the offline sync id is fetched before the
                        // blank check, so a rejected name leaves that id unused.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForGroupClass();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter Group Class");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            // The offline insert writes an explicit id of 0, because no server id
                            // exists yet.
                            string insertQuery = @"INSERT INTO ExGroupClass (ExGroupClassId,ExGroupClassName,SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncStatus) 
                                       VALUES (@ExGroupClassId, @ExGroupClassName, @SyncId, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@ExGroupClassId", 0);
                                command.Parameters.AddWithValue("@ExGroupClassName", newName);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);

                                // NOT SYNCED tells this row apart from the SYNCED rows written
                                // after a server reply.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }

                            // The rebind and the popup close run inside the connection's using
                            // block.
                            await BindGroupClassToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Confirms the local-only save after the popup has closed.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet. Group Class Saved Locally");
                    }
                }
                else if (isZone2)
                {
                    // Zone 2 entries take the same two paths, using the Zones2List type and the
                    // ExZones2 table.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // The blank check comes first on the online path, so no sync id or request
                        // is spent on an empty name.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Zone2 Name");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // The zone 2 helper supplies the sync id that tags this entry.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForZone2();

                        List<APIResponses.ExZones2Response.Zones2List> zone2Lists = new List<APIResponses.ExZones2Response.Zones2List>();

                        // ExZone2Id carries 0 and ExZone2Name carries the typed name into the
                        // one-element list.
                        zone2Lists.Add(new APIResponses.ExZones2Response.Zones2List
                        {
                            ExZone2Id = 0,
                            ExZone2Name = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var zone2Data = new
                        {
                            DATA = zone2Lists
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(zone2Data);

                            // This endpoint path begins with lowercase saveExZone2, unlike the
                            // other paths, and is sent exactly as written.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/saveExZone2";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // The success notice comes before parsing, so it is shown even if
                                // the reply turns out to be empty.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Zone 2 Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                if (responseObject.Count > 0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The id column is left out, as in the other online
                                        // inserts except cat numbers.
                                        string insertQuery = @"INSERT INTO ExZones2 (ExZone2Name,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId,SyncStatus) 
                                       VALUES (@ExZone2Name, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExZone2Name", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            // The sync id is bound as an int here.
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // Passes the reply's sync id and EntityId to the zone 2
                                    // helper.
                                    helperClass.UpdateZone2IdInDatabase(syncResponse.SyncId, entityId);
                                    // Refreshes the zone 2 combo box after the write.
                                    await BindZones2ToComboBox();
                                }
                                // Closes on any success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // On a failed status nothing is written locally.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline, the sync id is fetched before the name is validated.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForZone2();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Zone2 Name");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            // Explicit id of 0 for a row the server has not seen.
                            string insertQuery = @"INSERT INTO ExZones2 (ExZone2Id,ExZone2Name,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId,SyncStatus) 
                                       VALUES (@ExZone2Id, @ExZone2Name, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@ExZone2Id", 0);
                                command.Parameters.AddWithValue("@ExZone2Name", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // Marks the zone 2 row as saved only locally.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }

                            // Rebind and close happen inside the using block, before the notice.
                            await BindZones2ToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Shown once the local insert, rebind and popup close are done.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Zone2 Saved Locally");
                    }
                }
                else if (isExType)
                {
                    // Ex types use the ExTypeList type, the SaveExType endpoint and the ExTypes
                    // table.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // A name made only of spaces fails this check, just as an empty one does.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a ExType Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // The sync id from the Ex type helper goes into the body and, after a
                        // non-empty reply, into the local row.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForExType();

                        List<APIResponses.ExTypeResponse.ExTypeList> extype = new List<APIResponses.ExTypeResponse.ExTypeList>();

                        // One-element list with an id of 0 and the typed name.
                        extype.Add(new APIResponses.ExTypeResponse.ExTypeList
                        {
                            ExTypeId = 0,
                            ExTypeName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var extypesData = new
                        {
                            DATA = extype
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(extypesData);

                            // Endpoint for Ex types under the configured IP setting.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExType";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // Success is announced before the reply is parsed.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Ex Type Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                // Nothing is stored locally unless the reply holds at least one
                                // result.
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The id column is omitted, so the table's own definition
                                        // decides its initial value.
                                        string insertQuery = @"INSERT INTO ExTypes (ExTypeName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExTypeName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExTypeName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            // Bound as an int, unlike the string form in the
                                            // request body.
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // The Ex type helper receives the reply's sync id and the
                                    // server's EntityId.
                                    helperClass.UpdateExTypeIdInDatabase(syncResponse.SyncId, entityId);
                                    await BindExTypesToComboBox();
                                }

                                // The popup closes for every success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // The failure message leaves the popup open and nothing stored.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline sync id, fetched before the blank check.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForExType();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a ExType Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            // The offline row sets ExTypeId to 0 explicitly.
                            string insertQuery = @"INSERT INTO ExTypes (ExTypeId, ExTypeName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExTypeId, @ExTypeName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@ExTypeId", 0);
                                command.Parameters.AddWithValue("@ExTypeName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // NOT SYNCED marks the Ex type as saved without the server.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }

                            // Rebinds the Ex type combo box while the connection block is still
                            // open.
                            await BindExTypesToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Local-only confirmation for Ex types.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet,  Ex Type Saved Locally");
                    }
                }

                else if (isCatNumber)
                {

                    // Cat numbers use the ExCatNumberList type, the SaveExCatNumber endpoint and
                    // the ExCatNumbers table.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // The online blank check comes before any sync id or request.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a CatNumber Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // Sync id from the cat number helper.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForCatNumber();

                        List<APIResponses.ExCatNumberResponse.ExCatNumberList> exCatNumberLists = new List<APIResponses.ExCatNumberResponse.ExCatNumberList>();

                        // One-element list with ExCatNumberId 0 and the typed name.
                        exCatNumberLists.Add(new APIResponses.ExCatNumberResponse.ExCatNumberList
                        {
                            ExCatNumberId = 0,
                            ExCatNumberName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var exCatNumbers = new
                        {
                            DATA = exCatNumberLists
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(exCatNumbers);

                            // Endpoint for cat numbers.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExCatNumber";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // Shown before parsing, so an empty reply still produces this
                                // message.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Cat Number Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                // An empty reply skips the local insert and the helper call.
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // Unlike the other online inserts, this one writes
                                        // ExCatNumberId as 0 explicitly. A synced cat number row
                                        // is therefore inserted with the same id value as an
                                        // offline one and differs at insert time only in
                                        // SyncStatus.
                                        string insertQuery = @"INSERT INTO ExCatNumbers (ExCatNumberId, ExCatNumberName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExCatNumberId, @ExCatNumberName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExCatNumberId", 0);
                                            command.Parameters.AddWithValue("@ExCatNumberName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // The cat number helper receives the echoed sync id and the
                                    // server's EntityId after the insert.
                                    helperClass.UpdateExCatNumberIdInDatabase(syncResponse.SyncId, entityId);
                                    // Refreshes the cat number combo box.
                                    await BindExCatNumbersToComboBox();
                                }

                                // Closes on any success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // A failed status writes nothing locally.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }

                    }
                    else
                    {
                        // Offline, the sync id is requested before validation.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForCatNumber();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            // The prompt wording differs from the online branch, but the check is
                            // the same.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Cat Number.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            string insertQuery = @"INSERT INTO ExCatNumbers (ExCatNumberId ,ExCatNumberName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExCatNumberId, @ExCatNumberName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                // Explicit id 0 for the offline cat number row.
                                command.Parameters.AddWithValue("@ExCatNumberId", 0);
                                command.Parameters.AddWithValue("@ExCatNumberName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // Marks the row as not yet accepted by the server.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }
                            // Rebind and close run inside the using block.
                            await BindExCatNumbersToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Confirms the local-only cat number save.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Cat Number Saved Locally");
                    }
                }
                else if (isTRating)
                {

                    // T-ratings use the ExTRatingList type, the SaveExTRating endpoint and the
                    // ExTRating table.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // A blank name is rejected before any network work.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a TRating Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // Sync id from the T-rating helper.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForTRating();

                        List<APIResponses.ExTRatingResponse.ExTRatingList> extRating = new List<APIResponses.ExTRatingResponse.ExTRatingList>();

                        // One-element list with an id of 0 and the typed name.
                        extRating.Add(new APIResponses.ExTRatingResponse.ExTRatingList
                        {
                            ExTRatingId = 0,
                            ExTRatingName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var exTRatings = new
                        {
                            DATA = extRating
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(exTRatings);

                            // Endpoint for T-ratings.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExTRating";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // Announced before the reply is parsed.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New TRating Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The id column is left out of the online insert.
                                        string insertQuery = @"INSERT INTO ExTRating (ExTRatingName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExTRatingName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExTRatingName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            // The sync id is bound as an int.
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // Passes the reply's sync id and EntityId to the T-rating
                                    // helper.
                                    helperClass.UpdateExTRatingIdInDatabase(syncResponse.SyncId, entityId);
                                    await BindExTRatingToComboBox();
                                }

                                // Closes for any success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // Failure leaves nothing stored and the popup open.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline sync id, fetched before the name check.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForTRating();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a TRating Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            string insertQuery = @"INSERT INTO ExTRating (ExTRatingId,ExTRatingName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExTRatingId, @ExTRatingName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                // Explicit id 0 on the offline T-rating row.
                                command.Parameters.AddWithValue("@ExTRatingId", 0);
                                command.Parameters.AddWithValue("@ExTRatingName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // NOT SYNCED status for the local-only row.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }
                            // Refreshes the T-rating combo box inside the connection block.
                            await BindExTRatingToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Local-only confirmation for T-ratings.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, T-Rating Saved Locally");
                    }
                }
                else if (isCertifyingAuthority)
                {

                    // Certifying authorities are posted to SaveExCertAuthority and stored in the
                    // ExCertAuthority table.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // Blank names are turned away first.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Cert Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // Sync id from the certifying authority helper.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForCertAuthority();

                        // The item type is ExCertificationAuthorityList inside
                        // ExCertifyingAuthorityResponse, while its members and the table use the
                        // ExCertAuthority prefix.
                        List<APIResponses.ExCertifyingAuthorityResponse.ExCertificationAuthorityList> exCertAuthLists = new List<APIResponses.ExCertifyingAuthorityResponse.ExCertificationAuthorityList>();

                        exCertAuthLists.Add(new APIResponses.ExCertifyingAuthorityResponse.ExCertificationAuthorityList
                        {
                            ExCertAuthorityId = 0,
                            ExCertAuthorityName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var exCertAuth = new
                        {
                            DATA = exCertAuthLists
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(exCertAuth);

                            // Endpoint for certifying authorities.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExCertAuthority";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // Shown before parsing, even if no result follows.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Certifying Authority Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The online insert omits ExCertAuthorityId.
                                        string insertQuery = @"INSERT INTO ExCertAuthority (ExCertAuthorityName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExCertAuthorityName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExCertAuthorityName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // Hands the reply's sync id and EntityId to the helper for
                                    // certifying authorities.
                                    helperClass.UpdateExCertIdInDatabase(syncResponse.SyncId, entityId);
                                    await BindExCertToComboBox();
                                }

                                // Closes on any success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // A failed status stores nothing.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline, the sync id is requested before validation.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForCertAuthority();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Cert Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            string insertQuery = @"INSERT INTO ExCertAuthority (ExCertAuthorityId, ExCertAuthorityName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExCertAuthorityId, @ExCertAuthorityName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                // Explicit id 0 on the offline row.
                                command.Parameters.AddWithValue("@ExCertAuthorityId", 0);
                                command.Parameters.AddWithValue("@ExCertAuthorityName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // Marks the row as not synced.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }
                            // Rebinds the certifying authority combo box.
                            await BindExCertToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Local-only confirmation.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Cert Authority Saved Locally");
                    }
                }
                else if (isInspectType)
                {

                    // Inspect types use the ExInspectTypeList type, the SaveExInspectType endpoint
                    // and the ExInspectType table.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // A blank name returns before any sync id or request.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Inspect Type Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // Sync id from the inspect type helper.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForInspectType();

                        List<APIResponses.ExInspectTypeResponse.ExInspectTypeList> inspectTypeLists = new List<APIResponses.ExInspectTypeResponse.ExInspectTypeList>();

                        inspectTypeLists.Add(new APIResponses.ExInspectTypeResponse.ExInspectTypeList
                        {
                            ExInspectTypeId = 0,
                            ExInspectTypeName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var exInspectType = new
                        {
                            DATA = inspectTypeLists
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(exInspectType);

                            // Endpoint for inspect types.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExInspectType";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // Announced before the reply is parsed.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Inspect Type Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The online insert leaves the id column out.
                                        string insertQuery = @"INSERT INTO ExInspectType (ExInspectTypeName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExInspectTypeName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExInspectTypeName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            // The sync id is bound as an int.
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // Passes the reply's sync id and EntityId to the inspect type
                                    // helper.
                                    helperClass.UpdateExInspectTypeIdInDatabase(syncResponse.SyncId, entityId);
                                    await BindExInspectTypeToComboBox();
                                }

                                // Closes on any success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // Failure leaves nothing stored.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline sync id, fetched before the check.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForInspectType();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a Inspect Type Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            string insertQuery = @"INSERT INTO ExInspectType (ExInspectTypeId, ExInspectTypeName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExInspectTypeId, @ExInspectTypeName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                // Explicit id 0 for the offline row.
                                command.Parameters.AddWithValue("@ExInspectTypeId", 0);
                                command.Parameters.AddWithValue("@ExInspectTypeName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // NOT SYNCED marks it as local-only.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }
                            // Refreshes the inspect type combo box.
                            await BindExInspectTypeToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Local-only confirmation.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Inspect Type Saved Locally");
                    }
                }
                else if (isIPName)
                {

                    // IP names use the ExIPName table. Their name field is ExName, not the
                    // Id-and-Name pairing the other lists use.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // A blank name is rejected before any network work.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a IP Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // Sync id from the IP name helper.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForIPName();

                        List<APIResponses.ExIPNameResponse.IPNameList> ipNameLists = new List<APIResponses.ExIPNameResponse.IPNameList>();

                        // ExIPNameId is sent as 0 and ExName carries the typed name.
                        ipNameLists.Add(new APIResponses.ExIPNameResponse.IPNameList
                        {
                            ExIPNameId = 0,
                            ExName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var exIpName = new
                        {
                            DATA = ipNameLists
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(exIpName);

                            // Endpoint for IP names.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExIPName";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // Shown before parsing, so it appears even for an empty reply.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New IP Name Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The online insert writes ExName and leaves ExIPNameId
                                        // out.
                                        string insertQuery = @"INSERT INTO ExIPName (ExName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // Hands the reply's sync id and EntityId to the IP name
                                    // helper.
                                    helperClass.UpdateExIPNameIdInDatabase(syncResponse.SyncId, entityId);
                                    await BindExIPNameToComboBox();
                                }

                                // Closes on any success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // A failed status writes nothing locally.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline sync id, requested before validation.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForIPName();

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter a IP Name.");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            string insertQuery = @"INSERT INTO ExIPName (ExIPNameId, ExName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId,SyncStatus) 
                                       VALUES (@ExIPNameId, @ExName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                // Explicit id 0 on the offline IP name row.
                                command.Parameters.AddWithValue("@ExIPNameId", 0);
                                command.Parameters.AddWithValue("@ExName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // NOT SYNCED for the local-only row.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }
                            // Refreshes the IP name combo box.
                            await BindExIPNameToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                        // Local-only confirmation for IP names.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, IP Name Saved Locally");
                    }
                }

                else if (isCondition)
                {
                    // Conditions are posted to SaveExPassFail and stored in the ExPassFail table.
                    // This is the only list whose name is first checked against existing entries.
                    if (InternetChecker.CheckForInternetConnection())
                    {

                        // The duplicate check runs before the blank check, so an empty or
                        // whitespace name is looked up by ConditionExistsAsync before the blank
                        // check below rejects it.
                        if (await ConditionExistsAsync(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("This Condition already exists!");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;

                        }

                        // Reached only when the name is not already a condition.
                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter Condition Name!");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        // Sync id from the condition helper, requested only after both checks pass
                        // on the online path.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForCondition();

                        List<APIResponses.ExPassFailResponse.ExPassFailList> conditionLists = new List<APIResponses.ExPassFailResponse.ExPassFailList>();

                        // One-element list of ExPassFailList with id 0 and the typed name.
                        conditionLists.Add(new APIResponses.ExPassFailResponse.ExPassFailList
                        {
                            ExPassFailId = 0,
                            ExPassFailName = newName,
                            SyncId = newSyncId.ToString(),
                            CreatedBy = createdby,
                            CreatedOn = createdon,
                            ModifiedBy = modifiedby,
                            ModifiedOn = modifiedon,
                        });

                        var exCondition = new
                        {
                            DATA = conditionLists
                        };

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string jsonData = JsonConvert.SerializeObject(exCondition);

                            // Endpoint for conditions.
                            string apiUrl = ExInspectionSurveyApp.Properties.Settings.Default.IP + "/api/ExSurvey/SaveExPassFail";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                            var response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {

                                string responseContent = await response.Content.ReadAsStringAsync();
                                // Announced before the reply is parsed.
                                AnimatedMessageBox.ShowAnimatedMessageBox("New Condition Added Successfully!");
                                List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                // An empty reply skips the local insert, the helper call and the
                                // rebind.
                                if (responseObject.Count >0)
                                {
                                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                    {
                                        await connection.OpenAsync();

                                        // The online insert leaves ExPassFailId out.
                                        string insertQuery = @"INSERT INTO ExPassFail (ExPassFailName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExPassFailName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                                        using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                        {
                                            command.Parameters.AddWithValue("@ExPassFailName", newName);
                                            command.Parameters.AddWithValue("@CreatedBy", createdby);
                                            command.Parameters.AddWithValue("@CreatedOn", createdon);
                                            command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                            command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                            command.Parameters.AddWithValue("@SyncId", newSyncId);
                                            command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                            await command.ExecuteNonQueryAsync();
                                        }
                                    }
                                    SyncResponse syncResponse = responseObject[0];

                                    int entityId = syncResponse.EntityId;
                                    // Passes the reply's sync id and EntityId to the condition
                                    // helper.
                                    helperClass.UpdateExConditionIdInDatabase(syncResponse.SyncId, entityId);
                                    await BindExConditionToComboBox();
                                }

                                // Closes on any success status.
                                AddInspectionDetailPopup.IsOpen = false;
                            }
                            else
                            {
                                // A failed status stores nothing and keeps the popup open.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline, the sync id is fetched before both the duplicate check and the
                        // blank check, so either rejection leaves it unused.
                        int newSyncId = await helperClass.GetNextSyncIdAsyncForCondition();

                        // The same duplicate lookup as online, applied before the local write.
                        if (await ConditionExistsAsync(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("This Condition already exists!");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;

                        }

                        if (string.IsNullOrWhiteSpace(newName))
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Please Enter Condition Name!");
                            saveInspectionDetailBtn.IsEnabled = true;

                            return;
                        }

                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            string insertQuery = @"INSERT INTO ExPassFail (ExPassFailId,ExPassFailName,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, SyncStatus) 
                                       VALUES (@ExPassFailId, @ExPassFailName, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                // Explicit id 0 on the offline condition row.
                                command.Parameters.AddWithValue("@ExPassFailId", 0);
                                command.Parameters.AddWithValue("@ExPassFailName", newName);
                                command.Parameters.AddWithValue("@CreatedBy", createdby);
                                command.Parameters.AddWithValue("@CreatedOn", createdon);
                                command.Parameters.AddWithValue("@ModifiedBy", modifiedby);
                                command.Parameters.AddWithValue("@ModifiedOn", modifiedon);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                // Marks the condition as saved only locally.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }
                            // Refreshes the condition combo box inside the connection block.
                            await BindExConditionToComboBox();
                            AddInspectionDetailPopup.IsOpen = false;
                        }
                    
                        // Shown after the local insert and rebind. Unlike the other offline
                        // branches, its text asks the user to connect to the internet rather than
                        // saying the entry was saved locally.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Please connect to internet for inserting Condition");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed request, such as an unreachable server or a timeout, or a failed local
                // write is shown here, and the button is re-enabled below.
                MyMessage.Show("Exception", ex.Message, "Error");
            }

            // Reached after every branch that runs to its end, including a non-success status or a
            // failure shown above, so the button is usable again. The early returns above
            // re-enable it themselves.
            saveInspectionDetailBtn.IsEnabled = true;

        }

    }
}
