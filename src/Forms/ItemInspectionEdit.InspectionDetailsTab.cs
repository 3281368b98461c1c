/*
 * Drives the inspection-details side of the item-inspection edit window. A row of Add buttons
 * share one popup with a single textbox, and each one sets exactly one of ten mode flags to mark
 * which lookup list the popup is adding to. Zones and locations use their own popups. The update
 * button saves the inspection, either to the server or locally. It then closes the window, or on a
 * "Fail" condition it opens the corrective-action tab and fills it in. SQLite helpers open a fresh
 * connection per call to look up item type names and sync ids that link pictures and corrective
 * actions to an inspection, while section tabs and criticality borders refresh the prompt grid and
 * the highlighted level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;

using static ExInspectionSurveyApp.APIResponses.ExCatNumberResponse;
using static ExInspectionSurveyApp.APIResponses.ExConditionResponse;
using static ExInspectionSurveyApp.APIResponses.ExInspectTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExIPNameResponse;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using static ExInspectionSurveyApp.APIResponses.ExTypeResponse;
using static ExInspectionSurveyApp.APIResponses.LocationResponse;
using Microsoft.Win32;


namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Only the popup is closed; the mode flags and textbox keep their values until the next
        /// Add click, which rewrites all of them.
        /// </summary>
        private void CancelInspectionDetailPopup_Click(object sender, RoutedEventArgs e)
        {
            // Hide the popup when the Cancel button is clicked
            AddInspectionDetailPopup.IsOpen = false;
        }


        /// <summary>
        /// Each Add handler below follows this pattern. It writes all ten mode flags, with one true
        /// and nine false, so no earlier mode carries over. It then relabels the shared popup for
        /// the chosen list.
        /// </summary>
        private void AddExGasGroup_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            isGasGroup = true;
            isGroupClass = false;
            isZone2 = false;
            isExType = false;
            isCatNumber = false;
            isTRating = false;
            isInspectType = false;
            isCertifyingAuthority = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "Ex Gas Group";
            ExHeadingText.Text = "Add New Gas Group";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            // Focus is moved into the textbox so the user can type the new value straight after
            // the popup opens.
            txtCommonTextbox.Focus();
            saveInspectionDetailBtn.IsEnabled = true;
        }

        /// <summary>
        /// Same pattern as the gas group handler, with isGroupClass as the one true flag.
        /// </summary>
        private void AddExGroupClass_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isGroupClass = true;
            isGasGroup = false;
            isZone2 = false;
            isExType = false;
            isCatNumber = false;
            isTRating = false;
            isCertifyingAuthority = false;
            isInspectType = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "Ex Group / Class";
            ExHeadingText.Text = "Add New GroupClass";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }

        /// <summary>
        /// Same pattern, with isZone2 as the one true flag. This is separate from the Zones button,
        /// which uses the item-type popup instead.
        /// </summary>
        private void AddZone2_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isZone2 = true;
            isGroupClass = false;
            isGasGroup = false;
            isExType = false;
            isCatNumber = false;
            isTRating = false;
            isCertifyingAuthority = false;
            isInspectType = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "Zone2";
            ExHeadingText.Text = "Add New Zone2";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }

        /// <summary>
        /// Same pattern, with isExType as the one true flag. The flags are assigned in a different
        /// order here, but every one of the ten is still written.
        /// </summary>
        private void AddExTypeBtn_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isZone2 = false;
            isGroupClass = false;
            isTRating = false;
            isGasGroup = false;
            isCatNumber = false;
            isExType = true;
            isCertifyingAuthority = false;
            isInspectType = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "Ex Type";
            ExHeadingText.Text = "Add New Ex Type";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }

        /// <summary>
        /// Stores entityId as car_pic_ID on the Corrective_Actions_Pictures row whose SyncId
        /// matches syncid. If no row matches, nothing changes and no error is raised. Exceptions
        /// are shown in a message box rather than rethrown, so the returned task always completes
        /// normally. Example: syncid 7 and entityId 42 set car_pic_ID to 42 on the row with SyncId
        /// 7.
        /// </summary>
        private async Task UpdateCorrectivePictureIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                // A new connection is opened for this one update and disposed by the using block,
                // even if the update throws.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // SQL query to update the record in the Corrective_Actions_Pictures table
                    string updateQuery = "UPDATE Corrective_Actions_Pictures SET car_pic_ID = @entityId WHERE SyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        // Both values are bound as parameters instead of being joined into the SQL
                        // text.
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);

                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle any errors, log them or show a message
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }


        /// <summary>
        /// Returns the ItemTypeName for itemTypeId, or null when no row matches or the column is
        /// NULL. A null id binds NULL, and "ItemTypeID = NULL" matches nothing in SQL, so the
        /// result is null. Unlike the update helper above, exceptions are not caught here and reach
        /// the caller.
        /// </summary>
        public async Task<string> GetItemTypeNameAsync(int? itemTypeId)
        {
            string itemTypeName = null;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = "SELECT ItemTypeName FROM ExItemTypes WHERE ItemTypeID = @ItemTypeId";
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);
                    using (System.Data.Common.DbDataReader reader = await command.ExecuteReaderAsync())
                    {
                        // Only the first matching row is read; any further rows are ignored.
                        if (await reader.ReadAsync())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                itemTypeName = reader.GetString(0);
                            }
                        }
                    }
                }
            }
            return itemTypeName;
        }
        /// <summary>
        /// Saves the inspection, then decides whether the window closes. When online, the data is
        /// sent to the server, and the window is left as it is when the update was not saved. When
        /// offline, a new record goes to SaveLocallyBySyncId and an edited one goes to SaveLocally. Once
        /// saved, a "Fail" condition keeps the window open on the corrective-action tab; any other
        /// condition closes the window.
        /// </summary>
        private async void InspectionUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            // The tag number is captured before saving, so it can be copied into the corrective
            // tab's tag box afterwards.
            string exTagNumber = TxtExTagNumber.Text;
            // Connectivity is checked once, at the start of the click. That single check decides
            // between the server path and the local-save path for the whole handler.
            if (Classes.InternetChecker.CheckForInternetConnection())
            {
                // Show the loading screen
                loadingGrid2.Visibility = Visibility.Visible;

                // The loading grid stays visible for as long as the server call is awaited, then
                // is hidden whatever the result.
                bool isSaved = await SendJsonDataAsyncForUpdate();

                // Hide the loading screen
                loadingGrid2.Visibility = Visibility.Collapsed;
                // A rejected or failed update keeps the window open with the user's edits.
                if (!isSaved)
                {
                    return;
                }
                // Assuming CombItemTypes contains ItemTypeList objects
                ItemTypeResponse.ItemTypeList selectedItem = CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList;
                // Declare a nullable int variable
                int? itemTypeId; // Nullable int

                // Initialize itemTypeId with the ItemTypeID from selectedItem
                itemTypeId = selectedItem?.ItemTypeID; // If selectedItem is not null, use its ItemTypeID, otherwise use null
                // With no item type selected, -1 is passed to GetItemTypeNameAsync. No row
                // normally has that id, so the corrective combo's Text ends up null.
                int selectedItemTypeID = itemTypeId ?? -1;
                var exCondition = cbCondition.SelectedValue;
                string condName = cbCondition.Text;
                // The branch depends on the condition combo's displayed text, compared
                // case-insensitively. "Fail", "FAIL" and "fail" all open the corrective tab; any
                // other text, including empty, closes the window.
                if (condName.Equals("Fail", StringComparison.OrdinalIgnoreCase))
                {
                    // The corrective tab is made visible and enabled before the tab control
                    // switches to index 2, so the switch lands on a tab the user can use.
                    correctiveItemTab.Visibility = Visibility.Visible;
                    correctiveItemTab.IsEnabled = true;
                    inspectionTabControl.SelectedIndex = 2;
                    // The corrective combo is set through Text, using the name read from
                    // ExItemTypes, rather than through a selected item.
                    CombItemTypesCorrective.Text = await GetItemTypeNameAsync(selectedItemTypeID);
                    exTagNumberTxtBox.Text = exTagNumber;

                    // Corrective images are loaded only when the lookup returns a nonzero carId.
                    // With 0, the corrective tab opens without loading images.
                    int carId = GetCarIdByExInspectionId(Convert.ToInt32(selectedRow.SyncId));
                    if (carId != 0)
                    {
                        LoadImagesForCorrective(carId);
                    }

                }
                else
                {
                    correctiveItemTab.Visibility = Visibility.Collapsed;
                    // The window closes only for non-Fail conditions; a Fail keeps it open on the
                    // corrective tab.
                    Close();
                }
            }
            else
            {
                // Offline, isAdding is checked before isEditing, so when both are true only the
                // add path runs.
                if (isAdding)
                {
                    // The add path saves only while the record's ExItemInspectionId is still 0.
                    // The record is then stored by its sync id through SaveLocallyBySyncId.
                    if (selectedRow.ExItemInspectionId == 0)
                    {
                        // Show the loading screen
                        loadingGrid2.Visibility = Visibility.Visible;
                        // SaveLocallyBySyncId is called without await, so the next steps run after
                        // it returns on the UI thread.
                        SaveLocallyBySyncId();

                        // Hide the loading screen
                        loadingGrid2.Visibility = Visibility.Collapsed;
                        // Assuming CombItemTypes contains ItemTypeList objects
                        ItemTypeResponse.ItemTypeList selectedItem = CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList;

                        // Declare a nullable int variable
                        int? itemTypeId; // Nullable int

                        // Initialize itemTypeId with the ItemTypeID from selectedItem
                        itemTypeId = selectedItem?.ItemTypeID; // If selectedItem is not null, use its ItemTypeID, otherwise use null


                        int selectedItemTypeID = itemTypeId ?? -1;



                        var exCondition = cbCondition.SelectedValue;
                        string condName = cbCondition.Text;
                        // Same Fail test as the online path: the corrective tab opens after a
                        // local save just as it does after a server save.
                        if (condName.Equals("Fail", StringComparison.OrdinalIgnoreCase))
                        {
                            correctiveItemTab.Visibility = Visibility.Visible;
                            correctiveItemTab.IsEnabled = true;
                            inspectionTabControl.SelectedIndex = 2;
                            CombItemTypesCorrective.Text = await GetItemTypeNameAsync(selectedItemTypeID);
                            exTagNumberTxtBox.Text = exTagNumber;

                            // The corrective-action id is looked up from the inspection's SyncId,
                            // as on the online path.
                            int carId = GetCarIdByExInspectionId(Convert.ToInt32(selectedRow.SyncId));
                            if (carId != 0)
                            {
                                LoadImagesForCorrective(carId);
                            }

                        }
                        else
                        {
                            correctiveItemTab.Visibility = Visibility.Collapsed;
                            Close();
                        }
                    }
                }
                else if (isEditing)
                {
                    // Show the loading screen
                    loadingGrid2.Visibility = Visibility.Visible;
                    // As with the add path, the local save runs synchronously between showing and
                    // hiding the loading grid.
                    SaveLocally();

                    // Hide the loading screen
                    loadingGrid2.Visibility = Visibility.Collapsed;
                    // Assuming CombItemTypes contains ItemTypeList objects
                    ItemTypeResponse.ItemTypeList selectedItem = CombItemTypes.SelectedItem as ItemTypeResponse.ItemTypeList;

                    // Declare a nullable int variable
                    int? itemTypeId; // Nullable int

                    // Initialize itemTypeId with the ItemTypeID from selectedItem
                    itemTypeId = selectedItem?.ItemTypeID; // If selectedItem is not null, use its ItemTypeID, otherwise use null


                    int selectedItemTypeID = itemTypeId ?? -1;


                    var exCondition = cbCondition.SelectedValue;
                    string condName = cbCondition.Text;
                    if (condName.Equals("Fail", StringComparison.OrdinalIgnoreCase))
                    {
                        correctiveItemTab.Visibility = Visibility.Visible;
                        correctiveItemTab.IsEnabled = true;
                        inspectionTabControl.SelectedIndex = 2;
                        CombItemTypesCorrective.Text = await GetItemTypeNameAsync(selectedItemTypeID);
                        exTagNumberTxtBox.Text = exTagNumber;

                        int carId = GetCarIdByExInspectionId(Convert.ToInt32(selectedRow.SyncId));
                        if (carId != 0)
                        {
                            LoadImagesForCorrective(carId);
                        }

                    }
                    else
                    {
                        correctiveItemTab.Visibility = Visibility.Collapsed;
                        Close();
                    }
                }
                // Reached on every offline click, after whichever add or edit step ran, and
                // followed by a refresh of the inventory data.
                AnimatedMessageBox.ShowAnimatedMessageBox("Data Saved Locally, Internet Connection is not available - Try again ");
                RefreshInventoryData();
            }
        }
        private void AddCatNumbers_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isCatNumber = true;
            isZone2 = false;
            isGroupClass = false;
            isGasGroup = false;
            isExType = false;
            isCertifyingAuthority = false;
            isTRating = false;
            isInspectType = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "Cat Number";
            ExHeadingText.Text = "Add New Cat Number";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }

        /// <summary>
        /// Same pattern, with isTRating as the one true flag. This flag is set before the popup
        /// opens, while the other handlers set theirs after.
        /// </summary>
        private void AddTRating_Click(object sender, RoutedEventArgs e)
        {
            isTRating = true;
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isZone2 = false;
            isGroupClass = false;
            isGasGroup = false;
            isExType = false;
            isCatNumber = false;
            isCertifyingAuthority = false;
            isInspectType = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "T Rating";
            ExHeadingText.Text = "Add New T Rating";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }
        /// <summary>
        /// Same pattern, with isCertifyingAuthority as the one true flag.
        /// </summary>
        private void AddCertAuthority_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isCertifyingAuthority = true;
            isGasGroup = false;
            isGroupClass = false;
            isZone2 = false;
            isExType = false;
            isCatNumber = false;
            isTRating = false;
            isInspectType = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "Ex Cert Authority";
            ExHeadingText.Text = "Add New Cert Authority";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }
        /// <summary>
        /// Same pattern, with isInspectType as the one true flag.
        /// </summary>
        private void BtnAddInspectType_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isInspectType = true;
            isCertifyingAuthority = false;
            isGasGroup = false;
            isGroupClass = false;
            isZone2 = false;
            isExType = false;
            isCatNumber = false;
            isTRating = false;
            isIPName = false;
            isCondition = false;
            editLabel2.Content = "Ex Inspect Type";
            ExHeadingText.Text = "Add New Inspect Type";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }

        /// <summary>
        /// Same pattern, with isIPName as the one true flag.
        /// </summary>
        private void BtnAddIPName_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isIPName = true;
            isInspectType = false;
            isCertifyingAuthority = false;
            isGasGroup = false;
            isGroupClass = false;
            isZone2 = false;
            isExType = false;
            isCatNumber = false;
            isTRating = false;
            isCondition = false;
            editLabel2.Content = "Ex IP Name";
            ExHeadingText.Text = "Add New IP Name";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }
        /// <summary>
        /// Same pattern, with isCondition as the one true flag.
        /// </summary>
        private void BtnAddCondition_Click(object sender, RoutedEventArgs e)
        {
            AddInspectionDetailPopup.IsOpen = true;
            saveInspectionDetailBtn.IsEnabled = true;
            isCondition = true;
            isIPName = false;
            isInspectType = false;
            isCertifyingAuthority = false;
            isGasGroup = false;
            isGroupClass = false;
            isZone2 = false;
            isExType = false;
            isCatNumber = false;
            isTRating = false;
            editLabel2.Content = "Ex Condition";
            ExHeadingText.Text = "Add New Condition";
            // Clear the common textbox when the popup is opened
            txtCommonTextbox.Text = "";
            txtCommonTextbox.Focus();
        }
        /// <summary>
        /// Zones reuse the item-type popup instead of the shared details popup. Setting isZone to
        /// true and isItemType to false switches that popup into zone mode. Its textbox is cleared
        /// but not focused.
        /// </summary>
        private void BtnAddZones_Click(object sender, RoutedEventArgs e)
        {
            AddItemTypePopup.IsOpen = true;
            saveItemTypeBtn.IsEnabled = true;
            isItemType = false;
            isZone = true;
            editLabel.Content = "Zone Name: ";
            headingTextblock.Text = "Add New Zone: ";
            txtBoxNewName.Text = "";
        }
        /// <summary>
        /// InitializePopup runs before the location popup opens, so the popup is prepared before it
        /// is shown.
        /// </summary>
        private void BtnAddExLocations_Click(object sender, RoutedEventArgs e)
        {
            InitializePopup();
            LocationPopup.IsOpen = true;
        }
        /// <summary>
        /// Prompts reload only when the selection is a ListBoxItem whose Tag parses as a positive
        /// integer. Other selections, non-numeric tags and ids of 0 or below leave the grid
        /// unchanged. Example: a Tag of "3" loads the prompts for section 3.
        /// </summary>
        private async void VerticalTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Check if the selected item is a ListBoxItem
            if (VerticalTabs.SelectedItem is ListBoxItem selectedItem)
            {
                // Retrieve the associated data from the Tag property
                if (int.TryParse(selectedItem.Tag.ToString(), out int sectionId))
                {
                    // Section id 0 or below is skipped, so no query runs for such tabs.
                    if (sectionId > 0)
                    {
                        await DisplayInspectionPromptsAsync(sectionId);
                    }
                }
            }

        }


        /// <summary>
        /// Reads every prompt for the section, ordered by InspectionPromptOrder, and maps each row
        /// to a list item with only Text and InspectionPromptId filled. That list replaces the
        /// grid's ItemsSource. Example: prompts with orders 2 and 1 appear as order 1 then order 2.
        /// On error, a message is shown and the grid keeps its previous rows.
        /// </summary>
        private async Task DisplayInspectionPromptsAsync(int sectionId)
        {
            try
            {
                string query = "SELECT * FROM Item_Inspection_Prompt WHERE SectionId = @SectionId ORDER BY InspectionPromptOrder";
                SQLiteParameter param = new SQLiteParameter("@SectionId", sectionId);
                // The section id is bound as a parameter, then passed to GetDataTableAsync along
                // with the query.
                DataTable prompts = await GetDataTableAsync(query, param);

                List<ItemInspectionPromptResponse.ItemInspectionPromptList> promptList = new List<ItemInspectionPromptResponse.ItemInspectionPromptList>();

                foreach (DataRow row in prompts.Rows)
                {
                    promptList.Add(new ItemInspectionPromptResponse.ItemInspectionPromptList
                    {
                        Text = row["PromptText"].ToString(),
                        InspectionPromptId = Convert.ToInt32(row["InspectionPromptId"]),
                    });
                }
                // A new List is assigned rather than changing the old one, so the grid rebinds to
                // exactly this section's prompts.
                InspectionDataGrid.ItemsSource = promptList;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Error", ex.Message, "Error");
            }
        }


        /// <summary>
        /// Each check of the radio button opens the corrective popup and reloads the status table
        /// from the database.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            correctivePopup.IsOpen = true;
            CorrectiveActionStatus = RetrieveValuesForCombo("Select * from CorrectiveActionStatus");
            // The property raises no change notification, so the reloaded table is handed to the
            // combo here, keeping the status already chosen.
            object selectedStatus = cmboCorrectiveStatus.SelectedValue;
            cmboCorrectiveStatus.ItemsSource = CorrectiveActionStatus?.DefaultView;
            // The earlier selection is restored after the swap. If its value is missing from the
            // reloaded table, the combo ends up with no selection.
            cmboCorrectiveStatus.SelectedValue = selectedStatus;
        }
        /// <summary>
        /// A null id leaves every border as it is. Otherwise every border is first reset to light
        /// gray, and then only the first border whose tagged CriticalityId matches is painted. The
        /// reset pass clears any earlier highlight. Example: id 2 turns all borders gray, then
        /// colors the border tagged with criticality 2. If no border matches, all stay gray.
        /// </summary>
        private void BindCriticalityToUI(int? criticalityId)
        {
            if (criticalityId == null) return;
            foreach (var child in stackPanelBorders.Children)
            {
                if (child is Border border)
                {
                    border.Background = new SolidColorBrush(Colors.LightGray);
                }
            }
            foreach (var child in stackPanelBorders.Children)
            {
                if (child is Border border && border.Tag is CriticalityResponse.CriticalityList criticality && criticality.CriticalityId == criticalityId)
                {
                    // ColorConverter expects a colour string such as "#FF0000". Text it cannot
                    // parse throws, and this method does not catch it.
                    border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(criticality.ColorHexCode));
                    break;
                }
            }
        }

        /// <summary>
        /// Builds one 200 by 50 border per criticality, labelled with its name. Each border carries
        /// its CriticalityList object in Tag, which is what lets BindCriticalityToUI match borders
        /// to ids. Every call appends a full new set to the panel; existing borders are not
        /// removed.
        /// </summary>
        private void LoadCriticalityData()
        {
            ObservableCollection<CriticalityResponse.CriticalityList> criticalities = CriticalityResponse.RetrieveCriticalities();

            foreach (var criticality in criticalities)
            {
                Border criticalityBorder = new Border
                {
                    Width = 200,
                    Height = 50,
                    Background = new SolidColorBrush(Colors.LightGray),
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(2),
                    Margin = new Thickness(5),
                    CornerRadius = new CornerRadius(5),
                    Tag = criticality
                };

                TextBlock textBlock = new TextBlock
                {
                    Text = criticality.CriticalityName,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontSize = 16,
                    Foreground = Brushes.Black
                };

                criticalityBorder.Child = textBlock;
                // Each border raises Border_Click on left mouse release, so the whole border, not
                // only its text, responds to a click.
                criticalityBorder.MouseLeftButtonUp += Border_Click;

                stackPanelBorders.Children.Add(criticalityBorder);
            }
        }
        /// <summary>
        /// Returns the SyncId of the first ExItemPictures row linked to the given inspection sync
        /// id, as text. It returns an empty string when no row matches, since ExecuteScalar gives
        /// null there, and also when the column is NULL.
        /// </summary>
        private async Task<string> GetSyncIdForPictureAsync(string ExItemInspectionId)
        {
            string syncId = string.Empty;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = "SELECT SyncId FROM ExItemPictures WHERE ExItemInspectionSyncId = @ExItemInspectionId";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExItemInspectionId", ExItemInspectionId);
                    object result = await command.ExecuteScalarAsync();
                    // Both null (no row) and DBNull (NULL column) are checked, so either one
                    // leaves the empty-string default.
                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }
                }
            }
            return syncId;
        }

        /// <summary>
        /// Same lookup shape as the picture helper, but on Corrective_Actions by
        /// ExItemInspectionSyncId. Only the first matching row's SyncId is returned, and an empty
        /// string means none was found.
        /// </summary>
        private async Task<string> GetSyncIdForCorrectiveActionAsync(string exItemInspectionSyncId)
        {
            string syncId = string.Empty;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = @"
        SELECT SyncId 
        FROM Corrective_Actions 
        WHERE ExItemInspectionSyncId = @ExCorrectiveSyncId";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExCorrectiveSyncId", exItemInspectionSyncId);
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }
                }
            }
            return syncId;
        }

        private async Task<string> GetSyncIdForCorrectiveActionByCarIdAsync(int CarId)
        {
            string syncId = string.Empty;
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = @"
        SELECT SyncId 
        FROM Corrective_Actions 
        WHERE carID = @ExCorrectiveSyncId";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExCorrectiveSyncId", CarId);
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }
                }
            }
            return syncId;
        }
    }
}
