/*
 * Turns an imported spreadsheet table into inspection records for the item inventory control,
 * resolving each row's lookup columns (zone, description as item type, manufacturer, gas group and
 * the rest) to IDs. It first copies the reference lists from HelperClassForImportingData into an
 * ExItemInspectionForm instance that serves only as a holder, then walks the rows in order. Zones,
 * item types and manufacturers whose names are not found are created by posting to the server at
 * Settings.Default.IP, inserted into the local SQLite database marked SYNCED, and appended to the
 * holder lists so later rows reuse them. Item types are resolved before manufacturers because a
 * new manufacturer is linked to the row's item type. The inspection records themselves are
 * returned without being saved.
 */
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.ExCatNumberResponse;
using static ExInspectionSurveyApp.APIResponses.ExCertifyingAuthorityResponse;
using static ExInspectionSurveyApp.APIResponses.ExGasClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExIPNameResponse;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using static ExInspectionSurveyApp.APIResponses.ExPassFailResponse;
using static ExInspectionSurveyApp.APIResponses.ExTRatingResponse;
using static ExInspectionSurveyApp.APIResponses.ExTypeResponse;
using static ExInspectionSurveyApp.APIResponses.InternalRigLocationResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ManufactureResponse;
using static ExInspectionSurveyApp.APIResponses.ZonesResponse;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.Properties;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ExInspectionSurveyApp.UserControls
{
    public partial class ItemInventory : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds one inspection record per table row, in row order, and returns an empty
        /// collection for an empty table. Lookup columns are matched against the reference lists
        /// loaded before the loop. A blank cell or an unmatched name leaves that ID null, except
        /// that unmatched zones, item types and manufacturers are posted to the server, stored
        /// locally and added to the lists, and the row takes the server's new ID. Rows are handled
        /// one after another, and each new name costs a round trip before the next row starts.
        /// </summary>
        private async Task<ObservableCollection<ExItemInspectionsList>> MapDataTableToExItemInspections(System.Data.DataTable dataTable)
        {
            // One timestamp, taken before the loop, is used as CreatedOn and ModifiedOn for every
            // zone and item type this call creates, so all rows of one import share it.
            var insertRecordDate = DateTime.Now;
            // The logged-in user's ID is read once and fills the creator and modifier fields of
            // new zones and item types; new manufacturers carry none.
            var userId = LoginModel.ID;
            // This helper supplies the next zone sync ID and the local zone ID update; one
            // instance serves every row.
            HelperMethods.HelperClass helperClass = new HelperMethods.HelperClass();
            // This fresh FetchData instance is used here only for the rig choice read from its
            // CmboRig when a zone has to be created.
            FetchData fetchData = new FetchData();
            HelperClassForImportingData helperClassForImporting = new HelperClassForImportingData();
            // The form is never shown here; only its list properties are used, as the lookup
            // tables that matching reads and that new zones, item types and manufacturers are
            // appended to.
            ExItemInspectionForm exItemInspectionForm = new ExItemInspectionForm();
            // Result collection, filled with one record per row in the table's row order.
            var inspectionItems = new ObservableCollection<ExItemInspectionsList>();
            // ToList copies each reference collection once, before any row is read. Matching
            // inside the loop uses these copies; they are not reloaded, but the item types and
            // manufacturers that the import creates are added to them as the rows are processed.
            exItemInspectionForm.ExInspectionZoneList = helperClassForImporting.Zones.ToList();
            exItemInspectionForm.ItemTypeList = helperClassForImporting.ItemTypes.ToList();
            exItemInspectionForm.ItemTypeManufacturerList = helperClassForImporting.Manufactures.ToList();
            exItemInspectionForm.ExGasGroupList = helperClassForImporting.ExGasGroups.ToList();
            exItemInspectionForm.ExtypeList = helperClassForImporting.ExTypes.ToList();
            exItemInspectionForm.ExCatNumberList = helperClassForImporting.ExCatNumbers.ToList();
            exItemInspectionForm.ExTRatingList = helperClassForImporting.ExTRatingList.ToList();
            exItemInspectionForm.IPNameList = helperClassForImporting.ExIPName.ToList();
            exItemInspectionForm.ExCertifificationAuthorityList = helperClassForImporting.ExCertAuthority.ToList();
            exItemInspectionForm.InternalRigLocationList = helperClassForImporting.Locations.ToList();
            exItemInspectionForm.ExPassFailList = helperClassForImporting.ExPassFail.ToList();
            // Each pass reads one row, resolves its IDs, then builds and adds its record; a row
            // depends on earlier rows only through names they appended to the lookup lists.
            foreach (DataRow row in dataTable.Rows)
            {


                // Cells are read by exact column header, and a missing column makes the DataRow
                // indexer throw, which stops the import. An empty cell comes back as DBNull, whose
                // ToString gives an empty string, so it reaches the blank checks below instead of
                // null. Trim drops surrounding spaces, so ' Zone 1 ' and 'Zone 1' match the same
                // entry.
                var zone = row["Zone"]?.ToString()?.Trim();
                // The Description column holds the item type name; it is matched against
                // ItemTypeList and, when new, becomes the created item type's name and the
                // ItemTypeName stored with a new manufacturer.
                var Description = row["Description"]?.ToString()?.Trim();
                var manufacturer = row["Manufacturer"]?.ToString()?.Trim();
                var gasGroup = row["Gas Group"]?.ToString()?.Trim();
                var exType = row["Ex Type"]?.ToString()?.Trim();
                var catNumber = row["Cat Number"]?.ToString()?.Trim();
                var tRating = row["T Rating"]?.ToString()?.Trim();
                var ipName = row["IP / Nema"]?.ToString()?.Trim();
                var certifyingAuthority = row["Certifying Authority"]?.ToString()?.Trim();
                var location = row["Location"]?.ToString()?.Trim();
                var passFail = row["Pass / Fail"]?.ToString()?.Trim();
                // Every ID starts as null and stays null when its cell is blank or no reference
                // name matches (and, for a zone, item type or manufacturer, none is created).
                int? zoneId = null;
                int? itemTypeId = null;
                int? manufacturerId = null;
                int? gasGroupId = null;
                int? exTypeId = null;
                int? catNumberId = null;
                int? tRatingId = null;
                int? ipNameId = null;
                int? certifyingAuthorityId = null;
                int? locationId = null;
                int? passFailId = null;
                // Zone resolution comes first; an empty or whitespace-only cell skips it, with no
                // lookup or network call.
                if (!string.IsNullOrWhiteSpace(zone))
                {
                    if (exItemInspectionForm.ExInspectionZoneList != null)
                    {
                        // Matching ignores case and apostrophes: the list name is trimmed,
                        // stripped of apostrophes and uppercased, and the already trimmed cell
                        // value is stripped and uppercased too. For example a list entry "Zone
                        // '1'" and a cell "zone 1" both become "ZONE 1" and match. FirstOrDefault
                        // takes the first match when the list holds duplicates.
                        var zoneRecord = exItemInspectionForm.ExInspectionZoneList.Where(x => x.ZoneName.Trim().Replace("'", "").ToUpper().Equals(zone.Replace("'", "").ToUpper())).FirstOrDefault();

                        if (zoneRecord != null)
                        {
                            // A match reuses the existing ID and no server call is made.
                            zoneId = zoneRecord.ZoneID;
                        }
                        else
                        {
                            // An unknown zone name is created only when a connection is detected;
                            // offline, a message is shown and zoneId stays null, and because
                            // nothing is added to the list the message repeats for each later row
                            // naming the same zone.
                            if (InternetChecker.CheckForInternetConnection())
                            {
                                // The rig ID comes from CmboRig's SelectedValue on the FetchData
                                // instance created above; Convert.ToInt32 turns a null selection
                                // into 0.
                                int rigId = Convert.ToInt32(fetchData.CmboRig.SelectedValue);
                                // The sync ID is fetched before the post because the same value
                                // goes into the server payload as text and into the local row as a
                                // number.
                                int newSyncId = await helperClass.GetNextSyncIdAsyncForExZones();
                                // Call the API to save the record
                                var zoneData = new
                                {
                                    exInspectionZoneList = new List<ExInspectionZoneList>
                        {
                            new ExInspectionZoneList
                            {
                                // ZoneID 0 marks the entry as new for the server, and the real ID
                                // comes back in the response. ZoneOrder is 1 for every zone
                                // created by import, both here and in the local insert.
                                ZoneID = 0,
                                ZoneName = zone,
                                SyncId = newSyncId.ToString(),
                                RigID = rigId,
                                ZoneOrder = 1,
                                CreatedBy = userId,
                                CreatedOn = insertRecordDate,
                                ModifiedBy =  userId,
                                ModifiedOn= insertRecordDate,
                                ModifiedById =userId,
                                CreatedById = userId
                            }
                        }
                                };




                                // A new HttpClient is created for each post and disposed when the
                                // block ends.
                                using (HttpClient httpClient = new HttpClient())
                                {
                                    // The anonymous wrapper serializes to a JSON object whose
                                    // exInspectionZoneList property holds a one-element array with
                                    // this zone.
                                    string jsonData = JsonConvert.SerializeObject(zoneData);
                                    // Construct the full API URL
                                    string apiUrl = Settings.Default.IP + "/api/ExInspectionZones/SaveExInspectionZone";
                                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                                    // The post is awaited before the row continues, so each
                                    // unknown zone costs one round trip; nothing here catches an
                                    // exception from it, so a network error leaves this method and
                                    // the partly built collection is never returned.
                                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                                    // A non-success status is reported with its code and reason,
                                    // zoneId stays null and the row carries on to its other
                                    // columns; the zone is not added to the list, so a later row
                                    // with the same name posts again.
                                    if (response.IsSuccessStatusCode)
                                    {
                                        string responseContent = await response.Content.ReadAsStringAsync();
                                        // The success message is shown as soon as the status is
                                        // good, before the body is checked, so it also appears
                                        // when the response list turns out empty.
                                        AnimatedMessageBox.ShowAnimatedMessageBox("New Zone Added Successfully!");
                                        // Parse the JSON response
                                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                        // Only a non-empty response yields an ID; with an empty
                                        // list nothing is stored locally and zoneId stays null.
                                        if (responseObject.Count > 0)
                                        {
                                            // The local copy is written over its own connection,
                                            // opened and closed for this single insert.
                                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                            {
                                                await connection.OpenAsync();

                                                // ZoneID is not among the inserted columns;
                                                // SyncStatus is written as SYNCED because the server
                                                // already holds this zone.
                                                string insertQuery = @"INSERT INTO ExInspectionZone (ZoneName,RigID, ZoneOrder,  CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncId, CreatedById, ModifiedById, SyncStatus) 
                                                       VALUES (@ZoneName, @RigID, @ZoneOrder, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @SyncId, @CreatedById, @ModifiedById, @SyncStatus)";

                                                using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                                {
                                                    // Adding parameters to the command
                                                    command.Parameters.AddWithValue("@ZoneName", zone);
                                                    command.Parameters.AddWithValue("@RigID", rigId);
                                                    command.Parameters.AddWithValue("@ZoneOrder", 1);
                                                    command.Parameters.AddWithValue("@CreatedBy", userId);
                                                    command.Parameters.AddWithValue("@CreatedOn", insertRecordDate);
                                                    command.Parameters.AddWithValue("@ModifiedBy", userId);
                                                    command.Parameters.AddWithValue("@ModifiedOn", insertRecordDate);
                                                    // The same newSyncId sent to the server is stored
                                                    // here, so the local row and the server record carry
                                                    // one sync ID.
                                                    command.Parameters.AddWithValue("@SyncId", newSyncId);
                                                    command.Parameters.AddWithValue("@CreatedById", userId);
                                                    command.Parameters.AddWithValue("@ModifiedById", userId);
                                                    command.Parameters.AddWithValue("@SyncStatus", "SYNCED");
                                                    // Execute the command
                                                    await command.ExecuteNonQueryAsync();
                                                }
                                            }

                                            // Only the first entry of the response is used, even
                                            // if the server returns more.
                                            var result = responseObject[0];
                                            var entityId = result.EntityId;
                                            // The server's SyncId and EntityId go to
                                            // UpdateZoneIdInDatabase after the insert has been
                                            // awaited, so the row written above already exists
                                            // when that helper runs.
                                            helperClass.UpdateZoneIdInDatabase(result.SyncId, entityId);
                                            zoneId = entityId;
                                            // Appending the new zone with the server ID lets later
                                            // rows with the same name match in memory instead of
                                            // posting again; for example, if rows 3 and 9 both
                                            // name an unknown zone, only row 3 calls the server.
                                            exItemInspectionForm.ExInspectionZoneList.Add(new ExInspectionZoneList { ZoneID = entityId, ZoneName = zone });

                                        }

                                    }
                                    else
                                    {
                                        // Handle failure
                                        MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                                       
                                    }


                                }
                            }
                            else { AnimatedMessageBox.ShowAnimatedMessageBox("Please Connect to Internet to Import Data!");
                            }
                        }
                    }
                }

                // Item type resolution runs before the manufacturer block because a new
                // manufacturer is linked to the itemTypeId found or created here.
                if (!string.IsNullOrWhiteSpace(Description))
                {
                    if (exItemInspectionForm.ItemTypeList != null)
                    {
                        // Uses the same trimmed, apostrophe-free, uppercase comparison as the zone
                        // lookup, against itemTypeName.
                        var itemTypeRecord = exItemInspectionForm.ItemTypeList.Where(x => x.itemTypeName.Trim().Replace("'", "").ToUpper().Equals(Description.Replace("'", "").ToUpper())).FirstOrDefault();

                        if (itemTypeRecord != null)
                        {
                            itemTypeId = itemTypeRecord.ItemTypeID;
                        }
                        else
                        {
                            // A new inserting helper is created for each unmatched description; it
                            // provides both the sync ID and the later local ID update.
                            HelperMethods.HelperMethodForInsertingItems helperMethodForInserting = new HelperMethods.HelperMethodForInsertingItems();
                            // Unlike the zone branch, being offline here shows no message;
                            // itemTypeId simply stays null for this row.
                            if (InternetChecker.CheckForInternetConnection())
                            {
                                // As with zones, the sync ID is taken before the post and reused
                                // in both the payload and the local insert.
                                int newSyncId = await helperMethodForInserting.GetNextSyncIdForItemTypeAsync();
                                // Call the API to save the record
                                var itemTypeData = new
                                {
                                    itemTypeList = new List<ItemTypeList>
                                    {
                                        new ItemTypeList
                                        {
                                            // ItemTypeID 0 marks a new entry. The category ID 23,
                                            // category type 17 and the two category names are
                                            // fixed for every imported item type and are written
                                            // again in the local insert below, so changing one
                                            // means changing both places.
                                            ItemTypeID = 0,
                                            itemTypeName = Description,
                                            categoryID = new[] { 23 },
                                            categoryTypeId = 17,
                                            categoryTypeName = "Ex Inspection Survey",
                                            modifiedBy = userId,
                                            syncId = newSyncId.ToString(),
                                            Categories ="Ex Items Register"
                    },

                }
                                };


                                // One HttpClient per post, disposed after the response is read.
                                using (HttpClient httpClient = new HttpClient())
                                {
                                    string jsonData = JsonConvert.SerializeObject(itemTypeData);
                                    // Construct the full API URL
                                    string apiUrl = Settings.Default.IP + "/api/itemTypes/saveItemTypeForMobile";
                                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                                    // The post is awaited before the row continues; an exception
                                    // from it is not caught here and ends the mapping.
                                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                                    // On failure the status is shown, itemTypeId stays null and
                                    // the row continues; no success message is shown for item
                                    // types.
                                    if (response.IsSuccessStatusCode)
                                    {
                                        string responseContent = await response.Content.ReadAsStringAsync();
                                        // Parse the JSON response
                                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                        // An empty response list leaves itemTypeId null and writes
                                        // nothing locally.
                                        if (responseObject.Count > 0)
                                        {
                                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                            {
                                                await connection.OpenAsync();

                                                // The local row stores the same fixed category
                                                // values as the payload, the current username as
                                                // creator and modifier name, and SYNCED as its
                                                // status.
                                                string insertQuery = @"INSERT INTO ExItemTypes (ItemTypeName,CategoryID,CategoryTypeId, ModifiedBy, SyncId,Categories,CategoryTypeName,CreatedByName,ModifiedByName,CreatedOn,ModifiedOn, SyncStatus) 
                                                       VALUES (@ItemTypeName, @CategoryID, @CategoryTypeId, @ModifiedBy, @SyncId,@Categories,@CategoryTypeName,@CreatedByName,@ModifiedByName, @CreatedOn, @ModifiedOn, @SyncStatus)";

                                                using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                                {
                                                    // Adding parameters to the command
                                                    command.Parameters.AddWithValue("@ItemTypeName", Description);
                                                    command.Parameters.AddWithValue("@CategoryID", 23);
                                                    command.Parameters.AddWithValue("@CategoryTypeId", 17);
                                                    command.Parameters.AddWithValue("@ModifiedBy", userId);
                                                    // Here the sync ID is stored as text, the same form
                                                    // in which it was sent to the server.
                                                    command.Parameters.AddWithValue("@SyncId", newSyncId.ToString());
                                                    command.Parameters.AddWithValue("@Categories", "Ex Items Register");
                                                    command.Parameters.AddWithValue("@CategoryTypeName", "Ex Inspection Survey");
                                                    command.Parameters.AddWithValue("@CreatedByName", LoginModel.Username);
                                                    command.Parameters.AddWithValue("@ModifiedByName", LoginModel.Username);
                                                    command.Parameters.AddWithValue("@CreatedOn", insertRecordDate);
                                                    command.Parameters.AddWithValue("@ModifiedOn", insertRecordDate);
                                                    command.Parameters.AddWithValue("@SyncStatus", "SYNCED");
                                                    // Execute the command
                                                    await command.ExecuteNonQueryAsync();
                                                }
                                            }

                                            // Only the first response entry is read.
                                            var result = responseObject[0];
                                            var entityId = result.EntityId;
                                            // The ID update runs after the awaited insert, so the
                                            // row it concerns is already written.
                                            helperMethodForInserting.UpdateItemTypeIdInDatabase(result.SyncId, entityId);
                                            itemTypeId = entityId;
                                            // The new item type joins the in-memory list, so a
                                            // later row with the same description reuses its ID
                                            // rather than posting again.
                                            exItemInspectionForm.ItemTypeList.Add(new ItemTypeList { ItemTypeID = entityId, itemTypeName = Description });

                                        }

                                    }
                                    else
                                    {
                                        // Handle failure
                                        MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                                    }
                                }
                            }
                        }
                    }
                }


                    
                    // Manufacturer resolution runs after the item type, so itemTypeId holds the
                    // value found or created for this same row, or null when Description was blank
                    // or unresolved.
                    if (!string.IsNullOrWhiteSpace(manufacturer))
                    {
                        if (exItemInspectionForm.ItemTypeManufacturerList != null)
                        {
                            // The match compares ManufactureName only, with the same case- and
                            // apostrophe-insensitive rule; the item type stored on the entry plays
                            // no part, so a manufacturer already listed under one item type is
                            // reused for a row with another.
                            var manufacturerRecord = exItemInspectionForm.ItemTypeManufacturerList.Where(x => x.ManufactureName.Trim().Replace("'", "").ToUpper().Equals(manufacturer.Replace("'", "").ToUpper())).FirstOrDefault();
                            if (manufacturerRecord != null)
                            {
                                manufacturerId = manufacturerRecord.ManufactureId;
                            }
                            else
                            {
                                // A separate import helper instance handles the local manufacturer
                                // ID update after a successful post.
                                HelperClassForImportingData manufactureImportHelper = new HelperClassForImportingData();
                                // The sync ID is requested from this control's
                                // GetNextSyncIdForManufactureAsync before the connection check, so
                                // the request happens even when the post is then skipped.
                                int newSyncId = await GetNextSyncIdForManufactureAsync();
                                // Offline, no message is shown and manufacturerId stays null.
                                if (InternetChecker.CheckForInternetConnection())
                                {
                                    // Call the API to save the record
                                    var manufactureData = new
                                    {
                                        manufactureList = new List<Manufacture>
                                        {
                                        new Manufacture
                                        {
                                            // ManufactureId 0 marks a new entry. ItemtypeIdlist
                                            // carries the row's item type when there is one:
                                            // itemTypeId 42 gives [42], and a null itemTypeId
                                            // gives an empty list while ItemtypeId itself is sent
                                            // as null.
                                            ManufactureId = 0,
                                            ManufactureName = manufacturer,
                                            ItemtypeId = itemTypeId,
                                             ItemtypeIdlist = itemTypeId.HasValue ? new List<int> { itemTypeId.Value } : new List<int>(),
                                            SyncId = newSyncId.ToString(),
                                            Address = "",
                                            ClientID = null,
                                            ItemTypeManufacture = new List<ItemTypeManufacturer>
                                {
                                    new ItemTypeManufacturer
                                    {
                                        // The nested link entry pairs the new manufacturer with
                                        // the row's item type; its own ID and the manufacturer ID
                                        // are both 0 because neither exists on the server yet, and
                                        // it also carries both names.
                                        ItemTypeManufactureId = 0,
                                        ManufactureId = 0,
                                        ItemTypeId = itemTypeId,
                                        ManufactureName = manufacturer,
                                        ItemTypeName = Description
                                    }
                                }

                                        }
                    },

                                    };


                                    // One HttpClient per post, disposed when the block ends.
                                    using (HttpClient httpClient = new HttpClient())
                                    {
                                        string jsonData = JsonConvert.SerializeObject(manufactureData);
                                        // Construct the full API URL
                                        string apiUrl = Settings.Default.IP + "/api/manufacturer/saveManufacturer";
                                        var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                                        // Awaited in place, like the zone and item type posts; an
                                        // exception from it is not caught and ends the mapping.
                                        HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                                        // A failure shows the status and reason, leaves
                                        // manufacturerId null, and skips the
                                        // ExItemTypeManufacturerAPI call below.
                                        if (response.IsSuccessStatusCode)
                                        {
                                            string responseContent = await response.Content.ReadAsStringAsync();
                                            // Parse the JSON response
                                            List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                                            // An empty response list skips the local insert and
                                            // the list update but still reaches the
                                            // ExItemTypeManufacturerAPI call.
                                            if (responseObject.Count > 0)
                                            {

                                                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                                {
                                                    await connection.OpenAsync();

                                                    // The local row keeps the manufacturer name, the
                                                    // row's item type ID and name taken from
                                                    // Description, the numeric sync ID and SYNCED
                                                    // status.
                                                    string insertQuery = @"INSERT INTO Manufacture(ManufactureName,ItemtypeId,ItemtypeName,SyncId,SyncStatus) 
                                                       VALUES (@ManufactureName,@ItemtypeId,@ItemtypeName,@SyncId, @SyncStatus)";

                                                    using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                                    {
                                                        // Adding parameters to the command
                                                        command.Parameters.AddWithValue("@ManufactureName", manufacturer);
                                                        command.Parameters.AddWithValue("@ItemtypeId", itemTypeId);
                                                        command.Parameters.AddWithValue("@ItemtypeName", Description);
                                                        command.Parameters.AddWithValue("@SyncId", newSyncId);
                                                        command.Parameters.AddWithValue("@SyncStatus", "SYNCED");
                                                        // Execute the command
                                                        await command.ExecuteNonQueryAsync();
                                                    }
                                                }

                                                // Only the first response entry is used.
                                                var result = responseObject[0];
                                                var entityId = result.EntityId;
                                                // Runs after the awaited insert, so the local row is
                                                // present when the ID update happens.
                                                manufactureImportHelper.UpdateManufactureIdInDatabase(result.SyncId, entityId);
                                                manufacturerId = entityId;
                                                // The appended entry records the server ID together
                                                // with this row's item type, so later rows naming
                                                // the same manufacturer match it in memory instead
                                                // of posting again.
                                                exItemInspectionForm.ItemTypeManufacturerList.Add(new ItemTypeManufacturer { ManufactureId = entityId, ManufactureName = manufacturer, ItemTypeId = itemTypeId, ItemTypeName = Description });

                                            }
                                            // Awaited after every successful post, whether or not
                                            // the response held an entry, and before the row's
                                            // next column is resolved.
                                            await ExItemTypeManufacturerAPI();
                                        }
                                        else
                                        {
                                            // Handle failure
                                            MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                                        }
                                    }

                                }
                            }
                        }
                    }
                    // Gas group and every later lookup only match existing entries; an unknown
                    // name creates nothing and leaves its ID null. Each uses the same trimmed,
                    // apostrophe-free, uppercase comparison as above.
                    if (!string.IsNullOrWhiteSpace(gasGroup))
                    {
                        if (exItemInspectionForm.ExGasGroupList != null)
                        {
                            var gasGroupRecord = exItemInspectionForm.ExGasGroupList.Where(x => x.ExGasGroupName.Trim().Replace("'", "").ToUpper().Equals(gasGroup.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (gasGroupRecord != null)
                            {
                                gasGroupId = gasGroupRecord.ExGasGroupId;
                            }

                        }
                    }
                    // Ex type is matched on ExTypeName and yields ExTypeId, or null when blank or
                    // unknown.
                    if (!string.IsNullOrWhiteSpace(exType))
                    {
                        if (exItemInspectionForm.ExtypeList != null)
                        {
                            var exTypeRecord = exItemInspectionForm.ExtypeList.Where(x => x.ExTypeName.Trim().Replace("'", "").ToUpper().Equals(exType.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (exTypeRecord != null)
                            {
                                exTypeId = exTypeRecord.ExTypeId;
                            }

                        }
                    }
                    // Cat number text is compared as a name, not a number, so '2' and ' 2 ' match
                    // the same entry but '02' does not.
                    if (!string.IsNullOrWhiteSpace(catNumber))
                    {
                        if (exItemInspectionForm.ExCatNumberList != null)
                        {
                            var catNumberRecord = exItemInspectionForm.ExCatNumberList.Where(x => x.ExCatNumberName.Trim().Replace("'", "").ToUpper().Equals(catNumber.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (catNumberRecord != null)
                            {
                                catNumberId = catNumberRecord.ExCatNumberId;
                            }

                        }
                    }

                    // T rating is matched on ExTRatingName; an unknown rating leaves tRatingId
                    // null.
                    if (!string.IsNullOrWhiteSpace(tRating))
                    {
                        if (exItemInspectionForm.ExTRatingList != null)
                        {
                            var tRatingRecord = exItemInspectionForm.ExTRatingList.Where(x => x.ExTRatingName.Trim().Replace("'", "").ToUpper().Equals(tRating.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (tRatingRecord != null)
                            {
                                tRatingId = tRatingRecord.ExTRatingId;
                            }

                        }
                    }
                    if (!string.IsNullOrWhiteSpace(ipName))
                    {
                        if (exItemInspectionForm.IPNameList != null)
                        {
                            // The IP / Nema cell is compared against ExName and yields ExIPNameId.
                            var ipNameRecord = exItemInspectionForm.IPNameList.Where(x => x.ExName.Trim().Replace("'", "").ToUpper().Equals(ipName.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (ipNameRecord != null)
                            {
                                ipNameId = ipNameRecord.ExIPNameId;
                            }

                        }
                    }
                    if (!string.IsNullOrWhiteSpace(certifyingAuthority))
                    {
                        if (exItemInspectionForm.ExCertifificationAuthorityList != null)
                        {
                            // Certifying authority names are matched on ExCertAuthorityName; the
                            // first of any duplicates wins.
                            var certifyingAuthorityRecord = exItemInspectionForm.ExCertifificationAuthorityList.Where(x => x.ExCertAuthorityName.Trim().Replace("'", "").ToUpper().Equals(certifyingAuthority.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (certifyingAuthorityRecord != null)
                            {
                                certifyingAuthorityId = certifyingAuthorityRecord.ExCertAuthorityId;
                            }

                        }
                    }
                    if (!string.IsNullOrWhiteSpace(location))
                    {
                        if (exItemInspectionForm.InternalRigLocationList != null)
                        {
                            // Locations are matched on the rig location list's lower-case name
                            // property and yield its id.
                            var locationRecord = exItemInspectionForm.InternalRigLocationList.Where(x => x.name.Trim().Replace("'", "").ToUpper().Equals(location.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (locationRecord != null)
                            {
                                locationId = locationRecord.id;
                            }

                        }
                    }

                    if (!string.IsNullOrWhiteSpace(passFail))
                    {

                        if (exItemInspectionForm.ExPassFailList != null)
                        {
                            // Pass / Fail text is matched against ExPassFailName ignoring case, so
                            // 'pass' and 'PASS' resolve to the same ID.
                            var passFailRecord = exItemInspectionForm.ExPassFailList.Where(x => x.ExPassFailName.Trim().Replace("'", "").ToUpper().Equals(passFail.Replace("'", "").ToUpper())).FirstOrDefault();

                            if (passFailRecord != null)
                            {
                                passFailId = passFailRecord.ExPassFailId;
                            }

                        }
                    }

                    // Text fields are copied untrimmed, and a blank cell gives an empty string
                    // rather than null because DBNull converts to an empty string. Initial
                    // Inspection Date is null when blank; otherwise Convert.ToDateTime turns the
                    // cell into a date, parsing text with the current culture, and text it cannot
                    // parse throws, which ends the whole mapping. Each lookup ID is the value
                    // resolved above, including ItemtypeId from Description.
                    ExItemInspectionsList exItemInspection = new ExItemInspectionsList
                {
                    ExTagNumber = row["Ex Tag Number"]?.ToString(),
                    EquipmentID = row["Equipment ID"]?.ToString(),
                    HADrawingNumber2 = row["HA Drawing Number2"]?.ToString(),
                    ModelPartNumber = row["Model / Part Number"]?.ToString(),
                    SerialNumber = row["Serial Number"]?.ToString(),
                    CertificationNumber = row["Certification Number"]?.ToString(),
                    InitialInspectionDate = string.IsNullOrWhiteSpace(row["Initial Inspection Date"].ToString()) ? (DateTime?)null : Convert.ToDateTime(row["Initial Inspection Date"]),
                    ZoneID = zoneId,
                    ManufactureId = manufacturerId,
                    ExGasGroupId = gasGroupId,
                    ExTypeId = exTypeId,
                    ExCatNumberId = catNumberId,
                    ExTRatingId = tRatingId,
                    ExIPNameId = ipNameId,
                    ExCertAuthorityId = certifyingAuthorityId,
                    LocationId = locationId,
                    ExPassFailId = passFailId,
                    ItemtypeId = itemTypeId
                };

                    // The record is added even when every lookup ID is null; no row is skipped.
                    inspectionItems.Add(exItemInspection);
                zoneId = null;
                itemTypeId = null;
                manufacturerId = null;
                gasGroupId = null;
                exTypeId = null;
                catNumberId = null;
                tRatingId = null;
                ipNameId = null;
                certifyingAuthorityId = null;
                locationId = null;
                passFailId = null;
            }

            // The records are returned unsaved; along the way only the new zones, item types and
            // manufacturers were written, locally and to the server.
            return inspectionItems;
        }
    }
}
