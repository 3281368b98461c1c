/*
 * Fills the edit window's controls from the fields of selectedRow, but only when ItemIdforImage is
 * set. It first fills the corrective-action section from the first corrective action whose status
 * is not NO. It then copies the item's text fields, dates and lookup ids into the inspection
 * detail controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ExInspectionSurveyApp.APIResponses;
using System.Net.Http;
using System.Net.NetworkInformation;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionResponse;

namespace ExInspectionSurveyApp.Forms
{
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Being async void, callers cannot await it, and control returns to them at the first
        /// await that does not complete at once.
        /// </summary>
        public async void FetchDataForUpdate(int newItemId)
        {

            if (ItemIdforImage != null)
            {
                // Corrective actions are looked up by the inspection id together with SyncId,
                // converted with Convert.ToInt32.
                var correctiveActions = RetrieveCorrectiveForInspection(selectedRow.ExItemInspectionId, Convert.ToInt32(selectedRow.SyncId));

                // If the list is empty or every status is NO, the corrective-action controls keep
                // their current values.
                var correctiveAction = correctiveActions.FirstOrDefault(ca => ca.Status != Severity.NO);
                if (correctiveAction != null)
                {
                    // A null ItemtypeId is passed as 0.
                    CombItemTypesCorrective.Text = await GetItemTypeNameAsync(selectedRow.ItemtypeId.GetValueOrDefault());
                    exTagNumberTxtBox.Text = selectedRow.ExTagNumber;
                    Observationtxt.Text = correctiveAction.Observation;
                    txtRecommendedActions.Text = correctiveAction.RecomendedActions;
                    cmboCorrectiveStatus.SelectedValue = correctiveAction.Status;
                    // The criticality id is kept in selectedCriticalityId and then passed to
                    // BindCriticalityToUI.
                    selectedCriticalityId = correctiveAction.CriticalityId;
                    BindCriticalityToUI(selectedCriticalityId);
                }
                // Retrieve corrective actions for this inspection
                var correctiveActionList = RetrieveCorrectiveForInspection(selectedRow.ExItemInspectionId, Convert.ToInt32(selectedRow.SyncId));



                TxtExTagNumber.Text = selectedRow.ExTagNumber;
                TxtEquipmentID.Text = selectedRow.EquipmentID;
                TxtSerialNumber.Text = selectedRow.SerialNumber;
                TxtModelPartNumber.Text = selectedRow.ModelPartNumber;
                TxtLayoutDrawingNumber.Text = selectedRow.LayoutDrawingNumber;
                TxtHADrawingNumber2.Text = selectedRow.HADrawingNumber2;
                txtCertificationNumber.Text = selectedRow.CertificationNumber;

                dpInitialInspectionDate.SelectedDate = selectedRow.InitialInspectionDate;
                dpRemedialInspectionDate.SelectedDate = selectedRow.RemedialInspectionDate;

                // SelectedValue only selects an item whose value matches the id, so these combo
                // boxes need their item sources loaded before this runs, or they are left with no
                // selection.
                CombItemTypes.SelectedValue = selectedRow.ItemtypeId;
                CombManufactures.SelectedValue = selectedRow.ManufactureId;
                exZones.SelectedValue = selectedRow.ZoneID;
                CombLocations.SelectedValue = selectedRow.LocationId;
                cbExGroupClass.SelectedValue = selectedRow.ExGroupClassId;
                cbZone2.SelectedValue = selectedRow.ExZone2Id;
                cbExType.SelectedValue = selectedRow.ExTypeId;
                cbGasGroup.SelectedValue = selectedRow.ExGasGroupId;
                cbCatNumber.SelectedValue = selectedRow.ExCatNumberId;
                cbTRating.SelectedValue = selectedRow.ExTRatingId;
                cbCertifyingAuthority.SelectedValue = selectedRow.ExCertAuthorityId;
                cbInspectType.SelectedValue = selectedRow.ExInspectTypeId;
                cbIPName.SelectedValue = selectedRow.ExIPNameId;
                cbInspectors.SelectedValue = selectedRow.InspectorId;
                cbCondition.SelectedValue = selectedRow.ExPassFailId;
            }
        }

    }
}
