/*
 * Saves the inspection item being edited into the local SQLite table ExItemInspections and marks
 * the row NOT SYNCED. SaveLocally first reads every form control and takes a new sync id from
 * GetNextSyncIdAsync. Where a control is empty or has nothing selected, it falls back to the
 * matching value on selectedRow. It then runs one of three writes: an insert when selectedRow's id
 * is 0 and isAdding is set, an update matched on SyncId when the id is 0 and isEditing is set, or
 * an update matched on ExItemInspectionId for any nonzero id. After an insert it passes the new
 * sync id to EditAddedRecordAsync. Errors from the writes appear in a message box and are not
 * thrown, and because the method is async void, callers cannot await it.
 */
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.UserControls;
using System;
using System.Configuration;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Windows;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;



namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {

        //<summary>
        //Saving the data locally
        //</summary>
        public async void SaveLocally()
        {

            //Getting Jobs Data 
            FetchData fetchData = new FetchData();
               // A new FetchData is built here only to read CmboJob.SelectedValue, and
               // Convert.ToInt32 turns a null selection into 0. jobNumber is used only by the
               // insert, and only when selectedRow.JobNo is null, so both updates ignore it. This
               // line and the sync id call below run before the try, so an exception from either
               // one skips the message box at the end.
               int jobNumber = Convert.ToInt32(fetchData.CmboJob.SelectedValue);



            //Getting Date and time
            DateTime date = DateTime.Now;

            //Getting the userID of the user who is logged in

            var userId = LoginModel.ID;
            //Fetching Values from UI Back

            //Getting Item Type Values from Control
            // Unique Sync ID
            int newSyncId = await GetNextSyncIdAsync();

            // The sync id is awaited before any write so that the insert, NewItemSyncId and
            // syncIdTextBox all carry the same value. For example, a returned 57 becomes "57" in
            // all three. Only the insert stores it as SyncId; both updates keep
            // selectedRow.SyncId, even though the text box then shows the new number.
            NewItemSyncId = newSyncId.ToString();
            // With no item type selected (or a selection that is not an ItemTypeList) the insert
            // writes -1, while both UPDATEs keep selectedRow's item type, its sync id and name.
            var selectedItem = CombItemTypes.SelectedItem != null ? CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList : null;
            // The -1 default only takes effect in the insert, because both updates test
            // selectedItem itself rather than this id.
            int selectedItemTypeID = selectedItem?.ItemTypeID ?? -1; // Default to -1 if no selection
            // Unlike the lookups below, no selectedRow fallback is applied here. With no
            // selection, or a selected item whose syncId is null, the insert therefore stores
            // DBNull for ExItemTypeSyncId.
            string ItemTypeSyncId = selectedItem?.syncId?.ToString();
            // Taken from the combo's text, not from the selected item.
            string selectedItemTypeName = CombItemTypes.Text;

            //Getting Item Manufacture Values from Control
            var selectedManufacturerID = CombManufactures.SelectedItem != null ? CombManufactures.SelectedItem as ItemTypeManufactureResponse.ItemTypeManufacturer : null;
            // Each lookup below has this shape. The 'as' cast gives null for no selection or for
            // an item of another type, and that null drives the fallbacks in the writes; the sync
            // id then keeps selectedRow's, as the id does.
            int? ManufactureId = selectedManufacturerID?.ManufactureId; // Safe access
            // Worked case: a selected manufacturer whose SyncId is 12 gives ManufactureSyncId "12"
            // and its own ManufactureId. With nothing selected, ManufactureId is null and the sync
            // id is selectedRow.ExManufactureSyncId, which may itself be null. The fallback
            // dereferences selectedRow, so selectedRow must be set whenever a lookup comes back
            // empty.
            string ManufactureSyncId = selectedManufacturerID?.SyncId?.ToString() ?? selectedRow.ExManufactureSyncId;

            //Getting Zone 2 Values from Control
            var exzone2 = cbZone2.SelectedItem != null ? cbZone2.SelectedItem as ExZones2Response.Zones2List : null;
            // Zone 2 follows the manufacturer shape. Its id feeds ExZone2Id and its sync id feeds
            // ExZone2SyncId in all three writes.
            int? exZone2Id = exzone2?.ExZone2Id; // Safe access
            string exzone2SyncId = exzone2?.SyncId?.ToString() ?? selectedRow.ExZone2SyncId;

            //Getting Ex Type Values from Control
            var exType = cbExType.SelectedItem != null ? cbExType.SelectedItem as ExTypeResponse.ExTypeList : null;
            int? exTypeId = exType?.ExTypeId; // Safe access
            string exTypeSyncId = exType?.SyncId?.ToString() ?? selectedRow.ExTypeSyncId;

            //Getting Gas Group Id from Control
            var exGasGroup = cbGasGroup.SelectedItem != null ? cbGasGroup.SelectedItem as ExGasClassResponse.ExGasGroupList : null;
            int? exGasGroupId = exGasGroup?.ExGasGroupId; // Safe access
            string gasGroupSyncId = exGasGroup?.SyncId?.ToString() ?? selectedRow.ExGasGroupSyncId;


            //Getting Zone Values from Control
            var selectedZoneID = exZones?.SelectedItem as ZonesResponse.ExInspectionZoneList;
            // Here the ?. is applied to the exZones control itself, so a null control gives the
            // same null result, and the same selectedRow fallback, as an empty selection instead
            // of throwing.
            int? exZoneId = selectedZoneID?.ZoneID; // Safe access
            string exZoneSyncId = selectedZoneID?.SyncId?.ToString() ?? selectedRow.ExZoneSyncId;



            //Getting Location Values from Control
            var LocationId = CombLocations.SelectedItem != null ? CombLocations.SelectedItem as InternalRigLocationResponse.LocationList : null;
            // The location item exposes lower-case id and syncId members, unlike the other lookup
            // lists, which use SyncId.
            int? locationID = LocationId?.id; // Safe access
            string locationSyncId = LocationId?.syncId?.ToString() ?? selectedRow.ExLocationSyncId;

            //Getting Exzone Group class from Control
            var exGroupClass = cbExGroupClass.SelectedItem != null ? cbExGroupClass.SelectedItem as ExGroupClassResponse.GroupClassList : null;
            int? groupClassId = exGroupClass?.ExGroupClassId; // Safe access
            string groupClassSyncId = exGroupClass?.SyncId?.ToString() ?? selectedRow.ExGroupClassSyncId;


            //Getting Catagory Number Values from Control
            var catNumber = cbCatNumber.SelectedItem != null ? cbCatNumber.SelectedItem as ExCatNumberResponse.ExCatNumberList : null;
            // With no category number selected, CatNumberId is null and every write keeps
            // selectedRow.ExCatNumberId.
            int? CatNumberId = catNumber?.ExCatNumberId; // Safe access
            string CatNumberSyncId = catNumber?.SyncId?.ToString() ?? selectedRow.ExCatNumberSyncId;


            //Getting T Rating Values from Control
            var exTRating = cbTRating.SelectedItem != null ? cbTRating.SelectedItem as ExTRatingResponse.ExTRatingList : null;
            int? tRatingId = exTRating?.ExTRatingId; // Safe access
            string tRatingSyncId = exTRating?.SyncId?.ToString() ?? selectedRow.ExTRatingSyncId;


            //Getting Certification Values from Control
            string certificationNumber = txtCertificationNumber.Text;

            //Getting Certifying Authority Values from Control
            var certifyingAuthority = cbCertifyingAuthority.SelectedItem != null ? cbCertifyingAuthority.SelectedItem as ExCertifyingAuthorityResponse.ExCertificationAuthorityList : null;
            // The certifying authority feeds ExCertAuthorityId and ExCertSyncId. The certification
            // number typed in txtCertificationNumber is written separately.
            int? certId = certifyingAuthority?.ExCertAuthorityId; // Safe access
            string certSyncId = certifyingAuthority?.SyncId?.ToString() ?? selectedRow.ExCertSyncId;


            //Getting Inspection Type Values from Control
            var inspectType = cbInspectType.SelectedItem != null ? cbInspectType.SelectedItem as ExInspectTypeResponse.ExInspectTypeList : null;
            int? inspectTypeID = inspectType?.ExInspectTypeId; // Safe access
            string inspectTypeSyncID = inspectType?.SyncId?.ToString() ?? selectedRow.ExInspectTypeSyncId;

            //Getting IPName Values from Control
            var ipName = cbIPName.SelectedItem != null ? cbIPName.SelectedItem as ExIPNameResponse.IPNameList : null;
            int? IPNameId = ipName?.ExIPNameId; // Safe access
            string IPNameSyncId = ipName?.SyncId?.ToString() ?? selectedRow.ExIPNameSyncId;

            //Getting Initial Inspection Date Values from Control
            DateTime? initialInspectionDate = dpInitialInspectionDate.SelectedDate;

            //Getting Remedial Inspection Date Values from Control
            DateTime? remedialDate = dpRemedialInspectionDate.SelectedDate;

            //Getting inspector Values from Control
            var inspector = cbInspectors.SelectedValue;

            //Getting Condition Values from Control
            var exCondition = cbCondition.SelectedItem != null ? cbCondition.SelectedItem as ExPassFailResponse.ExPassFailList : null;
            // The condition's pass/fail id and its sync id are resolved together, so a selection
            // writes both, and no selection leaves both at selectedRow's values.
            int? exPassFailId = exCondition?.ExPassFailId; // Safe access
            string exPassFailSyncId = exCondition?.SyncId?.ToString() ?? selectedRow.ExPassFailSyncId;


            //Getting ExTag No from Control
            string exTagNumber = TxtExTagNumber.Text;

            //Getting Equipment ID from Control
            string equipmentID = TxtEquipmentID.Text;

            //Getting Serial Number from Control
            string serialNumber = TxtSerialNumber.Text;

            //Getting ModelNumber from Control
            string modelPartNumber = TxtModelPartNumber.Text;

            // Getting Layout Drawing Number
            string layoutDrawingNumber = TxtLayoutDrawingNumber.Text;

            // Getting HA Drawing Number 2
            string haDrawingNumber2 = TxtHADrawingNumber2.Text;



            // Setting the responses to the UI back
            syncIdTextBox.Text = newSyncId.ToString();

            // The try covers only the database writes, the EditAddedRecordAsync call and the tab
            // switch. Every value read above was taken before it.
            try
            {


                // Branch choice: an id of 0 with isAdding inserts, an id of 0 with isEditing
                // updates the row matched on SyncId, and a nonzero id updates the row matched on
                // ExItemInspectionId. With an id of 0 and neither flag set, nothing is written,
                // but the tab switch below still runs.
                if (selectedRow.ExItemInspectionId == 0)
                {
                    // isAdding is tested before isEditing, so when both are true only the insert
                    // runs.
                    if (isAdding)
                    {
                        // Each write opens its own connection from
                        // DataAccess.Connection.ConnectionString. The using block closes it when
                        // the write ends, including when the write throws.
                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            // Only this path opens asynchronously; both update paths call the
                            // synchronous Open.
                            await connection.OpenAsync();

                            // Every column listed here needs a same-named parameter added below. A
                            // column added to this list needs a matching AddWithValue call as
                            // well.
                            string query = @"
        INSERT INTO ExItemInspections (
            ExItemInspectionId, ExTagNumber, EquipmentID, LayoutDrawingNumber, HADrawingNumber2,
            ModelPartNumber, SerialNumber, ZoneID, ExZoneSyncId, ItemtypeId, ExItemTypeSyncId, ItemtypeName,
            LocationId, ExLocationSyncId, SyncId, ManufactureId, ExManufactureSyncId, CreatedBy, ModifiedBy,
            SubcategoryId, JobNo, ExGroupClassId, ExGroupClassSyncId, ExZone2Id, ExZone2SyncId, ExTypeId,
            ExTypeSyncId, ExGasGroupId, ExGasGroupSyncId, ExCatNumberId, ExCatNumberSyncId, ExTRatingId,
            ExTRatingSyncId, CertificationNumber, ExCertAuthorityId, ExCertSyncId, ExInspectTypeId,
            ExInspectTypeSyncId, ExIPNameId, ExIPNameSyncId, InitialInspectionDate, RemedialInspectionDate,
            InspectorId, ExPassFailId, ExPassFailSyncId,CreatedOn, ModifiedOn, SyncStatus
        ) VALUES (
            @ExItemInspectionId, @ExTagNumber, @EquipmentID, @LayoutDrawingNumber, @HADrawingNumber2,
            @ModelPartNumber, @SerialNumber, @ZoneID, @ExZoneSyncId, @ItemtypeId, @ExItemTypeSyncId, @ItemtypeName,
            @LocationId, @ExLocationSyncId, @SyncId, @ManufactureId, @ExManufactureSyncId, @CreatedBy, @ModifiedBy,
            @SubcategoryId, @JobNo, @ExGroupClassId, @ExGroupClassSyncId, @ExZone2Id, @ExZone2SyncId, @ExTypeId,
            @ExTypeSyncId, @ExGasGroupId, @ExGasGroupSyncId, @ExCatNumberId, @ExCatNumberSyncId, @ExTRatingId,
            @ExTRatingSyncId, @CertificationNumber, @ExCertAuthorityId, @ExCertSyncId, @ExInspectTypeId,
            @ExInspectTypeSyncId, @ExIPNameId, @ExIPNameSyncId, @InitialInspectionDate, @RemedialInspectionDate,
            @InspectorId, @ExPassFailId, @ExPassFailSyncId,@CreatedOn, @ModifiedOn, @SyncStatus
        )";

                            // The parameters are bound by name, so the order of the AddWithValue
                            // calls need not follow the column order. For example, CreatedOn and
                            // ModifiedOn are added right after CreatedBy and ModifiedBy but sit
                            // near the end of the column list.
                            SQLiteCommand command = new SQLiteCommand(query, connection);

                            // Worked case: an ItemIdforImage of 15 stores id 15. An ItemIdforImage
                            // of 0 falls back to selectedRow.ExItemInspectionId, which is always 0
                            // on this branch, so the row is then inserted with id 0.
                            command.Parameters.AddWithValue("@ExItemInspectionId", ItemIdforImage != 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                            // Every text box follows this rule: an empty box falls back to the
                            // matching selectedRow value, so a blank entry never clears a stored
                            // text. Both "" and null count as empty, while a box holding only
                            // spaces is written as typed.
                            command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                            command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                            command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                            command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                            command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                            command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                            // An int? that has a value is converted to its int. Without a
                            // selection, selectedRow.ZoneID is boxed and bound as it is.
                            command.Parameters.AddWithValue("@ZoneID", exZoneId.HasValue ? Convert.ToInt32(exZoneId) : (object)selectedRow.ZoneID);
                            // On insert, a sync id that neither the selection nor selectedRow
                            // holds is stored as DBNull.
                            command.Parameters.AddWithValue("@ExZoneSyncId", (object)exZoneSyncId ?? DBNull.Value);
                            // Unlike every other id, no selectedRow fallback applies here.
                            command.Parameters.AddWithValue("@ItemtypeId", selectedItemTypeID);
                            command.Parameters.AddWithValue("@ExItemTypeSyncId", (object)ItemTypeSyncId ?? DBNull.Value);
                            // The name is the combo's text, so typed text with no matching
                            // selection is stored next to an ItemtypeId of -1.
                            command.Parameters.AddWithValue("@ItemtypeName", selectedItemTypeName);
                            command.Parameters.AddWithValue("@LocationId", locationID.HasValue ? Convert.ToInt32(locationID) : (object)selectedRow.LocationId);
                            command.Parameters.AddWithValue("@ExLocationSyncId", (object)locationSyncId ?? DBNull.Value);
                            // Only the insert stores newSyncId. EditAddedRecordAsync receives the
                            // same string once the insert has finished.
                            command.Parameters.AddWithValue("@SyncId", newSyncId.ToString());
                            command.Parameters.AddWithValue("@ManufactureId", ManufactureId.HasValue ? Convert.ToInt32(ManufactureId) : (object)selectedRow.ManufactureId);
                            command.Parameters.AddWithValue("@ExManufactureSyncId", (object)ManufactureSyncId ?? DBNull.Value);
                            // Both creator and modifier are LoginModel.ID, and both timestamps are
                            // the single DateTime.Now read earlier, so CreatedOn equals ModifiedOn
                            // on a new row.
                            command.Parameters.AddWithValue("@CreatedBy", userId);
                            command.Parameters.AddWithValue("@ModifiedBy", userId);
                            command.Parameters.AddWithValue("@CreatedOn", date);
                            command.Parameters.AddWithValue("@ModifiedOn", date);
                            // SubcategoryId is a fixed 30 in all three writes; no control feeds
                            // it.
                            command.Parameters.AddWithValue("@SubcategoryId", 30);
                            // selectedRow's job number takes priority. jobNumber from the
                            // FetchData combo is used only when selectedRow.JobNo is null, and it
                            // is 0 if that combo had no selection.
                            command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo != null ? selectedRow.JobNo : jobNumber);
                            command.Parameters.AddWithValue("@ExGroupClassId", groupClassId.HasValue ? Convert.ToInt32(groupClassId) : (object)selectedRow.ExGroupClassId);
                            command.Parameters.AddWithValue("@ExGroupClassSyncId", (object)groupClassSyncId ?? DBNull.Value);
                            command.Parameters.AddWithValue("@ExZone2Id", exZone2Id.HasValue ? Convert.ToInt32(exZone2Id) : (object)selectedRow.ExZone2Id);
                            command.Parameters.AddWithValue("@ExZone2SyncId", (object)exzone2SyncId ?? DBNull.Value);
                            command.Parameters.AddWithValue("@ExTypeId", exTypeId.HasValue ? Convert.ToInt32(exTypeId) : (object)selectedRow.ExTypeId);
                            command.Parameters.AddWithValue("@ExTypeSyncId", (object)exTypeSyncId ?? DBNull.Value);
                            command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId) : (object)selectedRow.ExGasGroupId);
                            command.Parameters.AddWithValue("@ExGasGroupSyncId", (object)gasGroupSyncId ?? DBNull.Value);
                            command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId.HasValue ? Convert.ToInt32(CatNumberId) : (object)selectedRow.ExCatNumberId);
                            command.Parameters.AddWithValue("@ExCatNumberSyncId", (object)CatNumberSyncId ?? DBNull.Value);
                            command.Parameters.AddWithValue("@ExTRatingId", tRatingId.HasValue ? Convert.ToInt32(tRatingId) : (object)selectedRow.ExTRatingId);
                            command.Parameters.AddWithValue("@ExTRatingSyncId", (object)tRatingSyncId ?? DBNull.Value);
                            // The certification number follows the same empty-text fallback as the
                            // other text boxes.
                            command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber);
                            command.Parameters.AddWithValue("@ExCertAuthorityId", certId.HasValue ? Convert.ToInt32(certId) : (object)selectedRow.ExCertAuthorityId);
                            command.Parameters.AddWithValue("@ExCertSyncId", (object)certSyncId ?? DBNull.Value);
                            command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID) : (object)selectedRow.ExInspectTypeId);
                            command.Parameters.AddWithValue("@ExInspectTypeSyncId", (object)inspectTypeSyncID ?? DBNull.Value);
                            command.Parameters.AddWithValue("@ExIPNameId", IPNameId.HasValue ? Convert.ToInt32(IPNameId) : (object)selectedRow.ExIPNameId);
                            command.Parameters.AddWithValue("@ExIPNameSyncId", (object)IPNameSyncId ?? DBNull.Value);
                            // On insert only, an empty date picker stores DBNull. Both updates
                            // instead write selectedRow's date back, so clearing a picker while
                            // editing does not clear a stored date.
                            command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate ?? (object)DBNull.Value);
                            command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate ?? (object)DBNull.Value);
                            // inspector is the raw SelectedValue. Convert.ToInt32 throws for a
                            // value it cannot convert, and that exception goes to the catch below
                            // before the row is written.
                            command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : (object)selectedRow.InspectorId);
                            command.Parameters.AddWithValue("@ExPassFailId", exPassFailId.HasValue ? Convert.ToInt32(exPassFailId) : (object)selectedRow.ExPassFailId);
                            command.Parameters.AddWithValue("@ExPassFailSyncId", (object)exPassFailSyncId ?? DBNull.Value);
                            // Every write sets this status, so any save, whether insert or update,
                            // leaves the row marked as not yet synced.
                            command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                            // ExecuteNonQueryAsync sends the insert, and its affected-row count is
                            // not read.
                            await command.ExecuteNonQueryAsync();
                        }
                        // This call runs after the using block has closed the insert's connection.
                        // It receives the new row's sync id as the same string stored in SyncId.
                        await EditAddedRecordAsync(newSyncId.ToString());

                    }
                    else if (isEditing)
                    {
                        // An id of 0 gives nothing to match on, so this update finds the row
                        // through selectedRow.SyncId instead.
                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();

                            // SyncId, the match key, is left out of this SET list, and so are
                            // CreatedOn and ModifiedOn, so those columns keep their stored values.
                            // ExItemInspectionId is set, which lets this update give the row a
                            // nonzero id.
                            string updateQuery = @"
UPDATE ExItemInspections 
SET 
    ExItemInspectionId = @ExItemInspectionId,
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
     SyncId = @SyncId";

                            // On this branch selectedRow.ExItemInspectionId is 0, so the first
                            // parameter below always takes ItemIdforImage. For example, 15
                            // replaces the stored 0, while an ItemIdforImage of 0 leaves the id at
                            // 0.
                            SQLiteCommand command = new SQLiteCommand(updateQuery, connection);

                            // Parameters
                            command.Parameters.AddWithValue("@ExItemInspectionId", selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                            // Text fields use the same empty-text fallback as the insert.
                            command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                            command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                            command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                            command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                            command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                            command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                            command.Parameters.AddWithValue("@ZoneID", exZoneId.HasValue ? Convert.ToInt32(exZoneId) : (object)selectedRow.ZoneID);
                            // With nothing selected, both the id and its sync id keep
                            // selectedRow's values.
                            command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId);
                            command.Parameters.AddWithValue("@ItemtypeId", selectedItem != null ? selectedItemTypeID : (object)selectedRow.ItemtypeId);
                            // Here the sync id falls back through ??, unlike the insert. A
                            // selected item type whose syncId is null therefore also keeps
                            // selectedRow.ExItemTypeSyncId.
                            command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId ?? selectedRow.ExItemTypeSyncId);
                            command.Parameters.AddWithValue("@ItemtypeName", selectedItem != null ? selectedItemTypeName : selectedRow.ItemtypeName);
                            command.Parameters.AddWithValue("@LocationId", locationID.HasValue ? Convert.ToInt32(locationID) : (object)selectedRow.LocationId);
                            // The sync ids are bound without the insert's DBNull substitution.
                            // Each one has already fallen back to selectedRow's value when its
                            // lookup came back empty.
                            command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId);
                            // selectedRow.SyncId is only the WHERE key here. If no row has that
                            // SyncId, the update changes nothing and raises no error.
                            command.Parameters.AddWithValue("@SyncId", selectedRow.SyncId);
                            command.Parameters.AddWithValue("@ManufactureId", ManufactureId.HasValue ? Convert.ToInt32(ManufactureId) : (object)selectedRow.ManufactureId);
                            command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId);
                            // CreatedBy is rewritten with selectedRow's own value so the creator
                            // is kept; only ModifiedBy becomes the current user.
                            command.Parameters.AddWithValue("@CreatedBy", selectedRow.CreatedBy);
                            command.Parameters.AddWithValue("@ModifiedBy", userId);
                            command.Parameters.AddWithValue("@SubcategoryId", 30);
                            // JobNo is always selectedRow's here, so the job chosen in FetchData
                            // never changes an existing row.
                            command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo);
                            command.Parameters.AddWithValue("@ExGroupClassId", groupClassId.HasValue ? Convert.ToInt32(groupClassId) : (object)selectedRow.ExGroupClassId);
                            command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId);
                            command.Parameters.AddWithValue("@ExZone2Id", exZone2Id.HasValue ? Convert.ToInt32(exZone2Id) : (object)selectedRow.ExZone2Id);
                            command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId);
                            command.Parameters.AddWithValue("@ExTypeId", exTypeId.HasValue ? Convert.ToInt32(exTypeId) : (object)selectedRow.ExTypeId);
                            command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId);
                            command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId) : (object)selectedRow.ExGasGroupId);
                            command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId);
                            command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId.HasValue ? Convert.ToInt32(CatNumberId) : (object)selectedRow.ExCatNumberId);
                            command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId);
                            command.Parameters.AddWithValue("@ExTRatingId", tRatingId.HasValue ? Convert.ToInt32(tRatingId) : (object)selectedRow.ExTRatingId);
                            command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId);
                            command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : (object)selectedRow.CertificationNumber);
                            command.Parameters.AddWithValue("@ExCertAuthorityId", certId.HasValue ? Convert.ToInt32(certId) : (object)selectedRow.ExCertAuthorityId);
                            command.Parameters.AddWithValue("@ExCertSyncId", certSyncId);
                            command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID) : (object)selectedRow.ExInspectTypeId);
                            command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID);
                            command.Parameters.AddWithValue("@ExIPNameId", IPNameId.HasValue ? Convert.ToInt32(IPNameId) : (object)selectedRow.ExIPNameId);
                            command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId);
                            // A picked date replaces the stored one, while an empty picker writes
                            // selectedRow's date back unchanged.
                            command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate.HasValue ? initialInspectionDate : (object)selectedRow.InitialInspectionDate);
                            command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate.HasValue ? remedialDate : (object)selectedRow.RemedialInspectionDate);
                            // The inspector uses the same conversion as the insert. A null
                            // SelectedValue keeps selectedRow.InspectorId.
                            command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : (object)selectedRow.InspectorId);
                            command.Parameters.AddWithValue("@ExPassFailId", exPassFailId.HasValue ? Convert.ToInt32(exPassFailId) : (object)selectedRow.ExPassFailId);
                            command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId);
                            // The row goes back to NOT SYNCED even if every value written equals
                            // what was stored.
                            command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                            // If no row matches the SyncId, nothing is written and no error is
                            // raised.
                            await command.ExecuteNonQueryAsync();
                        }
                    }

                    // This runs after either inner branch, and also when neither flag is set. It
                    // enables the detail tab and moves the tab control to index 1. The nonzero-id
                    // path below leaves the tabs unchanged.
                    Inspectiondetailtab.IsEnabled = true;
                    inspectionTabControl.SelectedIndex = 1;
                }
                else
                {
                    // A row that already has an id is matched on that id. No flag is checked, so
                    // this path runs whether isAdding or isEditing is set.
                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        // Like the other update, this path opens the connection synchronously.
                        connection.Open();





                        // Compared with the SyncId update, this SET list adds SyncId and drops
                        // ExItemInspectionId, which is the match key. SyncId is set from
                        // selectedRow.SyncId, so it is rewritten with its stored value, and the
                        // new sync id drawn above is not saved.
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

                        // selectedRow.ExItemInspectionId is nonzero on this branch, so the first
                        // parameter always takes it and ItemIdforImage is ignored. For example, a
                        // row with id 42 is updated where ExItemInspectionId = 42.
                        SQLiteCommand command = new SQLiteCommand(updateQuery, connection);

                        // Parameters

                        command.Parameters.AddWithValue("@ExItemInspectionId", selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                        // Blank text boxes keep selectedRow's values, as in the other two writes.
                        command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                        command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                        command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                        command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                        command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                        command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                        command.Parameters.AddWithValue("@ZoneID", exZoneId.HasValue ? Convert.ToInt32(exZoneId) : (object)selectedRow.ZoneID);
                        // Same rule as the other update: with nothing selected, the ids and
                        // their sync ids keep selectedRow's values.
                        command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId);
                        // The item type is written only when a selection exists. Otherwise the id
                        // and name stay as selectedRow's, regardless of the combo's text.
                        command.Parameters.AddWithValue("@ItemtypeId", selectedItem != null ? selectedItemTypeID : (object)selectedRow.ItemtypeId);
                        command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId ?? selectedRow.ExItemTypeSyncId);
                        command.Parameters.AddWithValue("@ItemtypeName", selectedItem != null ? selectedItemTypeName : selectedRow.ItemtypeName);

                        command.Parameters.AddWithValue("@LocationId", locationID.HasValue ? Convert.ToInt32(locationID) : (object)selectedRow.LocationId);

                        command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId);
                        // This only supplies the SET value for SyncId; the match uses
                        // ExItemInspectionId.
                        command.Parameters.AddWithValue("@SyncId", selectedRow.SyncId);
                        command.Parameters.AddWithValue("@ManufactureId", ManufactureId.HasValue ? Convert.ToInt32(ManufactureId) : (object)selectedRow.ManufactureId);

                        command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId);
                        // The creator is kept from selectedRow, and only the modifier becomes the
                        // logged-in user.
                        command.Parameters.AddWithValue("@CreatedBy", selectedRow.CreatedBy);
                        command.Parameters.AddWithValue("@ModifiedBy", userId);

                        // The fixed 30 overwrites whatever SubcategoryId the row held before.
                        command.Parameters.AddWithValue("@SubcategoryId", 30);
                        // The job number is always selectedRow's on this path too.
                        command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo);

                        command.Parameters.AddWithValue("@ExGroupClassId", groupClassId.HasValue ? Convert.ToInt32(groupClassId) : (object)selectedRow.ExGroupClassId);
                        command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId);
                        command.Parameters.AddWithValue("@ExZone2Id", exZone2Id.HasValue ? Convert.ToInt32(exZone2Id) : (object)selectedRow.ExZone2Id);
                        command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId);
                        command.Parameters.AddWithValue("@ExTypeId", exTypeId.HasValue ? Convert.ToInt32(exTypeId) : (object)selectedRow.ExTypeId);
                        command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId);
                        command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId) : (object)selectedRow.ExGasGroupId);
                        command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId);
                        command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId.HasValue ? Convert.ToInt32(CatNumberId) : (object)selectedRow.ExCatNumberId);
                        command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId);
                        command.Parameters.AddWithValue("@ExTRatingId", tRatingId.HasValue ? Convert.ToInt32(tRatingId) : (object)selectedRow.ExTRatingId);
                        command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId);

                        // The certification number keeps selectedRow's value when the box is
                        // empty.
                        command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : (object)selectedRow.CertificationNumber);

                        command.Parameters.AddWithValue("@ExCertAuthorityId", certId.HasValue ? Convert.ToInt32(certId) : (object)selectedRow.ExCertAuthorityId);
                        command.Parameters.AddWithValue("@ExCertSyncId", certSyncId);
                        command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID) : (object)selectedRow.ExInspectTypeId);
                        command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID);
                        command.Parameters.AddWithValue("@ExIPNameId", IPNameId.HasValue ? Convert.ToInt32(IPNameId) : (object)selectedRow.ExIPNameId);
                        command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId);
                        // Empty pickers write selectedRow's dates back rather than DBNull.
                        command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate.HasValue ? initialInspectionDate : (object)selectedRow.InitialInspectionDate);
                        command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate.HasValue ? remedialDate : (object)selectedRow.RemedialInspectionDate);
                        // The inspector conversion can throw here just as in the insert, and the
                        // exception is handled by the catch below.
                        command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : (object)selectedRow.InspectorId);
                        command.Parameters.AddWithValue("@ExPassFailId", exPassFailId.HasValue ? Convert.ToInt32(exPassFailId) : (object)selectedRow.ExPassFailId);
                        command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId);

                        // The status is reset so the row is picked up again as not synced.
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                        // If no row has this id, nothing changes and no error is raised.
                        await command.ExecuteNonQueryAsync();
                    }
                }


            }
            catch (Exception Ex)
            {
                // Exceptions from the connection, the commands, the conversions,
                // EditAddedRecordAsync or the tab switch land here and are shown as a fixed prefix
                // followed by Ex.Message. Nothing is rethrown and no finished write is undone; for
                // example, a successful insert stays even if EditAddedRecordAsync then fails.
                AnimatedMessageBox.ShowAnimatedMessageBox("Etregf" + Ex.Message);
            }








        }



    }
}
