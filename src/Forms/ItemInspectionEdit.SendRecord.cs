/*
 * Sends one equipment inspection record from the form to the server's
 * saveExItemInspectionsForMobile endpoint, then copies it into the local SQLite ExItemInspections
 * table once the server replies with at least one SyncResponse. SendJsonDataAsync reads every
 * combo, date picker and text box first, falling back to values on selectedRow for lookups left
 * unset, then takes one of two paths chosen by the isEditing and isAdding fields. Editing posts
 * the record under its existing id and SyncId and updates the matching local row. Adding first
 * rejects a duplicate tag or serial number, posts with id 0 and a new sync id, inserts the row
 * under the server's EntityId, and calls EditAddedRecordAsync so the window switches to editing
 * that row. ItemIdforImage, selectedRow, isAdding and isEditing are shared with the rest of the
 * window and changed here, so later saves and the form reload depend on the order in which this
 * method sets them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.ExCatNumberResponse;
using static ExInspectionSurveyApp.APIResponses.ExCertifyingAuthorityResponse;
using static ExInspectionSurveyApp.APIResponses.ExGasClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExGroupClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExInspectTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExIPNameResponse;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using static ExInspectionSurveyApp.APIResponses.ExPassFailResponse;
using static ExInspectionSurveyApp.APIResponses.ExTRatingResponse;
using static ExInspectionSurveyApp.APIResponses.ExTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExZones2Response;
using static ExInspectionSurveyApp.APIResponses.InternalRigLocationResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ZonesResponse;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Properties;
using ExInspectionSurveyApp.UserControls;
using Newtonsoft.Json;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Collects the form, posts one record to the server, then mirrors it into SQLite. The edit
        /// path updates the existing row; the add path checks for duplicates and inserts a new row.
        /// The tab switch at the end happens only if nothing throws inside the try and the server
        /// accepts an add.
        /// </summary>
        public async Task SendJsonDataAsync()
        {
            // The job number comes from CmboJob on a FetchData instance created here, not from a
            // combo on this window. Convert.ToInt32 turns a null SelectedValue into 0 and throws
            // on a value that is not numeric. Only the add path uses it, as JobNo in both the
            // payload and the insert; the edit path keeps selectedRow.JobNo.
            FetchData fetchData = new FetchData();
            int selectedJobNumber = Convert.ToInt32(fetchData.CmboJob.SelectedValue);
            // Captured once, so the insert's CreatedOn and ModifiedOn get the same instant, taken
            // before the network round trip; the edit path's UPDATE writes neither column.
            DateTime now = DateTime.Now;
            // LoginModel.ID is sent as both CreatedBy and ModifiedBy on both paths and is written
            // locally as ModifiedBy; the local edit keeps selectedRow.CreatedBy instead.
            string UserCreateId = LoginModel.ID;

            // A new sync id is taken on both paths, before the try, so an exception here reaches
            // the caller rather than the catch below. Only the add path sends and stores it as
            // SyncId; the edit path keeps selectedRow.SyncId.
            int newSyncId = await GetNextSyncIdAsync();
            // NewItemSyncId keeps the new id as a string on the window after this method returns,
            // on the edit path as well.
            NewItemSyncId = newSyncId.ToString();

            // An as-cast gives null when nothing is selected or the item has another type, and
            // every later ?. and ?? in this method builds on that null.
            ItemTypeList selectedItem = CombItemTypes.SelectedItem as ItemTypeList;
            // With no item type selected, -1 is sent and stored by the add; the edit keeps the
            // item type on selectedRow, as it does for the other lookups.
            int selectedItemTypeID = selectedItem?.ItemTypeID ?? -1;
            // Stays null without a selection; the UPDATE then falls back to
            // selectedRow.ExItemTypeSyncId, while the INSERT stores NULL.
            string ItemTypeSyncId = selectedItem?.syncId?.ToString();
            // The combo text, not the bound item, supplies the name. The UPDATE keeps the stored
            // name when no item type is selected.
            string selectedItemTypeName = CombItemTypes.Text;

            // Each lookup below follows one pattern: the selected item's id as an int? that is
            // null without a selection, and its sync id as a string that falls back at once to the
            // matching sync id on selectedRow. The ids fall back later, inside each payload and
            // parameter, so an empty combo leaves both values taken from selectedRow. selectedRow
            // is read whenever a combo has no selection or its item has no sync id, on the add
            // path too, and a null selectedRow then throws here, outside the try.
            ItemTypeManufacturer selectedManufacturer = CombManufactures.SelectedItem as ItemTypeManufacturer;
            int? ManufactureId = selectedManufacturer?.ManufactureId;
            // Example: a selected manufacturer whose SyncId is 12 gives "12"; with no selection,
            // or an item whose SyncId is null, selectedRow.ExManufactureSyncId is used, and if
            // that is null too the parameters below store NULL.
            string ManufactureSyncId = selectedManufacturer?.SyncId?.ToString() ?? selectedRow.ExManufactureSyncId;
            Zones2List exzone2 = cbZone2.SelectedItem as Zones2List;
            int? exZone2Id = exzone2?.ExZone2Id;
            string exzone2SyncId = exzone2?.SyncId?.ToString() ?? selectedRow.ExZone2SyncId;

            ExTypeList exType = cbExType.SelectedItem as ExTypeList;
            int? exTypeId = exType?.ExTypeId;
            string exTypeSyncId = exType?.SyncId?.ToString() ?? selectedRow.ExTypeSyncId;

            ExGasGroupList exGasGroup = cbGasGroup.SelectedItem as ExGasGroupList;
            int? exGasGroupId = exGasGroup?.ExGasGroupId;
            string gasGroupSyncId = exGasGroup?.SyncId?.ToString() ?? selectedRow.ExGasGroupSyncId;

            // Unlike the other combos, exZones itself is null-checked, so a null exZones behaves
            // like an empty selection.
            ExInspectionZoneList selectedZoneID = exZones?.SelectedItem as ExInspectionZoneList;
            int? exZoneId = selectedZoneID?.ZoneID;
            string exZoneSyncId = selectedZoneID?.SyncId?.ToString() ?? selectedRow.ExZoneSyncId;

            LocationList LocationId = CombLocations.SelectedItem as LocationList;
            int? locationID = LocationId?.id;
            string locationSyncId = LocationId?.syncId?.ToString() ?? selectedRow.ExLocationSyncId;
            GroupClassList exGroupClass = cbExGroupClass.SelectedItem as GroupClassList;
            int? groupClassId = exGroupClass?.ExGroupClassId;
            string groupClassSyncId = exGroupClass?.SyncId?.ToString() ?? selectedRow.ExGroupClassSyncId;

            ExCatNumberList catNumber = cbCatNumber.SelectedItem as ExCatNumberList;
            int? CatNumberId = catNumber?.ExCatNumberId;
            string CatNumberSyncId = catNumber?.SyncId?.ToString() ?? selectedRow.ExCatNumberSyncId;


            ExTRatingList exTRating = cbTRating.SelectedItem as ExTRatingList;
            int? tRatingId = exTRating?.ExTRatingId;
            string tRatingSyncId = exTRating?.SyncId?.ToString() ?? selectedRow.ExTRatingSyncId;

            // An empty certification number falls back to selectedRow.CertificationNumber
            // everywhere it is used: both payloads as well as the UPDATE and the INSERT.
            string certificationNumber = txtCertificationNumber.Text;

            ExCertificationAuthorityList certifyingAuthority = cbCertifyingAuthority.SelectedItem as ExCertificationAuthorityList;
            int? certId = certifyingAuthority?.ExCertAuthorityId;
            string certSyncId = certifyingAuthority?.SyncId?.ToString() ?? selectedRow.ExCertSyncId;


            ExInspectTypeList inspectType = cbInspectType.SelectedItem as ExInspectTypeList;
            int? inspectTypeID = inspectType?.ExInspectTypeId;
            string inspectTypeSyncID = inspectType?.SyncId?.ToString() ?? selectedRow.ExInspectTypeSyncId;

            IPNameList ipName = cbIPName.SelectedItem as IPNameList;
            int? IPNameId = ipName?.ExIPNameId;
            string IPNameSyncId = ipName?.SyncId?.ToString() ?? selectedRow.ExIPNameSyncId;

            // A cleared picker gives null. The edit payload, the UPDATE and the add payload then
            // use selectedRow's date, but the local insert stores NULL.
            DateTime? initialInspectionDate = dpInitialInspectionDate.SelectedDate;
            DateTime? remedialDate = dpRemedialInspectionDate.SelectedDate;
            // SelectedValue is an object; when non-null it goes through Convert.ToInt32 at each
            // use, so it must hold something convertible to an int, or the conversion throws
            // inside the try and the catch reports it.
            var inspector = cbInspectors.SelectedValue;
            ExPassFailList exCondition = cbCondition.SelectedItem as ExPassFailList;
            int? exPassFailId = exCondition?.ExPassFailId;
            string exPassFailSyncId = exCondition?.SyncId?.ToString() ?? selectedRow.ExPassFailSyncId;

            // These six text values go into the add payload exactly as typed, empty strings
            // included, while the local insert replaces an empty one with selectedRow's value.
            string exTagNumber = TxtExTagNumber.Text;
            string equipmentID = TxtEquipmentID.Text;
            string serialNumber = TxtSerialNumber.Text;
            string modelPartNumber = TxtModelPartNumber.Text;
            string layoutDrawingNumber = TxtLayoutDrawingNumber.Text;
            string haDrawingNumber2 = TxtHADrawingNumber2.Text;
            // The box shows the new sync id before anything is sent, so it changes on the edit
            // path too and even when the send later fails.
            syncIdTextBox.Text = newSyncId.ToString();


            // From here on, failures in the HTTP call, JSON parsing, conversions or SQLite all end
            // in the catch below. It shows the message but does not undo a local write already
            // made.
            try
            {
                // isEditing is tested first, so it wins if both flags are set. With neither flag
                // set no request is made, and control goes straight to the success message and tab
                // switch after the branches.
                if (isEditing)
                {

                    //Edit Entity For Item
                    using (HttpClient client = new HttpClient())
                    {
                        // The endpoint is the configured base address with the path appended by
                        // plain string concatenation, so Settings.Default.IP supplies the scheme
                        // and host and the path is joined exactly as written.
                        var apiUrl = Settings.Default.IP + "/api/ExSurvey/saveExItemInspectionsForMobile";

                        // Create a payload using the selectedRow data
                        var payload = new
                        {
                            lstData = new ObservableCollection<ExItemInspectionsList>
                            {
                                    new ExItemInspectionsList
                                {
                                    // Each lookup whose combo has no selection (null id) falls
                                    // back to the value already on selectedRow, so leaving a combo
                                    // unset keeps the stored choice. An empty text field keeps the
                                    // stored text, as in the local row below.
                                    ExItemInspectionId = selectedRow.ExItemInspectionId,
                                    ExTagNumber = !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber,
                                    EquipmentID = !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID,
                                    LayoutDrawingNumber = !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber,
                                    HADrawingNumber2 = !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2,
                                    ModelPartNumber = !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber,
                                    SerialNumber = !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber,
                                    ZoneID = exZoneId.HasValue ? Convert.ToInt32(exZoneId.Value) : selectedRow.ZoneID,

                                    ItemtypeId = selectedItem != null ? selectedItemTypeID : selectedRow.ItemtypeId,
                                    LocationId = locationID.HasValue ? Convert.ToInt32(locationID.Value) : selectedRow.LocationId,
                                    SyncId = selectedRow.SyncId,
                                    ManufactureId = ManufactureId.HasValue ? Convert.ToInt32(ManufactureId.Value) : selectedRow.ManufactureId,
                                    CreatedBy = UserCreateId,
                                    ModifiedBy = UserCreateId,
                                    SubcategoryId = 30,
                                    JobNo = selectedRow.JobNo,
                                    ExGroupClassId = groupClassId.HasValue ? Convert.ToInt32(groupClassId.Value) : selectedRow.ExGroupClassId,
                                    ExZone2Id = exZone2Id.HasValue ? Convert.ToInt32(exZone2Id.Value) : selectedRow.ExZone2Id,
                                    ExTypeId = exTypeId.HasValue ? Convert.ToInt32(exTypeId.Value) : selectedRow.ExTypeId,
                                    ExGasGroupId = exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId.Value) : selectedRow.ExGasGroupId,
                                    ExCatNumberId = CatNumberId.HasValue ? Convert.ToInt32(CatNumberId.Value) : selectedRow.ExCatNumberId,
                                    ExTRatingId = tRatingId.HasValue ? Convert.ToInt32(tRatingId.Value) : selectedRow.ExTRatingId,
                                    CertificationNumber = !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber,
                                    ExCertAuthorityId = certId.HasValue ? Convert.ToInt32(certId.Value) : selectedRow.ExCertAuthorityId,
                                    ExInspectTypeId = inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID.Value) : selectedRow.ExInspectTypeId,
                                    ExIPNameId = IPNameId.HasValue ? Convert.ToInt32(IPNameId.Value) : selectedRow.ExIPNameId,
                                    InitialInspectionDate = initialInspectionDate.HasValue ? initialInspectionDate : selectedRow.InitialInspectionDate,
                                    RemedialInspectionDate = remedialDate.HasValue ? remedialDate : selectedRow.RemedialInspectionDate,
                                    InspectorId = inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId,
                                    ExPassFailId = exPassFailId.HasValue ? Convert.ToInt32(exPassFailId.Value) : selectedRow.ExPassFailId
                                }
                            }
                        };

                        // The anonymous wrapper serialises as an object whose lstData property is
                        // a one-element array, so the body is {"lstData":[{...}]} holding this
                        // single record.
                        string jsonPayload = JsonConvert.SerializeObject(payload);

                        // The body is sent as UTF-8 with the application/json content type.
                        StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                        // A failed connection or timeout throws here and goes to the catch, so
                        // nothing is written locally in that case.
                        HttpResponseMessage response = await client.PostAsync(apiUrl, content);



                        // A non-success status skips both the reply parsing and the local write,
                        // and shows the error.
                        if (response.IsSuccessStatusCode)
                        {
                            // The body is read only after a success status. A body that does not
                            // deserialise as a list of SyncResponse ends in the catch rather than
                            // in a message box.
                            string responseContent = await response.Content.ReadAsStringAsync();
                            var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                            // An empty list counts as a refusal: the same error text is shown,
                            // here with a success status code in it, and the local row is left as
                            // it was. The edit path only checks the count and never reads the
                            // entries.
                            if (responseObject.Count > 0)
                            {
                                // A connection is opened for this one save and closed when the
                                // using block ends, after the UPDATE has finished.
                                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    connection.Open();
                                    // Every column the form can change is rewritten, with
                                    // unchanged values taken from selectedRow, so the row matches
                                    // what was posted. CreatedBy keeps selectedRow's value, and
                                    // ItemtypeName and SyncStatus exist only locally. Example:
                                    // selectedRow id 0 and ItemIdforImage 0 make
                                    // @ExItemInspectionId 0, so the OR needs SyncId to match. With
                                    // id 57 the OR is already true, and the row is found by id
                                    // alone.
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

                                    SQLiteCommand command = new SQLiteCommand(updateQuery, connection);
                                    // A row whose ExItemInspectionId is still 0 is matched by
                                    // ItemIdforImage instead, which the add path sets from the
                                    // server's EntityId. When that is 0 too, the row is found by its
                                    // SyncId, as SaveLocally does, so other unsynced rows are left alone.
                                    command.Parameters.AddWithValue("@ExItemInspectionId", selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                                    // An empty text box keeps the stored value, matching what the
                                    // edit payload posted for the same field.
                                    command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                                    command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                                    command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                                    command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                                    command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                                    command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                                    // Lookup ids follow the payload's rule: a selection replaces
                                    // the stored id, none keeps it. Convert.ToInt32 on an int
                                    // leaves the value unchanged.
                                    command.Parameters.AddWithValue("@ZoneID", exZoneId.HasValue ? Convert.ToInt32(exZoneId.Value) : selectedRow.ZoneID);
                                    // The (object) cast gives both sides of ?? a common type;
                                    // without it, string and DBNull do not combine. A missing
                                    // selection keeps selectedRow's sync id; NULL is stored only
                                    // when that is unset too.
                                    command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId ?? (object)DBNull.Value);
                                    // Example: selecting item type 8 writes 8. With no selection
                                    // the stored id stays, where the add path would store -1.
                                    command.Parameters.AddWithValue("@ItemtypeId", selectedItem != null ? selectedItemTypeID : selectedRow.ItemtypeId);
                                    // This sync id falls back to selectedRow here rather than
                                    // where it was read, with the same result: the new selection
                                    // first, then the stored value, then NULL.
                                    command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId ?? selectedRow.ExItemTypeSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ItemtypeName", selectedItem != null ? selectedItemTypeName : selectedRow.ItemtypeName);
                                    command.Parameters.AddWithValue("@LocationId", locationID.HasValue ? Convert.ToInt32(locationID.Value) : selectedRow.LocationId);
                                    command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId ?? (object)DBNull.Value);
                                    // The stored SyncId is written back unchanged. It is also the
                                    // value the WHERE clause compares against when the id is 0.
                                    command.Parameters.AddWithValue("@SyncId", selectedRow.SyncId);
                                    command.Parameters.AddWithValue("@ManufactureId", ManufactureId.HasValue ? Convert.ToInt32(ManufactureId.Value) : selectedRow.ManufactureId);
                                    command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId ?? (object)DBNull.Value);
                                    // CreatedBy is kept from selectedRow locally, while the
                                    // payload sent the current user.
                                    command.Parameters.AddWithValue("@CreatedBy", selectedRow.CreatedBy);
                                    command.Parameters.AddWithValue("@ModifiedBy", UserCreateId);
                                    command.Parameters.AddWithValue("@SubcategoryId", 30);
                                    // An edit never changes JobNo; it always comes from
                                    // selectedRow here and in the payload.
                                    command.Parameters.AddWithValue("@JobNo", selectedRow.JobNo);
                                    command.Parameters.AddWithValue("@ExGroupClassId", groupClassId.HasValue ? Convert.ToInt32(groupClassId.Value) : selectedRow.ExGroupClassId);
                                    command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExZone2Id", exZone2Id.HasValue ? Convert.ToInt32(exZone2Id.Value) : selectedRow.ExZone2Id);
                                    command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExTypeId", exTypeId.HasValue ? Convert.ToInt32(exTypeId.Value) : selectedRow.ExTypeId);
                                    command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId.Value) : selectedRow.ExGasGroupId);
                                    command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId.HasValue ? Convert.ToInt32(CatNumberId.Value) : selectedRow.ExCatNumberId);
                                    command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExTRatingId", tRatingId.HasValue ? Convert.ToInt32(tRatingId.Value) : selectedRow.ExTRatingId);
                                    command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber);
                                    command.Parameters.AddWithValue("@ExCertAuthorityId", certId.HasValue ? Convert.ToInt32(certId.Value) : selectedRow.ExCertAuthorityId);
                                    command.Parameters.AddWithValue("@ExCertSyncId", certSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID.Value) : selectedRow.ExInspectTypeId);
                                    command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExIPNameId", IPNameId.HasValue ? Convert.ToInt32(IPNameId.Value) : selectedRow.ExIPNameId);
                                    command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId ?? (object)DBNull.Value);
                                    // Unlike the insert, a cleared picker keeps the stored date
                                    // here rather than writing NULL.
                                    command.Parameters.AddWithValue("@InitialInspectionDate", initialInspectionDate.HasValue ? initialInspectionDate : selectedRow.InitialInspectionDate);
                                    command.Parameters.AddWithValue("@RemedialInspectionDate", remedialDate.HasValue ? remedialDate : selectedRow.RemedialInspectionDate);
                                    // With no inspector selected, the stored InspectorId is kept.
                                    command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId);
                                    command.Parameters.AddWithValue("@ExPassFailId", exPassFailId.HasValue ? Convert.ToInt32(exPassFailId.Value) : selectedRow.ExPassFailId);
                                    command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId ?? (object)DBNull.Value);
                                    // A row without a server id stays NOT SYNCED, so that Sync
                                    // writes that id into it, its pictures and its corrective
                                    // actions.
                                    command.Parameters.AddWithValue("@SyncStatus", selectedRow.ExItemInspectionId == 0 && ItemIdforImage == 0 ? "NOT SYNCED" : "SYNCED");

                                    // If no row matches, the statement changes nothing and raises
                                    // no error.
                                    await command.ExecuteNonQueryAsync();


                                }
                            }
                            else
                            {
                                // This message appears when the server returns an empty list. The
                                // return skips the success message and the tab switch, so the form
                                // stays as it is.
                                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                                return;
                            }

                        }
                        else
                        {
                            // The text joins "Error" and the status code with no space between
                            // them; for example, an HTTP 500 reply shows ErrorInternalServerError
                            // followed by the reason phrase.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                            return;
                        }
                    }
                }
                else if (isAdding)
                {


                    // The duplicate checks run before any request is made, tag number first and
                    // then serial number. The first match shows its message and returns without
                    // posting or writing anything. Empty values are passed to the checks as they
                    // are.
                    if (await ExTagNumberExistsAsync(exTagNumber))
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("This Ex Tag Number already exists!");
                        return;
                    }
                    if (await SerialNumberExistsAsync(serialNumber))
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("This Serial Number already exists!");
                        return;
                    }
                    // Same endpoint and payload shape as the edit path; only the field values
                    // differ.
                    using (HttpClient client = new HttpClient())
                    {
                        var apiUrl = Settings.Default.IP + "/api/ExSurvey/saveExItemInspectionsForMobile";

                        // Create a payload using the selectedRow data
                        var payload = new
                        {
                            lstData = new ObservableCollection<ExItemInspectionsList>
                            {
                                    new ExItemInspectionsList
                                {
                                    // The record is posted with id 0 and the sync id taken at the
                                    // start. The reply's EntityId, not this 0, becomes the local
                                    // row's id.
                                    ExItemInspectionId = 0,
                                    ExTagNumber = exTagNumber,
                                    EquipmentID = equipmentID,
                                    LayoutDrawingNumber = layoutDrawingNumber,
                                    HADrawingNumber2 = haDrawingNumber2,
                                    ModelPartNumber = modelPartNumber,
                                    SerialNumber = serialNumber,
                                    ZoneID = exZoneId.HasValue ? Convert.ToInt32(exZoneId.Value) : selectedRow.ZoneID,

                                    ItemtypeId = Convert.ToInt32(selectedItemTypeID),
                                    LocationId = locationID.HasValue ? Convert.ToInt32(locationID.Value) : selectedRow.LocationId,
                                    SyncId = newSyncId.ToString(),
                                    ManufactureId = ManufactureId.HasValue ? Convert.ToInt32(ManufactureId.Value) : selectedRow.ManufactureId,
                                    CreatedBy = UserCreateId,
                                    ModifiedBy = UserCreateId,
                                    SubcategoryId = 30,
                                    JobNo = selectedJobNumber,
                                    ExGroupClassId = groupClassId.HasValue ? Convert.ToInt32(groupClassId.Value) : selectedRow.ExGroupClassId,
                                    ExZone2Id = exZone2Id.HasValue ? Convert.ToInt32(exZone2Id.Value) : selectedRow.ExZone2Id,
                                    ExTypeId = exTypeId.HasValue ? Convert.ToInt32(exTypeId.Value) : selectedRow.ExTypeId,
                                    ExGasGroupId = exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId.Value) : selectedRow.ExGasGroupId,
                                    ExCatNumberId = CatNumberId.HasValue ? Convert.ToInt32(CatNumberId.Value) : selectedRow.ExCatNumberId,
                                    ExTRatingId = tRatingId.HasValue ? Convert.ToInt32(tRatingId.Value) : selectedRow.ExTRatingId,
                                    CertificationNumber = !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber,
                                    ExCertAuthorityId = certId.HasValue ? Convert.ToInt32(certId.Value) : selectedRow.ExCertAuthorityId,
                                    ExInspectTypeId = inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID.Value) : selectedRow.ExInspectTypeId,
                                    ExIPNameId = IPNameId.HasValue ? Convert.ToInt32(IPNameId.Value) : selectedRow.ExIPNameId,
                                    InitialInspectionDate = initialInspectionDate.HasValue ? initialInspectionDate : selectedRow.InitialInspectionDate,
                                    RemedialInspectionDate = remedialDate.HasValue ? remedialDate : selectedRow.RemedialInspectionDate,
                                    InspectorId = inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId,
                                    ExPassFailId = exPassFailId.HasValue ? Convert.ToInt32(exPassFailId.Value) : selectedRow.ExPassFailId
                                }
                            }
                        };

                        // Serialised the same way as the edit payload, as a one-element lstData
                        // array.
                        string jsonPayload = JsonConvert.SerializeObject(payload);

                        StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                        // As on the edit path, a network failure throws into the catch and no
                        // local row is created.
                        HttpResponseMessage response = await client.PostAsync(apiUrl, content);



                        // Only a success status followed by at least one reply entry leads to the
                        // local insert.
                        if (response.IsSuccessStatusCode)
                        {
                            string responseContent = await response.Content.ReadAsStringAsync();
                            var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                            if (responseObject.Count > 0)
                            {
                                // Only the first reply entry is used. Its EntityId and SyncId
                                // drive the insert and the follow-up update, and any further
                                // entries are ignored.
                                var res = responseObject[0];
                                // ItemIdforImage is set before the local insert and outlives this
                                // call. The edit path's WHERE fallback reads it.
                                ItemIdforImage = res.EntityId;
                                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    connection.Open();

                                    // Every column is filled from the form, with empty text and
                                    // unselected lookups taking selectedRow's values. The
                                    // exceptions are the item type, the two dates, JobNo, SyncId
                                    // and CreatedBy, which here have no such fallback.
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

                                    SQLiteCommand command = new SQLiteCommand(query, connection);
                                    // Example: a reply with EntityId 57 inserts the row with id
                                    // 57, and EditAddedRecordAsync then loads it with that id, so
                                    // a later UPDATE matches it by id. With EntityId 0 the row
                                    // gets id 0, and later edits fall back to the SyncId match.
                                    command.Parameters.AddWithValue("@ExItemInspectionId", ItemIdforImage);
                                    command.Parameters.AddWithValue("@ExTagNumber", !string.IsNullOrEmpty(exTagNumber) ? exTagNumber : selectedRow.ExTagNumber);
                                    command.Parameters.AddWithValue("@EquipmentID", !string.IsNullOrEmpty(equipmentID) ? equipmentID : selectedRow.EquipmentID);
                                    command.Parameters.AddWithValue("@LayoutDrawingNumber", !string.IsNullOrEmpty(layoutDrawingNumber) ? layoutDrawingNumber : selectedRow.LayoutDrawingNumber);
                                    command.Parameters.AddWithValue("@HADrawingNumber2", !string.IsNullOrEmpty(haDrawingNumber2) ? haDrawingNumber2 : selectedRow.HADrawingNumber2);
                                    command.Parameters.AddWithValue("@ModelPartNumber", !string.IsNullOrEmpty(modelPartNumber) ? modelPartNumber : selectedRow.ModelPartNumber);
                                    command.Parameters.AddWithValue("@SerialNumber", !string.IsNullOrEmpty(serialNumber) ? serialNumber : selectedRow.SerialNumber);
                                    command.Parameters.AddWithValue("@ZoneID", exZoneId.HasValue ? Convert.ToInt32(exZoneId.Value) : selectedRow.ZoneID);
                                    command.Parameters.AddWithValue("@ExZoneSyncId", exZoneSyncId ?? (object)DBNull.Value);
                                    // With no item type selected this stores -1, a NULL sync id,
                                    // and the combo's text as the name.
                                    command.Parameters.AddWithValue("@ItemtypeId", selectedItemTypeID);
                                    command.Parameters.AddWithValue("@ExItemTypeSyncId", ItemTypeSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ItemtypeName", selectedItemTypeName);
                                    command.Parameters.AddWithValue("@LocationId", locationID.HasValue ? Convert.ToInt32(locationID.Value) : selectedRow.LocationId);
                                    command.Parameters.AddWithValue("@ExLocationSyncId", locationSyncId ?? (object)DBNull.Value);
                                    // EditAddedRecordAsync uses this new sync id to find the row
                                    // again right after the insert.
                                    command.Parameters.AddWithValue("@SyncId", newSyncId.ToString());
                                    command.Parameters.AddWithValue("@ManufactureId", ManufactureId.HasValue ? Convert.ToInt32(ManufactureId.Value) : selectedRow.ManufactureId);
                                    command.Parameters.AddWithValue("@ExManufactureSyncId", ManufactureSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@CreatedBy", UserCreateId);
                                    command.Parameters.AddWithValue("@ModifiedBy", UserCreateId);
                                    // Both stamps use the time captured at the start of the
                                    // method, not the time of the insert.
                                    command.Parameters.AddWithValue("@CreatedOn", now);
                                    command.Parameters.AddWithValue("@ModifiedOn", now);
                                    command.Parameters.AddWithValue("@SubcategoryId", 30);
                                    // The job comes from the FetchData combo read at the start,
                                    // not from selectedRow.
                                    command.Parameters.AddWithValue("@JobNo", selectedJobNumber);
                                    command.Parameters.AddWithValue("@ExGroupClassId", groupClassId.HasValue ? Convert.ToInt32(groupClassId.Value) : selectedRow.ExGroupClassId);
                                    command.Parameters.AddWithValue("@ExGroupClassSyncId", groupClassSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExZone2Id", exZone2Id.HasValue ? Convert.ToInt32(exZone2Id.Value) : selectedRow.ExZone2Id);
                                    command.Parameters.AddWithValue("@ExZone2SyncId", exzone2SyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExTypeId", exTypeId.HasValue ? Convert.ToInt32(exTypeId.Value) : selectedRow.ExTypeId);
                                    command.Parameters.AddWithValue("@ExTypeSyncId", exTypeSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExGasGroupId", exGasGroupId.HasValue ? Convert.ToInt32(exGasGroupId.Value) : selectedRow.ExGasGroupId);
                                    command.Parameters.AddWithValue("@ExGasGroupSyncId", gasGroupSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExCatNumberId", CatNumberId.HasValue ? Convert.ToInt32(CatNumberId.Value) : selectedRow.ExCatNumberId);
                                    command.Parameters.AddWithValue("@ExCatNumberSyncId", CatNumberSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExTRatingId", tRatingId.HasValue ? Convert.ToInt32(tRatingId.Value) : selectedRow.ExTRatingId);
                                    command.Parameters.AddWithValue("@ExTRatingSyncId", tRatingSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@CertificationNumber", !string.IsNullOrEmpty(certificationNumber) ? certificationNumber : selectedRow.CertificationNumber);
                                    command.Parameters.AddWithValue("@ExCertAuthorityId", certId.HasValue ? Convert.ToInt32(certId.Value) : selectedRow.ExCertAuthorityId);
                                    command.Parameters.AddWithValue("@ExCertSyncId", certSyncId ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExInspectTypeId", inspectTypeID.HasValue ? Convert.ToInt32(inspectTypeID.Value) : selectedRow.ExInspectTypeId);
                                    command.Parameters.AddWithValue("@ExInspectTypeSyncId", inspectTypeSyncID ?? (object)DBNull.Value);
                                    command.Parameters.AddWithValue("@ExIPNameId", IPNameId.HasValue ? Convert.ToInt32(IPNameId.Value) : selectedRow.ExIPNameId);
                                    command.Parameters.AddWithValue("@ExIPNameSyncId", IPNameSyncId ?? (object)DBNull.Value);
                                    // Here a cleared picker stores NULL, while the add payload
                                    // fell back to selectedRow's date.
                                    command.Parameters.AddWithValue("@InitialInspectionDate", (object)initialInspectionDate ?? DBNull.Value);
                                    command.Parameters.AddWithValue("@RemedialInspectionDate", (object)remedialDate ?? DBNull.Value);
                                    command.Parameters.AddWithValue("@InspectorId", inspector != null ? Convert.ToInt32(inspector) : selectedRow.InspectorId);
                                    command.Parameters.AddWithValue("@ExPassFailId", exPassFailId.HasValue ? Convert.ToInt32(exPassFailId.Value) : selectedRow.ExPassFailId);
                                    command.Parameters.AddWithValue("@ExPassFailSyncId", exPassFailSyncId ?? (object)DBNull.Value);
                                    // The row is written as SYNCED because the server has already
                                    // accepted the record by this point.
                                    command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                    // A SQLite error here goes to the catch after the server has
                                    // already stored the record, which leaves the server with a
                                    // record that has no local row.
                                    await command.ExecuteNonQueryAsync();
                                }
                                // Runs after the insert's connection has closed, with the reply's
                                // SyncId and the EntityId, and is called without await.
                                UpdateExItemIdInDatabase(res.SyncId, ItemIdforImage);
                                // The window now holds the record just added, so the reload below
                                // and a later save use its values and JobNo.
                                await EditAddedRecordAsync(newSyncId.ToString());
                            }
                            else
                            {
                                // An empty reply list after a success status shows the error, adds
                                // nothing locally, and leaves the window in add mode.
                                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                                return;
                            }
                        }
                        else
                        {
                            // A refused add shows the error and leaves the form as it is.
                            AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                            return;
                        }
                    }
                }



                // Reached after an edit or an add that the server accepted completes without an
                // exception.
                AnimatedMessageBox.ShowAnimatedMessageBox("Sent, Data Sent to Server");
                // The detail tab is enabled only here, so every early return above leaves it as it
                // was.
                Inspectiondetailtab.IsEnabled = true;
                // Index 1 selects the second tab of inspectionTabControl.
                inspectionTabControl.SelectedIndex = 1;
                // On the add path selectedRow is now the record just added, so the form is
                // refilled from it.
                FetchDataForUpdate(ItemIdforImage);
            }
            catch (Exception ex)
            {
                // Only ex.Message is shown, and the success message and tab switch are skipped. A
                // local write finished before the exception remains, and if EditAddedRecordAsync
                // had not completed, the window stays in add mode.
                MyMessage.Show("Exception", ex.Message, "Error");
            }       
        }

        /// <summary>
        /// Loads the row just added into selectedRow and puts the window in edit mode, so a further
        /// Save updates that row rather than adding it again.
        /// </summary>
        private async Task EditAddedRecordAsync(string syncId)
        {
            // The row is reloaded by SyncId from SQLite instead of being built from the form, so
            // selectedRow carries the id and values the insert actually stored. If no row has that
            // SyncId, indexing [0] throws before the flags change, and SendJsonDataAsync's catch
            // reports it; if several match, the first mapped row is used.
            selectedRow = ExItemInspectionsResponse.MapDataTableToRoot(await GetDataTableAsync("SELECT * FROM ExItemInspections WHERE SyncId = @SyncId", new SQLiteParameter("@SyncId", syncId))).InspectionItems[0];
            // Both flags change together after selectedRow is set, so the next call to
            // SendJsonDataAsync takes the edit branch for this row.
            isAdding = false;
            isEditing = true;
            Checker = 0;
        }
    }
}
