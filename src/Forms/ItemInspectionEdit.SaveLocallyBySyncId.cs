/*
 * Writes edits made on the item inspection form back to the local SQLite table ExItemInspections,
 * matching the row by its sync id, and can look up a row's sync id from its inspection id.
 * SaveLocallyBySyncId first reads every lookup combo, date picker and text box into locals. An id
 * that has no usable selection, or a text that is empty, falls back to the matching value in
 * selectedRow, so most fields the user leaves untouched keep their stored values. A row with no
 * inspection id and no sync id is either updated, when isEditing is set, or handed to SaveLocally
 * and followed by an image upload. Any other row is updated directly. Every update marks the row
 * NOT SYNCED. GetSyncIdForInspectionIdAsync is a separate read that returns an empty string when
 * no sync id is stored.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.UserControls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        #region [Job Info Update certification number and AuthorityId]
        /// <summary>
        /// Reads the form and then writes to ExItemInspections by one of three paths, chosen by
        /// whether selectedRow has an inspection id and whether syncIdTextBox holds text. The
        /// method is async void, so callers cannot await it or observe its exceptions. The first
        /// path catches exceptions and shows them, while the last path does not. selectedRow must
        /// be set before this runs, because every fallback below reads from it, including the sync
        /// id fallbacks evaluated before any branch is chosen.
        /// </summary>
        public async void SaveLocallyBySyncId()
        {
            // Retrieve the job number from CmboJob field
            UserControls.FetchData fetchData = new UserControls.FetchData();
            // Convert.ToInt32 gives 0 for a null SelectedValue and throws for a value it cannot
            // convert. The combo read here belongs to a FetchData instance created just above, not
            // to a control already shown on this window.
            int jobNumber = Convert.ToInt32(fetchData.CmboJob.SelectedValue);

            // Get current DateTime in the desired format
            DateTime date = DateTime.Now;

            // Retrieve the logged-in user ID
            var userId = Classes.LoginModel.ID;

            // Retrieve the latest sync_id and increment it
            int newSyncId = await GetNextSyncIdAsync();

            // ItemType
            var selectedItem = CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList;
            // Extract details of the selected ItemType
            int selectedItemTypeID = selectedItem?.ItemTypeID ?? -1; // This will be ItemTypeID as an int
            // If a combo has no selection, its id column keeps the stored value through the
            // fallback below, and its sync id keeps selectedRow's.
            string ItemTypeSyncId = selectedItem?.syncId?.ToString(); // This will be the ItemType sync id as a string
            // The name is the combo's displayed text rather than a field of the selected item. It
            // is bound only when an item is actually selected; otherwise the stored ItemtypeName
            // is kept.
            string selectedItemTypeName = CombItemTypes.Text; // This will be ItemTypeName as a string

            // ManufactureId
            var selectedManufacturerID = CombManufactures.SelectedItem as ItemTypeManufactureResponse.ItemTypeManufacturer;
            // Each lookup below yields a nullable id and a sync id string. The id is null when the
            // combo has no selection or holds an item of another type, because the as cast yields
            // null; the sync id is then selectedRow's.
            int? ManufactureId = selectedManufacturerID?.ManufactureId;
            // The ?? also applies when an item is selected but its SyncId is null. In that case
            // the id comes from the new item while the sync id comes from selectedRow, so the two
            // can describe different manufacturers.
            string ManufactureSyncId = selectedManufacturerID?.SyncId?.ToString() ?? selectedRow.ExManufactureSyncId;

            // ExZone2Id
            var exzone2 = cbZone2.SelectedItem as ExZones2Response.Zones2List;
            // For example, with cbZone2 showing a zone whose ExZone2Id is 4, exZone2Id is 4 and
            // the sync id comes from that zone. With cbZone2 cleared, exZone2Id is null, the sync
            // id is selectedRow.ExZone2SyncId, and the ExZone2Id parameter below falls back to
            // selectedRow.ExZone2Id.
            int? exZone2Id = exzone2?.ExZone2Id;
            string exzone2SyncId = exzone2?.SyncId?.ToString() ?? selectedRow.ExZone2SyncId;

            // ExTypeId
            var exType = cbExType.SelectedItem as ExTypeResponse.ExTypeList;
            int? exTypeId = exType?.ExTypeId;
            string exTypeSyncId = exType?.SyncId?.ToString() ?? selectedRow.ExTypeSyncId;

            // ExGasGroupId
            var exGasGroup = cbGasGroup.SelectedItem as ExGasClassResponse.ExGasGroupList;
            int? exGasGroupId = exGasGroup?.ExGasGroupId;
            string gasGroupSyncId = exGasGroup?.SyncId?.ToString() ?? selectedRow.ExGasGroupSyncId;

            // ExZone
            var selectedZoneID = exZones?.SelectedItem as ZonesResponse.ExInspectionZoneList;
            // This is the only control read through ?. on the control itself. If exZones is null,
            // ZoneID and its sync id keep the stored values.
            int? exZoneId = selectedZoneID?.ZoneID;
            string exZoneSyncId = selectedZoneID?.SyncId?.ToString() ?? selectedRow.ExZoneSyncId;

            // Location Id
            var LocationId = CombLocations.SelectedItem as InternalRigLocationResponse.LocationList;
            // The location item exposes its id and sync id through lowercase members, unlike the
            // other lookup lists. Apart from that, the fallback works the same way.
            int? locationID = LocationId?.id; //This will be location id as int for rig
            string locationSyncId = LocationId?.syncId?.ToString() ?? selectedRow.ExLocationSyncId; //This will be the location sync id as a string

            // Gropup Class ID
            var exGroupClass = cbExGroupClass.SelectedItem as ExGroupClassResponse.GroupClassList;
            int? groupClassId = exGroupClass?.ExGroupClassId;
            string groupClassSyncId = exGroupClass?.SyncId?.ToString() ?? selectedRow.ExGroupClassSyncId;

            // Category Number ID
            var catNumber = cbCatNumber.SelectedItem as ExCatNumberResponse.ExCatNumberList;
            int? CatNumberId = catNumber?.ExCatNumberId;
            string CatNumberSyncId = catNumber?.SyncId?.ToString() ?? selectedRow.ExCatNumberSyncId;

            // ExTRatingId
            var exTRating = cbTRating.SelectedItem as ExTRatingResponse.ExTRatingList;
            int? tRatingId = exTRating?.ExTRatingId;
            string tRatingSyncId = exTRating?.SyncId?.ToString() ?? selectedRow.ExTRatingSyncId;

            // Certification Number
            var certificationNumber = txtCertificationNumber.Text;

            // Certifying Authority ID
            var certifyingAuthority = cbCertifyingAuthority.SelectedItem as ExCertifyingAuthorityResponse.ExCertificationAuthorityList;
            // Certifying authority follows the same pattern. The certification number it belongs
            // with is free text, and it falls back only when the box is empty.
            int? certId = certifyingAuthority?.ExCertAuthorityId;
            string certSyncId = certifyingAuthority?.SyncId?.ToString() ?? selectedRow.ExCertSyncId;

            // Inspection TYpe ID
            var inspectType = cbInspectType.SelectedItem as ExInspectTypeResponse.ExInspectTypeList;
            int? inspectTypeID = inspectType?.ExInspectTypeId;
            string inspectTypeSyncID = inspectType?.SyncId?.ToString() ?? selectedRow.ExInspectTypeSyncId;

            // IPName ID
            var ipName = cbIPName.SelectedItem as ExIPNameResponse.IPNameList;
            int? IPNameId = ipName?.ExIPNameId;
            string IPNameSyncId = ipName?.SyncId?.ToString() ?? selectedRow.ExIPNameSyncId;

            //Inspection Dates
            DateTime? initialInspectionDate = dpInitialInspectionDate.SelectedDate;
            // SelectedDate is null when no date is picked, and each date then keeps its stored
            // value. The inspector just below is read from SelectedValue, not SelectedItem. It
            // stays an object until it is converted to int when bound.
            DateTime? remedialDate = dpRemedialInspectionDate.SelectedDate;

            // InspectorID
            var inspector = cbInspectors.SelectedValue;

            // Pass Fail Condition
            var exCondition = cbCondition.SelectedItem as ExPassFailResponse.ExPassFailList;
            int? exPassFailId = exCondition?.ExPassFailId;
            string exPassFailSyncId = exCondition?.SyncId?.ToString() ?? selectedRow.ExPassFailSyncId;

            // Exclusive Textbx
            string exTagNumber = TxtExTagNumber.Text; ;
            string equipmentID = TxtEquipmentID.Text;
            string serialNumber = TxtSerialNumber.Text;
            string modelPartNumber = TxtModelPartNumber.Text;
            string layoutDrawingNumber = TxtLayoutDrawingNumber.Text;
            string haDrawingNumber2 = TxtHADrawingNumber2.Text;

            // The sync id shown on the form is the key the UPDATE statements use to find the row.
            // Its value also helps decide which path runs.
            string syncIdExisting = syncIdTextBox.Text;
            // This path runs only when both checks hold: the row has no server inspection id (0)
            // and the form shows no sync id. If either the id or the sync id is present, control
            // goes to the else branch below.
            if (selectedRow.ExItemInspectionId == 0 && syncIdExisting == "")
            {


                // First will save all the line to database, make sync id

                try
                {
                    // When isEditing is set, the row is updated in place with the same statement
                    // and parameters as the else branch. When it is not set, SaveLocally does the
                    // write, and images are then uploaded under ItemIdforImage or the row's own
                    // id.
                    if (isEditing)
                    {
                        // Each path opens its own connection and disposes it when the using block
                        // ends. No transaction spans the update.
                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();

                            // The WHERE clause matches on SyncId, not on ExItemInspectionId,
                            // because ExItemInspectionId is itself one of the columns being set.
                            // Every column in the SET list needs a matching parameter below, or
                            // SQLite binds it as NULL.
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

                            // ExItemInspectionId is set to ItemIdforImage when selectedRow has no
                            // id (0), and to selectedRow's id otherwise. For example, with
                            // selectedRow.ExItemInspectionId at 0 and ItemIdforImage at 57, the
                            // row gets 57.
                            using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                            {

                                // Add parameters
                                command.Parameters.AddWithValue("@ExItemInspectionId", selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                                // Each text column uses the typed text when it is non-empty and
                                // the stored text otherwise. With TxtExTagNumber blank and
                                // selectedRow.ExTagNumber holding a tag, the stored tag is written
                                // back unchanged.
                                command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                                command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                                command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                                command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                                command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                                command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                                // Convert.ToInt32 on a non-null int? returns its value. The
                                // nullable check therefore decides between the newly selected id
                                // and the stored one.
                                command.Parameters.AddWithValue("@ZoneID", exZoneId != null ? Convert.ToInt32(exZoneId) : selectedRow.ZoneID);
                                command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId);
                                // With no item type selected, the stored item type, its sync id
                                // and name are kept, as for the other ids.
                                command.Parameters.AddWithValue("@ItemtypeId", selectedItem != null ? selectedItemTypeID : selectedRow.ItemtypeId);
                                // This falls back when the selected item type has a null syncId,
                                // even though ItemtypeId above uses that item's id.
                                // selectedItemTypeID's -1 default is never written, because both
                                // id and name check selectedItem for null first.
                                command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId ?? selectedRow.ExItemTypeSyncId);
                                command.Parameters.AddWithValue("@ItemtypeName", selectedItem != null ? selectedItemTypeName : selectedRow.ItemtypeName);
                                command.Parameters.AddWithValue("@LocationId", locationID != null ? Convert.ToInt32(locationID) : selectedRow.LocationId);
                                command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId);
                                // The row is located by the text currently in syncIdTextBox.
                                // Whatever sync id that box holds decides which row changes.
                                command.Parameters.AddWithValue("@SyncId", syncIdExisting);
                                command.Parameters.AddWithValue("@ManufactureId", ManufactureId != null ? Convert.ToInt32(ManufactureId) : selectedRow.ManufactureId);
                                command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId);
                                // CreatedBy is overwritten with the current user on every save,
                                // the same as ModifiedBy, so it names the last editor rather than
                                // the creator.
                                command.Parameters.AddWithValue("@CreatedBy", userId);
                                command.Parameters.AddWithValue("@ModifiedBy", userId);
                                // SubcategoryId is always written as 30 on this path and in the
                                // else branch, regardless of what the row held before.
                                command.Parameters.AddWithValue("@SubcategoryId", 30); // Assuming a fixed value
                                // JobNo is copied from selectedRow, so an edit here never moves
                                // the item to another job.
                                command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo);
                                command.Parameters.AddWithValue("@ExGroupClassId", groupClassId != null ? Convert.ToInt32(groupClassId) : selectedRow.ExGroupClassId);
                                command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId);
                                command.Parameters.AddWithValue("@ExZone2Id", exZone2Id != null ? Convert.ToInt32(exZone2Id) : selectedRow.ExZone2Id);
                                command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId);
                                command.Parameters.AddWithValue("@ExTypeId", exTypeId != null ? Convert.ToInt32(exTypeId) : selectedRow.ExTypeId);
                                command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId);
                                command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId != null ? Convert.ToInt32(exGasGroupId) : selectedRow.ExGasGroupId);
                                command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId);
                                command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId != null ? Convert.ToInt32(CatNumberId) : selectedRow.ExCatNumberId);
                                command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId);
                                command.Parameters.AddWithValue("@ExTRatingId", tRatingId != null ? Convert.ToInt32(tRatingId) : selectedRow.ExTRatingId);
                                command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId);
                                command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber);
                                command.Parameters.AddWithValue("@ExCertAuthorityId", certId != null ? Convert.ToInt32(certId) : selectedRow.ExCertAuthorityId);
                                command.Parameters.AddWithValue("@ExCertSyncId", certSyncId);
                                command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID != null ? Convert.ToInt32(inspectTypeID) : selectedRow.ExInspectTypeId);
                                command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID);
                                command.Parameters.AddWithValue("@ExIPNameId", IPNameId != null ? Convert.ToInt32(IPNameId) : selectedRow.ExIPNameId);
                                command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId);
                                // Dates are passed as nullable DateTime values. A picked date
                                // replaces the stored one, and an unpicked date keeps whatever
                                // selectedRow held, including null.
                                command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate != null ? initialInspectionDate : selectedRow.InitialInspectionDate);
                                command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate != null ? remedialDate : selectedRow.RemedialInspectionDate);
                                // SelectedValue is converted with Convert.ToInt32, which throws if
                                // the combo's value member is not numeric. A null selection keeps
                                // the stored inspector.
                                command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId);
                                command.Parameters.AddWithValue("@ExPassFailId", exPassFailId != null ? Convert.ToInt32(exPassFailId) : selectedRow.ExPassFailId);
                                command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId);
                                // Each save resets the row to NOT SYNCED, which marks it as
                                // holding local changes not yet sent, whatever status it had
                                // before.
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");


                                // Execute the update query
                                await command.ExecuteNonQueryAsync();
                            }

                        }
                    }
                    else
                    {

                        // Save data locally
                        SaveLocally();

                        // Upload image to the server
                        await UploadImagesAsync(selectedRow.ExItemInspectionId == 0 ? ItemIdforImage :selectedRow.ExItemInspectionId);
                    }
                }
                catch (Exception Ex)
                {
                    // Failures from the update, from SaveLocally or from the upload on this path
                    // are reported in a message box. Once the box is shown, the method simply
                    // ends.
                    AnimatedMessageBox.ShowAnimatedMessageBox("Exception Error" + Ex.Message);
                }

            }
            else {
                // Proceed to update full data fields
                // Update existing record in the database
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    // This branch runs for any row with an inspection id or a shown sync id. It
                    // has no try/catch, so an exception here leaves the async void method
                    // unhandled by it.
                    connection.Open();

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

                    // The parameter list repeats the one in the isEditing path name for name and
                    // rule for rule. A column added to either query must be bound in both places.
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {

                        // Add parameters
                        command.Parameters.AddWithValue("@ExItemInspectionId", selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                        command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                        command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                        command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                        command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                        command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                        command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                        command.Parameters.AddWithValue("@ZoneID", exZoneId != null ? Convert.ToInt32(exZoneId) : selectedRow.ZoneID);
                        command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId);
                        command.Parameters.AddWithValue("@ItemtypeId", selectedItem != null ? selectedItemTypeID : selectedRow.ItemtypeId);
                        command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId ?? selectedRow.ExItemTypeSyncId);
                        command.Parameters.AddWithValue("@ItemtypeName", selectedItem != null ? selectedItemTypeName : selectedRow.ItemtypeName);
                        command.Parameters.AddWithValue("@LocationId", locationID != null ? Convert.ToInt32(locationID) : selectedRow.LocationId);
                        command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId);
                        // When selectedRow has an id but syncIdTextBox is blank, this still
                        // reaches this branch and matches rows by that blank text.
                        command.Parameters.AddWithValue("@SyncId", syncIdExisting);
                        command.Parameters.AddWithValue("@ManufactureId", ManufactureId != null ? Convert.ToInt32(ManufactureId) : selectedRow.ManufactureId);
                        command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId);
                        command.Parameters.AddWithValue("@CreatedBy", userId);
                        command.Parameters.AddWithValue("@ModifiedBy", userId);
                        command.Parameters.AddWithValue("@SubcategoryId", 30); // Assuming a fixed value
                        command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo);
                        command.Parameters.AddWithValue("@ExGroupClassId", groupClassId != null ? Convert.ToInt32(groupClassId) : selectedRow.ExGroupClassId);
                        command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId);
                        command.Parameters.AddWithValue("@ExZone2Id", exZone2Id != null ? Convert.ToInt32(exZone2Id) : selectedRow.ExZone2Id);
                        command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId);
                        command.Parameters.AddWithValue("@ExTypeId", exTypeId != null ? Convert.ToInt32(exTypeId) : selectedRow.ExTypeId);
                        command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId);
                        command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId != null ? Convert.ToInt32(exGasGroupId) : selectedRow.ExGasGroupId);
                        command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId);
                        command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId != null ? Convert.ToInt32(CatNumberId) : selectedRow.ExCatNumberId);
                        command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId);
                        command.Parameters.AddWithValue("@ExTRatingId", tRatingId != null ? Convert.ToInt32(tRatingId) : selectedRow.ExTRatingId);
                        command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId);
                        command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber);
                        command.Parameters.AddWithValue("@ExCertAuthorityId", certId != null ? Convert.ToInt32(certId) : selectedRow.ExCertAuthorityId);
                        command.Parameters.AddWithValue("@ExCertSyncId", certSyncId);
                        command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID != null ? Convert.ToInt32(inspectTypeID) : selectedRow.ExInspectTypeId);
                        command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID);
                        command.Parameters.AddWithValue("@ExIPNameId", IPNameId != null ? Convert.ToInt32(IPNameId) : selectedRow.ExIPNameId);
                        command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId);
                        command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate != null ? initialInspectionDate : selectedRow.InitialInspectionDate);
                        command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate != null ? remedialDate : selectedRow.RemedialInspectionDate);
                        command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId);
                        command.Parameters.AddWithValue("@ExPassFailId", exPassFailId != null ? Convert.ToInt32(exPassFailId) : selectedRow.ExPassFailId);
                        command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId);
                        // As on the first path, the row is marked NOT SYNCED whenever it is saved.
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");


                        // Execute the update query
                        await command.ExecuteNonQueryAsync();
                    }


                }
            }
            
        }
        #endregion
        #region [Sync Id Lookup]
        /// <summary>
        /// Looks up the sync id stored for an inspection id. It returns an empty string rather than
        /// null when there is no matching row or the column is NULL, so callers can test for
        /// string.Empty alone.
        /// </summary>
        private async Task<string> GetSyncIdForInspectionIdAsync(int inspectionId)
        {
            // Starting empty is what makes both the no-row case and the NULL case come back as the
            // same empty string.
            string syncId = string.Empty; // Initialize to empty in case no record is found

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                // The connection opens asynchronously here, unlike the synchronous Open calls in
                // SaveLocallyBySyncId.
                await connection.OpenAsync();

                // Construct SQL query to retrieve sync_id based on ExItemInspectionId
                string query = "SELECT SyncId FROM ExItemInspections WHERE ExItemInspectionId = @ExItemInspectionId";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExItemInspectionId", inspectionId);

                    // ExecuteScalarAsync returns the first column of the first row, or null when
                    // no row matches. If several rows share the inspection id, only one of them is
                    // read.
                    object result = await command.ExecuteScalarAsync();

                    // Check if result is not null or DBNull
                    if (result != null && result != DBNull.Value)
                    {
                        // A non-null result is turned into text with ToString, so a numeric SyncId
                        // comes back in its plain string form.
                        syncId = result.ToString();
                    }
                }
            }

            // Gives back the stored sync id, or the empty string set at the start when nothing was
            // found.
            return syncId;
        }
        #endregion
    }
}
