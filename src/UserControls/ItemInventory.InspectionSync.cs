/*
 * Pushes locally stored SQLite rows whose SyncStatus is 'NOT SYNCED' to the server API and records
 * the server's answer back in the local database. SendUnsyncedDataAsync first awaits a fixed
 * series of per-table senders, then posts unsynced inspections, replaces their local ids with
 * server ids and chains to image and corrective-action upload. Each sender follows the same
 * pattern: select pending rows, map them to response DTOs, wrap them in an anonymous payload and
 * POST the JSON to Settings.Default.IP plus a route. On success the returned SyncId/EntityId pairs
 * are applied and every sent row is marked 'SYNCED'. Failures are reported in message boxes
 * instead of being thrown to callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.APIResponses;
using System.Threading.Tasks;
using System.Data.Common;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Windows.Documents;
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.Forms;
using System.ComponentModel;
using ExInspectionSurveyApp.Properties;
using System.Windows.Media.Effects;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for ItemInventory.xaml
    /// </summary>
    public partial class ItemInventory : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Entry point for a full upload. Lookup tables are sent first and inspections second, and
        /// images and corrective actions come last. Each step is awaited before the next one
        /// starts.
        /// </summary>
        public async Task SendUnsyncedDataAsync()
        {
            // Created before the try so that both the empty-inspections path and the
            // successful-post path can call its SendUnsyncedDataAsync.
            CorrectiveAction correctiveAction = new CorrectiveAction();
            try
            {

                // Each lookup sender catches its own exceptions and returns normally, so a failure
                // in one of them does not stop the later senders or the inspection upload below.
                // Because they are awaited one by one, any local changes they make are already in
                // place when ExItemInspections is queried.
                await SendUnsyncedExItemType();
                await SendUnsyncedExZones();
                await SendUnsyncedExManufactures();
                await SendUnsyncedExLocations();
                await SendUnsyncedGroupClass();
                await SendUnsyncedExZone2();
                await SendUnsyncedExType();
                await SendUnsyncedExCatNumber();
              
                await SendUnsyncedExGasGroup();
             
                await SendUnsyncedExTRating();
           

                await SendUnsyncedExCertAuthority();
               
                await SendUnsyncedExInspectType();
               
                await SendUnsyncedExIPName();
                await SendUnsyncedExPassFail();
                // Each sender builds its own HttpClient. The base address comes from the IP user
                // setting, so that setting must hold a scheme and host for the URL to be valid.
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/saveExItemInspectionsForMobile";

                // Query to select unsynced data
                string selectQuery = "SELECT * FROM ExItemInspections WHERE SyncStatus = 'NOT SYNCED'";

                // Execute the select query to get unsynced data
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);
                // With no pending inspections there is nothing to post, but images and corrective
                // actions are still uploaded, so those tables are synced even when every
                // inspection already is.
                if (unsyncedDataTable.Rows.Count == 0)
                {
                    await SendUnsyncedImagesAsync();
                    await correctiveAction.SendUnsyncedDataAsync();
                    return;
                }
                else
                {
                    // Holds the DTOs in row order. The same list is reused after a successful post
                    // to decide which rows to mark SYNCED.
                    List<ExItemInspectionsResponse.ExItemInspectionsList> unsyncedInspections = new List<ExItemInspectionsResponse.ExItemInspectionsList>();

                    // Convert the DataTable to a list of inspection objects
                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // Nullable columns map DBNull to an empty string for text and to null for
                        // nullable ids and dates. ExItemInspectionId, PipeDetailId and
                        // SubcategoryId become 0, and AddedFromMobile becomes false. JobNo has no
                        // DBNull check: a null JobNo makes Convert.ToInt32 throw, the outer catch
                        // shows the message, and nothing is posted for any row. SyncStatus is read
                        // with ToString, which yields an empty string for DBNull.
                        ExItemInspectionsResponse.ExItemInspectionsList inspection = new ExItemInspectionsResponse.ExItemInspectionsList
                        {
                            ExItemInspectionId = row["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(row["ExItemInspectionId"]) : 0,
                            ExTagNumber = row["ExTagNumber"] != DBNull.Value ? row["ExTagNumber"].ToString() : string.Empty,
                            EquipmentID = row["EquipmentID"] != DBNull.Value ? row["EquipmentID"].ToString() : string.Empty,
                            LayoutDrawingNumber = row["LayoutDrawingNumber"] != DBNull.Value ? row["LayoutDrawingNumber"].ToString() : string.Empty,
                            HADrawingNumber2 = row["HADrawingNumber2"] != DBNull.Value ? row["HADrawingNumber2"].ToString() : string.Empty,
                            InitialInspectionDate = row["InitialInspectionDate"] != DBNull.Value ? Convert.ToDateTime(row["InitialInspectionDate"]) : (DateTime?)null,
                            RemedialInspectionDate = row["RemedialInspectionDate"] != DBNull.Value ? Convert.ToDateTime(row["RemedialInspectionDate"]) : (DateTime?)null,
                            ExGroupClassId = row["ExGroupClassId"] != DBNull.Value ? Convert.ToInt32(row["ExGroupClassId"]) : (int?)null,
                            ManufactureId = row["ManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ManufactureId"]) : (int?)null,
                            ModelPartNumber = row["ModelPartNumber"] != DBNull.Value ? row["ModelPartNumber"].ToString() : string.Empty,
                            SerialNumber = row["SerialNumber"] != DBNull.Value ? row["SerialNumber"].ToString() : string.Empty,
                            ExGasGroupId = row["ExGasGroupId"] != DBNull.Value ? Convert.ToInt32(row["ExGasGroupId"]) : (int?)null,
                            ExTypeId = row["ExTypeId"] != DBNull.Value ? Convert.ToInt32(row["ExTypeId"]) : (int?)null,
                            ExCatNumberId = row["ExCatNumberId"] != DBNull.Value ? Convert.ToInt32(row["ExCatNumberId"]) : (int?)null,
                            ExTRatingId = row["ExTRatingId"] != DBNull.Value ? Convert.ToInt32(row["ExTRatingId"]) : (int?)null,
                            CertificationNumber = row["CertificationNumber"] != DBNull.Value ? row["CertificationNumber"].ToString() : string.Empty,
                            ExIPNameId = row["ExIPNameId"] != DBNull.Value ? Convert.ToInt32(row["ExIPNameId"]) : (int?)null,
                            ExCertAuthorityId = row["ExCertAuthorityId"] != DBNull.Value ? Convert.ToInt32(row["ExCertAuthorityId"]) : (int?)null,
                            ExInspectTypeId = row["ExInspectTypeId"] != DBNull.Value ? Convert.ToInt32(row["ExInspectTypeId"]) : (int?)null,
                            ExPassFailId = row["ExPassFailId"] != DBNull.Value ? Convert.ToInt32(row["ExPassFailId"]) : (int?)null,
                            ZoneID = row["ZoneID"] != DBNull.Value ? Convert.ToInt32(row["ZoneID"]) : (int?)null,
                            ExZone2Id = row["ExZone2Id"] != DBNull.Value ? Convert.ToInt32(row["ExZone2Id"]) : (int?)null,
                            LocationId = row["LocationId"] != DBNull.Value ? Convert.ToInt32(row["LocationId"]) : (int?)null,
                            SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                            JobNo = Convert.ToInt32(row["JobNo"]),
                            InspectorId = row["InspectorId"] != DBNull.Value ? Convert.ToInt32(row["InspectorId"]) : (int?)null,
                            StandardId = row["StandardId"] != DBNull.Value ? Convert.ToInt32(row["StandardId"]) : (int?)null,
                            PipeDetailId = row["PipeDetailId"] != DBNull.Value ? Convert.ToInt32(row["PipeDetailId"]) : 0,
                            SubcategoryId = row["SubcategoryId"] != DBNull.Value ? Convert.ToInt32(row["SubcategoryId"]) : 0,
                            Comments = row["Comments"] != DBNull.Value ? row["Comments"].ToString() : string.Empty,
                            JobNumber = row["JobNumber"] != DBNull.Value ? row["JobNumber"].ToString() : string.Empty,
                            RigName = row["RigName"] != DBNull.Value ? row["RigName"].ToString() : string.Empty,
                            ItemtypeName = row["ItemtypeName"] != DBNull.Value ? row["ItemtypeName"].ToString() : string.Empty,
                            ClientName = row["ClientName"] != DBNull.Value ? row["ClientName"].ToString() : string.Empty,
                            ItemtypeId = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : (int?)null,
                            CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : (DateTime?)null,
                            ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : (DateTime?)null,
                            CreatedBy = row["CreatedBy"] != DBNull.Value ? row["CreatedBy"].ToString() : string.Empty,
                            ModifiedBy = row["ModifiedBy"] != DBNull.Value ? row["ModifiedBy"].ToString() : string.Empty,
                            Description = row["Description"] != DBNull.Value ? row["Description"].ToString() : string.Empty,
                            ZoneName = row["ZoneName"] != DBNull.Value ? row["ZoneName"].ToString() : string.Empty,
                            Location = row["Location"] != DBNull.Value ? row["Location"].ToString() : string.Empty,
                            PassFail = row["PassFail"] != DBNull.Value ? row["PassFail"].ToString() : string.Empty,
                            PicturePath = row["PicturePath"] != DBNull.Value ? row["PicturePath"].ToString() : string.Empty,
                            ThumbnailPath = row["ThumbnailPath"] != DBNull.Value ? row["ThumbnailPath"].ToString() : string.Empty,
                            AddedFromMobile = row["AddedFromMobile"] != DBNull.Value ? Convert.ToBoolean(row["AddedFromMobile"]) : false,
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        // Rows are added in the order the DataTable returned them. No
                        // de-duplication is done, so two rows sharing a SyncId are both sent.
                        unsyncedInspections.Add(inspection);
                    }

                    // Serialize the list of inspection objects to JSON
                    var payload = new
                    {
                        ItemInspections = unsyncedInspections
                    };
                    // The anonymous wrapper's property name becomes the top-level JSON key, giving
                    // a body shaped like {"ItemInspections":[...]}. Renaming that property changes
                    // what the server receives.
                    string jsonPayload = Newtonsoft.Json.JsonConvert.SerializeObject(payload);

                    // The body is encoded as UTF-8 and sent with an application/json content type.
                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    // Send the POST request
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    // Handle the response
                    if (response.IsSuccessStatusCode)
                    {
                        // A success status is expected to carry a JSON array of SyncResponse
                        // objects, each pairing a local SyncId with the server's EntityId.
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // An empty or "null" body deserializes to null, and the check below then
                        // treats it like an empty list.
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                        // If the server returns no pairs, no row is marked SYNCED and images and
                        // corrective actions are skipped in this pass. The same rows are selected
                        // again on the next call.
                        if (responseObject != null && responseObject.Count > 0)
                        {
                            // Each returned pair rewrites the local inspection id and the ids on
                            // its child rows. UpdateExItemIdInDatabase returns void, so this loop
                            // cannot await it, and its errors are handled inside that method
                            // rather than by the catch below.
                            foreach (var syncResponse in responseObject)
                            {
                                UpdateExItemIdInDatabase(syncResponse.SyncId, syncResponse.EntityId);
                            }
                            // Every row that was sent is marked SYNCED, not only the ones named in
                            // the response. For example, if 3 rows are posted and the server
                            // returns 1 pair, all 3 rows still become SYNCED.
                            foreach (var inspection in unsyncedInspections)
                            {
                                // The match is by SyncId. Any other row that shares a SyncId with
                                // a sent row is marked as well.
                                string updateQuery = "UPDATE ExItemInspections SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                var updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", inspection.SyncId)
                        };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);

                            }
                            // Images are uploaded before corrective actions. The label colour is
                            // refreshed between the two calls.
                            await SendUnsyncedImagesAsync();
                            syncLablColorChanged();
                            await correctiveAction.SendUnsyncedDataAsync();

                        }
                    }
                    else
                    {
                        // On a non-success status the rows stay NOT SYNCED, and images and
                        // corrective actions are not sent in this pass.
                        MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase, "Error");

                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for conversion failures on the inspection rows, network errors,
                // malformed JSON and exceptions from the image or corrective-action uploads. The
                // user only sees the exception message.
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Opens its own connection from DataAccess.Connection.ConnectionString and runs three
        /// updates that give the server's entityId to the inspection row and to rows pointing at it
        /// by sync id. For example, syncid 17 and entityId 512 set ExItemInspectionId to 512 on the
        /// ExItemInspections row with SyncId 17, and on Corrective_Actions and ExItemPictures rows
        /// whose ExItemInspectionSyncId is 17.
        /// </summary>
        private async void UpdateExItemIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    // Each call opens a new connection. The connection is disposed when the using
                    // block ends, after all three updates.
                    await connection.OpenAsync();

                    // Update ExItemInspections table
                    string updateQuery = "UPDATE ExItemInspections SET ExItemInspectionId = @entityId WHERE SyncId = @syncid";
                    // Changes the inspection's own id while leaving its SyncId intact, so the
                    // SYNCED update in the caller, which matches on SyncId, still finds the row.
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }

                    // Update Corrective_Actions table
                    string updateQueryCorrective = "UPDATE Corrective_Actions SET ExItemInspectionId = @entityId WHERE ExItemInspectionSyncId = @syncid";
                    // Corrective actions link to their inspection through ExItemInspectionSyncId,
                    // so they can be repointed to the server id here without knowing the old local
                    // id.
                    using (SQLiteCommand command = new SQLiteCommand(updateQueryCorrective, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                    // Update ExItemPictures table
                    string updatePicturesQuery = "UPDATE ExItemPictures SET ExItemInspectionId = @entityId WHERE ExItemInspectionSyncId = @syncid";
                    // Pictures are repointed in the same way, so that rows linked to the
                    // inspection by sync id now also carry its server id.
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
                // Errors are shown with a plain MessageBox and are not rethrown. The calling loop
                // carries on with the next pair, and the inspection is still marked SYNCED.
                MessageBox.Show("Error updating ExItemInspectionId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Uploads pending ExItemTypes rows to the item-type endpoint. It is called by
        /// SendUnsyncedDataAsync before any inspection is sent.
        /// </summary>
        public async Task SendUnsyncedExItemType()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/itemTypes/saveItemTypeForMobile";

                // Query to select unsynced data
                string selectQuery = "SELECT * FROM ExItemTypes WHERE SyncStatus = 'NOT SYNCED'";

                // Execute the select query to get unsynced data
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);
                // An empty table returns at once, without a request and without changing the label
                // colour.
                if (unsyncedDataTable.Rows.Count == 0)
                {
                    return;
                }
                else
                {
                    // Convert the DataTable to a list of item type objects
                    List<ItemTypeResponse.ItemTypeList> unsyncedItemTypes = new List<ItemTypeResponse.ItemTypeList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // Unlike the inspection mapping, no column is checked for DBNull. A null
                        // ItemTypeID, CreatedOn or ModifiedOn makes Convert throw, which ends up
                        // in the catch below, while null text columns become empty strings through
                        // ToString. Every item type is sent with the same fixed category id array,
                        // category type id, category type name and category name.
                        ItemTypeResponse.ItemTypeList itemType = new ItemTypeResponse.ItemTypeList
                        {
                            syncId = row["SyncId"].ToString(),
                            ItemTypeID = Convert.ToInt32(row["ItemTypeID"]),
                            itemTypeName = row["ItemTypeName"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            CreatedBy = row["CreatedBy"].ToString(),
                            modifiedBy = row["ModifiedBy"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString(),
                            categoryID = new int[] { 23 },
                            categoryTypeId = 17,
                            categoryTypeName = "Ex Inspection Survey",
                            Categories = "Ex Items Register",


                        };

                        // Every selected row becomes one entry in the details array, in table
                        // order.
                        unsyncedItemTypes.Add(itemType);
                    }

                    // Serialize the list of item type objects to JSON
                    var payload = new
                    {
                        details = unsyncedItemTypes
                    };
                    // Produces a body shaped like {"details":[...]}, with the wrapper property
                    // name as the JSON key.
                    string jsonPayload = Newtonsoft.Json.JsonConvert.SerializeObject(payload);

                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    // Send the POST request
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    // Handle the response
                    if (response.IsSuccessStatusCode)
                    {
                        // Read the response content as a string
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // Item-type responses use the same SyncId/EntityId format as inspections.
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                        if (responseObject != null && responseObject.Count > 0)
                        {

                            // Each pair is awaited in order, so one helper update finishes before
                            // the next begins.
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                var syncResponse = responseObject[i];
                                await HelperClassForUnsynced.UpdateExItemTypeIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }
                            // As with inspections, every row sent is marked SYNCED once the
                            // response holds at least one pair, whether or not its own SyncId was
                            // returned.
                            foreach (var itemType in unsyncedItemTypes)
                            {
                                string updateQuery = "UPDATE ExItemTypes SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                var updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", itemType.syncId)
                        };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }
                            // The label colour is refreshed only when rows were actually marked,
                            // not on an empty table or on a failed post.
                            syncLablColorChanged();
                        }

                    }
                    else
                    {
                        // On a failed status the rows stay NOT SYNCED and are picked up again on
                        // the next run.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);

                    }
                }
            }
            catch (Exception ex)
            {
                // Swallowing the exception here lets SendUnsyncedDataAsync go on to the zone
                // sender and the rest of the chain.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        /// <summary>
        /// Uploads pending ExInspectionZone rows to the zone endpoint. Every zone is tagged with a
        /// rig id taken from a FetchData instance's rig combo box and with a fixed ZoneOrder of 1.
        /// </summary>
        public async Task SendUnsyncedExZones()
        {
            try
            {
                FetchData fetchData = new FetchData();
                // A new FetchData is created on each call and its CmboRig.SelectedValue is read.
                // If that value is null, Convert.ToInt32 returns 0 and every zone is sent with
                // RigID 0. A value that is not numeric throws and is caught below.
                int rigId = Convert.ToInt32(fetchData.CmboRig.SelectedValue);
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/ExInspectionZones/SaveExInspectionZone";

                // Query to select unsynced data
                string selectQuery = "SELECT * FROM ExInspectionZone WHERE SyncStatus = 'NOT SYNCED'";

                // Execute the select query to get unsynced data
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);
                // No pending zones means no request is sent and nothing is changed.
                if (unsyncedDataTable.Rows.Count == 0)
                {
                    return;
                }
                else
                {
                    // Convert the DataTable to a list of zone objects
                    List<ZonesResponse.ExInspectionZoneList> unsyncedZones = new List<ZonesResponse.ExInspectionZoneList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // Here DBNull maps to null for text fields as well, whereas the inspection
                        // mapping uses empty strings. Nullable ids and dates become null.
                        ZonesResponse.ExInspectionZoneList zone = new ZonesResponse.ExInspectionZoneList

                        {
                            SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : null,
                            ZoneID = row["ZoneID"] != DBNull.Value ? Convert.ToInt32(row["ZoneID"]) : (int?)null,
                            ZoneName = row["ZoneName"] != DBNull.Value ? row["ZoneName"].ToString() : null,
                            CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : (DateTime?)null,
                            ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : (DateTime?)null,
                            CreatedBy = row["CreatedBy"] != DBNull.Value ? row["CreatedBy"].ToString() : null,
                            CreatedById = row["CreatedById"] != DBNull.Value ? row["CreatedById"].ToString() : null,
                            ModifiedBy = row["ModifiedBy"] != DBNull.Value ? row["ModifiedBy"].ToString() : null,
                            ModifiedById = row["ModifiedById"] != DBNull.Value ? row["ModifiedById"].ToString() : null,
                            SyncStatus = row["SyncStatus"] != DBNull.Value ? row["SyncStatus"].ToString() : null,
                            RigID = rigId,
                            ZoneOrder = 1
                        };

                        unsyncedZones.Add(zone);
                    }

                    // Serialize the list of zone objects to JSON
                    var payload = new
                    {
                        exZone = unsyncedZones
                    };
                    // Produces a body shaped like {"exZone":[...]}.
                    string jsonPayload = Newtonsoft.Json.JsonConvert.SerializeObject(payload);

                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    // Send the POST request
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    // Handle the response
                    if (response.IsSuccessStatusCode)
                    {
                        // Read the response content as a string
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                        if (responseObject != null && responseObject.Count > 0)
                        {

                            // Server ids are applied through the helper one pair at a time before
                            // any row is marked SYNCED.
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                var syncResponse = responseObject[i];
                                await HelperClassForUnsynced.UpdateExZonesIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }
                            // Marks all sent zones by SyncId. A zone whose SyncId was DBNull was
                            // mapped to null here, so its parameter is null and the equality in
                            // the WHERE clause does not match that row.
                            foreach (var zone in unsyncedZones)
                            {
                                string updateQuery = "UPDATE ExInspectionZone SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                var updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", zone.SyncId)
                        };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }
                            // Refreshes the label colour after the zones are marked.
                            syncLablColorChanged();
                        }

                    }
                    else
                    {
                        // A non-success status leaves the zones NOT SYNCED, and
                        // SendUnsyncedDataAsync continues with the manufacturer sender.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);

                    }
                }
            }
            catch (Exception ex)
            {
                // Covers rig id conversion, network and JSON errors. Like the other senders, it
                // reports the error and returns normally.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }
    }
}
