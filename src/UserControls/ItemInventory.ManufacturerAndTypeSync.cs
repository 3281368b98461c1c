/*
 * Pushes locally created manufacturer, group class, zone 2, Ex type, catalogue number and gas
 * group rows from SQLite to the server, and rebuilds the local item type/manufacturer link table
 * from the server. Each Send method selects the rows whose SyncStatus is 'NOT SYNCED', maps them
 * into the server's list type, and posts them as one JSON object to an endpoint built from the IP
 * setting. When the reply is a non-empty list of SyncResponse entries, it passes each
 * SyncId/EntityId pair to HelperClassForUnsynced, marks every sent row 'SYNCED' and calls
 * syncLablColorChanged. Only the manufacturer send then calls ExItemTypeManufacturerAPI, which
 * replaces ItemTypeManufacturer with the server's full list. The methods share no fields; each
 * Send method catches its own exceptions and shows them through AnimatedMessageBox.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.HelperMethods;
using Newtonsoft.Json;
using StringContent = System.Net.Http.StringContent;
using UserControl = System.Windows.Controls.UserControl;

namespace ExInspectionSurveyApp.UserControls
{
    public partial class ItemInventory : UserControl
    {
        /// <summary>
        /// Downloads every item type/manufacturer link and rebuilds the local ItemTypeManufacturer
        /// table from it. It has no try/catch, so exceptions from the request, the JSON parse or
        /// the database calls go to the caller, and SendUnsyncedExManufactures shows them in its
        /// own handler.
        /// </summary>
        private async Task ExItemTypeManufacturerAPI()
        {
            int Number = 0;
            // The client has no BaseAddress, so the IP setting must hold an absolute base with
            // scheme and host; a relative string makes GetAsync throw.
            string apiUrl = Properties.Settings.Default.IP + "/api/itemTypeManufacturer/getAllItemTypesManufacturer";
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    var itemTypeResponse = JsonConvert.DeserializeObject<ItemTypeManufactureResponse.Root>(responseContent);
                    // Both checks are needed: DeserializeObject gives null for an empty or "null"
                    // body, and a JSON object without the list key leaves ItemType_M_List null.
                    if (itemTypeResponse != null && itemTypeResponse.ItemType_M_List != null)
                    {
                        // The table is emptied only once the server's list has arrived, so a
                        // failed request keeps the links already stored.
                        ClearDataBase.DeleteTable("ItemTypeManufacturer");

                        // One INSERT runs per link. An empty list still passes the check above, so
                        // the table is left empty after the delete.
                        foreach (var manufacturer in itemTypeResponse.ItemType_M_List)
                        {
                            Number++;
                            // Every column comes from the server, including ItemTypeManufactureId
                            // and SyncId, so local rows carry the server's identifiers.
                            string insertQuery = @"INSERT INTO ItemTypeManufacturer (ItemTypeManufactureId, ManufactureId, ManufactureName, ItemTypeId, ItemTypeName, SyncId) VALUES (@ItemTypeManufactureId, @ManufactureId, @ManufactureName, @ItemTypeId, @ItemTypeName, @SyncId)";
                            var paramList = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@ItemTypeManufactureId", manufacturer.ItemTypeManufactureId),
                    new SQLiteParameter("@ManufactureId", manufacturer.ManufactureId),
                    new SQLiteParameter("@ManufactureName", manufacturer.ManufactureName),
                    new SQLiteParameter("@ItemTypeId", manufacturer.ItemTypeId),
                    new SQLiteParameter("@ItemTypeName", manufacturer.ItemTypeName),
                    new SQLiteParameter("@SyncId", manufacturer.SyncId)
                };

                            DataAccess.ExecuteSQLParameterized(insertQuery, paramList);

                        }

                    }
                    else
                    {
                        // The table is not touched on this path, so the links stored earlier
                        // remain.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error, Failed to deserialize JSON response - No Data Found");
                    }
                }
                else
                {
                    // Only the status and reason are shown.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
        }

        /// <summary>
        /// Sends every manufacturer row still marked NOT SYNCED in one POST. On a non-empty reply
        /// it writes back the server IDs, marks the sent rows SYNCED, reloads the item
        /// type/manufacturer links and calls syncLablColorChanged. Every exception inside,
        /// including those from ExItemTypeManufacturerAPI, ends in the catch and is shown rather
        /// than rethrown.
        /// </summary>
        public async Task SendUnsyncedExManufactures()
        {
            try
            {
                // Instantiate and use the FetchData class
                FetchData fetchData = new FetchData();
                int rigId = Convert.ToInt32(fetchData.CmboRig.SelectedValue);



                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/manufacturer/saveManufacturer";
                // The status is matched as exact text; under SQLite's default binary collation a
                // value such as 'Not Synced' would not match.
                string selectQuery = "SELECT * FROM Manufacture WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // With nothing to send, the method returns silently, so no message is shown and
                // the link table is not reloaded.
                if (unsyncedDataTable.Rows.Count == 0)
                {
                    return;
                }

                List<ManufactureResponse.Manufacture> unsyncedManufactures = new List<ManufactureResponse.Manufacture>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // Each column is tested against DBNull before it is converted, so a null
                    // numeric column becomes null here instead of throwing, unlike the row mapping
                    // in the other Send methods.
                    int? manufactureId = row["ManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ManufactureId"]) : (int?)null;
                    string manufactureName = row["ManufactureName"] != DBNull.Value ? row["ManufactureName"].ToString() : null;
                    int? clientId = row["ClientID"] != DBNull.Value ? Convert.ToInt32(row["ClientID"]) : (int?)null;
                    int? itemTypeId = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : (int?)null;
                    string itemTypeName = row["ItemtypeName"] != DBNull.Value ? row["ItemtypeName"].ToString() : null;
                    string syncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : null;
                    string syncStatus = row["SyncStatus"] != DBNull.Value ? row["SyncStatus"].ToString() : null;

                    // For example, a row with a null ManufactureId and ItemtypeId 7 yields
                    // ManufactureId 0, ItemtypeId 7, ItemtypeIdlist [7], and one nested link with
                    // ItemTypeManufactureId 0, ManufactureId 0 and ItemTypeId 7.
                    ManufactureResponse.Manufacture manufacture = new ManufactureResponse.Manufacture

                    {

                        ManufactureId = manufactureId ?? 0, // Use 0 or another default value that doesn't conflict with your IDs
                        ManufactureName = manufactureName,

                        ItemtypeId = itemTypeId ?? 0, // Default value
                        ItemtypeIdlist = new List<int> { itemTypeId ?? 0 }, // Assuming the list contains one item type                   
                        SyncId = syncId, // Ensure this is intended to be sent to the server
                        Address = "", // Assuming this is not available and should be set to empty or a default value
                        ClientID = clientId,
                        ItemTypeManufacture = new List<ItemTypeManufactureResponse.ItemTypeManufacturer>
                        {
                        new ItemTypeManufactureResponse.ItemTypeManufacturer
                        {
                            ItemTypeManufactureId = 0, // Default value if this is a new record
                            ManufactureId = manufactureId ?? 0,
                      
                            ItemTypeId = itemTypeId ?? 0,
                            ManufactureName = manufactureName,
                            ItemTypeName = itemTypeName

                        }
                        },
                        SyncStatus = syncStatus



                    };
                    unsyncedManufactures.Add(manufacture);

                }

                // The property name becomes the JSON key, so the body is {"ManufactureList":[...]}
                // and the endpoint must bind that key.
                var payload = new
                {

                    ManufactureList = unsyncedManufactures
                };

                // With Newtonsoft's default settings, null members such as ClientID are written as
                // JSON null, not left out.
                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                // PostAsync returns normally for 4xx and 5xx statuses; only transport failures
                // throw, and those land in the catch.
                HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // The reply must be a JSON array: an object body makes DeserializeObject throw
                    // into the catch, while an empty body gives null.
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    // A success status with an empty array or empty body falls through with no
                    // message; no IDs change and the rows stay NOT SYNCED, so the next call sends
                    // them again.
                    if (responseObject != null && responseObject.Count > 0)
                    {
                        // Update the database with the new server-generated ID using HelperClassForUnsynced


                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];


                            // Each entry pairs the SyncId the client sent with the EntityId the
                            // server assigned. The calls are awaited one at a time in reply order,
                            // and all of them finish before any status is changed.
                            await HelperClassForUnsynced.UpdateExManufactureIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);

                        }






                        // Marking walks the list that was sent, not the reply. For example, three
                        // rows sent and one SyncResponse returned means one helper call but three
                        // rows set to SYNCED.
                        foreach (var manufacture in unsyncedManufactures)
                        {

                            // Rows are matched by SyncId, the same key that was posted to the
                            // server and that comes back in each SyncResponse.
                            string updateQuery = "UPDATE Manufacture SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", manufacture.SyncId) };

                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }


                        // The reload runs only after the server has accepted the new
                        // manufacturers. If it throws, the rows are already SYNCED,
                        // syncLablColorChanged is skipped, and the catch shows the error.
                        await ExItemTypeManufacturerAPI();

                        syncLablColorChanged();
                    }
                }
                else
                {
                    // A non-success status leaves every row NOT SYNCED, so they are sent again on
                    // the next call.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                // Network, JSON and database errors all end here and are shown to the user.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        // API for sync unsynced groupClass records
        public async Task SendUnsyncedGroupClass()
        {
            // Follows the same flow as SendUnsyncedExManufactures for ExGroupClass rows, without
            // the link reload. There is no empty-table check, so with no NOT SYNCED rows it still
            // posts an empty GroupClassList and then acts on whatever the server returns.
            try
            {
                HttpClient client = new HttpClient();


                string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/SaveExGroupClass";
                string selectQuery = "SELECT * FROM ExGroupClass WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);


                List<ExGroupClassResponse.GroupClassList> unsyncedgroupClass = new List<ExGroupClassResponse.GroupClassList>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // Convert.ToInt32 and Convert.ToDateTime throw on a DBNull column, so one row
                    // with a null ID or date stops the whole send in the catch before anything is
                    // posted. Null text columns become empty strings through DBNull.ToString().
                    ExGroupClassResponse.GroupClassList groupClasses = new ExGroupClassResponse.GroupClassList
                    {
                        SyncId = row["SyncId"].ToString(),
                        ExGroupClassId = Convert.ToInt32(row["ExGroupClassId"]),
                        ExGroupClassName = row["ExGroupClassName"].ToString(),
                        CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                        ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                        CreatedBy = row["CreatedBy"].ToString(),
                        ModifiedBy = row["ModifiedBy"].ToString(),
                        SyncStatus = row["SyncStatus"].ToString()

                    };
                    unsyncedgroupClass.Add(groupClasses);

                }

                // The JSON body is {"GroupClassList":[...]}; the key is the anonymous property
                // name exactly as written.
                var payload = new
                {
                    GroupClassList = unsyncedgroupClass
                };

                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // Only a non-empty array leads to ID updates and marking; a null or empty
                    // reply leaves every row NOT SYNCED with no message.
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        // Update the database with the new server-generated ID using HelperClassForUnsynced


                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];



                            // The server's EntityId is applied for each returned SyncId before any
                            // row's status changes.
                            await HelperClassForUnsynced.UpdateGroupClassInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                        }





                        // Every row that was posted is marked, whether or not its SyncId appears
                        // in the reply.
                        foreach (var groupClasses in unsyncedgroupClass)
                        {

                            string updateQuery = "UPDATE ExGroupClass SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", groupClasses.SyncId) };

                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }

                        // The label call is reached only after all status updates have succeeded;
                        // a database error during marking skips it.
                        syncLablColorChanged();

                    }




                }
                else
                {
                    // A rejected request leaves every group class row NOT SYNCED for the next
                    // attempt.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user, and the rows stay NOT SYNCED unless the marking
                // step had already run.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }




        // Code to send unsynced exZone2 records
        public async Task SendUnsyncedExZone2()
        {
            // Follows the same flow as SendUnsyncedGroupClass for the ExZones2 table and the
            // saveExZone2 endpoint. It also has no empty-table check, so an empty Zones2List is
            // posted when nothing is pending.
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/saveExZone2";
                string selectQuery = "SELECT * FROM ExZones2 WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);


                List<ExZones2Response.Zones2List> unsyncedexZone2 = new List<ExZones2Response.Zones2List>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // A DBNull in ExZone2Id, CreatedOn or ModifiedOn throws here, and the catch
                    // then shows the error and nothing is sent.
                    ExZones2Response.Zones2List exZone2 = new ExZones2Response.Zones2List
                    {
                        SyncId = row["SyncId"].ToString(),
                        ExZone2Id = Convert.ToInt32(row["ExZone2Id"]),
                        ExZone2Name = row["ExZone2Name"].ToString(),
                        CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                        ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                        CreatedBy = row["CreatedBy"].ToString(),
                        ModifiedBy = row["ModifiedBy"].ToString(),
                        SyncStatus = row["SyncStatus"].ToString()

                    };
                    unsyncedexZone2.Add(exZone2);

                }

                // The body is {"Zones2List":[...]}.
                var payload = new
                {
                    Zones2List = unsyncedexZone2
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
                        // Update the database with the new server-generated ID using HelperClassForUnsynced


                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];



                            // Each awaited call gets the local SyncId and the server's EntityId
                            // from one reply entry.
                            await HelperClassForUnsynced.UpdateExZone2InDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                        }






                        // Marking uses the posted list, so each posted zone becomes SYNCED once
                        // the reply has at least one entry.
                        foreach (var exZone2 in unsyncedexZone2)
                        {

                            string updateQuery = "UPDATE ExZones2 SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", exZone2.SyncId) };

                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }

                        // Runs only after every row has been marked.
                        syncLablColorChanged();

                    }
                }
                else
                {
                    // A non-success status shows the code and reason, and the zones stay NOT
                    // SYNCED.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the select, the row mapping, the request, the parse or the
                // updates all end here. Any rows already marked before the failure stay marked.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }


        /// <summary>
        /// Sends pending ExTypes rows in one POST and, on a non-empty reply, applies the server IDs
        /// and marks the sent rows SYNCED; unlike the group class and zone sends, it returns early
        /// when nothing is pending.
        /// </summary>
        public async Task SendUnsyncedExType()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/SaveExType";
                string selectQuery = "SELECT * FROM ExTypes WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // Returning here means no request is made and no message is shown.
                if (unsyncedDataTable.Rows.Count == 0)
                {
                    return;
                }

                List<ExTypeResponse.ExTypeList> unsyncedExTypes = new List<ExTypeResponse.ExTypeList>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // Null ID or date columns throw in Convert and abort the send in the catch;
                    // null text columns become empty strings.
                    ExTypeResponse.ExTypeList exType = new ExTypeResponse.ExTypeList
                    {
                        SyncId = row["SyncId"].ToString(),
                        ExTypeId = Convert.ToInt32(row["ExTypeId"]),
                        ExTypeName = row["ExTypeName"].ToString(),
                        CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                        ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                        CreatedBy = row["CreatedBy"].ToString(),
                        ModifiedBy = row["ModifiedBy"].ToString(),
                        SyncStatus = row["SyncStatus"].ToString()

                    };
                    unsyncedExTypes.Add(exType);

                }

                // The JSON key is "Extypelist" with this exact casing, taken from the anonymous
                // property name.
                var payload = new
                {
                    Extypelist = unsyncedExTypes
                };

                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // An object body throws into the catch, and a null or empty array changes
                    // nothing.
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        // Update the database with the new server-generated ID using HelperClassForUnsynced


                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];



                            // The helper receives each SyncId/EntityId pair in reply order, and
                            // each call is awaited before the next.
                            await HelperClassForUnsynced.UpdateExTypeIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                        }






                        // Every posted type is set to SYNCED by its SyncId, including any the
                        // reply did not list.
                        foreach (var exType in unsyncedExTypes)
                        {

                            string updateQuery = "UPDATE ExTypes SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", exType.SyncId) };

                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }

                        // Reached only when the reply had entries and all updates succeeded.
                        syncLablColorChanged();
                    }
                }
                else
                {
                    // The rows stay NOT SYNCED after a rejected request.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }


        /// <summary>
        /// Sends pending ExCatNumbers rows to SaveExCatNumber in one POST, with the same early
        /// return, reply handling and marking as SendUnsyncedExType.
        /// </summary>
        public async Task SendUnsyncedExCatNumber()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/SaveExCatNumber";
                string selectQuery = "SELECT * FROM ExCatNumbers WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // With no pending rows, nothing is posted and no message is shown.
                if (unsyncedDataTable.Rows.Count == 0)
                {
                    return;
                }

                List<ExCatNumberResponse.ExCatNumberList> unsyncedCatNumber = new List<ExCatNumberResponse.ExCatNumberList>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // ExCatNumberId, CreatedOn and ModifiedOn must be non-null, or Convert throws
                    // and the catch stops the whole batch.
                    ExCatNumberResponse.ExCatNumberList catNumber = new ExCatNumberResponse.ExCatNumberList
                    {
                        SyncId = row["SyncId"].ToString(),
                        ExCatNumberId = Convert.ToInt32(row["ExCatNumberId"]),
                        ExCatNumberName = row["ExCatNumberName"].ToString(),
                        CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                        ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                        CreatedBy = row["CreatedBy"].ToString(),
                        ModifiedBy = row["ModifiedBy"].ToString(),
                        SyncStatus = row["SyncStatus"].ToString()

                    };
                    unsyncedCatNumber.Add(catNumber);

                }

                // The body is {"CatNumberList":[...]}.
                var payload = new
                {
                    CatNumberList = unsyncedCatNumber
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
                        // Update the database with the new server-generated ID using HelperClassForUnsynced


                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];



                            // IDs are written back for each reply entry before any status is
                            // changed.
                            await HelperClassForUnsynced.UpdateExCatNumberIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                        }






                        // Marking covers every posted row, keyed by SyncId.
                        foreach (var catNumber in unsyncedCatNumber)
                        {

                            string updateQuery = "UPDATE ExCatNumbers SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", catNumber.SyncId) };

                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }

                        // Called only after marking completes.
                        syncLablColorChanged();
                    }
                }
                else
                {
                    // On a non-success status no IDs or statuses change.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                // Shows any failure. Rows marked before a mid-loop database error stay SYNCED, and
                // the rest stay NOT SYNCED.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }


        /// <summary>
        /// Sends pending ExGasGroup rows to SaveExGasGroup in one POST and, on a non-empty reply,
        /// applies the server IDs and marks every sent row SYNCED.
        /// </summary>
        public async Task SendUnsyncedExGasGroup()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/SaveExGasGroup";
                string selectQuery = "SELECT * FROM ExGasGroup WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // Returns silently when nothing is pending, so no request is made.
                if (unsyncedDataTable.Rows.Count == 0)
                {
                    return;
                }

                List<ExGasClassResponse.ExGasGroupList> unsyncedGasGroup = new List<ExGasClassResponse.ExGasGroupList>();
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // ExGasGroupId and both dates are converted without DBNull checks, so a null
                    // in any of them aborts the batch in the catch.
                    ExGasClassResponse.ExGasGroupList gasGroup = new ExGasClassResponse.ExGasGroupList
                    {
                        SyncId = row["SyncId"].ToString(),
                        ExGasGroupId = Convert.ToInt32(row["ExGasGroupId"]),
                        ExGasGroupName = row["ExGasGroupName"].ToString(),
                        CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                        ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                        CreatedBy = row["CreatedBy"].ToString(),
                        ModifiedBy = row["ModifiedBy"].ToString(),
                        SyncStatus = row["SyncStatus"].ToString()

                    };
                    unsyncedGasGroup.Add(gasGroup);

                }

                // The body is {"ExGasGroupList":[...]}.
                var payload = new
                {
                    ExGasGroupList = unsyncedGasGroup
                };

                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // Only a JSON array is accepted here; an object body throws into the catch.
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        // Update the database with the new server-generated ID using HelperClassForUnsynced


                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];



                            // Each call is awaited in turn with the local SyncId and the server's
                            // EntityId.
                            await HelperClassForUnsynced.UpdateExGasGroupIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                        }






                        // Every posted gas group is marked, not only those returned in the reply.
                        foreach (var gasGroup in unsyncedGasGroup)
                        {

                            string updateQuery = "UPDATE ExGasGroup SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", gasGroup.SyncId) };

                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }

                        // Runs only after the reply had entries and all rows were marked.
                        syncLablColorChanged();

                    }
                }
                else
                {
                    // A rejected request leaves the gas groups NOT SYNCED, so the next call posts
                    // them again.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method is shown here and is not passed to the caller.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

    }
}
