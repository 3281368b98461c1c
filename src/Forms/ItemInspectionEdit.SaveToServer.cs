/*
 * Handles saving for the item inspection edit window. It looks up a row's SyncId in the local
 * SQLite ExItemInspections table. An internet check chooses between the online path
 * (SendJsonDataAsync) and the offline path (SaveLocally, then UploadImagesAsync). Save copies the
 * form's controls into selectedRow but writes nothing to storage itself.
 */
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.Forms;
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Opens its own connection on each call and returns the SyncId as text. It returns an
        /// empty string both when no row matches and when the column is NULL, so callers cannot
        /// tell those cases apart.
        /// </summary>
        private async Task<string> GetSyncIdForExItemInspectionIdAsync(int ExItemInspectionId)
        {
            string syncId = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT SyncId FROM ExItemInspections WHERE ExItemInspectionId = @ExItemInspectionId";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExItemInspectionId", ExItemInspectionId);
                    object result = await command.ExecuteScalarAsync();

                    // ExecuteScalarAsync gives null when no row is returned and DBNull.Value when
                    // the row exists but SyncId is NULL; both leave syncId empty.
                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }
                }
            }

            return syncId;
        }
        /// <summary>
        /// Any exception from either branch, including the awaited upload calls, is caught below
        /// and shown as a message rather than passed to the caller.
        /// </summary>
        public async Task SavetoServer()
        {
            try
            {
                if (InternetChecker.CheckForInternetConnection())
                {
                    await SendJsonDataAsync(); // await SendJsonDataAsync
                    RefreshInventoryData();
                }
                else
                {
                    // With no connection the row is saved locally first, and its images are then
                    // uploaded under an id chosen on the next line.
                    SaveLocally();
                    // A record whose ExItemInspectionId is 0 uses ItemIdforImage instead. For
                    // example, id 0 with ItemIdforImage 57 uploads under 57, while id 12 uploads
                    // under 12.
                    await UploadImagesAsync(selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId);
                    AnimatedMessageBox.ShowAnimatedMessageBox("No Internet, Data Saved Locally, Internet Connection is not available - Try again ");
                    RefreshInventoryData();
                }
            }
            catch (Exception Ex)
            {
                // Checker is set to 1 only around this message box and reset to 0 after the call
                // returns.
                MyMessageBox.Checker = 1;
                AnimatedMessageBox.ShowAnimatedMessageBox("Exception Error" + Ex.Message);
                MyMessageBox.Checker = 0;
            }
        }
        public void Save()
        {
            // Each combo box overwrites its id only when a value is selected, so a null
            // SelectedValue keeps the row's previous id. Convert.ToInt32 throws if a selected
            // value is not numeric.
            if (CombItemTypes.SelectedValue != null) selectedRow.ItemtypeId = Convert.ToInt32(CombItemTypes.SelectedValue);

            if (CombManufactures.SelectedValue != null) selectedRow.ManufactureId = Convert.ToInt32(CombManufactures.SelectedValue);

            if (exZones.SelectedValue != null) selectedRow.ZoneID = Convert.ToInt32(exZones.SelectedValue);

            if (CombLocations.SelectedValue != null) selectedRow.LocationId = Convert.ToInt32(CombLocations.SelectedValue);

            if (cbExGroupClass.SelectedValue != null) selectedRow.ExGroupClassId = Convert.ToInt32(cbExGroupClass.SelectedValue);

            if (cbZone2.SelectedValue != null) selectedRow.ExZone2Id = Convert.ToInt32(cbZone2.SelectedValue);

            if (cbExType.SelectedValue != null) selectedRow.ExTypeId = Convert.ToInt32(cbExType.SelectedValue);

            if (cbGasGroup.SelectedValue != null) selectedRow.ExGasGroupId = Convert.ToInt32(cbGasGroup.SelectedValue);

            if (cbCatNumber.SelectedValue != null) selectedRow.ExCatNumberId = Convert.ToInt32(cbCatNumber.SelectedValue);

            if (cbTRating.SelectedValue != null) selectedRow.ExTRatingId = Convert.ToInt32(cbTRating.SelectedValue);

            if (cbInspectType.SelectedValue != null) selectedRow.ExInspectTypeId = Convert.ToInt32(cbInspectType.SelectedValue);

            if (cbIPName.SelectedValue != null) selectedRow.ExIPNameId = Convert.ToInt32(cbIPName.SelectedValue);

            if (cbInspectors.SelectedValue != null) selectedRow.InspectorId = Convert.ToInt32(cbInspectors.SelectedValue);

            if (cbCondition.SelectedValue != null) selectedRow.ExPassFailId = Convert.ToInt32(cbCondition.SelectedValue);

            // For the TextBoxes (directly map to string properties)
            selectedRow.ExTagNumber = TxtExTagNumber.Text;

            // Like the tag number, each text field is copied unconditionally, so a cleared box
            // stores an empty string instead of keeping the old value.
            selectedRow.EquipmentID = TxtEquipmentID.Text;

            selectedRow.SerialNumber = TxtSerialNumber.Text;

            selectedRow.ModelPartNumber = TxtModelPartNumber.Text;

            selectedRow.LayoutDrawingNumber = TxtLayoutDrawingNumber.Text;

            selectedRow.HADrawingNumber2 = TxtHADrawingNumber2.Text;

            selectedRow.CertificationNumber = txtCertificationNumber.Text;

            // For DatePickers (assign DateTime?)
            selectedRow.InitialInspectionDate = dpInitialInspectionDate.SelectedDate;

            // A cleared date picker yields null, which replaces any earlier date, as for the
            // initial inspection date above.
            selectedRow.RemedialInspectionDate = dpRemedialInspectionDate.SelectedDate;
        }
    }
}
