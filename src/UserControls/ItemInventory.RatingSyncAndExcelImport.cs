/*
 * Sends locally stored records whose SyncStatus is 'NOT SYNCED' to the server, one SQLite table
 * per method, and loads an Excel sheet into the inspection grid. Each send method reads its
 * table's unsynced rows, maps every row to an item of a response list, wraps the list under a
 * named JSON property and posts it to an address built from Settings.Default.IP. When the reply
 * has a success status and holds a non-empty list of SyncResponse pairs, each SyncId/EntityId pair
 * goes to a HelperClassForUnsynced method, each sent row is set to 'SYNCED', and
 * syncLablColorChanged runs. The save button runs SendUnsyncedDataAsync only after an internet
 * check passes, then refreshes the inventory. The import button reads the first sheet of a chosen
 * workbook into a DataTable and maps it into grid items.
 */
using ClosedXML.Excel;
using ExcelDataReader;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.Properties;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for ItemInventory.xaml
    /// </summary>
    public partial class ItemInventory : UserControl
    {
        /// <summary>
        /// Posts every ExTRating row still marked NOT SYNCED in one request. When the server
        /// answers with sync pairs, it records the returned ids and moves those rows to SYNCED.
        /// Errors inside the try are shown in a message box and not rethrown, so the task a caller
        /// awaits completes the same way whether or not the batch was stored. The other send
        /// methods repeat these steps for their own tables.
        /// </summary>
        public async Task SendUnsyncedExTRating()
        {
            try
            {
                // The address is the IP setting joined to a fixed path, so the setting must hold
                // the scheme and host. If it ends in a slash, the path gets a doubled slash before
                // "api".
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/ExSurvey/SaveExTRating";

                // The match is on the exact text 'NOT SYNCED', so rows holding NULL or any other
                // spelling are never picked up by this method.
                string selectQuery = "SELECT * FROM ExTRating WHERE SyncStatus = 'NOT SYNCED'";
                // The rows read here are the batch that is posted and, on success, marked SYNCED.
                // Rows written after this read wait for the next call.
                var unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // With no unsynced rows, nothing is posted, no message is shown and the sync label
                // is left as it is.
                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<ExTRatingResponse.ExTRatingList> unsyncedTRatings = new List<ExTRatingResponse.ExTRatingList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // Convert.ToInt32 and Convert.ToDateTime throw on DBNull or on text they
                        // cannot parse, so one bad row sends the method to the catch before any
                        // request is made. The string fields turn DBNull into an empty string
                        // instead.
                        ExTRatingResponse.ExTRatingList tRating = new ExTRatingResponse.ExTRatingList
                        {
                            SyncId = row["SyncId"].ToString(),
                            ExTRatingId = Convert.ToInt32(row["ExTRatingId"]),
                            ExTRatingName = row["ExTRatingName"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        unsyncedTRatings.Add(tRating);
                    }

                    // Wrap list in anonymous object
                    var payload = new { ExTRatingList = unsyncedTRatings };

                    // Serialize to JSON
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    // The anonymous property name becomes the JSON key, giving a body shaped like
                    // {"ExTRatingList":[{...},{...}]}. Renaming that property changes what the
                    // endpoint receives.
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    // A non-success status does not throw here and goes to the else branch below.
                    // Connection failures and timeouts do throw and land in the catch.
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // The reply must be a JSON array of SyncResponse objects. Any other shape
                        // throws here, the catch shows the error, and the rows stay NOT SYNCED, so
                        // they are posted again on the next call.
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        // A null or empty reply counts as no acknowledgement. No ids are recorded,
                        // no row is marked and the label is not touched, so the same rows are sent
                        // again next time.
                        if (responseObject != null && responseObject.Count > 0)
                        {
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                SyncResponse syncResponse = responseObject[i];
                                // The helper is awaited once per pair, in the order the server
                                // listed them, and receives the server's EntityId together with
                                // the local SyncId. The status updates below start only after
                                // every pair has been handled.
                                await HelperClassForUnsynced.UpdateExTRatingIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            // Marking walks the rows that were sent, not the reply, so each sent
                            // row becomes SYNCED even when the reply holds fewer pairs. For
                            // example, with three rows sent and one pair returned, the helper runs
                            // once and all three rows are marked.
                            foreach (var tRating in unsyncedTRatings)
                            {
                                // Matching on SyncId updates every local row that carries that
                                // value. The value is bound as a parameter, not spliced into the
                                // SQL text.
                                string updateQuery = "UPDATE ExTRating SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";

                                var updateParams = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@SyncId", tRating.SyncId),
                                };

                                // Each row is updated in its own call, so an exception partway
                                // through leaves the earlier rows SYNCED and the later ones NOT
                                // SYNCED for the next run.
                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            // Runs only after the rows are marked, so the label is refreshed
                            // against the new local state.
                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        // The parts are joined without a space, so a 404 shows as "ErrorNotFound -
                        // " followed by the server's reason phrase. The rows keep NOT SYNCED and
                        // are retried on the next call.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here, including network errors, timeouts and bad row data, are shown
                // to the user.
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same read, post, record-ids and mark steps as the ExTRating method, here for
        /// the ExCertAuthority table, the SaveExCertAuthority endpoint and the certificate id
        /// helper.
        /// </summary>
        public async Task SendUnsyncedExCertAuthority()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/ExSurvey/SaveExCertAuthority";

                string selectQuery = "SELECT * FROM ExCertAuthority WHERE SyncStatus = 'NOT SYNCED'";
                var unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<ExCertifyingAuthorityResponse.ExCertificationAuthorityList> unsyncedCert = new List<ExCertifyingAuthorityResponse.ExCertificationAuthorityList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // ExCertAuthorityId goes through Convert.ToInt32 like the other ids, so a
                        // NULL id in this table aborts the whole batch before posting.
                        ExCertifyingAuthorityResponse.ExCertificationAuthorityList certAuthority = new ExCertifyingAuthorityResponse.ExCertificationAuthorityList
                        {
                            SyncId = row["SyncId"].ToString(),
                            ExCertAuthorityId = Convert.ToInt32(row["ExCertAuthorityId"]),
                            ExCertAuthorityName = row["ExCertAuthorityName"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        unsyncedCert.Add(certAuthority);
                    }

                    // Wrap list in anonymous object
                    var payload = new { ExCertifificationAuthorityList = unsyncedCert };

                    // Serialize to JSON
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    // The JSON key is ExCertifificationAuthorityList, spelled exactly as on the
                    // anonymous property above. Any change to that spelling changes the key the
                    // endpoint receives.
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                SyncResponse syncResponse = responseObject[i];
                                await HelperClassForUnsynced.UpdateExCertIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            // As in the other methods, every row read at the start is marked,
                            // whatever the number of pairs the server returned.
                            foreach (var certAuthority in unsyncedCert)
                            {
                                string updateQuery = "UPDATE ExCertAuthority SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";

                                var updateParams = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@SyncId", certAuthority.SyncId),
                                };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        // A failed status leaves the certificate rows NOT SYNCED. The other send
                        // methods are not affected, since each runs its own request.
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps for the ExInspectType table. The rows go to SaveExInspectType,
        /// and the returned pairs go to the inspect-type id helper.
        /// </summary>
        public async Task SendUnsyncedExInspectType()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/ExSurvey/SaveExInspectType";

                string selectQuery = "SELECT * FROM ExInspectType WHERE SyncStatus = 'NOT SYNCED'";
                var unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<ExInspectTypeResponse.ExInspectTypeList> unsyncedExInspectType = new List<ExInspectTypeResponse.ExInspectTypeList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // The name comes from the ExInspectTypeName column. A missing column
                        // throws from the row indexer and ends the method in the catch.
                        ExInspectTypeResponse.ExInspectTypeList inspectType = new ExInspectTypeResponse.ExInspectTypeList
                        {
                            SyncId = row["SyncId"].ToString(),
                            ExInspectTypeId = Convert.ToInt32(row["ExInspectTypeId"]),
                            ExInspectTypeName = row["ExInspectTypeName"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        unsyncedExInspectType.Add(inspectType);
                    }

                    // Wrap list in anonymous object
                    var payload = new { ExInspectTypeList = unsyncedExInspectType };

                    // Serialize to JSON
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    // The body's key is ExInspectTypeList, taken from the anonymous property name.
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                SyncResponse syncResponse = responseObject[i];
                                await HelperClassForUnsynced.UpdateExInspectTypeIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            foreach (var inspectType in unsyncedExInspectType)
                            {
                                // The update targets ExInspectType, the same table the rows were
                                // read from, so only this table's rows change status.
                                string updateQuery = "UPDATE ExInspectType SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";

                                var updateParams = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@SyncId", inspectType.SyncId),
                                };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }   

        /// <summary>
        /// Follows the same steps for the ExIPName table. It posts to SaveExIPName and passes the
        /// returned pairs to the IP-name id helper.
        /// </summary>
        public async Task SendUnsyncedExIPName()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/ExSurvey/SaveExIPName";

                string selectQuery = "SELECT * FROM ExIPName WHERE SyncStatus = 'NOT SYNCED'";
                var unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<ExIPNameResponse.IPNameList> unsyncedExIPName = new List<ExIPNameResponse.IPNameList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // Unlike the other tables, the name column here is ExName, mapped to the
                        // ExName property.
                        ExIPNameResponse.IPNameList ipName = new ExIPNameResponse.IPNameList
                        {
                            SyncId = row["SyncId"].ToString(),
                            ExIPNameId = Convert.ToInt32(row["ExIPNameId"]),
                            ExName = row["ExName"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        unsyncedExIPName.Add(ipName);
                    }

                    // Wrap list in anonymous object
                    var payload = new { IPNameList = unsyncedExIPName };

                    // Serialize to JSON
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    // The body's key is IPNameList, taken from the anonymous property name.
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                SyncResponse syncResponse = responseObject[i];
                                await HelperClassForUnsynced.UpdateExIPNameIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            foreach (var ipName in unsyncedExIPName)
                            {
                                // The update targets ExIPName, keyed on the SyncId read earlier.
                                string updateQuery = "UPDATE ExIPName SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";

                                var updateParams = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@SyncId", ipName.SyncId),
                                };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps for the ExPassFail table. It posts to SaveExPassFail and passes
        /// the returned pairs to UpdateExPassFailInDatabaseAsync.
        /// </summary>
        public async Task SendUnsyncedExPassFail()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/ExSurvey/SaveExPassFail";

                string selectQuery = "SELECT * FROM ExPassFail WHERE SyncStatus = 'NOT SYNCED'";
                var unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<ExPassFailResponse.ExPassFailList> unsyncedExPassFail = new List<ExPassFailResponse.ExPassFailList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // The ExPassFailId and both dates must convert cleanly, or the whole batch
                        // stops before posting.
                        ExPassFailResponse.ExPassFailList passFail = new ExPassFailResponse.ExPassFailList
                        {
                            SyncId = row["SyncId"].ToString(),
                            ExPassFailId = Convert.ToInt32(row["ExPassFailId"]),
                            ExPassFailName = row["ExPassFailName"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        unsyncedExPassFail.Add(passFail);
                    }

                    // Wrap list in anonymous object
                    var payload = new { ExPassFailList = unsyncedExPassFail };

                    // Serialize to JSON
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    // The body's key is ExPassFailList, taken from the anonymous property name.
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                SyncResponse syncResponse = responseObject[i];
                                await HelperClassForUnsynced.UpdateExPassFailInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            foreach (var passFail in unsyncedExPassFail)
                            {
                                string updateQuery = "UPDATE ExPassFail SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";

                                var updateParams = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@SyncId", passFail.SyncId),
                                };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps for the ExInternalRigLocations table. It posts to a different
        /// route, /api/locations/saveLocations, instead of the ExSurvey routes used above.
        /// </summary>
        public async Task SendUnsyncedExLocations()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/locations/saveLocations";

                string selectQuery = "SELECT * FROM ExInternalRigLocations WHERE SyncStatus = 'NOT SYNCED'";
                var unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<InternalRigLocationResponse.LocationList> unsyncedLocations = new List<InternalRigLocationResponse.LocationList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // Here the source columns are Id and RigId, and both must convert to
                        // Int32. A NULL RigId aborts the batch like any other bad id. The mapped
                        // properties are lower-case except SyncStatus.
                        InternalRigLocationResponse.LocationList location = new InternalRigLocationResponse.LocationList
                        {
                            syncId = row["SyncId"].ToString(),
                            id = Convert.ToInt32(row["Id"]),
                            rigId = Convert.ToInt32(row["RigId"]),
                            name = row["Name"].ToString(),
                            createdOn = Convert.ToDateTime(row["CreatedOn"]),
                            modifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            createdBy = row["CreatedBy"].ToString(),
                            modifiedBy = row["ModifiedBy"].ToString(),
                            SyncStatus = row["SyncStatus"].ToString()
                        };

                        unsyncedLocations.Add(location);
                    }

                    // Wrap list in anonymous object
                    var payload = new { locationList = unsyncedLocations };

                    // Serialize to JSON
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    // The body's key is the lower-case locationList, taken from the anonymous
                    // property name.
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                SyncResponse syncResponse = responseObject[i];
                                await HelperClassForUnsynced.UpdateExLocationIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            foreach (var location in unsyncedLocations)
                            {
                                // The update targets ExInternalRigLocations and reads the SyncId
                                // from the lower-case syncId property of each mapped item.
                                string updateQuery = "UPDATE ExInternalRigLocations SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";

                                var updateParams = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@SyncId", location.syncId),
                                };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error" + ex.Message);
            }
        }

        /// <summary>
        /// Event handler for the save button. When a connection is found, it shows the loading
        /// overlay, runs the sync, reloads the inventory and hides the overlay again. Being async
        /// void, it returns to the UI at the first await.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Check for Internet Connection
            if (InternetChecker.CheckForInternetConnection())
            {
                // The overlay and its text are set before the await, so they stay visible while
                // the requests run. The UI thread stays free during the wait.
                loadingGrid.Visibility = Visibility.Visible;
                TxtMessage.Text = "Saving Data!! Please Wait......";
               // Awaited before the refresh, so the inventory is reloaded only after every status
               // change from the sync has been written.
               await SendUnsyncedDataAsync();
                RefreshInventoryData();
                // Called again after the refresh, so the label also reflects a run in which no
                // send method found rows to post.
                syncLablColorChanged();
                loadingGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Without a connection nothing is sent, and every row stays NOT SYNCED until a
                // later save.
                AnimatedMessageBox.ShowAnimatedMessageBox("Please connect to internet to sync data! ");
                // The overlay was not shown on this path. Collapsing it only makes sure it stays
                // hidden.
                loadingGrid.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Builds a DataTable from the first sheet of a workbook, with the first row giving the
        /// column names. The file extension chooses between ClosedXML for the newer formats and
        /// ExcelDataReader for .xls. Any other extension throws.
        /// </summary>
        public DataTable ImportExcelToDataTable(string filePath)
        {
            DataTable dataTable = new DataTable();
            // ToLower makes the check case-insensitive, so "Report.XLSX" gives ".xlsx". A path
            // with no extension gives an empty string and reaches the throw below.
            string fileExtension = Path.GetExtension(filePath).ToLower();

            // The two template formats are read the same way, though the import dialog lists only
            // .xls, .xlsx and .xlsm.
            if (fileExtension == ".xlsx" || fileExtension == ".xlsm" || fileExtension == ".xltx" || fileExtension == ".xltm")
            {
                // Use ClosedXML for xlsx format
                using (var workbook = new XLWorkbook(filePath))
                {
                    // Worksheet numbering here is 1-based, so this is the first sheet. Any other
                    // sheets in the workbook are ignored.
                    var worksheet = workbook.Worksheet(1);

                    // Read columns
                    bool headerRow = true;
                    // The worksheet column of each named header, in the order of the columns.
                    List<int> headerColumns = new List<int>();
                    // The first row the enumeration yields becomes the header, and every later row
                    // it yields becomes one data row.
                    foreach (var row in worksheet.Rows())
                    {
                        if (headerRow)
                        {
                            foreach (var cell in row.Cells())
                            {
                                // The header text is the cell value's string form, which becomes
                                // the DataTable column name.
                                string columnName = cell.Value.ToString();
                                // A blank header cell adds no column. Data cells are placed by
                                // the header above them, so with headers "A", "", "C" the cell
                                // under "" is dropped.
                                if (!string.IsNullOrWhiteSpace(columnName))
                                {
                                    // Adding by name creates a string column. A name already in
                                    // the table throws DuplicateNameException, which the import
                                    // handler then shows.
                                    dataTable.Columns.Add(columnName);
                                    // Stores the sheet column number behind each DataTable column.
                                    // For example, headers in columns A and C with B blank give
                                    // [1, 3].
                                    headerColumns.Add(cell.Address.ColumnNumber);
                                }
                            }
                            // Cleared only after the whole first row is read, so no later row can
                            // add columns.
                            headerRow = false;
                        }
                        else
                        {
                            // The new row has one slot per named header and joins the table only
                            // when added below.
                            DataRow dataRow = dataTable.NewRow();
                            // Cells are read by column position, since row.Cells() yields only
                            // the used cells and would shift every value after a blank one.
                            for (int columnIndex = 0; columnIndex < headerColumns.Count; columnIndex++)
                            {
                                // With headerColumns [1, 3], DataTable column 0 reads sheet column
                                // 1 and DataTable column 1 reads sheet column 3.
                                var cell = row.Cell(headerColumns[columnIndex]);
                                // Empty cells become string.Empty rather than DBNull, and other
                                // cells are read as text, so every value from this path is a
                                // string.
                                dataRow[columnIndex] = !cell.IsEmpty() ? cell.GetValue<string>() : string.Empty;
                            }
                            // Each data row is added even when all its cells were empty, giving a
                            // row of empty strings.
                            dataTable.Rows.Add(dataRow);
                        }
                    }
                }
            }
            else if (fileExtension == ".xls")
            {
                // Use ExcelDataReader for xls format
                using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The binary reader handles the older .xls format, which is the only extension
                    // that reaches this branch.
                    using (var reader = ExcelReaderFactory.CreateBinaryReader(stream))
                    {
                        // Convert to DataSet and then to DataTable
                        var result = reader.AsDataSet(new ExcelDataSetConfiguration()
                        {
                            ConfigureDataTable = (_) => new ExcelDataTableConfiguration()
                            {
                                UseHeaderRow = true // The first row as headers
                            }
                        });

                        // The first table is the first sheet. It replaces the empty table made at
                        // the top, and its values are not turned into strings as in the ClosedXML
                        // branch.
                        dataTable = result.Tables[0];
                    }
                }
            }
            else
            {
                // Any other extension ends the import with this exception, which the click handler
                // shows in its error message.
                throw new NotSupportedException("The file format is not supported.");
            }

            return dataTable;
        }

        /// <summary>
        /// Lets the user pick a workbook, imports its first sheet and replaces the grid's items
        /// with the mapped result.
        /// </summary>
        private async void btnImportExcel_Click(object sender, RoutedEventArgs e)
        {
            // Get the file dialog
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Excel Files|*.xls;*.xlsx;*.xlsm",
                Title = "Select an Excel File"
            };

            // Show the dialog to the user and wait for a file selection
            bool? result = openFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as doing nothing.
            if (result == true)
            {
                string filePath = openFileDialog.FileName;

                // Reading and mapping share one try, so a failure in either shows the same error,
                // and the grid is only replaced once both succeed.
                try
                {
                    // Import the Excel data into a DataTable
                    DataTable dataTable = ImportExcelToDataTable(filePath);

                    // Map DataTable to ExItemInspections and add to dataGrid
                    var inspectionItems = await MapDataTableToExItemInspections(dataTable);

                    // Set the dataGrid items source
                    ItemInspectionsdataGrid.ItemsSource = inspectionItems;
                }
                catch (Exception ex)
                {
                    // A workbook open in another program, a repeated header or a missing column
                    // ends the import here, and the grid keeps its current items.
                    MyMessage.Show("Exception", ex.Message, "Error");
                }
            }
        }
    }
}
