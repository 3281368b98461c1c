/*
 * Saves the inspection item open in the ItemInspectionEdit window. It reads every lookup box, date
 * picker and text box of the form into one record and sends it to the server before the local
 * SQLite store is touched. Each lookup is first resolved into an id and a sync id, and the values
 * held in selectedRow stand in for anything not chosen. An inspector and a condition are then
 * required. The isEditing and isAdding flags pick the path: an edit, or an add whose item already
 * has an id in ItemIdforImage, is posted and written back here, while an add with no id is handed
 * to SendJsonDataAsync and followed by the image upload. selectedRow, ItemIdforImage and the two
 * flags are window state read throughout the method.
 */
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.UserControls;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.APIResponses;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Data.SQLite;
using System.Windows.Threading;


namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Saves the form's edits to one inspection record. The record is posted to the server as a
        /// one-item ExItemInspections array. Only when the server answers with a non-empty list is
        /// the local SQLite row overwritten and marked SYNCED. The inventory list is refreshed
        /// afterwards unless validation fails or an exception is thrown. Returns whether the record
        /// was saved.
        /// </summary>
        public async Task<bool> SendJsonDataAsyncForUpdate()
        {
            // Set to true in only three places: after the local update of the edit path, after the
            // local update of the add path with an item id, and after the image upload of the add
            // path without one. An exception thrown after one of those points, for example by
            // RefreshInventoryData, still leaves it true.
            bool isSaved = false;


            // This call and the sync id lookup that follows are awaited before validation and
            // outside the try block, so any exception they throw reaches the caller rather than
            // the catch at the end.
            int newSyncId = await GetNextSyncIdAsync();
            // Every path posts this user id as both CreatedBy and ModifiedBy, but the local
            // updates write it only to ModifiedBy.
            string userId = LoginModel.ID;
            DateTime date = DateTime.Now;

        
            // Only the add branch uses this sync id; the edit branch posts and stores
            // selectedRow.SyncId instead. ItemIdforImage is used when it is positive, otherwise
            // the selected row's id, the same order the add branch posts and stores with.
            string syncId = await GetSyncIdForInspectionIdAsync(ItemIdforImage > 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);





            // Each lookup below yields an id and its sync id. A null selection gives a null id,
            // which later falls back to the stored record, and the stored record's sync id.
            var selectedItem = CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList;
            // -1 stands for no item type chosen. The add branch posts and stores it when the box
            // is empty; the edit branch keeps the record's item type, as for the other lookups.
            var selectedItemTypeID = selectedItem?.ItemTypeID ?? -1;
            // Unlike the other lookups, this sync id gets no fallback where it is read. The edit
            // path supplies selectedRow.ExItemTypeSyncId when it writes the row, while the add
            // path with an item id stores it as it is, which is null when no item type is chosen.
            string ItemTypeSyncId = selectedItem?.syncId?.ToString();


            // Taken from the combo box text rather than from the selected item, so it holds the
            // box's current text even with no selection. The edit path stores it only when an item
            // type is selected; the add path with an item id always stores it.
            string selectedItemTypeName = CombItemTypes.Text;


            // Retrieve the selected Manufacturer ID
            var selectedManufacturerID = CombManufactures.SelectedItem as ItemTypeManufactureResponse.ItemTypeManufacturer;
            // Null when no manufacturer is chosen; the payload and the local update then both keep
            // selectedRow.ManufactureId.
            int? ManufactureId = selectedManufacturerID?.ManufactureId;
            // The stored manufacturer sync id is used when nothing is selected and also when the
            // selected item has a null SyncId.
            string ManufactureSyncId = selectedManufacturerID?.SyncId?.ToString() ?? selectedRow.ExManufactureSyncId;





            // Zone 2 and the lookups after it follow one pattern: a nullable id that is written
            // with Convert.ToInt32 when it has a value and replaced by the stored field when it
            // has none, plus a sync id string with the stored sync id as fallback.
            var exzone2 = cbZone2.SelectedItem as ExZones2Response.Zones2List;
            // Example: with no zone 2 selected, exZone2Id is null, so ExZone2Id is posted and
            // stored as selectedRow.ExZone2Id and ExZone2SyncId as selectedRow.ExZone2SyncId.
            int? exZone2Id = exzone2?.ExZone2Id;
            string exzone2SyncId = exzone2?.SyncId?.ToString() ?? selectedRow.ExZone2SyncId;


            // An Ex type chosen without a SyncId still sends its new id, paired with the stored Ex
            // type sync id.
            var exType = cbExType.SelectedItem as ExTypeResponse.ExTypeList;
            int? exTypeId = exType?.ExTypeId;
            string exTypeSyncId = exType?.SyncId?.ToString() ?? selectedRow.ExTypeSyncId;

            // A gas group selection is read like the Ex type one.
            var exGasGroup = cbGasGroup.SelectedItem as ExGasClassResponse.ExGasGroupList;
            int? exGasGroupId = exGasGroup?.ExGasGroupId;
            string gasGroupSyncId = exGasGroup?.SyncId?.ToString() ?? selectedRow.ExGasGroupSyncId;


            // exZones is reached with ?. unlike the other boxes, so a null control acts like an
            // empty selection and the stored zone id and zone sync id are kept.
            var selectedZoneID = exZones?.SelectedItem as ZonesResponse.ExInspectionZoneList;
            int? exZoneId = selectedZoneID?.ZoneID;
            string exZoneSyncId = selectedZoneID?.SyncId?.ToString() ?? selectedRow.ExZoneSyncId;

            // Retrieve the selected Location ID
            var LocationId = CombLocations.SelectedItem as InternalRigLocationResponse.LocationList;
            // The location item exposes id and syncId in lower case; a null id keeps
            // selectedRow.LocationId in the payload and in the local row.
            int? locationID = LocationId?.id;
            string locationSyncId = LocationId?.syncId?.ToString() ?? selectedRow.ExLocationSyncId;

            // The group class id and sync id follow the same fallback as the other lookups.
            var exGroupClass = cbExGroupClass.SelectedItem as ExGroupClassResponse.GroupClassList;
            int? groupClassId = exGroupClass?.ExGroupClassId;
            string groupClassSyncId = exGroupClass?.SyncId?.ToString() ?? selectedRow.ExGroupClassSyncId;


            // With no category number selected, the stored ExCatNumberId and ExCatNumberSyncId are
            // carried through unchanged.
            var catNumber = cbCatNumber.SelectedItem as ExCatNumberResponse.ExCatNumberList;
            int? CatNumberId = catNumber?.ExCatNumberId;
            string CatNumberSyncId = catNumber?.SyncId?.ToString() ?? selectedRow.ExCatNumberSyncId;

            // The T rating lookup has the same shape; its stored values fill in when the box is
            // empty.
            var exTRating = cbTRating.SelectedItem as ExTRatingResponse.ExTRatingList;
            int? tRatingId = exTRating?.ExTRatingId;
            string tRatingSyncId = exTRating?.SyncId?.ToString() ?? selectedRow.ExTRatingSyncId;


            // An empty certification number falls back to the stored one in both the payload and
            // the local update, as the other text fields do in the edit branch.
            string certificationNumber = txtCertificationNumber.Text;
            // The certifying authority box is independent of the certification number text above
            // it, and each falls back to its own stored value.
            var certifyingAuthority = cbCertifyingAuthority.SelectedItem as ExCertifyingAuthorityResponse.ExCertificationAuthorityList;
            int? certId = certifyingAuthority?.ExCertAuthorityId;
            string certSyncId = certifyingAuthority?.SyncId?.ToString() ?? selectedRow.ExCertSyncId;

            // The inspect type follows the same rule: no selection keeps ExInspectTypeId and
            // ExInspectTypeSyncId from selectedRow.
            var inspectType = cbInspectType.SelectedItem as ExInspectTypeResponse.ExInspectTypeList;
            int? inspectTypeID = inspectType?.ExInspectTypeId;
            string inspectTypeSyncID = inspectType?.SyncId?.ToString() ?? selectedRow.ExInspectTypeSyncId;

            // The IP name lookup keeps the stored ExIPNameId and ExIPNameSyncId when empty.
            var ipName = cbIPName.SelectedItem as ExIPNameResponse.IPNameList;
            int? IPNameId = ipName?.ExIPNameId;
            string IPNameSyncId = ipName?.SyncId?.ToString() ?? selectedRow.ExIPNameSyncId;

            // Retrieve the selected date for initial inspection
            DateTime? initialInspectionDate = dpInitialInspectionDate.SelectedDate;

            // Retrieve the selected date for remedial inspection
            DateTime? remedialDate = dpRemedialInspectionDate.SelectedDate;


            // SelectedValue is an object and is later turned into InspectorId with
            // Convert.ToInt32. A value that cannot be converted throws inside the try block and is
            // shown by the catch.
            var inspector = cbInspectors.SelectedValue;

            // The condition is required by the validation below. Its id and sync id still get the
            // stored fallbacks, so a selected condition whose SyncId is null is paired with the
            // stored condition sync id.
            var exCondition = cbCondition.SelectedItem as ExPassFailResponse.ExPassFailList;
            int? exPassFailId = exCondition?.ExPassFailId;
            string exPassFailSyncId = exCondition?.SyncId?.ToString() ?? selectedRow.ExPassFailSyncId;


            // The six text boxes are read as they are, without trimming. Wherever the code tests
            // IsNullOrEmpty, a box holding only spaces counts as filled and replaces the stored
            // value, while an empty box keeps it.
            string exTagNumber = TxtExTagNumber.Text;
            string equipmentID = TxtEquipmentID.Text;
            string serialNumber = TxtSerialNumber.Text;
            string modelPartNumber = TxtModelPartNumber.Text;
            string layoutDrawingNumber = TxtLayoutDrawingNumber.Text;
            string haDrawingNumber2 = TxtHADrawingNumber2.Text;


            // Validation: Check if required fields are selected
            if (inspector == null || exCondition == null)
            {

                // Only the inspector and the condition are checked; every other field may be left
                // empty and is then taken from selectedRow or posted as read.
                AnimatedMessageBox.ShowAnimatedMessageBox("Validation Error, Inspector and Condition must be selected.");
                // Returning here skips the post, the local update and RefreshInventoryData, so the
                // form keeps its values and the caller gets false.
                return isSaved;
            }






            var fetchData = new FetchData();

            // Everything from here on, including the payload building and its Convert.ToInt32
            // calls, is covered by the catch at the end.
            try
            {





                // Edit takes precedence over add: when both flags are true only this path runs.
                // When neither is true, nothing is posted or stored, yet RefreshInventoryData
                // still runs and false is returned.
                if (isEditing == true) // Inventory edit
                {

                    // Prepare the payload using the ExItemInspectionsList class
                    var payload = new
                    {
                        ExItemInspections = new ObservableCollection<ExItemInspectionsResponse.ExItemInspectionsList>
{
    new ExItemInspectionsResponse.ExItemInspectionsList
    {
        // The posted id takes selectedRow's own id and uses ItemIdforImage only when that is 0,
        // the reverse of the order in the sync id lookup at the top; SyncId is always the row's
        // stored one. Example: selectedRow.ExItemInspectionId 0 and ItemIdforImage 57 posts id 57
        // with selectedRow.SyncId. The validation guarantees a non-null inspector, so InspectorId
        // always comes from the box.
        ExItemInspectionId = selectedRow.ExItemInspectionId != 0 ? selectedRow.ExItemInspectionId : ItemIdforImage,
        ExTagNumber = !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber,
        EquipmentID = !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID,
        LayoutDrawingNumber = !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber,
        HADrawingNumber2 = !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2,
        ModelPartNumber = !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber,
        SerialNumber = !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber,
        ZoneID = exZoneId.HasValue ? Convert.ToInt32(exZoneId) : selectedRow.ZoneID,
        ItemtypeId = selectedItem != null ? Convert.ToInt32(selectedItemTypeID) : selectedRow.ItemtypeId,
        LocationId = locationID.HasValue ? Convert.ToInt32(locationID) : selectedRow.LocationId,
        SyncId = selectedRow.SyncId,  
        ManufactureId = ManufactureId.HasValue ? Convert.ToInt32(ManufactureId) : selectedRow.ManufactureId,

        CreatedBy = userId,
        ModifiedBy = userId,
        SubcategoryId = 30, // Inspection
        JobNo = selectedRow.JobNo,
        ExGroupClassId = groupClassId.HasValue ? Convert.ToInt32(groupClassId) : selectedRow.ExGroupClassId,
        ExZone2Id = exZone2Id.HasValue ? Convert.ToInt32(exZone2Id) : selectedRow.ExZone2Id,
        ExTypeId = exTypeId.HasValue ? Convert.ToInt32(exTypeId) : selectedRow.ExTypeId,
        ExGasGroupId = exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId) : selectedRow.ExGasGroupId,
        ExCatNumberId = CatNumberId.HasValue ? Convert.ToInt32(CatNumberId) : selectedRow.ExCatNumberId,
        ExTRatingId = tRatingId.HasValue ? Convert.ToInt32(tRatingId) : selectedRow.ExTRatingId,
        CertificationNumber =! string.IsNullOrEmpty(certificationNumber)? certificationNumber : selectedRow.CertificationNumber,
        ExCertAuthorityId = certId.HasValue ? Convert.ToInt32(certId) : selectedRow.ExCertAuthorityId,
        ExInspectTypeId = inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID) : selectedRow.ExInspectTypeId,
        ExIPNameId = IPNameId.HasValue ? Convert.ToInt32(IPNameId) : selectedRow.ExIPNameId,
        InitialInspectionDate = initialInspectionDate.HasValue ? initialInspectionDate : selectedRow.InitialInspectionDate,
        RemedialInspectionDate = remedialDate.HasValue ? remedialDate : selectedRow.RemedialInspectionDate,
        InspectorId = inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId,
        ExPassFailId = exPassFailId.HasValue ? Convert.ToInt32(exPassFailId) : selectedRow.ExPassFailId
    }
}


                    };


                    // A new client is created for this single post; the add path with an item id
                    // does the same.
                    HttpClient client = new HttpClient();
                    // The client has no BaseAddress, so the IP setting plus this path must form an
                    // absolute address, or PostAsync throws and the catch shows it. Both posting
                    // paths use this endpoint.
                    string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/saveExItemInspectionsForMobile";
                    // Serialize the payload into JSON
                    string jsonPayload = JsonConvert.SerializeObject(payload);

                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    // A transport failure such as an unreachable host throws here and ends in the
                    // catch, so the local row is left untouched.
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                    // Any 2xx status counts as success; the reply body then decides whether the
                    // row is updated.
                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // The reply must be a JSON array of SyncResponse items, and only its count
                        // is used. A body of another shape makes DeserializeObject throw, which
                        // the catch shows.
                        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        // An empty array shows no message, leaves the local row as it was and
                        // keeps isSaved false.
                        if (responseObject.Count > 0)
                        {
                            // The connection is opened for this save only and closed by the using
                            // block, even when the update throws.
                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();

                                // Update query for the ExItemInspections table
                                string updateQuery = @"
UPDATE ExItemInspections 
SET 
    ExTagNumber = @ExTagNumber,
    EquipmentID = @EquipmentID,
    LayoutDrawingNumber = @LayoutDrawingNumber,
    HADrawingNumber2 = @HADrawingNumber2,
    ModelPartNumber = @ModelPartNumber,
    SerialNumber = @SerialNumber,
    ZoneID = @ZoneID,
    ExZoneSyncId = @ExZoneSyncId,
    ItemtypeId = @ItemtypeId,
    ExItemTypeSyncId = @ExItemTypeSyncId,
    ItemtypeName = @ItemtypeName,
    LocationId = @LocationId,
    ExLocationSyncId = @ExLocationSyncId,
    SyncId = @SyncId,
    ManufactureId = @ManufactureId,
    ExManufactureSyncId = @ExManufactureSyncId,
    CreatedBy = @CreatedBy,
    ModifiedBy = @ModifiedBy,
    SubcategoryId = @SubcategoryId,
    JobNo = @JobNo,
    ExGroupClassId = @ExGroupClassId,
    ExGroupClassSyncId= @ExGroupClassSyncId,
    ExZone2Id = @ExZone2Id,
    ExZone2SyncId = @ExZone2SyncId,
    ExTypeId = @ExTypeId,
    ExTypeSyncId = @ExTypeSyncId,
    ExGasGroupId = @ExGasGroupId,
    ExGasGroupSyncId = @ExGasGroupSyncId,
    ExCatNumberId = @ExCatNumberId,
    ExCatNumberSyncId = @ExCatNumberSyncId,
    ExTRatingId = @ExTRatingId,
    ExTRatingSyncId = @ExTRatingSyncId,
    CertificationNumber = @CertificationNumber,
    ExCertAuthorityId = @ExCertAuthorityId,
    ExCertSyncId = @ExCertSyncId,
    ExInspectTypeId = @ExInspectTypeId,
    ExInspectTypeSyncId = @ExInspectTypeSyncId,
    ExIPNameId = @ExIPNameId,
    ExIPNameSyncId = @ExIPNameSyncId,
    InitialInspectionDate = @InitialInspectionDate,
    RemedialInspectionDate = @RemedialInspectionDate,
    InspectorId = @InspectorId,
    ExPassFailId = @ExPassFailId,
    ExPassFailSyncId = @ExPassFailSyncId,
    SyncStatus = @SyncStatus
WHERE 
    ExItemInspectionId = @ExItemInspectionId AND (@ExItemInspectionId <> 0 OR SyncId = @SyncId)";

                                // The row is matched on the id the payload was posted with. When
                                // that is 0, it is found by its SyncId, as SaveLocally does, so
                                // other unsynced rows are left alone.
                                using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                                {
                                    // Add parameters to the query
                                    command.Parameters.AddWithValue("@ExItemInspectionId", selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                                    // A blank text box keeps the stored value, here as in the
                                    // payload above.
                                    command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                                    // Posting first and writing second keeps the local row from
                                    // changing when the server refuses the edit.
                                    command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                                    command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                                    command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                                    command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                                    command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                                    // A zone chosen in the box replaces the stored one; with no
                                    // selection, selectedRow.ZoneID is written back as it was.
                                    command.Parameters.AddWithValue("@ZoneID", exZoneId.HasValue ? Convert.ToInt32(exZoneId) : selectedRow.ZoneID);
                                    // With no selection, the sync id keeps the record's value, as
                                    // the matching id above does. The same holds for every sync id
                                    // parameter below.
                                    command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId);
                                    // The test is on selectedItem rather than on the id, so a
                                    // selected item type is always written, and the stored type is
                                    // kept only when the box has no selection.
                                    command.Parameters.AddWithValue("@ItemtypeId", selectedItem != null ? selectedItemTypeID : selectedRow.ItemtypeId);
                                    // The item type sync id gets its stored fallback here instead
                                    // of where it was read.
                                    command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId ?? selectedRow.ExItemTypeSyncId);
                                    command.Parameters.AddWithValue("@ItemtypeName", selectedItem != null ? selectedItemTypeName : selectedRow.ItemtypeName);
                                    command.Parameters.AddWithValue("@LocationId", locationID.HasValue ? Convert.ToInt32(locationID) : selectedRow.LocationId);
                                    command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId);
                                    // The stored SyncId is written back unchanged; it also serves
                                    // the WHERE clause when the id is 0.
                                    command.Parameters.AddWithValue("@SyncId", selectedRow.SyncId);
                                    command.Parameters.AddWithValue("@ManufactureId", ManufactureId.HasValue ? Convert.ToInt32(ManufactureId) : selectedRow.ManufactureId);
                                    command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId);
                                    // The stored creator is kept here even though the payload
                                    // posted the current user as CreatedBy.
                                    command.Parameters.AddWithValue("@CreatedBy", selectedRow.CreatedBy);
                                    command.Parameters.AddWithValue("@ModifiedBy", userId);
                                    // The same value as the SubcategoryId in the payload, so the
                                    // local row and the posted record agree on it.
                                    command.Parameters.AddWithValue("@SubcategoryId", 30);
                                    // JobNo is never taken from the form; every path carries the
                                    // stored job number through.
                                    command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo);
                                    command.Parameters.AddWithValue("@ExGroupClassId", groupClassId.HasValue ? Convert.ToInt32(groupClassId) : selectedRow.ExGroupClassId);
                                    command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId);
                                    command.Parameters.AddWithValue("@ExZone2Id", exZone2Id.HasValue ? Convert.ToInt32(exZone2Id) : selectedRow.ExZone2Id);
                                    command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId);
                                    command.Parameters.AddWithValue("@ExTypeId", exTypeId.HasValue ? Convert.ToInt32(exTypeId) : selectedRow.ExTypeId);
                                    command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId);
                                    command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId) : selectedRow.ExGasGroupId);
                                    command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId);
                                    command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId.HasValue ? Convert.ToInt32(CatNumberId) : selectedRow.ExCatNumberId);
                                    command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId);
                                    command.Parameters.AddWithValue("@ExTRatingId", tRatingId.HasValue ? Convert.ToInt32(tRatingId) : selectedRow.ExTRatingId);
                                    command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId);
                                    command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber);
                                    command.Parameters.AddWithValue("@ExCertAuthorityId", certId.HasValue ? Convert.ToInt32(certId) : selectedRow.ExCertAuthorityId);
                                    command.Parameters.AddWithValue("@ExCertSyncId", certSyncId);
                                    command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID) : selectedRow.ExInspectTypeId);
                                    command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID);
                                    command.Parameters.AddWithValue("@ExIPNameId", IPNameId.HasValue ? Convert.ToInt32(IPNameId) : selectedRow.ExIPNameId);
                                    command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId);
                                    // A picker with no date keeps the stored date, so this save
                                    // cannot clear a date that is already stored.
                                    command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate.HasValue ? initialInspectionDate : selectedRow.InitialInspectionDate);
                                    command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate.HasValue ? remedialDate : selectedRow.RemedialInspectionDate);
                                    // The inspector is non-null after the validation, so the
                                    // stored InspectorId is never used here.
                                    command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId);
                                    command.Parameters.AddWithValue("@ExPassFailId", exPassFailId.HasValue ? Convert.ToInt32(exPassFailId) : selectedRow.ExPassFailId);
                                    command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId);
                                    // This is the only place in the edit branch that sets
                                    // SyncStatus; a failed post leaves the stored status
                                    // unchanged. A row without a server id stays NOT SYNCED, so
                                    // that Sync writes that id into it and its dependants.
                                    command.Parameters.AddWithValue("@SyncStatus", selectedRow.ExItemInspectionId == 0 && ItemIdforImage == 0 ? "NOT SYNCED" : "SYNCED");

                                    // Execute the query
                                    await command.ExecuteNonQueryAsync();
                                }
                            }

                            // Set once the update has run, whatever number of rows it changed.
                            isSaved = true;
                            AnimatedMessageBox.ShowAnimatedMessageBox("Data Updated Successfully");
                        }
                    }
                    else
                    {
                        // A non-success status shows the status code and reason phrase and leaves
                        // isSaved false; RefreshInventoryData still runs below.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                    }


                }



                else if (isAdding == true)  // Inventory Add
                                            {


                    // An add with no item id is handed to SendJsonDataAsync. An add whose
                    // ItemIdforImage is not 0 is instead posted and stored below, like an edit.
                    if (ItemIdforImage == 0)
                    {

                        // Success of this call is judged afterwards only by the ids checked next,
                        // not by anything it returns.
                        await SendJsonDataAsync();


                        // ItemIdforImage is read again after the await, so a value set during
                        // SendJsonDataAsync is used. As in SavetoServerAndUploadImagesAsync, the
                        // images are uploaded only when there is an item id, that is when the add
                        // was saved.
                        if (selectedRow.ExItemInspectionId != 0 || ItemIdforImage != 0)
                        {
                            // ItemIdforImage takes precedence over the row's id, the same order as
                            // the sync id lookup at the top of the method.
                            await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                            // Set only after the upload call completes without throwing; an
                            // exception from it goes to the catch and the method returns false.
                            isSaved = true;
                        }
                    }
                    else
                    {

                        // Prepare the payload using the ExItemInspectionsList class
                        var payload = new
                        {
                            ExItemInspections = new ObservableCollection<ExItemInspectionsResponse.ExItemInspectionsList>
{
    new ExItemInspectionsResponse.ExItemInspectionsList
    {
        // ItemIdforImage wins when positive, as in the sync id lookup at the top of the method,
        // so the SyncId sent belongs to this record.
        ExItemInspectionId = ItemIdforImage > 0 ? ItemIdforImage : selectedRow.ExItemInspectionId,
        ExTagNumber = exTagNumber,
        EquipmentID = equipmentID,
        LayoutDrawingNumber = layoutDrawingNumber,
        HADrawingNumber2 = haDrawingNumber2,
        ModelPartNumber = modelPartNumber,
        SerialNumber = serialNumber,
        ZoneID = exZoneId.HasValue ? Convert.ToInt32(exZoneId) : selectedRow.ZoneID,
        ItemtypeId = Convert.ToInt32(selectedItemTypeID),
        LocationId = locationID.HasValue ? Convert.ToInt32(locationID) : selectedRow.LocationId,
        SyncId = syncId,
        ManufactureId = ManufactureId.HasValue ? Convert.ToInt32(ManufactureId) : selectedRow.ManufactureId,

        CreatedBy = userId,
        ModifiedBy = userId,
        SubcategoryId = 30, // Inspection
        JobNo = selectedRow.JobNo,
        ExGroupClassId = groupClassId.HasValue ? Convert.ToInt32(groupClassId) : selectedRow.ExGroupClassId,
        ExZone2Id = exZone2Id.HasValue ? Convert.ToInt32(exZone2Id) : selectedRow.ExZone2Id,
        ExTypeId = exTypeId.HasValue ? Convert.ToInt32(exTypeId) : selectedRow.ExTypeId,
        ExGasGroupId = exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId) : selectedRow.ExGasGroupId,
        ExCatNumberId = CatNumberId.HasValue ? Convert.ToInt32(CatNumberId) : selectedRow.ExCatNumberId,
        ExTRatingId = tRatingId.HasValue ? Convert.ToInt32(tRatingId) : selectedRow.ExTRatingId,
        CertificationNumber =! string.IsNullOrEmpty(certificationNumber)? certificationNumber : selectedRow.CertificationNumber,
        ExCertAuthorityId = certId.HasValue ? Convert.ToInt32(certId) : selectedRow.ExCertAuthorityId,
        ExInspectTypeId = inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID) : selectedRow.ExInspectTypeId,
        ExIPNameId = IPNameId.HasValue ? Convert.ToInt32(IPNameId) : selectedRow.ExIPNameId,
        InitialInspectionDate = initialInspectionDate.HasValue ? initialInspectionDate : selectedRow.InitialInspectionDate,
        RemedialInspectionDate = remedialDate.HasValue ? remedialDate : selectedRow.RemedialInspectionDate,
        InspectorId = inspector != null ? Convert.ToInt32(inspector): selectedRow.InspectorId,
        ExPassFailId = exPassFailId.HasValue ? Convert.ToInt32(exPassFailId) : selectedRow.ExPassFailId
    }
}
                        };

                        // Same endpoint and payload shape as the edit path; only the field values
                        // differ.
                        string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/saveExItemInspectionsForMobile";

                        // As in the edit path, the client is created for this one post.
                        HttpClient client = new HttpClient();
                        // Serialize the payload into JSON
                        string jsonPayload = JsonConvert.SerializeObject(payload);

                        StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                        // A transport failure throws here into the catch before any local change.
                        HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                        // Any 2xx status leads to reading the SyncResponse list; other statuses
                        // show the error below.
                        if (response.IsSuccessStatusCode)
                        {
                            string responseContent = await response.Content.ReadAsStringAsync();
                            // As in the edit path, the items are only counted, not inspected.
                            var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                            // An empty array again leaves the row unchanged, shows no message and
                            // keeps isSaved false.
                            if (responseObject.Count > 0)
                            {
                                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    await connection.OpenAsync();

                                    // Update query for the ExItemInspections table
                                    string updateQuery = @"
UPDATE ExItemInspections 
SET 
    ExTagNumber = @ExTagNumber,
    EquipmentID = @EquipmentID,
    LayoutDrawingNumber = @LayoutDrawingNumber,
    HADrawingNumber2 = @HADrawingNumber2,
    ModelPartNumber = @ModelPartNumber,
    SerialNumber = @SerialNumber,
    ZoneID = @ZoneID,
    ExZoneSyncId = @ExZoneSyncId,
    ItemtypeId = @ItemtypeId,
    ExItemTypeSyncId = @ExItemTypeSyncId,
    ItemtypeName = @ItemtypeName,
    LocationId = @LocationId,
    ExLocationSyncId = @ExLocationSyncId,
    SyncId = @SyncId,
    ManufactureId = @ManufactureId,
    ExManufactureSyncId = @ExManufactureSyncId,
    CreatedBy = @CreatedBy,
    ModifiedBy = @ModifiedBy,
    SubcategoryId = @SubcategoryId,
    JobNo = @JobNo,
    ExGroupClassId = @ExGroupClassId,
    ExGroupClassSyncId= @ExGroupClassSyncId,
    ExZone2Id = @ExZone2Id,
    ExZone2SyncId = @ExZone2SyncId,
    ExTypeId = @ExTypeId,
    ExTypeSyncId = @ExTypeSyncId,
    ExGasGroupId = @ExGasGroupId,
    ExGasGroupSyncId = @ExGasGroupSyncId,
    ExCatNumberId = @ExCatNumberId,
    ExCatNumberSyncId = @ExCatNumberSyncId,
    ExTRatingId = @ExTRatingId,
    ExTRatingSyncId = @ExTRatingSyncId,
    CertificationNumber = @CertificationNumber,
    ExCertAuthorityId = @ExCertAuthorityId,
    ExCertSyncId = @ExCertSyncId,
    ExInspectTypeId = @ExInspectTypeId,
    ExInspectTypeSyncId = @ExInspectTypeSyncId,
    ExIPNameId = @ExIPNameId,
    ExIPNameSyncId = @ExIPNameSyncId,
    InitialInspectionDate = @InitialInspectionDate,
    RemedialInspectionDate = @RemedialInspectionDate,
    InspectorId = @InspectorId,
    ExPassFailId = @ExPassFailId,
    ExPassFailSyncId = @ExPassFailSyncId,
    SyncStatus = @SyncStatus
WHERE 
    ExItemInspectionId = @ExItemInspectionId";

                                    // The row is matched on ItemIdforImage alone, with no SyncId
                                    // fallback, because this path runs only when that id is not 0.
                                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                                    {
                                        // Add parameters to the query
                                        command.Parameters.AddWithValue("@ExItemInspectionId", ItemIdforImage);
                                        // This path's payload posts the text boxes as they are,
                                        // but here a blank box keeps the stored value in the local
                                        // row.
                                        command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                                        command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                                        command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                                        command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                                        command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                                        command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                                        command.Parameters.AddWithValue("@ZoneID", exZoneId.HasValue ? Convert.ToInt32(exZoneId) : selectedRow.ZoneID);
                                        command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId);
                                        // This is -1 when no item type is selected, and it is
                                        // stored together with the box text as ItemtypeName.
                                        command.Parameters.AddWithValue("@ItemtypeId", selectedItemTypeID);
                                        // No stored fallback here, so with no item type selected
                                        // this parameter is null.
                                        command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId);
                                        command.Parameters.AddWithValue("@ItemtypeName", selectedItemTypeName);
                                        command.Parameters.AddWithValue("@LocationId", locationID.HasValue ? Convert.ToInt32(locationID) : selectedRow.LocationId);
                                        command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId);
                                        // The sync id looked up for ItemIdforImage at the top, so
                                        // the payload and the row carry the same value.
                                        command.Parameters.AddWithValue("@SyncId", syncId);
                                        command.Parameters.AddWithValue("@ManufactureId", ManufactureId.HasValue ? Convert.ToInt32(ManufactureId) : selectedRow.ManufactureId);
                                        command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId);
                                        // As in the edit path, the stored creator is kept while
                                        // ModifiedBy takes the current user.
                                        command.Parameters.AddWithValue("@CreatedBy", selectedRow.CreatedBy);
                                        command.Parameters.AddWithValue("@ModifiedBy", userId);
                                        command.Parameters.AddWithValue("@SubcategoryId", 30);
                                        command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo);
                                        command.Parameters.AddWithValue("@ExGroupClassId", groupClassId.HasValue ? Convert.ToInt32(groupClassId) : selectedRow.ExGroupClassId);
                                        command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId);
                                        command.Parameters.AddWithValue("@ExZone2Id", exZone2Id.HasValue ? Convert.ToInt32(exZone2Id) : selectedRow.ExZone2Id);
                                        command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId);
                                        command.Parameters.AddWithValue("@ExTypeId", exTypeId.HasValue ? Convert.ToInt32(exTypeId) : selectedRow.ExTypeId);
                                        command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId);
                                        command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId) : selectedRow.ExGasGroupId);
                                        command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId);
                                        command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId.HasValue ? Convert.ToInt32(CatNumberId) : selectedRow.ExCatNumberId);
                                        command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId);
                                        command.Parameters.AddWithValue("@ExTRatingId", tRatingId.HasValue ? Convert.ToInt32(tRatingId) : selectedRow.ExTRatingId);
                                        command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId);
                                        command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber);
                                        command.Parameters.AddWithValue("@ExCertAuthorityId", certId.HasValue ? Convert.ToInt32(certId) : selectedRow.ExCertAuthorityId);
                                        command.Parameters.AddWithValue("@ExCertSyncId", certSyncId);
                                        command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID) : selectedRow.ExInspectTypeId);
                                        command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID);
                                        command.Parameters.AddWithValue("@ExIPNameId", IPNameId.HasValue ? Convert.ToInt32(IPNameId) : selectedRow.ExIPNameId);
                                        command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId);
                                        command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate.HasValue ? initialInspectionDate : selectedRow.InitialInspectionDate);
                                        command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate.HasValue ? remedialDate : selectedRow.RemedialInspectionDate);
                                        command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId);
                                        command.Parameters.AddWithValue("@ExPassFailId", exPassFailId.HasValue ? Convert.ToInt32(exPassFailId) : selectedRow.ExPassFailId);
                                        command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId);
                                        // No id test is needed here, unlike the edit path, because
                                        // ItemIdforImage is not 0 on this path.
                                        command.Parameters.AddWithValue("@SyncStatus", "SYNCED");


                                        // Execute the query
                                        await command.ExecuteNonQueryAsync();
                                    }
                                }

                                // Reached only after a 2xx reply with a non-empty list and a
                                // completed update.
                                isSaved = true;
                                AnimatedMessageBox.ShowAnimatedMessageBox("Data Updated Successfully");
                            }
                        }
                        else
                        {
                            // A non-success status shows the code and reason phrase, returns false
                            // and still lets the refresh run.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                        }

                    }


                }




                // Runs after every path that neither returned at the validation nor threw, whether
                // or not the save succeeded.
                RefreshInventoryData();

            }

            catch (Exception ex)
            {
                // The exception is shown and the window stays open with the user's edits.
                MyMessage.Show("Exception", ex.Message, "Error");
            }

            // Reports the flag as last set; an exception thrown before any success point leaves it
            // false.
            return isSaved;

        }
    }
}
