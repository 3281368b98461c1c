/*
 * Main window that swaps user controls into contentControl, manages a sidebar, signs the user out
 * and pulls inspector data from the server. During construction it copies the job, rig and client
 * ids from the local FetchDataParam table into the static Validations properties, then shows the
 * item inventory view. Navigation buttons collapse the sidebar and replace the content, and the
 * bottom buttons set Checker to "OnClick" before calling InventoryItemInspections or
 * CorrectiveActions. Sign out empties the local SQLite database, and the isSigningOut flag decides
 * whether closing the window ends the application. Inspector rows are fetched over HTTP and
 * written to the Inspector table as quoted SQL literals.
 */
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.UserControls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SQLite;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : Window
    {
        #region Globals
        /// <summary>
        /// The only value this class assigns is "OnClick", set by the bottom buttons, so it stays
        /// null until one of them is used.
        /// </summary>
        public string Checker = null;
        public int JobNo;
        private int Number = 0;
        /// <summary>
        /// Set by sign out, so that closing this window brings the login back instead of ending
        /// the program.
        /// </summary>
        private bool isSigningOut = false;
        #endregion

        #region Buttons

        /// <summary>
        /// Loads the ids and the item inventory view while the window is still being built, before
        /// it is shown.
        /// </summary>
        public MainMenu()
        {
            InitializeComponent();
            InventoryItemInspections();
            this.MouseDown += Window_MouseDown;
        }
        /// <summary>
        /// A press anywhere outside the sidebar closes it and brings the toggle button back.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!SidebarMenu.IsMouseOver)
            {
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Open Menu

        private void MenuToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (SidebarMenu.Visibility == Visibility.Collapsed)
            {
                ShowSidebarMenu();
            }
            else
            {
                HideSidebarMenu();
            }
        }

        #endregion

        #region Open Menu Functions

        /// <summary>
        /// Copies the first FetchDataParam row into the static Validations ids. With no rows, the
        /// previous values stay. A NULL column makes Convert.ToInt32 throw, and that error is
        /// reported in a message box.
        /// </summary>
        public void RetrieveIDs()
        {
            try
            {
                string Query = "Select * from FetchDataParam";
                DataTable dt = DataAccess.GetDataTable(Query);
                if (dt.Rows.Count > 0)
                {
                    Validations.ComboJobID = Convert.ToInt32(dt.Rows[0]["jobNo"]);
                    Validations.ComboRigID = Convert.ToInt32(dt.Rows[0]["rigId"]);
                    Validations.ClientID = Convert.ToInt32(dt.Rows[0]["clientId"]);
                }
            }
            catch (Exception error)
            {
                MyMessage.Show("Exception", error.Message, "Error");
            }
        }

        /// <summary>
        /// FadeInStoryboard must be a window resource, and the null check skips the animation when
        /// that resource is not a Storyboard. Retargeting changes the shared storyboard, so it
        /// animates the last element passed in.
        /// </summary>
        public void StartFadeInAnimation(UIElement element)
        {
            Storyboard fadeInStoryboard = this.FindResource("FadeInStoryboard") as Storyboard;
            if (fadeInStoryboard != null)
            {
                Storyboard.SetTarget(fadeInStoryboard, element);
                fadeInStoryboard.Begin();
            }
        }
        #endregion

        #region ItemInventory Page Code
        /// <summary>
        /// This method and CorrectiveActions follow the same pattern: they re-read the ids, then
        /// place a fresh view in contentControl.
        /// </summary>
        public void InventoryItemInspections()
        {
            try
            {
                RetrieveIDs();
                string Query = "Select * from ExItemInspections";
                // Only the path where DataChecker returns 1 hides lblmsg; the other two branches
                // show the same view and leave the label as it is.
                if (DataAccess.DataChecker(Query) == 1)
                {
                    lblmsg.Visibility = Visibility.Hidden;
                    DataTable dt = DataAccess.GetDataTable(Query);
                    ItemInventory itemInventory = new ItemInventory();
                    MainMenu menu = Window.GetWindow(this) as MainMenu;
                    if (menu != null)
                    {
                        menu.contentControl.Content = itemInventory;
                    }
                }
                else if (Checker == "OnClick")
                {
                    ItemInventory itemInventory = new ItemInventory();
                    MainMenu menu = Window.GetWindow(this) as MainMenu;
                    if (menu != null)
                    {
                        menu.contentControl.Content = itemInventory;
                    }
                }
                else
                {
                    ItemInventory itemInventory = new ItemInventory();
                    MainMenu menu = Window.GetWindow(this) as MainMenu;
                    menu.contentControl.Content = itemInventory;
                }
            }
            catch (Exception error)
            {
                MyMessage.Show("Exception", error.Message, "Error");
            }
        }
        #endregion

        #region Open Dynamic Sidebar Menu

        // Method to show the SidebarMenu
        private void ShowSidebarMenu()
        {
            SidebarMenu.Visibility = Visibility.Visible;
            MenuToggleButton.Visibility = Visibility.Collapsed;
            // Focus moves to the sidebar so that keyboard input lands there while it is open.
            SidebarMenu.Focus();
        }

        // Method to hide the SidebarMenu
        private void HideSidebarMenu()
        {
            // Unlike the other close paths, this leaves MenuToggleButton as it is, so callers
            // restore the button themselves.
            SidebarMenu.Visibility = Visibility.Collapsed;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The selection test reads a newly built FetchData, and both outcomes put a new
        /// ItemInventory in place and close the sidebar.
        /// </summary>
        private void dashboardLink_Click(object sender, RoutedEventArgs e)
        {
            ItemInventory itemInventory = new ItemInventory();
            FetchData fd = new FetchData();
            if (fd.CmboClient.SelectedItem != null && fd.CmboRig.SelectedItem != null && fd.CmboJob.SelectedItem != null)
            {
                contentControl.Content = itemInventory;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
            else
            {
                contentControl.Content = itemInventory;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Sign Out 

        /// <summary>
        /// DeleteAllData empties every table in the local database before the login window appears,
        /// so the next session starts without the previous job's data. Saved credentials are
        /// cleared only when the remember-me setting is false.
        /// </summary>
        private void BtnSignOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The login window is created before the data is cleared and this window closes,
                // and it is shown last.
                Login loginWindow = new Login();
                ClearDataBase.DeleteAllData();
                // Set before Close so that Window_Closing sees it and does not call Shutdown.
                isSigningOut = true;
                Close();
                // With remember-me off, the stored credentials are cleared before the login window
                // is shown.
                if (Properties.Settings.Default.RemembermeChk == false)
                {
                    loginWindow.ClearCredentials();
                }
                loginWindow.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error signing out: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Any close other than sign out calls Shutdown and ends the application.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isSigningOut) Application.Current.Shutdown();
        }
        #endregion

        #region ComboFiller

        /// <summary>
        /// Binds a query result to a ComboBox, where displaymember and valuemember are column names
        /// of the result and the items come from the table's DefaultView. If the query throws, the
        /// box keeps its previous items and the error is shown.
        /// </summary>
        public void ComboFiller(string query, ComboBox combobox, string displaymember, string valuemember)
        {
            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                combobox.DisplayMemberPath = displaymember;
                combobox.SelectedValuePath = valuemember;
                combobox.DataContext = dt;
                combobox.ItemsSource = dt.DefaultView;
            }
            catch (Exception error)
            {
                MyMessage.Show("Exception", error.Message, "Error");
            }
        }

        #endregion

        #region Api Call

        /// <summary>
        /// Doubles single quotes and maps null to an empty string, so that a value fits inside a
        /// single-quoted SQL literal; for example, it's becomes it''s.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Replaces the local Inspector table with the inspectors of the job selected in a newly
        /// created FetchData, running one INSERT per entry in inspectorList.
        /// </summary>
        private async Task InspectorsApi()
        {
            FetchData fetchData = new FetchData();
            int Number = 0;
            // The table is emptied before any check or request, so an invalid job, an HTTP error
            // or a bad reply all leave it empty.
            ClearDataBase.DeleteTable("Inspector");
            // A null SelectedValue converts to 0, which leads to the "Invalid jobNo." branch.
            int jobNo = Convert.ToInt32(fetchData.CmboJob.SelectedValue);
            if (jobNo > 0)
            {
                string apiUrl = Properties.Settings.Default.IP + "/api/insepector/getInspector?JobNo=" + Convert.ToInt32(fetchData.CmboJob.SelectedValue).ToString();
                using (HttpClient httpClient = new HttpClient())
                {
                    // Non-success status codes are reported below, while network failures throw
                    // and are caught by GetInspectorsAPI.
                    HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        InspectorResponse.Root InspectorData = JsonConvert.DeserializeObject<InspectorResponse.Root>(responseContent);
                        // A null reply, or a reply without inspectorList, is reported and writes
                        // nothing.
                        if (InspectorData != null && InspectorData.inspectorList != null)
                        {
                            foreach (var Inspector in InspectorData.inspectorList)
                            {
                                Number += 1;
                                // InspectorId goes in unquoted as a number, and every text column
                                // passes through SqlText.
                                string Query = "Insert into Inspector (InspectorID,InspectorName,Qualification,EmailAddress,SignatureUrl,SignatureThumbnailUrl) Values (" + Inspector.InspectorId + ",'" + (SqlText(Inspector.InspectorName) + "','" + SqlText(Inspector.Qualification) + "','" + SqlText(Inspector.EmailAddress) + "','" + SqlText(Inspector.SignatureUrl) + "','" + SqlText(Inspector.SignatureThumbnailUrl)) + "')";
                                DataAccess.ExecuteSQL(Query);
                            }
                        }
                        else
                        {

                            MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error");
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase, "Error");
                    }
                }
            }
            else
            {
                MyMessage.Show("Error", "Invalid jobNo.", "Error");
            }
        }
        /// <summary>
        /// Declared async void so that event code can start it. Exceptions from the request, the
        /// parsing or the inserts end up in the message box here instead of escaping.
        /// </summary>
        public async void GetInspectorsAPI()
        {
            try
            {
                await InspectorsApi();
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }
        #endregion

        #region Bottom Buttons
        /// <summary>
        /// Setting Checker before the call makes InventoryItemInspections take the OnClick branch
        /// when DataChecker does not return 1.
        /// </summary>
        private void BtnItemInventory_Click(object sender, RoutedEventArgs e)
        {
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
            try
            {
                Checker = "OnClick";
                InventoryItemInspections();
            }
            catch (Exception error)
            {
                MyMessage.Show("Exception", error.Message, "Error");
            }
        }

        /// <summary>
        /// Shows a fresh FetchData view with the fade-in, then closes the sidebar and restores the
        /// toggle button.
        /// </summary>
        private void BtnFetchData_Click(object sender, RoutedEventArgs e)
        {
            contentControl.Content = new FetchData();
            StartFadeInAnimation(contentControl);
            HideSidebarMenu();
            MenuToggleButton.Visibility = Visibility.Visible; ;

        }

        /// <summary>
        /// Same shape as dashboardLink_Click, but it shows a new CorrectiveAction view.
        /// </summary>
        private void correctiveActionLink_Click(object sender, RoutedEventArgs e)
        {
            CorrectiveAction corrective = new CorrectiveAction();
            FetchData fd = new FetchData();
            if (fd.CmboClient.SelectedItem != null && fd.CmboRig.SelectedItem != null && fd.CmboJob.SelectedItem != null)
            {
                contentControl.Content = corrective;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
            else
            {
                contentControl.Content = corrective;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Mirrors InventoryItemInspections, but tests the Corrective_Actions table and places a
        /// new CorrectiveAction view.
        /// </summary>
        public void CorrectiveActions()
        {
            try
            {
                RetrieveIDs();
                string Query = "Select * from Corrective_Actions";
                if (DataAccess.DataChecker(Query) == 1)
                {
                    lblmsg.Visibility = Visibility.Hidden;
                    DataTable dt = DataAccess.GetDataTable(Query);
                    CorrectiveAction correctiveAction = new CorrectiveAction();
                    MainMenu menu = Window.GetWindow(this) as MainMenu;
                    if (menu != null)
                    {
                        menu.contentControl.Content = correctiveAction;
                    }
                }
                else if (Checker == "OnClick")
                {
                    CorrectiveAction correctiveAction = new CorrectiveAction();
                    MainMenu menu = Window.GetWindow(this) as MainMenu;
                    if (menu != null)
                    {
                        menu.contentControl.Content = correctiveAction;
                    }
                }
                else
                {
                    CorrectiveAction correctiveAction = new CorrectiveAction();
                    MainMenu menu = Window.GetWindow(this) as MainMenu;
                    menu.contentControl.Content = correctiveAction;
                }
            }
            catch (Exception error)
            {
                MyMessage.Show("Exception", error.Message, "Error");
            }
        }

        /// <summary>
        /// Same as BtnItemInventory_Click, but for the corrective actions view.
        /// </summary>
        private void BtnCorrectiveActions_Click(object sender, RoutedEventArgs e)
        {
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
            try
            {
                Checker = "OnClick";
                CorrectiveActions();
            }
            catch (Exception error)
            {
                MyMessage.Show("Exception", error.Message, "Error");
            }
        }
        #endregion 
    }
}
