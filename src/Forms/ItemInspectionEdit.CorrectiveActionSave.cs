/*
 * Saves a corrective action for the inspection open in this window, then stores its pictures. The
 * action is checked against the form first: a status, an observation or a recommendation, and a
 * criticality. With a connection it is posted to the server, and the server's EntityId becomes
 * CarIdforImage and is written into a local SQLite Corrective_Actions row. Without one, only the
 * local row is written. UploadImagesAsyncForCorrective runs after the action row is saved and
 * reads the same window fields (selectedRow, NewItemSyncId, CarIdforImage,
 * SelectedCorrectiveImages); GetMaxSyncIdAsync separately reports the highest SyncId in
 * ExItemInspections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using ExInspectionSurveyApp.Classes;
using System.Windows;
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.UserControls;
using Newtonsoft.Json;
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using ClosedXML.Excel;
using System.Net.Http;
using System.Security.Policy;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionResponse;
using System.Windows.Controls.Primitives;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionsPicturesResponse;


namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Returns the highest SyncId in ExItemInspections, or null when the table has no rows or
        /// every SyncId is NULL, since SQL MAX then yields NULL. A connection is opened and
        /// disposed just for this one query.
        /// </summary>
        public static async Task<int?> GetMaxSyncIdAsync()
        {
            int? maxSyncId = null;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = "SELECT MAX(SyncId) FROM ExItemInspections";
                    object result = await command.ExecuteScalarAsync();
                    // ExecuteScalar returns DBNull.Value for a NULL aggregate, and Convert.ToInt32
                    // throws on DBNull, so this check is what leaves maxSyncId null for an empty
                    // table.
                    if (result != DBNull.Value)
                    {
                        maxSyncId = Convert.ToInt32(result);
                    }
                }
            }
            return maxSyncId;
        }

        /// <summary>
        /// Saves the corrective action for the selected inspection. When the internet check passes,
        /// the record is posted to the server, and the local row is then inserted or updated as
        /// SYNCED, or NOT SYNCED while its inspection has no server id. Otherwise only the local
        /// row is written, as NOT SYNCED. In both cases the selected pictures are stored next,
        /// then the list is refreshed and the window closes.
        /// </summary>
        public async Task SendJsonDataAsyncForCorrectiveActions()
        {
            // Captured once so CreatedOn and ModifiedOn hold the same instant in the server
            // payload and in the local row.
            DateTime date = DateTime.Now;
            string userId = LoginModel.ID;
            // Fetched before any validation. It is used only when no SyncId is found for this
            // inspection's action, that is, for a new action.
            int newSyncId = await helperClass.GetNextSyncIdAsyncForCorrectiveActions();


            // Existing rows keep this SyncId on update, and it also serves as a lookup key when
            // the inspection has no positive id. The action is found through the inspection's own
            // sync id, which is NewItemSyncId for an inspection just added offline.
            string existingSyncId = await GetSyncIdByExItemInspectionSyncIdAsync((selectedRow.SyncId != null) ? selectedRow.SyncId : NewItemSyncId);


            var selectedItem = CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList;
            // With no item type selected, the null-conditional chain gives -1 rather than
            // throwing.
            int selectedItemTypeID = selectedItem?.ItemTypeID ?? -1;

            // Both texts are read before validation, so the checks below and the saved values see
            // the same strings.
            string observationText = Observationtxt.Text;
            string recommendedActions = txtRecommendedActions.Text;
            // A status must be selected; without one the save stops here, before the cast.
            if (cmboCorrectiveStatus.SelectedValue == null)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Observation, Recommendations and Status is mendatory!");
                return;
            }
            // SelectedValue must hold a boxed int for this cast. The cast runs before the try
            // block, so a failure here is not handled by the catch at the end of the method.
            int selectedStatusId = (int)cmboCorrectiveStatus.SelectedValue;


            // A non-zero ItemIdforImage wins over the selected row. For example, ItemIdforImage 0
            // and selectedRow.ExItemInspectionId 57 give 57. A value of 0 or less later makes the
            // lookups key on SyncId instead.
            int CorrectiveExItemInspectionId = (ItemIdforImage != 0) ? ItemIdforImage : selectedRow.ExItemInspectionId;
            FetchData fetchData = new FetchData();


            // The save stops only when both texts are empty. An observation of "x" with an empty
            // recommendation passes.
            if (string.IsNullOrEmpty(observationText) && string.IsNullOrEmpty(recommendedActions))
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Observation, Recommendations and Status is mendatory!");
                return;
            }

            // Both null and 0 count as no criticality, so the fallback to 0 used later is never
            // reached from here.
            if (selectedCriticalityId == null || selectedCriticalityId == 0)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Please select a Criticality.");
                return;
            }

            try
            {
                // This single check picks the whole path. Online posts first and writes locally
                // only after a successful reply; offline writes locally at once.
                if (InternetChecker.CheckForInternetConnection())
                {
                    HttpClient client = new HttpClient();
                    // The server address comes from the IP application setting, so the setting
                    // must hold a scheme and host with no trailing slash for this path to join
                    // correctly.
                    string apiUrl = Properties.Settings.Default.IP + "/api/correctiveActions/saveCorrectiveActions";


                    // The server receives a one-element list under "list". An existing action is
                    // sent with its own CarID and SyncId, so the server updates it; a new one goes
                    // with CarID 0 and a new SyncId. The server's id for the record comes back as
                    // EntityId. ExItemInspectionSyncId falls back to NewItemSyncId when the
                    // selected row has no SyncId yet.
                    System.Data.DataTable existingAction = await GetDataTableAsync("SELECT CarID FROM Corrective_Actions WHERE SyncId = @SyncId", new SQLiteParameter("@SyncId", existingSyncId));
                    // Resolves to 0 when no local action has existingSyncId or its CarID is NULL,
                    // so the server treats the record as new.
                    int existingActionCarId = existingAction.Rows.Count > 0 && existingAction.Rows[0]["CarID"] != DBNull.Value ? Convert.ToInt32(existingAction.Rows[0]["CarID"]) : 0;
                    // Anonymous object, so the JSON body is an object with a single "list"
                    // property holding the array.
                    var payload = new
                    {
                        list = new ObservableCollection<CorrectiveActionResponse.CorrectiveActionList>
                            {
                               new CorrectiveActionResponse.CorrectiveActionList
                                {
                                    CarID = existingActionCarId,
                                    SyncId = existingSyncId.Any() ? existingSyncId : newSyncId.ToString(),
                                    JobNo = Validations.ComboJobID,
                                    ItemId = null,
                                    ExItemInspectionId = CorrectiveExItemInspectionId,
                                    Observation = observationText,
                                    RecomendedActions = recommendedActions,
                                    Status = selectedStatusId,
                                    CriticalityId = selectedCriticalityId ?? 0,
                                    Comments = "",
                                    CreatedOn = date,
                                    ModifiedOn = date,
                                    ImageBase64 = "",
                                    IsDeleted = false,
                                    ActiveSince = null,
                                    CreatedById = LoginModel.ID,
                                    ModifiedById = LoginModel.ID,
                                    CreatedByName = LoginModel.Username,
                                    ModifiedByName = LoginModel.Username,
                                    ExItemInspectionSyncId = (selectedRow.SyncId != null) ? selectedRow.SyncId : NewItemSyncId
                                }
                            }
                    };

                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    // A network failure throws here and lands in the catch below, before anything
                    // is written locally.
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // The reply is read as a list of SyncResponse. Only its first element is
                        // used, since one record was sent.
                        var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        // A successful status with an empty list stores nothing and shows the
                        // status code, and the window stays open.
                        if (responseObject.Count > 0)
                        {

                            SyncResponse res = responseObject[0]; // Get the first response object
           
                            // This server id becomes the CarID of the local action row and of
                            // every picture stored afterwards.
                            CarIdforImage = res.EntityId;

                           

                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                connection.Open();
                                using (SQLiteCommand command = new SQLiteCommand(connection))
                                {
                                    string query;
                                    string sendParameter;

                                    // A positive inspection id means the row is matched by
                                    // ExItemInspectionId. Otherwise it is matched by its own
                                    // SyncId, using existingSyncId.
                                    if(CorrectiveExItemInspectionId > 0)
                                    {
                                        // ExecuteScalar returns null when no row matches, which
                                        // leads to the INSERT branch. A matching row whose CarID
                                        // is still 0 also counts as existing, so it is updated
                                        // rather than added a second time.
                                        query = "SELECT CarID FROM Corrective_Actions WHERE ExItemInspectionId = @ExItemInspectionId";
                                        sendParameter = CorrectiveExItemInspectionId.ToString();
                                    }
                                    else
                                    {
                                        // The parameter name is reused, but here it carries the
                                        // action's own SyncId, not an inspection id.
                                        query = "SELECT Id FROM Corrective_Actions WHERE SyncId = @ExItemInspectionId";
                                        sendParameter = existingSyncId;
                                    }

                                    command.CommandText = query;
                                    command.Parameters.AddWithValue("@ExItemInspectionId", sendParameter);
                                    
                                    
                                    object result = command.ExecuteScalar();
                                    // Only a found row gives a value. For example, no row for
                                    // inspection 57 gives null, and a new row is inserted.
                                    int? existingId = result != null ? Convert.ToInt32(result) : (int?)null;

                                    if (existingId.HasValue)
                                    {
                                        // The UPDATE key is the inspection id when it is non-zero,
                                        // otherwise the inspection's sync id, through which the
                                        // action's own SyncId used by the lookup was found.
                                        if (CorrectiveExItemInspectionId != 0)
                                        {

                                            // The UPDATE leaves CreatedOn, CreatedById,
                                            // CreatedByName and ExItemInspectionId as first saved,
                                            // so only the modification fields change.
                                            command.CommandText = @"
                            UPDATE Corrective_Actions SET
                                CarID = @CarID,
                                SyncId = @SyncId,
                                JobNo = @JobNo,
                                ItemID = @ItemID,
                                Observation = @Observation,
                                RecomendedActions = @RecomendedActions,
                                Status = @Status,
                                CriticalityId = @CriticalityId,
                                Comments = @Comments,
                                ModifiedOn = @ModifiedOn,
                                ImageBase64 = @ImageBase64,
                                IsDeleted = @IsDeleted,
                                ActiveSince = @ActiveSince,
                                ModifiedById = @ModifiedById,
                                ModifiedByName = @ModifiedByName,
                                SyncStatus = @SyncStatus
                            WHERE ExItemInspectionId = @ExItemInspectionId";
                                        }
                                        else
                                        {
                                            // Used when the inspection has no id yet.
                                            // @ExItemInspectionSyncId is bound with the shared
                                            // parameters below.
                                            command.CommandText = @"
                            UPDATE Corrective_Actions SET
                                CarID = @CarID,
                                SyncId = @SyncId,
                                JobNo = @JobNo,
                                ItemID = @ItemID,
                                Observation = @Observation,
                                RecomendedActions = @RecomendedActions,
                                Status = @Status,
                                CriticalityId = @CriticalityId,
                                Comments = @Comments,
                                ModifiedOn = @ModifiedOn,
                                ImageBase64 = @ImageBase64,
                                IsDeleted = @IsDeleted,
                                ActiveSince = @ActiveSince,
                                ModifiedById = @ModifiedById,
                                ModifiedByName = @ModifiedByName,
                                SyncStatus = @SyncStatus
                            WHERE ExItemInspectionSyncId = @ExItemInspectionSyncId";
                                        }
                                        command.Parameters.AddWithValue("@ExItemInspectionId", sendParameter);
                                        // An existing action keeps the SyncId it was found with,
                                        // so the server record and the local row stay paired.
                                        command.Parameters.AddWithValue("@SyncId", existingSyncId);
                                    }
                                    else
                                    {
                                        // A new row takes newSyncId and the resolved inspection
                                        // id, which may be 0 for an inspection that exists only
                                        // locally.
                                        command.CommandText = @"
                            INSERT INTO Corrective_Actions (
                                CarID, SyncId, JobNo, ItemID, ExItemInspectionId, Observation, RecomendedActions, 
                                Status, CriticalityId, Comments, CreatedOn, ModifiedOn, 
                                ImageBase64, IsDeleted, ActiveSince, CreatedById, ModifiedById, 
                                CreatedByName, ModifiedByName,SyncStatus,  ExItemInspectionSyncId
                            ) VALUES (
                                @CarID, @SyncId, @JobNo, @ItemID, @ExItemInspectionId, @Observation, @RecomendedActions, 
                                @Status, @CriticalityId, @Comments, @CreatedOn, @ModifiedOn, 
                                @ImageBase64, @IsDeleted, @ActiveSince, @CreatedById, @ModifiedById, 
                                @CreatedByName, @ModifiedByName, @SyncStatus, @ExItemInspectionSyncId
                            )";

                                        // The INSERT uses the int inspection id, while the lookup
                                        // above binds it as a string.
                                        command.Parameters.AddWithValue("@ExItemInspectionId", CorrectiveExItemInspectionId);
                                        command.Parameters.AddWithValue("@SyncId", newSyncId);
                                    }

                                    // Set parameters
                                    command.Parameters.AddWithValue("@CarID", CarIdforImage);
                                    command.Parameters.AddWithValue("@JobNo", Validations.ComboJobID);
                                    // ItemID is always stored empty, matching the null ItemId sent
                                    // to the server.
                                    command.Parameters.AddWithValue("@ItemID", null);
                                    command.Parameters.AddWithValue("@Observation", observationText);
                                    // The same fallback as in the payload, so the local row and
                                    // the server record point at the same inspection sync id.
                                    command.Parameters.AddWithValue("@ExItemInspectionSyncId", (selectedRow.SyncId != null) ? selectedRow.SyncId : NewItemSyncId);
                                    command.Parameters.AddWithValue("@RecomendedActions", recommendedActions);
                                    command.Parameters.AddWithValue("@Status", selectedStatusId);
                                    command.Parameters.AddWithValue("@CriticalityId", selectedCriticalityId ?? 0);
                                    command.Parameters.AddWithValue("@Comments", "");
                                    command.Parameters.AddWithValue("@CreatedOn", date);
                                    command.Parameters.AddWithValue("@ModifiedOn", date);
                                    command.Parameters.AddWithValue("@ImageBase64", "");
                                    command.Parameters.AddWithValue("@IsDeleted", false);
                                    command.Parameters.AddWithValue("@ActiveSince", DBNull.Value);
                                    command.Parameters.AddWithValue("@CreatedById", LoginModel.ID);
                                    command.Parameters.AddWithValue("@ModifiedById", LoginModel.ID);
                                    command.Parameters.AddWithValue("@CreatedByName", LoginModel.Username);
                                    command.Parameters.AddWithValue("@ModifiedByName", LoginModel.Username);
                                    command.Parameters.AddWithValue("@ActionNumber", 0);
                                    // The row was accepted by the server in this call, so it is
                                    // stored as already synced, unless its inspection has no
                                    // server id yet: Sync then sends it again with that id.
                                    command.Parameters.AddWithValue("@SyncStatus", CorrectiveExItemInspectionId != 0 ? "SYNCED" : "NOT SYNCED");

                                    // The action row must be written before pictures are stored,
                                    // since they are saved with its CarID.
                                    command.ExecuteNonQuery();
                                }
                            }

                            // A new action is linked to its CarID through the SyncId echoed by the
                            // server. When neither isAdding nor isEditing is set, this step is
                            // skipped.
                            if (isAdding)
                            {
                                UpdateCarIdInDatabase(res.SyncId, CarIdforImage);
                            }
                            else if (isEditing)
                            {
                                // Any() on the string is true when it has at least one character.
                                // It expects a non-null value that Convert.ToInt32 can parse, such
                                // as "15".
                                if (existingSyncId.Any())
                                {
                                    UpdateCarIdInDatabase(Convert.ToInt32(existingSyncId), CarIdforImage);
                                }
                                else
                                {
                                    UpdateCarIdInDatabase(res.SyncId, CarIdforImage);
                                }
                            }

                            // Picture failures throw into this method's catch, so the action row
                            // above stays saved even when the window then stays open.
                            await UploadImagesAsyncForCorrective(CarIdforImage);
                            AnimatedMessageBox.ShowAnimatedMessageBox("Data Updated Successfully");
                       
                            // The list is refreshed before closing so the parent view shows the
                            // new values.
                            RefreshInventoryData();
                            this.Close();
                        }
                        else
                        {
                            //if there is no first response
                            AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                        }

                    }
                    else
                    {
                        // A refused save stores nothing locally; the window stays open to try again.
                        MyMessage.Show("Error", $"{response.StatusCode} - {response.ReasonPhrase}", "Error");
                    }
                }
                else
                {
                    // Offline path: the same lookup, update and insert as above, but every row is
                    // marked NOT SYNCED.
                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        connection.Open();
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            string query;
                            string sendParameter;

                           
                            // As in the online path, a missing inspection id is matched against
                            // the row's own SyncId column.
                            if (CorrectiveExItemInspectionId > 0)
                            {
                                // Unlike the online lookup, this one reads Id, and the check below
                                // also needs it to be above 0.
                                query = "SELECT Id FROM Corrective_Actions WHERE ExItemInspectionId = @ExItemInspectionId";
                                sendParameter = CorrectiveExItemInspectionId.ToString();
                            }
                            else
                            {
                                query = "SELECT Id FROM Corrective_Actions WHERE SyncId = @ExItemInspectionId";
                                sendParameter = existingSyncId;
                            }

                            command.CommandText = query;
                            command.Parameters.AddWithValue("@ExItemInspectionId", sendParameter);
                            object result = command.ExecuteScalar();
                            int? existingId = result != null ? Convert.ToInt32(result) : (int?)null;

                            // A found row whose Id is 0 or less is treated as missing and gets a
                            // new INSERT.
                            if (existingId.HasValue && existingId > 0)
                            {
                                if (CorrectiveExItemInspectionId != 0)
                                {
                                    command.CommandText = @"
                            UPDATE Corrective_Actions SET
                                CarID = @CarID,
                                SyncId = @SyncId,
                                JobNo = @JobNo,
                                ItemID = @ItemID,
                                Observation = @Observation,
                                RecomendedActions = @RecomendedActions,
                                Status = @Status,
                                CriticalityId = @CriticalityId,
                                Comments = @Comments,
                                ModifiedOn = @ModifiedOn,
                                ImageBase64 = @ImageBase64,
                                IsDeleted = @IsDeleted,
                                ActiveSince = @ActiveSince,
                                ModifiedById = @ModifiedById,
                                ModifiedByName = @ModifiedByName,
                                SyncStatus = @SyncStatus
                            WHERE ExItemInspectionId = @ExItemInspectionId";
                                }
                                else
                                {
                                    command.CommandText = @"
                            UPDATE Corrective_Actions SET
                                CarID = @CarID,
                                SyncId = @SyncId,
                                JobNo = @JobNo,
                                ItemID = @ItemID,
                                Observation = @Observation,
                                RecomendedActions = @RecomendedActions,
                                Status = @Status,
                                CriticalityId = @CriticalityId,
                                Comments = @Comments,
                                ModifiedOn = @ModifiedOn,
                                ImageBase64 = @ImageBase64,
                                IsDeleted = @IsDeleted,
                                ActiveSince = @ActiveSince,
                                ModifiedById = @ModifiedById,
                                ModifiedByName = @ModifiedByName,
                                SyncStatus = @SyncStatus
                            WHERE ExItemInspectionSyncId = @ExItemInspectionSyncId";
                                }
                                command.Parameters.AddWithValue("@ExItemInspectionId", sendParameter);
                                // Keeps the found SyncId, so a later sync can still match the
                                // record the server may already hold.
                                command.Parameters.AddWithValue("@SyncId", existingSyncId);
                            }
                            else
                            {
                                command.CommandText = @"
                            INSERT INTO Corrective_Actions (
                                CarID, SyncId, JobNo, ItemID, ExItemInspectionId, Observation, RecomendedActions, 
                                Status, CriticalityId, Comments, CreatedOn, ModifiedOn, 
                                ImageBase64, IsDeleted, ActiveSince, CreatedById, ModifiedById, 
                                CreatedByName, ModifiedByName,SyncStatus,  ExItemInspectionSyncId
                            ) VALUES (
                                @CarID, @SyncId, @JobNo, @ItemID, @ExItemInspectionId, @Observation, @RecomendedActions, 
                                @Status, @CriticalityId, @Comments, @CreatedOn, @ModifiedOn, 
                                @ImageBase64, @IsDeleted, @ActiveSince, @CreatedById, @ModifiedById, 
                                @CreatedByName, @ModifiedByName, @SyncStatus, @ExItemInspectionSyncId
                            )";

                                command.Parameters.AddWithValue("@ExItemInspectionId", CorrectiveExItemInspectionId);
                                // The new row's SyncId is the one fetched at the start of the
                                // method.
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                            }

                            // Set parameters
                            command.Parameters.AddWithValue("@CarID", CarIdforImage);
                            // CarIdforImage is not assigned in this path, so the row gets whatever
                            // value the field already holds, often 0 for an action never sent to
                            // the server.
                            command.Parameters.AddWithValue("@JobNo", Validations.ComboJobID);
                            command.Parameters.AddWithValue("@ItemID", null);
                            command.Parameters.AddWithValue("@Observation", observationText);
                            command.Parameters.AddWithValue("@ExItemInspectionSyncId", (selectedRow.SyncId != null) ? selectedRow.SyncId : NewItemSyncId);
                            command.Parameters.AddWithValue("@RecomendedActions", recommendedActions);
                            command.Parameters.AddWithValue("@Status", selectedStatusId);
                            command.Parameters.AddWithValue("@CriticalityId", selectedCriticalityId ?? 0);
                            command.Parameters.AddWithValue("@Comments", "");
                            command.Parameters.AddWithValue("@CreatedOn", date);
                            command.Parameters.AddWithValue("@ModifiedOn", date);
                            command.Parameters.AddWithValue("@ImageBase64", "");
                            command.Parameters.AddWithValue("@IsDeleted", false);
                            command.Parameters.AddWithValue("@ActiveSince", DBNull.Value);
                            command.Parameters.AddWithValue("@CreatedById", LoginModel.ID);
                            command.Parameters.AddWithValue("@ModifiedById", LoginModel.ID);
                            command.Parameters.AddWithValue("@CreatedByName", LoginModel.Username);
                            command.Parameters.AddWithValue("@ModifiedByName", LoginModel.Username);
                            command.Parameters.AddWithValue("@ActionNumber", 0);
                            // Always NOT SYNCED here, since nothing reached the server.
                            command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                            command.ExecuteNonQuery();
                        }
                        // Pictures are stored while the connection is still open, so they see the
                        // action row just written.
                        await UploadImagesAsyncForCorrective(CarIdforImage);

                        // The close follows the refresh, as in the online path.
                        AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Data Updated Successfully in Local Database");
                        RefreshInventoryData();
                        this.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a failed request or conversion, is shown, and the window
                // stays open.
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Stores every image in SelectedCorrectiveImages for the current action: online, one POST
        /// per image with a local copy marked SYNCED after each accepted reply; offline, local rows
        /// marked NOT SYNCED. Callers here pass CarIdforImage as ItemId, and the body reads that
        /// field directly.
        /// </summary>
        public async Task UploadImagesAsyncForCorrective(int ItemId)
        {
            // The action's SyncId is found through the inspection's sync id, with the same
            // NewItemSyncId fallback used when saving the action.
            string existingCorrectiveSyncId = await GetSyncIdForCorrectiveActionAsync((selectedRow.SyncId != null) ? selectedRow.SyncId : NewItemSyncId);
            // When CarIdforImage is 0, the lookup key is existingCorrectiveSyncId converted to
            // int. For example, CarIdforImage 0 and existing "15" give 15, which needs that string
            // to be numeric.
            string CorrectiveSyncId = await GetSyncIdForCorrectiveActionByCarIdAsync((CarIdforImage != 0) ? CarIdforImage : Convert.ToInt32(existingCorrectiveSyncId));


            // One base value for the batch. Images take consecutive numbers: base 40 with three
            // images gives "40", "41" and "42".
            int currentSyncId = await GetNextSyncIdAsyncCorrectivePicture();

            if (InternetChecker.CheckForInternetConnection())
            {
                foreach (var imageDetails in SelectedCorrectiveImages)
                {
                    // The SyncId is written onto the image object itself, so the items in
                    // SelectedCorrectiveImages keep it after this call.
                    imageDetails.SyncId = currentSyncId.ToString(); // Assign the current SyncId to the image
                    currentSyncId++; // Increment for the next image

                    // Each image goes in its own one-element list, so one rejected image does not
                    // block the others.
                    var payload = new
                    {
                        list = new ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures>
                    {
                    new CorrectiveActionsPicturesResponse.CorrectiveActionPictures
                    {
                        SyncId = imageDetails.SyncId,
                        car_pic_ID = imageDetails.car_pic_ID,
                        PicturePath = imageDetails.PicturePath,
                        PictureName = imageDetails.PictureName,
                        CarID = CarIdforImage,
                        ImageBase64 = imageDetails.ImageBase64,
                        CreatedOn = imageDetails.CreatedOn,
                        ModifiedOn = imageDetails.ModifiedOn,
                        ThumbnailPath = imageDetails.ThumbnailPath,
                        CreatedById = imageDetails.CreatedById,
                        ModifiedById = imageDetails.ModifiedById,
                        CreatedByName = imageDetails.CreatedByName,
                        ModifiedByName = imageDetails.ModifiedByName,
                        CarImageBinary = imageDetails.CarImageBinary 
                    }
                    }
                    };


                    // A new client is made and disposed for each image.
                    using (HttpClient httpClient = new HttpClient())
                    {
                        string jsonData = JsonConvert.SerializeObject(payload);

                        string apiUrl = Properties.Settings.Default.IP + "/api/correctiveActionPictures/saveCorrectiveActionPictures";

                        var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                        HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode)
                        {
                            string responseContent = await response.Content.ReadAsStringAsync();
                            var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                            // A null or empty reply skips the local insert for this image without
                            // any message.
                            if (responseObject != null && responseObject.Count > 0)
                            {
                                var data = responseObject[0];
                                int entityId = data.EntityId;

                                // Insert into local database
                                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    await connection.OpenAsync();

                                    // Unlike the offline insert, this one does not write
                                    // car_pic_ID.
                                    string insertQuery = @"INSERT INTO Corrective_Actions_Pictures(SyncId, PicturePath, PictureName, CarID, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName,CarImageBinary,SyncStatus,ExCorrectiveSyncId)
                           VALUES (@SyncId, @PicturePath, @PictureName, @CarID, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName,@CarImageBinary,@SyncStatus, @ExCorrectiveSyncId)";

                                    using (var command = new System.Data.SQLite.SQLiteCommand(insertQuery, connection))
                                    {
                                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                        command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                                        command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                                        command.Parameters.AddWithValue("@CarID", CarIdforImage);
                                        command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                                        command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                                        command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                                        command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                                        command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                                        command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                                        command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                                        command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                                        command.Parameters.AddWithValue("@CarImageBinary", imageDetails.CarImageBinary);
                                        // The online path links pictures through the SyncId found
                                        // by CarID, while the offline path uses the one found
                                        // through the inspection.
                                        command.Parameters.AddWithValue("@ExCorrectiveSyncId", CorrectiveSyncId);
                                        command.Parameters.AddWithValue("@SyncStatus", "SYNCED");

                                        await command.ExecuteNonQueryAsync();
                                    }

                                    // The local picture is matched to its server id through the
                                    // SyncId echoed by the server, after the row is inserted.
                                    await UpdateCorrectivePictureIdInDatabaseAsync(data.SyncId, entityId);
                                }

                            }
                        }
                        else
                        {
                            // A rejected image gets a message and no local row, and the loop moves
                            // on to the next image.
                            MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                        }
                    }
                }
            }
            else
            {
                // Each image is numbered the same way as in the online loop, so the SyncIds
                // continue from the same base.
                foreach (var imageDetails in SelectedCorrectiveImages)
                {
                    imageDetails.SyncId = currentSyncId.ToString(); // Assign the current SyncId to the image
                    currentSyncId++; // Increment for the next image
                                     // No Internet: Insert image data into the local SQLite database
                    using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        await connection.OpenAsync();

                        string insertQuery = @"INSERT INTO Corrective_Actions_Pictures(SyncId, car_pic_ID, PicturePath, PictureName, CarID, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName,CarImageBinary,SyncStatus,ExCorrectiveSyncId)
                VALUES (@SyncId, @car_pic_ID, @PicturePath, @PictureName, @CarID, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName,@CarImageBinary,@SyncStatus, @ExCorrectiveSyncId)";

                        using (var command = new System.Data.SQLite.SQLiteCommand(insertQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                            // The offline insert keeps the image's own car_pic_ID, which the
                            // online insert omits.
                            command.Parameters.AddWithValue("@car_pic_ID", imageDetails.car_pic_ID);
                            command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                            command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                            command.Parameters.AddWithValue("@CarID", CarIdforImage);
                            command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                            command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                            command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                            command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                            command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                            command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                            command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                            command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                            command.Parameters.AddWithValue("@CarImageBinary", imageDetails.CarImageBinary);
                            // Tied to the action found through the inspection's sync id, since no
                            // server CarID is known offline.
                            command.Parameters.AddWithValue("@ExCorrectiveSyncId", existingCorrectiveSyncId);
                            // Marked NOT SYNCED so a later sync can still send these pictures.
                            command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
        }


    }
}
