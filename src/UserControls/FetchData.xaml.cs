/*
 * Downloads reference data, inspectors, clients, rigs, jobs and one job's Ex item inspections from
 * the web service at Settings.Default.IP and writes them into local SQLite tables. Three linked
 * combo boxes choose the client, rig and job that some of those requests are scoped by. Most
 * download methods follow the same path: call ClearDataBase.DeleteTable on their table, send one
 * GET with a fresh HttpClient, deserialize the JSON with Newtonsoft, then insert one parameterized
 * row per item through DataAccess. The field Number is a counter that those methods reset and
 * increment, so running two of them at once would mix their counts. MainTrigger drives the full
 * download for the selected job, and BtnReFetch_Click refreshes only the client, rig and job
 * lists. The FetchDataParam table holds the last chosen selection so that LoadCombos can restore
 * it when the control is created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Net.Http;
using Newtonsoft.Json;
using ExInspectionSurveyApp.Properties;
using ExInspectionSurveyApp.APIResponses;
using System.Data.SQLite;
using ClosedXML.Excel;
using System.Data.OleDb;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for FetchData.xaml
    /// </summary>
    public partial class FetchData : UserControl
    {
        /// <summary>
        /// Assigned once, in the constructor, from the job combo. Nothing else in this class writes
        /// to it again, so it does not follow later changes to the job selection.
        /// </summary>
        public int JobNo;
        /// <summary>
        /// Running count shared by the download methods. Each one sets it to 0 before its request
        /// and adds one per top-level item it inserts, and some of them put the total in their
        /// success message. InspectorsApi declares a local variable with the same name, so it
        /// neither reads nor changes this field.
        /// </summary>
        private int Number = 0;
        /// <summary>
        /// Builds the control and restores the last saved client, rig and job selection. The three
        /// steps after InitializeComponent depend on their order, as described on each line.
        /// </summary>
        public FetchData()
        {
            // Has to come first, because CmboJob, CmboClient and the other named elements used
            // below are only created by this call.
            InitializeComponent();
            // The combos have no items yet at this point, so SelectedValue is normally null here.
            // Convert.ToInt32 turns a null object into 0, which means JobNo usually starts as 0.
            JobNo = Convert.ToInt32(CmboJob.SelectedValue);
            // The client list must be bound before LoadCombos runs. Otherwise the saved ClientID
            // that LoadCombos assigns to CmboClient.SelectedValue would have no matching item to
            // select.
            ComboFiller("Select * from Clients", CmboClient, "ClientName", "ClientID");
            // Reads FetchDataParam and cascades the client, rig and job selections. It runs after
            // the client combo is filled so that the saved values can find their items.
            LoadCombos();
        }

        /// <summary>
        /// Binds a combo box to the rows returned by a query. displaymember names the column shown
        /// to the user, and valuemember names the column that SelectedValue returns. For example,
        /// with "ClientName" and "ClientID", picking the row (7, "Client A") shows "Client A" and
        /// makes SelectedValue 7.
        /// </summary>
        public void ComboFiller(string query, ComboBox combobox, string displaymember, string valuemember)
        {
            try
            {

                // The query runs synchronously on the calling (UI) thread. If it throws, control
                // jumps straight to the catch below, before any property of the combo has been
                // touched, so the combo keeps its earlier items and paths.
                DataTable dt = DataAccess.GetDataTable(query);
                // The member paths are set before ItemsSource. The new rows are then shown with
                // the new columns, not with the previous query's column names.
                combobox.DisplayMemberPath = displaymember;
                combobox.SelectedValuePath = valuemember;
                // Both DataContext and ItemsSource get the table. The visible items come from
                // DefaultView, a DataView whose items are DataRowView objects, which is why the
                // member paths above are plain column names.
                combobox.DataContext = dt;
                combobox.ItemsSource = dt.DefaultView;
            }
            catch (Exception ex)
            {
                // Any failure is only reported to the user; the caller gets no signal that the
                // combo was not refilled.
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }
        /// <summary>
        /// Returns an empty string for null and the ToString() text for anything else. For example,
        /// 12 becomes "12" and a missing name becomes "". Every value passed through it is
        /// therefore bound as text, including numeric IDs such as ClientID in ClientsApi.
        /// </summary>
        private static object TextValue(object value)
        {
            // The value == null test catches only a real null reference. A DBNull or an empty
            // string goes through ToString(), and both of those produce "".
            return value == null ? string.Empty : value.ToString();
        }
        /// <summary>
        /// Replaces the Inspector table with the inspectors of the currently selected job. It reads
        /// CmboJob itself instead of taking a parameter, so the job selection must be set before it
        /// is awaited.
        /// </summary>
        private async Task InspectorsApi()
        {
            // This local variable hides the Number field for the whole method. The count shown in
            // this method's message comes from here, and the shared field keeps whatever value the
            // previous download left in it.
            int Number = 0;
            // DeleteTable is called before the job check and before the request. With no job
            // selected, a failed request or a bad response, that call has still run and nothing is
            // inserted after it.
            ClearDataBase.DeleteTable("Inspector");
            
            // Convert.ToInt32 turns a null SelectedValue into 0. Both "no job chosen" and a job
            // value of 0 or less therefore take the "Invalid jobNo." branch, and no request is
            // sent.
            if (Convert.ToInt32(CmboJob.SelectedValue) > 0)
            {
                // The job number is appended as a decimal integer straight after the base address.
                // Job 42 gives Settings.Default.IP followed by
                // /api/insepector/getInspector?JobNo=42.
                string apiUrl = Settings.Default.IP + "/api/insepector/getInspector?JobNo=" + Convert.ToInt32(CmboJob.SelectedValue);

                // A new HttpClient is created for this one request. The using block disposes it
                // when the block ends, including when an exception leaves the block.
                using (HttpClient httpClient = new HttpClient())
                {
                    // GetAsync throws on connection failures and timeouts instead of returning a
                    // response. That exception is not caught in this method, so it travels up to
                    // MainTrigger's catch, which also skips every download still waiting after
                    // this one.
                    HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                    // Any non-2xx status goes to the else branch, which shows the numeric status
                    // and reason phrase. The table has already been emptied at that point.
                    if (response.IsSuccessStatusCode)
                    {
                        // The whole body is read into one string before parsing, so a large list
                        // is held in memory twice: once as text and once as objects.
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // Newtonsoft returns null for an empty body and throws on malformed JSON.
                        // The null case is handled by the check below, while the exception escapes
                        // this method.
                        InspectorResponse.Root InspectorData = JsonConvert.DeserializeObject<InspectorResponse.Root>(responseContent);

                        // Both the root object and its list are checked. A present but empty list
                        // passes, inserts nothing and reports "0 Inspectors Fetched Successfully".
                        if (InspectorData != null && InspectorData.inspectorList != null)
                        {
                            
                            // The loop writes one row per inspector, in the order the server
                            // listed them. No check for duplicate InspectorID values is made here.
                            foreach (var Inspector in InspectorData.inspectorList)
                            {
                                Number++;
                                // The SQL text is the same on every pass; only the parameter
                                // values change. Each @name must match a SQLiteParameter name in
                                // the list below, or that placeholder is left unbound.
                                string query = "Insert into Inspector (InspectorID,InspectorName,Qualification,EmailAddress,SignatureUrl,SignatureThumbnailUrl) Values (@InspectorID,@InspectorName,@Qualification,@EmailAddress,@SignatureUrl,@SignatureThumbnailUrl)";
                                // InspectorId is bound as it arrives. Every other field goes
                                // through TextValue, so a missing name or URL is stored as an
                                // empty string. Most other methods here store a missing value as
                                // NULL through DBNull.Value instead.
                                List<SQLiteParameter> paramList = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@InspectorID", Inspector.InspectorId),
                                    new SQLiteParameter("@InspectorName", TextValue(Inspector.InspectorName)),
                                    new SQLiteParameter("@Qualification", TextValue(Inspector.Qualification)),
                                    new SQLiteParameter("@EmailAddress", TextValue(Inspector.EmailAddress)),
                                    new SQLiteParameter("@SignatureUrl", TextValue(Inspector.SignatureUrl)),
                                    new SQLiteParameter("@SignatureThumbnailUrl", TextValue(Inspector.SignatureThumbnailUrl))
                                };
                                // Each inspector is written through its own
                                // ExecuteSQLParameterized call. Rows already written stay in the
                                // table even if a later item's insert throws.
                                DataAccess.ExecuteSQLParameterized(query, paramList);
                            }
                            // The count comes from the local variable. Three inspectors produce "3
                            // Inspectors Fetched Successfully".
                            AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString()+ " Inspectors Fetched Successfully");
                        }
                        else
                        {
                            MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error");
                        }
                    }
                    else
                    {
                        // HttpStatusCode is an enum, so the concatenation shows its name. A 404,
                        // for example, shows as "NotFound - " followed by the server's reason
                        // phrase.
                        MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                    }
                }
            }
            else
            {
                // Reached when the job combo has no selection or holds a value that converts to 0
                // or less.
                MyMessage.Show("Error", "Invalid jobNo.", "Error");
            }
        }
        /// <summary>
        /// Restores the client, rig and job selection saved by MainTrigger and copies it into the
        /// static Validations fields. When nothing is saved, it clears all three combos instead.
        /// </summary>
        public void LoadCombos()
        {
            try
            {
                // Only the first row is read. MainTrigger calls DeleteTable on this table before
                // inserting its single row, so one saved row is what this code expects to find.
                string query = "Select * from FetchDataParam";
                DataTable dt = DataAccess.GetDataTable(query);
                // A null table and an empty table are treated the same way: the else branch clears
                // the selections.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws on DBNull or non-numeric text. The catch then shows
                    // the error, and any Validations fields or combos already set by earlier lines
                    // stay set.
                    Validations.ComboJobID = Convert.ToInt32(dt.Rows[0]["jobNo"]);
                    Validations.ComboRigID = Convert.ToInt32(dt.Rows[0]["rigId"]);
                    Validations.ClientID = Convert.ToInt32(dt.Rows[0]["clientId"]);
                    // The client combo must already hold the client rows, which the constructor
                    // and BtnReFetch_Click bind first. Otherwise this value matches no item and
                    // the selection stays empty.
                    CmboClient.SelectedValue = Validations.ClientID;
                    // The handler is called directly with null event arguments, which is possible
                    // because it only reads the combos. The call refills CmboRig with this
                    // client's rigs so the saved rig can be matched, and it also clears the job
                    // selection.
                    CmboClient_SelectionChanged(CmboClient, null);
                    CmboRig.SelectedValue = Validations.ComboRigID;
                    // Calling this handler fills CmboJob with the jobs that match the selected
                    // client's name and rig. The next line depends on those rows being present.
                    CmboRig_SelectionChanged(CmboRig, null);
                    // The job is set last for two reasons. Its items only exist after the rig
                    // handler has run, and the client handler sets CmboJob.SelectedValue to null,
                    // so setting it any earlier would be undone.
                    CmboJob.SelectedValue = Validations.ComboJobID;
                }
                else
                {
                    // A SelectedIndex of -1 removes the selection but leaves the bound items in
                    // place, so the user can still pick from them.
                    CmboClient.SelectedIndex = -1;
                    CmboRig.SelectedIndex = -1;
                    CmboJob.SelectedIndex = -1;
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        /// <summary>
        /// Replaces the selected rig and job's Ex item inspections, together with their pictures,
        /// corrective actions and corrective-action pictures, using one bulk request. Child rows
        /// are written while their parent is being processed, so each inspection's subtree is
        /// complete before the next inspection starts.
        /// </summary>
        public async Task ExItemInspectionAPI()
        {
            // All four tables are emptied before the request is sent, including the three child
            // tables. If the request fails, none of them is refilled.
            ClearDataBase.DeleteTable("ExItemInspections");
            ClearDataBase.DeleteTable("ExItemPictures");
            ClearDataBase.DeleteTable("Corrective_Actions");
            ClearDataBase.DeleteTable("Corrective_Actions_Pictures");
            // Resets the shared counter. In this method it counts inspections only, not pictures
            // or corrective actions.
            Number = 0;
            // Rig 3 and job 42 give
            // …/api/ExSurvey/getExItemsInBulk?rigId=3&jobNo=42&pageNumber=1&maxRecords=1000. Only
            // this first page is requested.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExItemsInBulk?rigId=" + Convert.ToInt32(CmboRig.SelectedValue) + "&jobNo=" + Convert.ToInt32(CmboJob.SelectedValue) + "&pageNumber=1&maxRecords=1000";
            using (HttpClient httpClient = new HttpClient())
            {
                // A connection failure or timeout throws out of this method. The four tables then
                // stay empty and MainTrigger's catch reports the error.
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // The response maps onto ExItemInspectionsResponse.Root, and each item in it
                    // carries its own nested picture list and corrective-action list.
                    ExItemInspectionsResponse.Root InspectionData = JsonConvert.DeserializeObject<ExItemInspectionsResponse.Root>(responseContent);

                    // A null root or a null InspectionItems list skips the whole block. An empty
                    // list runs the loop zero times and reports 0.
                    if (InspectionData != null && InspectionData.InspectionItems != null)
                    {
                        // For each inspection, the parent row is inserted first, then its
                        // pictures, then its corrective actions, each followed by that action's
                        // pictures. Every child row is therefore written after the parent whose
                        // IDs and SyncId it copies.
                        foreach (var Inspection in InspectionData.InspectionItems)
                        {
                            // Incremented once per inspection before its insert. For example, 25
                            // inspections with 60 pictures between them still report 25.
                            Number++;
                        // The column list and the VALUES list follow the same order. Adding a
                        // field means adding a column, a placeholder and a SQLiteParameter
                        // together.
                        string query = @"
                        INSERT INTO ExItemInspections (
                            ExItemInspectionId, ExTagNumber, EquipmentID, LayoutDrawingNumber, HADrawingNumber2,
                            ModelPartNumber, SerialNumber, CertificationNumber, InitialInspectionDate,
                            RemedialInspectionDate, ExGroupClassId, ExGasGroupId, ExTypeId, ExCatNumberId,
                            ExTRatingId, ExIPNameId, ExCertAuthorityId, ExInspectTypeId, ExPassFailId, ZoneID,
                            SyncId, JobNo, InspectorId, StandardId, PipeDetailId, SubcategoryId,
                            Comments, JobNumber, RigName, ClientName, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy,
                            ItemtypeId, ItemtypeName, LocationId, ManufactureId, ExZone2Id, Description,
                            ZoneName, Location, PassFail, PicturePath, ThumbnailPath, AddedFromMobile, SyncStatus
                        ) VALUES (
                            @ExItemInspectionId, @ExTagNumber, @EquipmentID, @LayoutDrawingNumber, @HADrawingNumber2,
                            @ModelPartNumber, @SerialNumber, @CertificationNumber, @InitialInspectionDate,
                            @RemedialInspectionDate, @ExGroupClassId, @ExGasGroupId, @ExTypeId, @ExCatNumberId,
                            @ExTRatingId, @ExIPNameId, @ExCertAuthorityId, @ExInspectTypeId, @ExPassFailId, @ZoneID,
                            @SyncId, @JobNo, @InspectorId, @StandardId, @PipeDetailId, @SubcategoryId,
                            @Comments, @JobNumber, @RigName, @ClientName, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy,
                            @ItemtypeId, @ItemtypeName, @LocationId, @ManufactureId, @ExZone2Id, @Description,
                            @ZoneName, @Location, @PassFail, @PicturePath, @ThumbnailPath, @AddedFromMobile, @SyncStatus
                        )";

                        // The form `value ?? (object)DBNull.Value` stores a missing JSON value as
                        // SQL NULL. The cast is needed because ?? requires both sides to share a
                        // type. A few properties (ExItemInspectionId, JobNo, PipeDetailId,
                        // SubcategoryId) are bound directly, and every downloaded row gets
                        // SyncStatus "SYNCED".
                        List<SQLiteParameter> paramlist = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@ExItemInspectionId", Inspection.ExItemInspectionId),
                            new SQLiteParameter("@ExTagNumber", Inspection.ExTagNumber ?? (object)DBNull.Value),
                            new SQLiteParameter("@EquipmentID", Inspection.EquipmentID ?? (object)DBNull.Value),
                            new SQLiteParameter("@LayoutDrawingNumber", Inspection.LayoutDrawingNumber ?? (object)DBNull.Value),
                            new SQLiteParameter("@HADrawingNumber2", Inspection.HADrawingNumber2 ?? (object)DBNull.Value),
                            new SQLiteParameter("@ModelPartNumber", Inspection.ModelPartNumber ?? (object)DBNull.Value),
                            new SQLiteParameter("@SerialNumber", Inspection.SerialNumber ?? (object)DBNull.Value),
                            new SQLiteParameter("@CertificationNumber", Inspection.CertificationNumber ?? (object)DBNull.Value),
                            new SQLiteParameter("@InitialInspectionDate", Inspection.InitialInspectionDate ?? (object)DBNull.Value),
                            new SQLiteParameter("@RemedialInspectionDate", Inspection.RemedialInspectionDate ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExGroupClassId", Inspection.ExGroupClassId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExGasGroupId", Inspection.ExGasGroupId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExTypeId", Inspection.ExTypeId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExCatNumberId", Inspection.ExCatNumberId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExTRatingId", Inspection.ExTRatingId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExIPNameId", Inspection.ExIPNameId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExCertAuthorityId", Inspection.ExCertAuthorityId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExInspectTypeId", Inspection.ExInspectTypeId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExPassFailId", Inspection.ExPassFailId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ZoneID", Inspection.ZoneID ?? (object)DBNull.Value),
                            new SQLiteParameter("@SyncId", Inspection.SyncId ?? (object)DBNull.Value),
                            new SQLiteParameter("@JobNo", Inspection.JobNo),
                            new SQLiteParameter("@InspectorId", Inspection.InspectorId ?? (object)DBNull.Value),
                            new SQLiteParameter("@StandardId", Inspection.StandardId ?? (object)DBNull.Value),
                            new SQLiteParameter("@PipeDetailId", Inspection.PipeDetailId),
                            new SQLiteParameter("@SubcategoryId", Inspection.SubcategoryId),
                            new SQLiteParameter("@Comments", Inspection.Comments ?? (object)DBNull.Value),
                            new SQLiteParameter("@JobNumber", Inspection.JobNumber ?? (object)DBNull.Value),
                            new SQLiteParameter("@RigName", Inspection.RigName ?? (object)DBNull.Value),
                            new SQLiteParameter("@ClientName", Inspection.ClientName ?? (object)DBNull.Value),
                            new SQLiteParameter("@CreatedOn", Inspection.CreatedOn ?? (object)DBNull.Value),
                            new SQLiteParameter("@ModifiedOn", Inspection.ModifiedOn ?? (object)DBNull.Value),
                            new SQLiteParameter("@CreatedBy", Inspection.CreatedBy ?? (object)DBNull.Value),
                            new SQLiteParameter("@ModifiedBy", Inspection.ModifiedBy ?? (object)DBNull.Value),
                            new SQLiteParameter("@ItemtypeId", Inspection.ItemtypeId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ItemtypeName", Inspection.ItemtypeName ?? (object)DBNull.Value),
                            new SQLiteParameter("@LocationId", Inspection.LocationId ?? (object)DBNull.Value),
                            new SQLiteParameter("@SyncId", Inspection.SyncId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ManufactureId", Inspection.ManufactureId ?? (object)DBNull.Value),
                            new SQLiteParameter("@ExZone2Id", Inspection.ExZone2Id ?? (object)DBNull.Value),
                            new SQLiteParameter("@Description", Inspection.Description ?? (object)DBNull.Value),
                            new SQLiteParameter("@ZoneName", Inspection.ZoneName ?? (object)DBNull.Value),
                            new SQLiteParameter("@Location", Inspection.Location ?? (object)DBNull.Value),
                            new SQLiteParameter("@PassFail", Inspection.PassFail ?? (object)DBNull.Value),
                            new SQLiteParameter("@PicturePath", Inspection.PicturePath ?? (object)DBNull.Value),
                            new SQLiteParameter("@ThumbnailPath", Inspection.ThumbnailPath ?? (object)DBNull.Value),
                            new SQLiteParameter("@AddedFromMobile", Inspection.AddedFromMobile ?? (object)DBNull.Value),
                            new SQLiteParameter("@SyncStatus", "SYNCED")
                        };
                        // The parent row has to be written before its children, whose
                        // ExItemInspectionId and ExItemInspectionSyncId values come from this
                        // inspection.
                        DataAccess.ExecuteSQLParameterized(query, paramlist);

                        // A null list and an empty list both skip the picture block. The
                        // corrective actions below are processed either way.
                        if (Inspection.InspectionItemPictures != null && Inspection.InspectionItemPictures.Count > 0)
                        {
                                ObservableCollection<ExItemInspectionsResponse.ExInspection_Item_Pictures> newPicturesList = new ObservableCollection<ExItemInspectionsResponse.ExInspection_Item_Pictures>();
                                foreach (var picture in Inspection.InspectionItemPictures)
                                {
                                    string picturePath = picture.PicturePath;
                                    // A picture whose PicturePath is null or empty is skipped
                                    // completely. It gets no BitmapImage and no ExItemPictures
                                    // row.
                                    if (!string.IsNullOrEmpty(picturePath))
                                    {
                                        // BitmapImage uses the BeginInit/EndInit pattern.
                                        // UriSource must be assigned between the two calls, and
                                        // EndInit is where the image starts to be set up from that
                                        // source.
                                        System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                                        bitmapImage.BeginInit();
                                        // UriKind.Absolute makes new Uri throw UriFormatException
                                        // for a relative or malformed path. Nothing in this method
                                        // catches that exception, so one bad path ends the whole
                                        // inspection download and MainTrigger's catch reports it.
                                        bitmapImage.UriSource = new Uri(picturePath, UriKind.Absolute);
                                        // When EndInit returns, the BitmapImage's source is fixed
                                        // and can no longer be changed.
                                        bitmapImage.EndInit();
                                        // The image is attached to the deserialized picture object
                                        // in memory. The ExItemPictures insert below does not
                                        // include it.
                                        picture.BitmapImage = bitmapImage;
                                        newPicturesList.Add(picture);
                                        // One ExItemPictures row per picture that has a path. The
                                        // row is linked to its inspection by both
                                        // ExItemInspectionId and ExItemInspectionSyncId.
                                        string pictureQuery = @"
                                    INSERT INTO ExItemPictures (
                                        SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId,
                                        ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById,
                                        ModifiedById, CreatedByName, ModifiedByName,SyncStatus, ExItemInspectionSyncId
                                    ) VALUES (
                                        @SyncId, @ExPictureId, @PicturePath, @PictureName, @ExItemInspectionId,
                                        @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById,
                                        @ModifiedById, @CreatedByName, @ModifiedByName,@SyncStatus, @ExItemInspectionSyncId
                                    )";

                                        // The parameters are listed in a different order from the
                                        // VALUES clause. This works because System.Data.SQLite
                                        // binds named parameters by name. ExItemInspectionSyncId
                                        // and ExItemInspectionId are taken from the parent
                                        // inspection, not from the picture.
                                        List<SQLiteParameter> pictureParamList = new List<SQLiteParameter>
                                  {
                                      new SQLiteParameter("@SyncId", picture.SyncId),
                                      new SQLiteParameter("@ExItemInspectionSyncId", Inspection.SyncId),
                                      new SQLiteParameter("@ExPictureId", picture.ExPictureId),
                                      new SQLiteParameter("@PicturePath", picture.PicturePath),
                                      new SQLiteParameter("@PictureName", picture.PictureName),
                                      new SQLiteParameter("@ExItemInspectionId", Inspection.ExItemInspectionId),
                                      new SQLiteParameter("@ImageBase64", picture.ImageBase64 ?? (object)DBNull.Value),
                                      new SQLiteParameter("@CreatedOn", picture.CreatedOn),
                                      new SQLiteParameter("@ModifiedOn", picture.ModifiedOn),
                                      new SQLiteParameter("@ThumbnailPath", picture.ThumbnailPath ?? (object)DBNull.Value),
                                      new SQLiteParameter("@CreatedById", picture.CreatedById ?? (object)DBNull.Value),
                                      new SQLiteParameter("@ModifiedById", picture.ModifiedById ?? (object)DBNull.Value),
                                      new SQLiteParameter("@CreatedByName", picture.CreatedByName ?? (object)DBNull.Value),
                                      new SQLiteParameter("@ModifiedByName", picture.ModifiedByName ?? (object)DBNull.Value),
                                      new SQLiteParameter("@SyncStatus", "SYNCED")
                                  };
                                        // Executed once per picture, inside the parent
                                        // inspection's iteration.
                                        DataAccess.ExecuteSQLParameterized(pictureQuery, pictureParamList);
                                    }
                                }
                        }

                        // Corrective actions are handled for each inspection whether or not it had
                        // pictures. A null or empty list skips them.
                        if (Inspection.CorrectiveActions != null && Inspection.CorrectiveActions.Count>0)
                            {
                              // Each action is inserted before its own pictures. This mirrors the
                              // order used for inspections and their pictures.
                              foreach(var correctiveAction in Inspection.CorrectiveActions)
                              {
                                    string correctiveActionQuery = @"
            INSERT INTO Corrective_Actions (
                 CarID, LocalItemId, ItemID, ExItemInspectionId, Observation, RecomendedActions, Status, Comments,
                CreatedOn, ModifiedOn, CreatedById, ModifiedById, JobNo, CriticalityId, LocalInspectionPromptResultId,
                InspectionPromptResultId, SyncId, IsDeleted, IsUpdated, ActiveSince, ActionNumber, ImageBase64, CreatedByName, ModifiedByName,SyncStatus, ExItemInspectionSyncId
            ) VALUES (
                 @CarID, @LocalItemId, @ItemID, @ExItemInspectionId, @Observation, @RecomendedActions, @Status, @Comments,
                @CreatedOn, @ModifiedOn, @CreatedById, @ModifiedById, @JobNo, @CriticalityId, @LocalInspectionPromptResultId,
                @InspectionPromptResultId, @SyncId, @IsDeleted, @IsUpdated, @ActiveSince, @ActionNumber, @ImageBase64, @CreatedByName, @ModifiedByName,@SyncStatus, @ExItemInspectionSyncId
            )";
                                // IsDeleted is fixed to false and SyncStatus to "SYNCED".
                                // ExItemInspectionSyncId comes from the parent inspection's
                                // SyncId, mapped to NULL when missing, while ExItemInspectionId
                                // comes from the action's own property.
                                List<SQLiteParameter> correctiveActionParamList = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@CarID", correctiveAction.CarID),
                                new SQLiteParameter("@LocalItemId", correctiveAction.LocalItemId),
                                new SQLiteParameter("@ItemID", correctiveAction.ItemId ?? (object)DBNull.Value),
                                new SQLiteParameter("@ExItemInspectionId", correctiveAction.ExItemInspectionId),
                                new SQLiteParameter("@Observation", correctiveAction.Observation ?? (object)DBNull.Value),
                                new SQLiteParameter("@RecomendedActions", correctiveAction.RecomendedActions ?? (object)DBNull.Value),
                                new SQLiteParameter("@Status", correctiveAction.Status),
                                new SQLiteParameter("@Comments", correctiveAction.Comments ?? (object)DBNull.Value),
                                new SQLiteParameter("@CreatedOn", correctiveAction.CreatedOn),
                                new SQLiteParameter("@ModifiedOn", correctiveAction.ModifiedOn ?? (object)DBNull.Value),
                                new SQLiteParameter("@CreatedById", correctiveAction.CreatedById ?? (object)DBNull.Value),
                                new SQLiteParameter("@ModifiedById", correctiveAction.ModifiedById ?? (object)DBNull.Value),
                                new SQLiteParameter("@JobNo", correctiveAction.JobNo),
                                new SQLiteParameter("@CriticalityId", correctiveAction.CriticalityId),
                                new SQLiteParameter("@LocalInspectionPromptResultId", correctiveAction.LocalInspectionPromptResultId),
                                new SQLiteParameter("@InspectionPromptResultId", correctiveAction.InspectionPromptResultId ?? (object)DBNull.Value),
                                new SQLiteParameter("@SyncId", correctiveAction.SyncId ?? (object)DBNull.Value),
                                new SQLiteParameter("@ExItemInspectionSyncId",Inspection.SyncId ??(object)DBNull.Value),
                                new SQLiteParameter("@IsDeleted", false),
                                new SQLiteParameter("@IsUpdated", correctiveAction.IsUpdated ?? (object)DBNull.Value),
                                new SQLiteParameter("@ActiveSince", correctiveAction.ActiveSince ?? (object)DBNull.Value),
                                new SQLiteParameter("@ActionNumber", correctiveAction.ActionNumber ?? (object)DBNull.Value),
                                new SQLiteParameter("@ImageBase64", correctiveAction.ImageBase64 ?? (object)DBNull.Value),
                                new SQLiteParameter("@CreatedByName", correctiveAction.CreatedByName ?? (object)DBNull.Value),
                                new SQLiteParameter("@ModifiedByName", correctiveAction.ModifiedByName ?? (object)DBNull.Value),
                                new SQLiteParameter("@SyncStatus", "SYNCED")
                            };
                                    // The action row is written first so that its pictures,
                                    // inserted next, follow it in the table.
                                    DataAccess.ExecuteSQLParameterized(correctiveActionQuery, correctiveActionParamList);
                            // Same null-or-empty guard as for the inspection pictures; an action
                            // without pictures ends here.
                            if (correctiveAction.CorrectiveActionPictures != null && correctiveAction.CorrectiveActionPictures.Count > 0)
                            {
                                ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures> newPicturesList = new ObservableCollection<CorrectiveActionsPicturesResponse.CorrectiveActionPictures>();
                                foreach (var correctiveActionPicture in correctiveAction.CorrectiveActionPictures)
                                {
                                    string picturePath = correctiveActionPicture.PicturePath;
                                    // As with the inspection pictures, a picture without a path
                                    // gets no BitmapImage and no row.
                                    if (!string.IsNullOrEmpty(picturePath))
                                    {
                                        System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                                        bitmapImage.BeginInit();
                                        // Here too, a relative or malformed path throws
                                        // UriFormatException, which aborts the rest of the
                                        // download.
                                        bitmapImage.UriSource = new Uri(picturePath, UriKind.Absolute);
                                        bitmapImage.EndInit();
                                        // The image is attached to the in-memory picture object
                                        // before that object's values are read for the insert
                                        // below.
                                        correctiveActionPicture.BitmapImage = bitmapImage;
                                        newPicturesList.Add(correctiveActionPicture);
                                        string correctiveActionPictureQuery = @"
                    INSERT INTO Corrective_Actions_Pictures (
                        car_pic_ID, CarID, LocalCarId, PictureName, PicturePath, CreatedOn, ModifiedOn,
                        CreatedById, ModifiedById, SyncId, IsDeleted, ThumbnailPath, IsUpdated, CarImageBinary,
                        ImageBase64, SyncStatus, CreatedByName, ModifiedByName, BitmapImage, ExCorrectiveSyncId
                    ) VALUES (
                        @car_pic_ID, @CarID, @LocalCarId, @PictureName, @PicturePath, @CreatedOn, @ModifiedOn,
                        @CreatedById, @ModifiedById, @SyncId, @IsDeleted, @ThumbnailPath, @IsUpdated, @CarImageBinary,
                        @ImageBase64, @SyncStatus, @CreatedByName, @ModifiedByName, @BitmapImage, @ExCorrectiveSyncId
                    )";

                                        // ExCorrectiveSyncId takes the owning action's SyncId,
                                        // mapped to NULL when missing. That value links each
                                        // picture row to its corrective action, next to CarID and
                                        // LocalCarId from the picture itself.
                                        List<SQLiteParameter> correctiveActionPictureParamList = new List<SQLiteParameter>
                         {
                             new SQLiteParameter("@car_pic_ID", correctiveActionPicture.car_pic_ID),
                             new SQLiteParameter("@CarID", correctiveActionPicture.CarID),
                             new SQLiteParameter("@LocalCarId", correctiveActionPicture.LocalCarId),
                             new SQLiteParameter("@PictureName", correctiveActionPicture.PictureName ?? (object)DBNull.Value),
                             new SQLiteParameter("@PicturePath", correctiveActionPicture.PicturePath ?? (object)DBNull.Value),
                             new SQLiteParameter("@CreatedOn", correctiveActionPicture.CreatedOn),
                             new SQLiteParameter("@ModifiedOn", correctiveActionPicture.ModifiedOn),
                             new SQLiteParameter("@CreatedById", correctiveActionPicture.CreatedById ?? (object)DBNull.Value),
                             new SQLiteParameter("@ModifiedById", correctiveActionPicture.ModifiedById ?? (object)DBNull.Value),
                             new SQLiteParameter("@SyncId", correctiveActionPicture.SyncId ?? (object)DBNull.Value),
                             new SQLiteParameter("@ExCorrectiveSyncId",correctiveAction.SyncId ?? (object)DBNull.Value),
                             new SQLiteParameter("@IsDeleted", correctiveActionPicture.IsDeleted ?? (object)DBNull.Value),
                             new SQLiteParameter("@ThumbnailPath", correctiveActionPicture.ThumbnailPath ?? (object)DBNull.Value),
                             new SQLiteParameter("@IsUpdated", correctiveActionPicture.IsUpdated),
                             new SQLiteParameter("@CarImageBinary", correctiveActionPicture.CarImageBinary ?? (object)DBNull.Value),
                             new SQLiteParameter("@ImageBase64", correctiveActionPicture.ImageBase64 ?? (object)DBNull.Value),
                             new SQLiteParameter("@SyncStatus", "SYNCED"),
                             new SQLiteParameter("@CreatedByName", correctiveActionPicture.CreatedByName ?? (object)DBNull.Value),
                             new SQLiteParameter("@ModifiedByName", correctiveActionPicture.ModifiedByName ?? (object)DBNull.Value),
                             new SQLiteParameter("@BitmapImage", correctiveActionPicture.BitmapImage ?? (object)DBNull.Value)
                         };
                                        // One insert per picture that has a path, written
                                        // immediately after its action.
                                        DataAccess.ExecuteSQLParameterized(correctiveActionPictureQuery, correctiveActionPictureParamList);
                                    }
                                }
                            }
                        }
                            }
                   }
                    // Shown after all inspections are written. The number is the inspection count
                    // only.
                    AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + "Ex Item Inspections Fetched Successfully");
                        }
                    }

                }
            
        }
        /// <summary>
        /// Replaces ExInspectionZone with the zones of the selected rig. It reads CmboRig directly,
        /// so the rig must be chosen before it runs.
        /// </summary>
        private async Task ExZonesAPI()
        {
            ClearDataBase.DeleteTable("ExInspectionZone");
            Number = 0;
            // Rig 3 gives …/GetExInspectionZones?maxrecords=10000&pagenumber=1&rigId=3. If nothing
            // is selected, the null selection converts to rigId=0.
            string apiUrl = Settings.Default.IP + "/api/ExInspectionZones/GetExInspectionZones?maxrecords=10000&pagenumber=1&rigId=" + Convert.ToInt32(CmboRig.SelectedValue);

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ZonesResponse.Root zoneResponse = JsonConvert.DeserializeObject<ZonesResponse.Root>(responseContent);

                    // A null root or a null list shows the "No Data Found" error. An empty list
                    // passes and reports 0 zones.
                    if (zoneResponse != null && zoneResponse.ExInspectionZones != null)
                    {
                        
                        foreach (var zone in zoneResponse.ExInspectionZones)
                        {
                            Number++;
                            string query = @"
                              INSERT INTO ExInspectionZone(ZoneID, ZoneName, RigID, ZoneOrder, CreatedOn, ModifiedOn, SyncId,CreatedById, ModifiedById) 
                                VALUES (@ZoneID, @ZoneName, @RigID, @ZoneOrder, @CreatedOn, @ModifiedOn, @SyncId,@CreatedById, @ModifiedById)";

                            // Every zone property is bound as it arrives, without the DBNull
                            // substitution used in other methods.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@ZoneID", zone.ZoneID),
                        new SQLiteParameter("@ZoneName", zone.ZoneName),
                        new SQLiteParameter("@RigID", zone.RigID),
                        new SQLiteParameter("@ZoneOrder", zone.ZoneOrder),
                        new SQLiteParameter("@CreatedOn", zone.CreatedOn),
                        new SQLiteParameter("@ModifiedOn", zone.ModifiedOn),
                        new SQLiteParameter("@SyncId", zone.SyncId),
                        new SQLiteParameter("@CreatedById", zone.CreatedById),
                        new SQLiteParameter("@ModifiedById", zone.ModifiedById)
                    };
                       DataAccess.ExecuteSQLParameterized(query, paramList);

                        }
                        // For example, 12 zones produce "12 Zones Fetched Successfully". The count
                        // covers the zones inserted before this line.
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString()+" Zones Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }

            }
        }
        /// <summary>
        /// Replaces the pass/fail list. The request does not depend on the client, rig or job
        /// selection.
        /// </summary>
        private async Task ExPassFailAPI()
        {
            ClearDataBase.DeleteTable("ExPassFail");
            Number = 0;
            // The one page requested allows up to 10000 records; no further pages are requested.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExPassFail?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExPassFailResponse.Root PassFailData = JsonConvert.DeserializeObject<ExPassFailResponse.Root>(responseContent);

                    // The same pattern as the other lookup lists: a null root or null list shows
                    // an error, and an empty list inserts nothing and reports 0.
                    if (PassFailData != null && PassFailData.ExPassFailList != null)
                    {
                       
                        foreach (var passFail in PassFailData.ExPassFailList)
                        {
                            Number++;
                            string query = @"
                           INSERT INTO ExPassFail (
                            ExPassFailId, ExPassFailName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn
                            ) VALUES (
                            @ExPassFailId, @ExPassFailName, @SyncId, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn
                             )";

                            // CreatedOn and ModifiedOn are passed through ToString(), so the
                            // column gets whatever text that ToString produces, not the typed
                            // value. The two IDs and two text fields are bound as they arrive,
                            // with null names and SyncIds stored as NULL.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@ExPassFailId", passFail.ExPassFailId),
                                new SQLiteParameter("@ExPassFailName", passFail.ExPassFailName ?? (object)DBNull.Value),
                                new SQLiteParameter("@SyncId", passFail.SyncId ?? (object)DBNull.Value),
                                new SQLiteParameter("@CreatedBy", passFail.CreatedBy),
                                new SQLiteParameter("@CreatedOn", passFail.CreatedOn.ToString()),
                                new SQLiteParameter("@ModifiedBy", passFail.ModifiedBy),
                                new SQLiteParameter("@ModifiedOn", passFail.ModifiedOn.ToString())
                            };
                            DataAccess.ExecuteSQLParameterized(query, paramList);

                        }
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Conditions Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
     
        /// <summary>
        /// Replaces the item-type-to-manufacturer pairs. It is a single request with no paging and
        /// no filter.
        /// </summary>
        private async Task ExItemTypeManufacturerAPI()
        {
            ClearDataBase.DeleteTable("ItemTypeManufacturer");
            Number = 0;
            // The address has no query string, so whatever the endpoint returns is all that gets
            // inserted.
            string apiUrl = Settings.Default.IP + "/api/itemTypeManufacturer/getAllItemTypesManufacturer";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ItemTypeManufactureResponse.Root itemTypeResponse = JsonConvert.DeserializeObject<ItemTypeManufactureResponse.Root>(responseContent);

                    // The list property is ItemType_M_List. Renaming it in
                    // ItemTypeManufactureResponse without a matching JSON mapping would make it
                    // null and trigger the error branch.
                    if (itemTypeResponse != null && itemTypeResponse.ItemType_M_List != null)
                    {
                        
                        foreach (var manufacturer in itemTypeResponse.ItemType_M_List)
                        {
                            Number++;
                        string insertQuery = "INSERT INTO ItemTypeManufacturer (ItemTypeManufactureId, ManufactureId, ManufactureName, ItemTypeId, ItemTypeName, SyncId) VALUES (@ItemTypeManufactureId, @ManufactureId, @ManufactureName, @ItemTypeId, @ItemTypeName, @SyncId)";
                        // The list is built with Add calls instead of an initializer; the result
                        // is the same.
                        List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                        paramList.Add(new SQLiteParameter("@ItemTypeManufactureId", manufacturer.ItemTypeManufactureId));
                        paramList.Add(new SQLiteParameter("@ManufactureId", manufacturer.ManufactureId));
                        paramList.Add(new SQLiteParameter("@ManufactureName", manufacturer.ManufactureName));
                        paramList.Add(new SQLiteParameter("@ItemTypeId", manufacturer.ItemTypeId));
                        paramList.Add(new SQLiteParameter("@ItemTypeName", manufacturer.ItemTypeName));
                        paramList.Add(new SQLiteParameter("@SyncId", manufacturer.SyncId));
                        // All six values are bound as received, with no mapping of nulls to
                        // DBNull.
                        DataAccess.ExecuteSQLParameterized(insertQuery, paramList);
                        }
                        // Reports the count of pairs inserted.
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + "Item Type Manufactures Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the manufacturer list. It does not depend on the selected client, rig or job.
        /// </summary>
        private async Task ExManufactureAPI()
        {
            ClearDataBase.DeleteTable("Manufacture");
            Number = 0;
            // The single page requested holds up to 10000 records.
            string apiUrl = Settings.Default.IP +"/api/manufacturer/getManufacturer?pageNumber=1&maxrecords=10000";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ManufactureResponse.Root manufactureResponse = JsonConvert.DeserializeObject<ManufactureResponse.Root>(responseContent);
                    // A null root or a null ManufactureList shows the "No Data Found" error; an
                    // empty list reports 0.
                    if (manufactureResponse != null && manufactureResponse.ManufactureList != null)
                    {
                        
                        foreach (var manufacture in manufactureResponse.ManufactureList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO Manufacture (
        ManufactureId, ManufactureName, ItemtypeId, ItemtypeIdlist, SyncId, Address, ClientID
    ) VALUES (
        @ManufactureId, @ManufactureName, @ItemtypeId, @ItemtypeIdlist, @SyncId, @Address, @ClientID
    )";

                            // ClientID is a nullable value, so HasValue chooses between the number
                            // and DBNull. A client ID of 5 is stored as 5, and a missing one as
                            // NULL. The (object) cast gives both branches of the ?: a common type.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ManufactureId", manufacture.ManufactureId),
        new SQLiteParameter("@ManufactureName", manufacture.ManufactureName ?? (object)DBNull.Value),
        new SQLiteParameter("@ItemtypeId", manufacture.ItemtypeId),
        new SQLiteParameter("@ItemtypeIdlist", manufacture.ItemtypeIdlist ?? (object)DBNull.Value),
        new SQLiteParameter("@SyncId", manufacture.SyncId ?? (object)DBNull.Value),
        new SQLiteParameter("@Address", manufacture.Address ?? (object)DBNull.Value),
        new SQLiteParameter("@ClientID", manufacture.ClientID.HasValue ? (object)manufacture.ClientID.Value : DBNull.Value)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        // Reports how many manufacturers were inserted.
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Manufactures Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
       
        /// <summary>
        /// Replaces the internal rig locations for all rigs. No rig filter is sent with the
        /// request.
        /// </summary>
        private async Task ExInternalRigLocationsAPI()
        {
            ClearDataBase.DeleteTable("ExInternalRigLocations");
            Number = 0;
            // Fixed endpoint with no query string and no paging.
            string apiUrl = Settings.Default.IP + "/api/locations/getAllInternalRigLocations";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    InternalRigLocationResponse.Root locationResponse = JsonConvert.DeserializeObject<InternalRigLocationResponse.Root>(responseContent);
                    if (locationResponse != null && locationResponse.InternalRigLocationList != null)
                    {

                        // One row per location, in the order returned.
                        foreach (var location in locationResponse.InternalRigLocationList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExInternalRigLocations (
        Id, Name, RigTypeName, RigsTypeId, CreatedBy, SelectedRigTypes,
        CreatedOn, ModifiedBy, ModifiedOn, RigId, RigTypes, RigTypesId, SyncId
    ) VALUES (
        @Id, @Name, @RigTypeName, @RigsTypeId, @CreatedBy, @SelectedRigTypes,
        @CreatedOn, @ModifiedBy, @ModifiedOn, @RigId, @RigTypes, @RigTypesId, @SyncId
    )";

                            // The JSON model uses mixed-case property names (id, name, createdBy,
                            // rigId, syncId). They are mapped here onto the columns Id, Name,
                            // CreatedBy, RigId and SyncId, while text fields that are null are
                            // stored as NULL.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@Id", location.id),
        new SQLiteParameter("@Name", location.name ?? (object)DBNull.Value),
        new SQLiteParameter("@RigTypeName", location.RigTypeName ?? (object)DBNull.Value),
        new SQLiteParameter("@RigsTypeId", location.RigsTypeId),
        new SQLiteParameter("@CreatedBy", location.createdBy ?? (object)DBNull.Value),
        new SQLiteParameter("@SelectedRigTypes", location.SelectedRigTypes ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", location.createdOn),
        new SQLiteParameter("@ModifiedBy", location.modifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", location.modifiedOn),
        new SQLiteParameter("@RigId", location.rigId),
        new SQLiteParameter("@RigTypes", location.RigTypes ?? (object)DBNull.Value),
        new SQLiteParameter("@RigTypesId", location.RigTypesId ?? (object)DBNull.Value),
        new SQLiteParameter("@SyncId", location.syncId ?? (object)DBNull.Value)
    };

                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        // Reports the number of locations inserted.
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Internal Rig Locations Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces ExItemTypes with the item types for a fixed categoryTypeId. The request does
        /// not depend on the combo selection.
        /// </summary>
        private async Task ExItemTypesAPI()
        {
            ClearDataBase.DeleteTable("ExItemTypes");
            Number = 0;
            // The category type and the 10000-record page are fixed in the address; changing which
            // types are loaded means editing this string.
            string apiUrl = Settings.Default.IP + "/api/itemTypes/getItemTypes?categoryTypeId=17&maxrecords=10000&pagenumber=1"; // Endpoint URL
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ItemTypeResponse.Root itemTypes = JsonConvert.DeserializeObject<ItemTypeResponse.Root>(responseContent);

                    if (itemTypes != null && itemTypes.ItemTypes != null)
                    {
                        // One row per item type; an empty list inserts nothing and reports 0.
                        foreach (var item in itemTypes.ItemTypes)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExItemTypes (
        ItemTypeID, ItemTypeName, SOP, SOPKSA, CreatedOn, ModifiedOn, Categories, SyncId,
        CreatedBy, ModifiedBy, SubCategoryId, CreatedByName, ModifiedByName,
        CategoryTypeId, CategoryTypeName, CHECKLIST, IsContainsSections, CategoryID, Sections
    ) VALUES (
        @ItemTypeID, @ItemTypeName, @SOP, @SOPKSA, @CreatedOn, @ModifiedOn, @Categories, @SyncId,
        @CreatedBy, @ModifiedBy, @SubCategoryId, @CreatedByName, @ModifiedByName,
        @CategoryTypeId, @CategoryTypeName, @CHECKLIST, @IsContainsSections, @CategoryID, @Sections
    )";

                            // The model's Name property goes into the ItemTypeName column.
                            // CHECKLIST, isContainsSections, SubCategoryId and the dates are bound
                            // directly, while nullable text and IDs become NULL when missing.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ItemTypeID", item.ItemTypeID),
        new SQLiteParameter("@ItemTypeName", item.Name ?? (object)DBNull.Value),
        new SQLiteParameter("@SOP", item.SOP ?? (object)DBNull.Value),
        new SQLiteParameter("@SOPKSA", item.SOPKSA ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", item.CreatedOn),
        new SQLiteParameter("@ModifiedOn", item.ModifiedOn),
        new SQLiteParameter("@Categories", item.Categories ?? (object)DBNull.Value),
        new SQLiteParameter("@SyncId", item.syncId ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedBy", item.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedBy", item.modifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@SubCategoryId", item.SubCategoryId),
        new SQLiteParameter("@CreatedByName", item.CreatedByName ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedByName", item.ModifiedByName ?? (object)DBNull.Value),
        new SQLiteParameter("@CategoryTypeId", item.categoryTypeId),
        new SQLiteParameter("@CategoryTypeName", item.categoryTypeName ?? (object)DBNull.Value),
        new SQLiteParameter("@CHECKLIST", item.CHECKLIST),
        new SQLiteParameter("@IsContainsSections", item.isContainsSections),
        new SQLiteParameter("@CategoryID", item.categoryID ?? (object)DBNull.Value),
        new SQLiteParameter("@Sections", item.Sections ?? (object)DBNull.Value)
    };

                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " ItemTypes Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the item-type-to-category links for a fixed CategoryId.
        /// </summary>
        private async Task ExItemTypeCategoryAPI()
        {
            ClearDataBase.DeleteTable("ItemTypeCategory");
            Number = 0;
            // itemTypeId=0 and CategoryId=23 are fixed in the address and do not follow the user's
            // selection.
            string apiUrl = Settings.Default.IP + "/api/itemTypes/getItemTypesCategory?itemTypeId=0&CategoryId=23"; // Endpoint URL
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();

                    // Deserialize JSON response
                    var itemTypeCategories = JsonConvert.DeserializeObject<List<ItemTypeCategory.ItemTypeCategoryList>>(responseContent);

                    // The response body is a bare JSON array, deserialized straight into a List.
                    // Because of the Count > 0 test, an empty array shows the "No Data Found"
                    // error here, while elsewhere an empty list passes silently.
                    if (itemTypeCategories != null && itemTypeCategories.Count > 0)
                    {
                        foreach (var item in itemTypeCategories)
                        {
                            Number++;
                            string query = @"
                      INSERT INTO ItemTypeCategory (
                       ItemtypeCategoryId, ItemtypeId, CategoryId 
                       ) VALUES (@ItemtypeCategoryId, @ItemtypeId, @CategoryId)";

                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
                          {
                              new SQLiteParameter("@ItemtypeCategoryId", item.ItemtypeCategoryId),
                              new SQLiteParameter("@ItemtypeId", item.ItemtypeId),
                              new SQLiteParameter("@CategoryId", item.CategoryId)
                          };


                            // Three IDs per row, bound as received.
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExGroupClass lookup list. It follows the same shape as the other Ex lookup
        /// methods: an ID, a name, a SyncId and created/modified fields.
        /// </summary>
        public async Task ExGroupClassAPI()
        {
            ClearDataBase.DeleteTable("ExGroupClass");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExGroupClass?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExGroupClassResponse.Root groupClassData = JsonConvert.DeserializeObject<ExGroupClassResponse.Root>(responseContent);

                    // A null root or a null list shows the error; an empty list reports 0.
                    if (groupClassData != null && groupClassData.ExGroupClassList != null)
                    {
                        
                        foreach (var exGroupClass in groupClassData.ExGroupClassList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExGroupClass (
        ExGroupClassId, ExGroupClassName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExGroupClassId, @ExGroupClassName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // The name is bound directly. SyncId, CreatedBy and ModifiedBy become
                            // NULL when missing.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExGroupClassId", exGroupClass.ExGroupClassId),
        new SQLiteParameter("@ExGroupClassName", exGroupClass.ExGroupClassName),
        new SQLiteParameter("@SyncId", exGroupClass.SyncId ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedBy", exGroupClass.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exGroupClass.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exGroupClass.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exGroupClass.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Ex Group Class Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExZones2 lookup list. It follows the same request, check and insert steps
        /// as ExGroupClassAPI.
        /// </summary>
        public async Task ExZones2API()
        {
            ClearDataBase.DeleteTable("ExZones2");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExZone2?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExZones2Response.Root zone2Data = JsonConvert.DeserializeObject<ExZones2Response.Root>(responseContent);

                    if (zone2Data != null && zone2Data.ExZone2List != null)
                    {
                        foreach (var exZone2 in zone2Data.ExZone2List)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExZones2 (
        ExZone2Id, ExZone2Name, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExZone2Id, @ExZone2Name, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // Null SyncId, CreatedBy and ModifiedBy are stored as NULL; the ID,
                            // name and dates are bound as received.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExZone2Id", exZone2.ExZone2Id),
        new SQLiteParameter("@ExZone2Name", exZone2.ExZone2Name),
        new SQLiteParameter("@SyncId", exZone2.SyncId ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedBy", exZone2.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exZone2.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exZone2.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exZone2.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExTypes lookup list, following the same pattern as the other Ex lookups.
        /// </summary>
        public async Task ExTypeAPI()
        {
            ClearDataBase.DeleteTable("ExTypes");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExType?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExTypeResponse.Root typeData = JsonConvert.DeserializeObject<ExTypeResponse.Root>(responseContent);

                    if (typeData != null && typeData.ExTypeList != null)
                    {
                        foreach (var exType in typeData.ExTypeList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExTypes (
        ExTypeId, ExTypeName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExTypeId, @ExTypeName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // Same binding as the other lookups: SyncId and the
                            // created/modified-by fields fall back to NULL.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExTypeId", exType.ExTypeId),
        new SQLiteParameter("@ExTypeName", exType.ExTypeName),
        new SQLiteParameter("@SyncId", exType.SyncId ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedBy", exType.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exType.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exType.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exType.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExGasGroup lookup list.
        /// </summary>
        public async Task ExGasAPI()
        {
            ClearDataBase.DeleteTable("ExGasGroup");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExGasGroup?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExGasClassResponse.Root gasGroupData = JsonConvert.DeserializeObject<ExGasClassResponse.Root>(responseContent);

                    if (gasGroupData != null && gasGroupData.ExGasGroupList != null)
                    {

                        foreach (var exGasGroup in gasGroupData.ExGasGroupList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExGasGroup (
        ExGasGroupId, ExGasGroupName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExGasGroupId, @ExGasGroupName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // Unlike the lookups above, SyncId is bound without the DBNull
                            // fallback. Only CreatedBy and ModifiedBy are mapped to NULL.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExGasGroupId", exGasGroup.ExGasGroupId),
        new SQLiteParameter("@ExGasGroupName", exGasGroup.ExGasGroupName),
        new SQLiteParameter("@SyncId", exGasGroup.SyncId),
        new SQLiteParameter("@CreatedBy", exGasGroup.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exGasGroup.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exGasGroup.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exGasGroup.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExCatNumbers lookup list.
        /// </summary>
        public async Task ExCatNumberAPI()
        {
            ClearDataBase.DeleteTable("ExCatNumbers");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExCatNumber?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExCatNumberResponse.Root catNumberData = JsonConvert.DeserializeObject<ExCatNumberResponse.Root>(responseContent);

                    if (catNumberData != null && catNumberData.ExCatNumberList != null)
                    {
                       
                        foreach (var exCatNumber in catNumberData.ExCatNumberList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExCatNumbers (
        ExCatNumberId, ExCatNumberName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExCatNumberId, @ExCatNumberName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // SyncId is bound directly here as well. Only the created/modified-by
                            // fields fall back to NULL.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExCatNumberId", exCatNumber.ExCatNumberId),
        new SQLiteParameter("@ExCatNumberName", exCatNumber.ExCatNumberName),
        new SQLiteParameter("@SyncId", exCatNumber.SyncId),
        new SQLiteParameter("@CreatedBy", exCatNumber.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exCatNumber.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exCatNumber.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exCatNumber.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExTRating lookup list.
        /// </summary>
        public async Task ExTRatingAPI()
        {
            ClearDataBase.DeleteTable("ExTRating");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExTRating?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExTRatingResponse.Root tRatingData = JsonConvert.DeserializeObject<ExTRatingResponse.Root>(responseContent);

                    if (tRatingData != null && tRatingData.ExTRatingList != null)
                    {
                        
                        foreach (var exTRating in tRatingData.ExTRatingList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExTRating (
        ExTRatingId, ExTRatingName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExTRatingId, @ExTRatingName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // The name and SyncId are bound directly; CreatedBy and ModifiedBy
                            // become NULL when missing.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExTRatingId", exTRating.ExTRatingId),
        new SQLiteParameter("@ExTRatingName", exTRating.ExTRatingName),
        new SQLiteParameter("@SyncId", exTRating.SyncId),
        new SQLiteParameter("@CreatedBy", exTRating.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exTRating.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exTRating.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exTRating.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExCertAuthority lookup list.
        /// </summary>
        public async Task ExCertifyingAuthorityAPI()
        {
            ClearDataBase.DeleteTable("ExCertAuthority");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExCertAuthority?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExCertifyingAuthorityResponse.Root certAuthorityData = JsonConvert.DeserializeObject<ExCertifyingAuthorityResponse.Root>(responseContent);

                    if (certAuthorityData != null && certAuthorityData.ExCertAuthorityList != null)
                    {
                       
                        foreach (var exCertAuthority in certAuthorityData.ExCertAuthorityList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExCertAuthority (
        ExCertAuthorityId, ExCertAuthorityName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExCertAuthorityId, @ExCertAuthorityName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // Same binding as ExTRatingAPI: only the created/modified-by fields
                            // are mapped to NULL.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExCertAuthorityId", exCertAuthority.ExCertAuthorityId),
        new SQLiteParameter("@ExCertAuthorityName", exCertAuthority.ExCertAuthorityName),
        new SQLiteParameter("@SyncId", exCertAuthority.SyncId),
        new SQLiteParameter("@CreatedBy", exCertAuthority.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exCertAuthority.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exCertAuthority.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exCertAuthority.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExInspectType lookup list.
        /// </summary>
        public async Task ExInspectTypeAPI()
        {
            ClearDataBase.DeleteTable("ExInspectType");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExInspectType?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExInspectTypeResponse.Root inspectTypeData = JsonConvert.DeserializeObject<ExInspectTypeResponse.Root>(responseContent);

                    if (inspectTypeData != null && inspectTypeData.ExInspectTypeList != null)
                    {
                        
                        foreach (var exInspectType in inspectTypeData.ExInspectTypeList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExInspectType (
        ExInspectTypeId, ExInspectTypeName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExInspectTypeId, @ExInspectTypeName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // The name and SyncId are bound directly; CreatedBy and ModifiedBy
                            // fall back to NULL.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExInspectTypeId", exInspectType.ExInspectTypeId),
        new SQLiteParameter("@ExInspectTypeName", exInspectType.ExInspectTypeName),
        new SQLiteParameter("@SyncId", exInspectType.SyncId),
        new SQLiteParameter("@CreatedBy", exInspectType.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", exInspectType.CreatedOn),
        new SQLiteParameter("@ModifiedBy", exInspectType.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", exInspectType.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the ExIPName lookup list. Its name column is ExName, not the …Name pattern used
        /// by the other lookups.
        /// </summary>
        public async Task ExIPNameAPI()
        {
            ClearDataBase.DeleteTable("ExIPName");
            Number = 0;
            // A single page of up to 10000 records.
            string apiUrl = Settings.Default.IP + "/api/ExSurvey/getExIPName?pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ExIPNameResponse.Root ipNameData = JsonConvert.DeserializeObject<ExIPNameResponse.Root>(responseContent);

                    if (ipNameData != null && ipNameData.ExIPNameList != null)
                    {
                       
                        foreach (var ipName in ipNameData.ExIPNameList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExIPName (
        ExIPNameId, ExName, SyncId, CreatedBy, CreatedOn,
        ModifiedBy, ModifiedOn
    ) VALUES (
        @ExIPNameId, @ExName, @SyncId, @CreatedBy, @CreatedOn,
        @ModifiedBy, @ModifiedOn
    )";

                            // ExName and SyncId are bound directly; the created/modified-by fields
                            // become NULL when missing.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@ExIPNameId", ipName.ExIPNameId),
        new SQLiteParameter("@ExName", ipName.ExName),
        new SQLiteParameter("@SyncId", ipName.SyncId),
        new SQLiteParameter("@CreatedBy", ipName.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", ipName.CreatedOn),
        new SQLiteParameter("@ModifiedBy", ipName.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", ipName.ModifiedOn)
    };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces ExLocations with the selected rig's locations. Each row records its
        /// InternalRigLocationId alongside the client and rig it belongs to.
        /// </summary>
        private async Task ExLocationsAPI()
        {
            ClearDataBase.DeleteTable("ExLocations");
            Number = 0;
            // Rig 3 gives …/api/locations/getLocations?rigId=3. No page size is sent with this
            // request.
            string apiUrl = Settings.Default.IP + "/api/locations/getLocations?rigId=" + Convert.ToInt32(CmboRig.SelectedValue);
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    LocationResponse.Root locationResponse = JsonConvert.DeserializeObject<LocationResponse.Root>(responseContent);
                    if (locationResponse != null && locationResponse.LocationList != null)
                    {

                        foreach (var location in locationResponse.LocationList)
                        {
                            Number++;
                            string query = @"
    INSERT INTO ExLocations (
        LocationId, LocationName, InternalRigLocationId, ClientId, ClientName, RigId, 
        RigName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn
    ) VALUES (
        @LocationId, @LocationName, @InternalRigLocationId, @ClientId, @ClientName, @RigId, 
        @RigName, @SyncId, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn
    )";

                            // The three IDs and both dates are bound directly. The names, SyncId
                            // and created/modified-by fields become NULL when missing.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@LocationId", location.LocationId),
        new SQLiteParameter("@LocationName", location.LocationName ?? (object)DBNull.Value),
        new SQLiteParameter("@InternalRigLocationId", location.InternalRigLocationId),
        new SQLiteParameter("@ClientId", location.ClientId),
        new SQLiteParameter("@ClientName", location.ClientName ?? (object)DBNull.Value),
        new SQLiteParameter("@RigId", location.RigId),
        new SQLiteParameter("@RigName", location.RigName ?? (object)DBNull.Value),
        new SQLiteParameter("@SyncId", location.SyncId ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedBy", location.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", location.CreatedOn),
        new SQLiteParameter("@ModifiedBy", location.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", location.ModifiedOn)
    };

                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        // Reports how many locations were inserted.
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Location Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Inserts the given prompt options into InspectionPromptOption without clearing the table
        /// first. The method contains no await, so every insert finishes before the returned task
        /// is handed back to the caller.
        /// </summary>
        public async Task InsertInspectionPromptOptionsAsync(List<InspectionPromptOptionResponse.InspectionPromptOptionList> promptOptions)
        {
            // The list is used as given. A null list would throw here, which is why
            // ExInspectionPromptsAPI checks for null before calling this method.
            foreach (var option in promptOptions)
            {
                string insertQuery = @"
            INSERT INTO InspectionPromptOption (
                PromptOptionsId, InspectionPromptId, OptionValue, PromptOrder, 
                ModifiedBy, CreatedBy, CreatedOn, ModifiedOn
            ) VALUES (
                @PromptOptionsId, @InspectionPromptId, @OptionValue, @PromptOrder, 
                @ModifiedBy, @CreatedBy, @CreatedOn, @ModifiedOn
            )";

                // All eight values are bound as received, with no mapping of nulls to DBNull.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@PromptOptionsId", option.PromptOptionsId),
            new SQLiteParameter("@InspectionPromptId", option.InspectionPromptId),
            new SQLiteParameter("@OptionValue", option.OptionValue),
            new SQLiteParameter("@PromptOrder", option.PromptOrder),
            new SQLiteParameter("@ModifiedBy", option.ModifiedBy),
            new SQLiteParameter("@CreatedBy", option.CreatedBy),
            new SQLiteParameter("@CreatedOn", option.CreatedOn),
            new SQLiteParameter("@ModifiedOn", option.ModifiedOn)
        };

    // Each option is written through its own call, so options inserted before a failure remain in
    // the table.
    DataAccess.ExecuteSQLParameterized(insertQuery, parameters);
            }
        }
        /// <summary>
        /// Replaces the Item_Inspection_Prompt table and appends each prompt's options. Options
        /// from an earlier download are not removed in this method; MainTrigger calls DeleteTable
        /// on InspectionPromptOption just before awaiting this method.
        /// </summary>
        public async Task ExInspectionPromptsAPI()
        {
            // Only the prompt table is handed to DeleteTable here, not the option table.
            ClearDataBase.DeleteTable("Item_Inspection_Prompt");
            Number = 0;
            string apiUrl = Settings.Default.IP + "/api/inspectionPrompt/getAllInspectionPrompt";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ItemInspectionPromptResponse.Root InspectionData = JsonConvert.DeserializeObject<ItemInspectionPromptResponse.Root>(responseContent);
                    if (InspectionData != null && InspectionData.InspectionPromptList != null)
                    {

                        // Each prompt is inserted before its options. Number is not incremented
                        // and no success message is shown.
                        foreach (var Inspection in InspectionData.InspectionPromptList)
                        {
                            string insertPromptQuery = @"
                        INSERT INTO Item_Inspection_Prompt (
                            InspectionPromptId, PromptText, IsShowDateAndCert, SectionId, CreatedOn, ModifiedOn, 
                            CreatedBy, ModifiedBy, SyncId, IsUpdated, InspectionPromptOrder, AMC
                        ) VALUES (
                            @InspectionPromptId, @PromptText, @IsShowDateAndCert, @SectionId, @CreatedOn, @ModifiedOn, 
                            @CreatedBy, @ModifiedBy, @SyncId, @IsUpdated, @InspectionPromptOrder, @AMC
                        )";

                            // The model's Text property goes into PromptText. All other values are
                            // bound as received.
                            List<SQLiteParameter> promptParams = new List<SQLiteParameter>
    {
        new SQLiteParameter("@InspectionPromptId", Inspection.InspectionPromptId),
        new SQLiteParameter("@PromptText", Inspection.Text),
        new SQLiteParameter("@IsShowDateAndCert", Inspection.IsShowDateAndCert),
        new SQLiteParameter("@SectionId", Inspection.SectionId),
        new SQLiteParameter("@CreatedOn", Inspection.CreatedOn),
        new SQLiteParameter("@ModifiedOn", Inspection.ModifiedOn),
        new SQLiteParameter("@CreatedBy", Inspection.CreatedBy),
        new SQLiteParameter("@ModifiedBy", Inspection.ModifiedBy),
        new SQLiteParameter("@SyncId", Inspection.SyncId),
        new SQLiteParameter("@IsUpdated", Inspection.IsUpdated),
        new SQLiteParameter("@InspectionPromptOrder", Inspection.InspectionPromptOrder),
        new SQLiteParameter("@AMC", Inspection.AMC),
    };
                            DataAccess.ExecuteSQLParameterized(insertPromptQuery, promptParams);

                            // Insert prompt options
                            if (Inspection.PromptOptionsList != null && Inspection.PromptOptionsList.Count > 0)
                            {
                                // Awaiting a method with no await inside completes synchronously,
                                // so this prompt's options are written before the next prompt is
                                // processed.
                                await InsertInspectionPromptOptionsAsync(Inspection.PromptOptionsList);
                            }
                        }
                        
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the Section table with all sections for all item types; the request sends no
        /// filter.
        /// </summary>
        public async Task ExGetSectionsAPI()
        {
            ClearDataBase.DeleteTable("Section");
            Number = 0;
            string apiUrl = Settings.Default.IP + "/api/section/getAllSection"; // Endpoint URL for fetching sections
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();

                    // Deserialize JSON response
                    SectionsResponse.Root sectionData = JsonConvert.DeserializeObject<SectionsResponse.Root>(responseContent);

                    if (sectionData != null && sectionData.SectionDatalist != null)
                    {
                        // One row per section. An empty list inserts nothing, and nothing is shown
                        // to the user on success.
                        foreach (var section in sectionData.SectionDatalist)
                        {
                            string insertSectionQuery = @"
                        INSERT INTO Section (
                            SectionId, ItemTypeId, SectionOrder, SectionName, IsShowSection, 
                            CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, IsUpdated, SyncId
                        ) VALUES (
                            @SectionId, @ItemTypeId, @SectionOrder, @SectionName, @IsShowSection, 
                            @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn, @IsUpdated, @SyncId
                        )";

                            // Only ModifiedOn is nullable here; a missing value becomes NULL
                            // through the HasValue test. The other values are bound as received.
                            List<SQLiteParameter> sectionParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SectionId", section.SectionId),
                            new SQLiteParameter("@ItemTypeId", section.ItemTypeId),
                            new SQLiteParameter("@SectionOrder", section.SectionOrder),
                            new SQLiteParameter("@SectionName", section.SectionName),
                            new SQLiteParameter("@IsShowSection", section.IsShowSection),
                            new SQLiteParameter("@CreatedBy", section.CreatedBy),
                            new SQLiteParameter("@CreatedOn", section.CreatedOn),
                            new SQLiteParameter("@ModifiedBy", section.ModifiedBy),
                            new SQLiteParameter("@ModifiedOn", section.ModifiedOn.HasValue ? (object)section.ModifiedOn.Value : DBNull.Value),
                            new SQLiteParameter("@IsUpdated", section.IsUpdated),
                            new SQLiteParameter("@SyncId", section.SyncId)
                        };

                    
                            DataAccess.ExecuteSQLParameterized(insertSectionQuery, sectionParams);
                        }
                        
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces CorrectiveActionStatus. Unlike the other methods, it opens its own
        /// SQLiteConnection for each row instead of going through ExecuteSQLParameterized.
        /// </summary>
        private async Task ExCorrectiveActionStatusAPI()
        {
            ClearDataBase.DeleteTable("CorrectiveActionStatus");
            Number = 0;
            string apiUrl = Settings.Default.IP + "/api/correctiveActionStatus/getCorrectiveActionStatus";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    CorrectiveActionStatusResponse.Root statusResponse = JsonConvert.DeserializeObject<CorrectiveActionStatusResponse.Root>(responseContent);

                    if (statusResponse != null && statusResponse.CorrectiveActionStatuses != null)
                    {
                        // Connection, command and insert are repeated once per status item.
                        foreach (var item in statusResponse.CorrectiveActionStatuses)
                        {
                            // The connection string is taken from DataAccess.Connection. The
                            // connection is opened and disposed for each item, so 10 statuses mean
                            // 10 open/close cycles.
                            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                // Open must succeed before the command can run. A failure here
                                // throws out of the method and reaches MainTrigger's catch.
                                connection.Open();

                                // Counted before the insert, so the message reports the number of
                                // items attempted.
                                Number++;
                                string query = @"
                            INSERT INTO CorrectiveActionStatus (Id, Name, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy)
                            VALUES (@Id, @Name, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy);";

                                using (var command = new SQLiteCommand(query, connection))
                                {
                                    // AddWithValue infers each parameter's type from the value
                                    // given.
                                    command.Parameters.AddWithValue("@Id", item.Id);
                                    command.Parameters.AddWithValue("@Name", item.Name);
                                    command.Parameters.AddWithValue("@CreatedOn", item.CreatedOn);
                                    command.Parameters.AddWithValue("@ModifiedOn", item.ModifiedOn);
                                    // Both user IDs are turned into their string form before they
                                    // are stored in CreatedBy and ModifiedBy.
                                    command.Parameters.AddWithValue("@CreatedBy", item.CreatedById.ToString());
                                    command.Parameters.AddWithValue("@ModifiedBy", item.ModifiedById.ToString());
                                    command.ExecuteNonQuery();
                                }
                            }
                        }
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Corrective Status Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Turns text of the form rgb(r,g,b) into an uppercase hex colour; any input it cannot read
        /// gives #000000. For example, "rgb(255,0,128)" becomes "#FF0080".
        /// </summary>
        private string RgbToHex(string rgb)
        {
            try
            {
                // The test is case-sensitive. "RGB(1,2,3)" and "#FF0000" both fail it and fall
                // through to the black result.
                if (rgb.StartsWith("rgb"))
                {
                    // TrimStart with a character array strips any leading 'r', 'g', 'b' or '('
                    // characters, not the literal prefix. "rgb(255,0,128)" becomes "255,0,128)",
                    // then "255,0,128", then three parts. "rgba(1,2,3,0.5)" keeps "a(" and four
                    // parts, so it fails the check below.
                    string[] parts = rgb.TrimStart("rgb(".ToCharArray()).TrimEnd(')').Split(',');
                    // Exactly three parts, each from 0 to 255, are required. byte.TryParse allows
                    // surrounding spaces, so "rgb(255, 0, 128)" works, while "rgb(300,0,0)" fails
                    // and gives black.
                    if (parts.Length == 3 &&
                        byte.TryParse(parts[0], out byte r) &&
                        byte.TryParse(parts[1], out byte g) &&
                        byte.TryParse(parts[2], out byte b))
                    {
                        // X2 writes each byte as two uppercase hex digits, so 0 becomes "00" and
                        // 128 becomes "80".
                        return $"#{r:X2}{g:X2}{b:X2}";
                    }
                }
            }
            catch (Exception ex)
            {
                // A null argument makes StartsWith throw. The exception is caught and written to
                // the console, and the method still returns black.
                Console.WriteLine($"Error converting color: {rgb}. Exception: {ex.Message}");
            }
            // Reached for anything that is not a readable rgb(...) string, and after a caught
            // exception.
            return "#000000";
        }
        /// <summary>
        /// Replaces the Criticality table. ColorCode and ColorHexCode are stored exactly as
        /// received, without conversion.
        /// </summary>
        public async Task ExCriticalityAPI()
        {
            ClearDataBase.DeleteTable("Criticality");
            Number = 0;
            string apiUrl = Settings.Default.IP + "/api/inspectionPrompt/getcriticalitydata";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();

                    // Deserialize JSON response
                    CriticalityResponse.Root criticalityData = JsonConvert.DeserializeObject<CriticalityResponse.Root>(responseContent);

                    // A null root or a null list shows the error. No count or success message is
                    // produced.
                    if (criticalityData != null && criticalityData.CriticalityList != null)
                    {

                        foreach (var criticality in criticalityData.CriticalityList)
                        {
                            string insertCriticalityQuery = @"
                    INSERT INTO Criticality (
                        CriticalityId, CriticalityName, ColorCode,ColorHexCode
                    ) VALUES (
                        @CriticalityId, @CriticalityName, @ColorCode, @ColorHexCode
                    )";

                            // The four values are bound directly, with no DBNull mapping.
                            List<SQLiteParameter> criticalityParams = new List<SQLiteParameter>
    {
        new SQLiteParameter("@CriticalityId", criticality.CriticalityId),
        new SQLiteParameter("@CriticalityName", criticality.CriticalityName),
        new SQLiteParameter("@ColorCode",criticality.ColorCode),
        new SQLiteParameter("@ColorHexCode",criticality.ColorHexCode),
    };

                            DataAccess.ExecuteSQLParameterized(insertCriticalityQuery, criticalityParams);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces the InspectionResultOption table with the list the server returns for mobile
        /// use.
        /// </summary>
        public async Task ExInspectionPromptResultAPI()
        {
            ClearDataBase.DeleteTable("InspectionResultOption");
            Number = 0;
            string apiUrl = Settings.Default.IP + "/api/inspectionPromptResultOption/getAllInspectionResultOption";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();

                    // Deserialize JSON response
                    InspectionResultPromptResponse.Root resultOptionData = JsonConvert.DeserializeObject<InspectionResultPromptResponse.Root>(responseContent);

                    // Only InspectionPromptResultOptForMobileList is read from the response.
                    if (resultOptionData != null && resultOptionData.InspectionPromptResultOptForMobileList != null)
                    {

                        foreach (var resultOption in resultOptionData.InspectionPromptResultOptForMobileList)
                        {
                            string insertResultOptionQuery = @"
                    INSERT INTO InspectionResultOption (
                         InspecPromptResultOptionId, Name, Abbreviation
                    ) VALUES (
                         @InspecPromptResultOptionId, @Name, @Abbreviation
                    )";

                            // ID, name and abbreviation are bound as received.
                            List<SQLiteParameter> resultOptionParams = new List<SQLiteParameter>
    {
        new SQLiteParameter("@InspecPromptResultOptionId", resultOption.InspecPromptResultOptionId),
        new SQLiteParameter("@Name",resultOption.Name),
        new SQLiteParameter("@Abbreviation",resultOption.Abbreviation),
    };

                            DataAccess.ExecuteSQLParameterized(insertResultOptionQuery, resultOptionParams);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces Clients with the clients available to the logged-in user, whose ID comes from
        /// LoginModel.ID.
        /// </summary>
        public async Task ClientsApi()
        {
            ClearDataBase.DeleteTable("Clients");
            Number = 0;
            // User 5 gives …/api/clients/getClients?userId=5.
            string apiUrl = Settings.Default.IP + "/api/clients/getClients?userId=" + LoginModel.ID;
            using (HttpClient httpClient = new HttpClient())
            {
                // Make the GET request
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ClientResponse.ClientData clientData = JsonConvert.DeserializeObject<ClientResponse.ClientData>(responseContent);

                    if (clientData != null && clientData.Clients != null)
                    {
                        foreach (var client in clientData.Clients)
                        {
                            Number++;
                            string query = "Insert into Clients (ClientID,ClientName,ClientAddress,Location) Values (@ClientID,@ClientName,@ClientAddress,@Location)";
                            // All four values go through TextValue, so even ClientID is stored as
                            // text and missing fields become "". The client combo later reads
                            // ClientID back as its SelectedValue.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@ClientID", TextValue(client.ClientID)),
                                new SQLiteParameter("@ClientName", TextValue(client.ClientName)),
                                new SQLiteParameter("@ClientAddress", TextValue(client.ClientAddress)),
                                new SQLiteParameter("@Location", TextValue(client.Location))
                            };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Clients Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces Rigs with the logged-in user's rigs. CmboClient_SelectionChanged filters this
        /// table by ClientID.
        /// </summary>
        public async Task RigsApi()
        {
            ClearDataBase.DeleteTable("Rigs");
            Number = 0;
            // The filter is the logged-in user, not the selected client; the client filter is
            // applied locally by the combo queries.
            string apiUrl = Settings.Default.IP + "/api/rigs/getRigs?userId=" + LoginModel.ID;
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    
                    RigResponse.RigData RigData = JsonConvert.DeserializeObject<RigResponse.RigData>(responseContent);

                    if (RigData != null && RigData.Rigs != null)
                    {
                        foreach (var Rig in RigData.Rigs)
                        {
                            Number++;
                            string query = "Insert into Rigs (RigID,ClientID,ClientName,RigName,RigLocation,RigType,RigTypeName) Values (@RigID,@ClientID,@ClientName,@RigName,@RigLocation,@RigType,@RigTypeName)";
                            // RigID and ClientID are bound as received, so the numeric filter in
                            // CmboClient_SelectionChanged compares against them. The text fields
                            // go through TextValue.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@RigID", Rig.RigID),
                                new SQLiteParameter("@ClientID", Rig.ClientID),
                                new SQLiteParameter("@ClientName", TextValue(Rig.ClientName)),
                                new SQLiteParameter("@RigName", TextValue(Rig.RigName)),
                                new SQLiteParameter("@RigLocation", TextValue(Rig.RigLocation)),
                                new SQLiteParameter("@RigType", TextValue(Rig.RigType)),
                                new SQLiteParameter("@RigTypeName", TextValue(Rig.RigTypeName))
                            };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Rigs Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Replaces JobInfo with the user's active jobs. CmboRig_SelectionChanged later filters
        /// this table by client name and RigID.
        /// </summary>
        public async Task JobsApi()
        {
            ClearDataBase.DeleteTable("JobInfo");
            Number = 0;
            // User 5 gives …/api/jobs/getActiveJobs?userId=5.
            string apiUrl = Settings.Default.IP + "/api/jobs/getActiveJobs?userId=" + LoginModel.ID;
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    
                    JobsResponse.JobsData JobData = JsonConvert.DeserializeObject<JobsResponse.JobsData>(responseContent);

                    if (JobData != null && JobData.Jobs != null)
                    {
                        foreach (var Job in JobData.Jobs)
                        {
                            Number++;
                            string query = "Insert into JobInfo (JobNo,JobNumber,JobDescription,JobStatus,RigID,Rig,InspectionDate,NextInspection,CurrentStage,CreatedOn,ModifiedOn,CreatedBy,ModifiedBy,Client) Values ("
                                + "@JobNo,@JobNumber,@JobDescription,@JobStatus,@RigID,@Rig,@InspectionDate,@NextInspection,@CurrentStage,@CreatedOn,@ModifiedOn,@CreatedBy,@ModifiedBy,@Client)";
                            // JobNo, JobStatus, RigID and CurrentStage are bound as received. The
                            // rest, including Client and the dates, go through TextValue and are
                            // stored as text, with "" for missing values.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@JobNo", Job.JobNo),
                                new SQLiteParameter("@JobNumber", TextValue(Job.JobNumber)),
                                new SQLiteParameter("@JobDescription", TextValue(Job.JobDescription)),
                                new SQLiteParameter("@JobStatus", Job.JobStatus),
                                new SQLiteParameter("@RigID", Job.RigID),
                                new SQLiteParameter("@Rig", TextValue(Job.Rig)),
                                new SQLiteParameter("@InspectionDate", TextValue(Job.InspectionDate)),
                                new SQLiteParameter("@NextInspection", TextValue(Job.NextInspection)),
                                new SQLiteParameter("@CurrentStage", Job.CurrentStage),
                                new SQLiteParameter("@CreatedOn", TextValue(Job.CreatedOn)),
                                new SQLiteParameter("@ModifiedOn", TextValue(Job.ModifiedOn)),
                                new SQLiteParameter("@CreatedBy", TextValue(Job.CreatedBy)),
                                new SQLiteParameter("@ModifiedBy", TextValue(Job.ModifiedBy)),
                                new SQLiteParameter("@Client", TextValue(Job.Client))
                            };
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Jobs Fetched Successfully");
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error");
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
        /// <summary>
        /// Asks for confirmation, then saves the current client, rig and job, reloads every
        /// reference table and the job's inspections from the server and opens the item inventory.
        /// The requests run one at a time, each awaited before the next starts.
        /// </summary>
        public async Task MainTrigger()
        {
            // Every exception thrown by the downloads below ends up in this one catch, which also
            // skips the navigation at the end.
            try
            {
                // The Validations fields are written before the user is asked to confirm. They
                // take the current combo values even if the user then declines.
                Validations.ComboJobID = Convert.ToInt32(CmboJob.SelectedValue);
                Validations.ComboRigID = Convert.ToInt32(CmboRig.SelectedValue);
                Validations.ClientID = Convert.ToInt32(CmboClient.SelectedValue);

                // Checker is raised before Show, and the answer is read from
                // MyMessageBox.Confirmation after Show returns. Both flags are reset to 0 whatever
                // the answer. On any other answer nothing below runs.
                MyMessageBox.Checker = 1;
                MyMessage.Show("Confirmation", "Are you sure you want to Fetch data again - It will wash the previous data", "Done");
                MyMessageBox.Checker = 0;
                if (MyMessageBox.Confirmation == 1)
                {
                    MyMessageBox.Confirmation = 0;
                // Without a connection nothing is downloaded or emptied, but execution still falls
                // through to the ItemInventory navigation below.
                if (InternetChecker.CheckForInternetConnection())
                {
                // The saved selection is replaced and ExItemInspections emptied only once the
                // user has confirmed and the connection is there.
                ClearDataBase.DeleteTable("FetchDataParam");
                // ExItemInspections is emptied here and again inside ExItemInspectionAPI; its
                // three child tables are only emptied there.
                ClearDataBase.DeleteTable("ExItemInspections");
                // All three values are Convert.ToInt32 results, so only integers are concatenated
                // into the SQL. Rig 3, job 42 and client 7 give VALUES (3, 42, 7), which
                // LoadCombos reads back by column name.
                string query = "INSERT INTO FetchDataParam (rigId, jobNo, clientId) VALUES (" + Convert.ToInt32(CmboRig.SelectedValue) + ", " + Convert.ToInt32(CmboJob.SelectedValue) +", "+ Convert.ToInt32(CmboClient.SelectedValue)+")";
                DataAccess.ExecuteSQL(query);
                        // The downloads run one after another, each awaited before the next
                        // starts. If any of them throws, the remaining ones do not run, and the
                        // tables already emptied stay as they are.
                        await ExCriticalityAPI();
                        await ExCorrectiveActionStatusAPI();
                        await ExPassFailAPI();
                        await ExIPNameAPI();
                        await ExInspectTypeAPI();
                        await ExCertifyingAuthorityAPI();
                        await ExTRatingAPI();
                        await ExCatNumberAPI();
                        await ExGasAPI();
                        await ExTypeAPI();
                        await ExZones2API();
                        await ExGroupClassAPI();
                        await ExItemTypesAPI();
                     // InspectorsApi reads the job combo itself and keeps its own count, so it is
                     // unaffected by the shared Number field.
                     await InspectorsApi();
                        await ExInternalRigLocationsAPI();
                        await ExLocationsAPI();
                        await ExManufactureAPI();
                        await ExItemTypeManufacturerAPI();
                        await ExZonesAPI();
                        await ExGetSectionsAPI();
                        // This call empties the option table here because ExInspectionPromptsAPI
                        // only appends options and does not clear them.
                        ClearDataBase.DeleteTable("InspectionPromptOption");
                        await ExInspectionPromptsAPI();
                        await ExItemInspectionAPI();
                    }
                else
                {
                    // Without a connection, nothing is emptied or downloaded, but the navigation
                    // below still runs.
                    MyMessage.Show("No Internet", "Internet Connection not available, Please try again", "Error");
                }
                    // Runs after any confirmed answer, whether or not a download took place.
                    ItemInventory itemInventory = new ItemInventory();
                    // GetWindow returns the window hosting this control. If that window is not a
                    // MainMenu, the cast gives null and no navigation happens.
                    MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                    if (mainMenu != null)
                    {
                        mainMenu.contentControl.Content = itemInventory;
                        mainMenu.StartFadeInAnimation(mainMenu.contentControl);
                    }
                }
            }
            catch (Exception ex)
            {
                // Network errors, JSON errors and bad picture paths from any of the downloads all
                // end here with only their message shown.
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }
        /// <summary>
        /// An async void event handler, so exceptions must be caught inside it. Its try block
        /// covers the whole fetch.
        /// </summary>
        private async void BtnFetch_Click(object sender, RoutedEventArgs e)
        {
            // The button reference is kept so that the finally block can re-enable it.
            var button = sender as Button;
            try
            {
                // All three combos need a selection. A null SelectedValue means that combo has
                // nothing chosen.
                if(CmboClient.SelectedValue!=null && CmboJob.SelectedValue!=null && CmboRig.SelectedValue!=null)
                {
                    // Disabling the button stops a second click from starting another download
                    // while this one runs.
                    button.IsEnabled = false;
                    loadingGrid2.Visibility = Visibility.Visible;
                    TxtMessage.Text = "Fetching Data, please wait...";
                    await MainTrigger();
                    // MainTrigger catches its own exceptions, so this line is normally reached
                    // even after a failed download.
                    loadingGrid2.Visibility = Visibility.Hidden;
                }
                else
                {
                    MyMessage.Show("Select Criteria", "Select Client, Rig & Job Please", "Error");
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
            finally
            {
                // Runs on every path: success, failure and the missing-selection message.
                button.IsEnabled = true;
            }
        }

        /// <summary>
        /// When the client changes, the job selection is cleared and the rig list is rebuilt for
        /// the new client.
        /// </summary>
        private void CmboClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (CmboClient.SelectedValue != null)
                {
                    // The previous job belongs to the old client, so its selection is cleared
                    // before the rig list changes.
                    CmboJob.SelectedValue = null;
                    // Client 7 gives "Select * from Rigs Where ClientID=7". Convert.ToInt32 means
                    // only an integer is placed in the SQL.
                    ComboFiller("Select * from Rigs Where ClientID="+Convert.ToInt32(CmboClient.SelectedValue), CmboRig, "RigName", "RigID");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds the job list for the selected client and rig. It needs both combos to have a
        /// selection.
        /// </summary>
        private void CmboRig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Without a client selection, the job query below has no client name to match, so
                // nothing is done.
                if (CmboRig.SelectedValue != null && CmboClient.SelectedValue!=null)
                {
                    // Jobs are matched by the client's display text, because JobsApi stores the
                    // client name in JobInfo.Client. Doubling single quotes keeps a name with an
                    // apostrophe inside the SQL string: A'B becomes 'A''B'. Rig 3 then adds "and
                    // RigID=3".
                    ComboFiller("Select * from JobInfo Where Client=\'"+CmboClient.Text.Replace("'", "''")+"\' and RigID="+Convert.ToInt32(CmboRig.SelectedValue), CmboJob, "JobNumber", "JobNo");
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Refreshes the client, rig and job lists from the server and resets the saved selection.
        /// </summary>
        private async  void BtnReFetch_Click(object sender, RoutedEventArgs e)
        {
            // The sidebar is hidden and the toggle shown before the confirmation. These changes
            // stay in effect even if the user declines.
            MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
            mainMenu.SidebarMenu.Visibility = Visibility.Hidden;
            mainMenu.MenuToggleButton.Visibility = Visibility.Visible;
            try
            {
                // The same Checker/Confirmation handshake as in MainTrigger: raise Checker, show
                // the message, lower Checker, then read Confirmation.
                MyMessageBox.Checker = 1;
                MyMessage.Show("Confirmation", "Are you sure to refresh the menu?", "Done");
                MyMessageBox.Checker = 0;
                if (MyMessageBox.Confirmation == 1)
                {
                    MyMessageBox.Confirmation = 0;
                    loadingGrid2.Visibility = Visibility.Visible;
                    TxtMessage.Text = "Fetching Data, please wait...";


                    // The saved selection is deleted here, so LoadCombos at the end finds no row
                    // and clears all three combos. The inspection tables and their child tables
                    // are emptied too.
                    ClearDataBase.DeleteTable("FetchDataParam");
                    ClearDataBase.DeleteTable("ExItemInspections");
                    ClearDataBase.DeleteTable("ExItemPictures");
                    ClearDataBase.DeleteTable("Corrective_Actions");
                    ClearDataBase.DeleteTable("Corrective_Actions_Pictures");
                    // Clients, then rigs, then jobs, each awaited in turn. A failure in any of
                    // them skips the rest and goes to the catch.
                    await ClientsApi();
                    await RigsApi();
                    await JobsApi();
                    // The client combo is rebound to the freshly written table; it is not
                    // refreshed on its own.
                    ComboFiller("Select * from Clients", CmboClient, "ClientName", "ClientID");
                    // With FetchDataParam now empty, this call takes its else branch and leaves
                    // all three combos without a selection.
                    LoadCombos();

                    // Only reached when nothing threw. The catch below hides the loading grid on
                    // the failure path.
                    loadingGrid2.Visibility = Visibility.Hidden;
                }
            }
            catch(Exception ex) { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); loadingGrid2.Visibility = Visibility.Hidden; }
        }
    }
}
