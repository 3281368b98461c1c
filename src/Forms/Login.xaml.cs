/*
 * Authenticates a user against a server whose base address is kept in application settings. It
 * then refills the local database tables with that user's clients, rigs and active jobs and opens
 * the main menu. Typed credentials are posted as JSON. On success a Login row is stored, and
 * ClientsApi, RigsApi and JobsApi run in that order; each clears its table, inserts the returned
 * rows and counts them in the shared Number field. With "Remember Me" on, the username and
 * password are kept in a config-style file under the user's Personal folder, read and edited with
 * plain string searches. On load, MainTrigger matches that stored pair against the local Login
 * table and opens the main menu without contacting the server.
 */
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login
    {
        
        /// <summary>
        /// File name joined to the folder path in the constructor to form settingsFilePath.
        /// </summary>
        private const string SettingsFileName = "Settings.config";
        /// <summary>
        /// Success value from the login response, stored as a string; the login counts as valid
        /// only when it equals "true".
        /// </summary>
        public string Validate;
        /// <summary>
        /// Set in LoginApi before the success check; inside the success branch a local variable of
        /// the same name shadows it.
        /// </summary>
        public String userRole;
        private string settingsFolderPath;
        private string settingsFilePath;
        /// <summary>
        /// Reads the persisted setting on every access, so changes made by btnLogin_Click or
        /// ClearCredentials take effect at once.
        /// </summary>
        public bool IsRemembered => Properties.Settings.Default.RemembermeChk;
        public String ID = null;
        private static readonly string SettingsFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            "ExSurveyInspection", SettingsFileName);
        /// <summary>
        /// Row counter shared by the three fetch methods: each resets it to 0 and increments it per
        /// insert. The caller must read it for the count message before the next fetch resets it.
        /// </summary>
        public Int32 Number = 0;
        /// <summary>
        /// JobsApi opens the main menu only while this is 0.
        /// </summary>
        public int checker = 0;
        public int inspectorId = 0;
        /// <summary>
        /// Builds the folder and file paths before any credential method runs, and defers
        /// auto-login to Loaded so the text boxes already exist when it fills them.
        /// </summary>
        public Login()
        {
            InitializeComponent();

            // Initialize the settings folder and file path
           settingsFolderPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            "ExSurveyInspection");
           settingsFilePath = System.IO.Path.Combine(settingsFolderPath, SettingsFileName);

            // Call the login function when the form is loaded
           
            this.Loaded += Login_Loaded;

        }

        /// <summary>
        /// Doubles every single quote so the value fits inside a single-quoted SQL literal, e.g.
        /// Rig's becomes Rig''s. Null input returns null, which string concatenation turns into an
        /// empty literal.
        /// </summary>
        private static string SqlText(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Async void because it is an event handler; InitializeCredentialsTextBox catches the
        /// exceptions so none escape here.
        /// </summary>
        private async void Login_Loaded(object sender, RoutedEventArgs e)
        {
           await InitializeCredentialsTextBox();
           
        }
        /// <summary>
        /// Fills the two boxes from the stored file. Any key that ExtractValue cannot find yields
        /// an empty string, so a partial file still loads without error.
        /// </summary>
        public void LoadCredentials()
        {
            // Load credentials from file if it exists
            if (File.Exists(settingsFilePath))
            {
                string fileContent = File.ReadAllText(settingsFilePath);

                txtUser.Text = ExtractValue(fileContent, "Username");
                txtPass.Password = ExtractValue(fileContent, "Password");
            }
            else
            {
                // Set default values if the file doesn't exist
                txtUser.Text = "";
                txtPass.Password = "";
            }
        }
        /// <summary>
        /// Reads the stored pair and removes exactly those two entries from the file. It then turns
        /// Remember Me off and saves the setting, so the next start does not auto-login.
        /// </summary>
        public void ClearCredentials()
        {
            // Remove stored credentials from file if it exists
            if (File.Exists(settingsFilePath))
            {
                string fileContent = File.ReadAllText(settingsFilePath);

                string username = ExtractValue(fileContent, "Username");
                string password = ExtractValue(fileContent, "Password");
                RemoveCredentials(username, password);
            }
            Properties.Settings.Default.RemembermeChk = false;
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Auto-login runs only when Remember Me was saved as on; otherwise the boxes stay empty
        /// and nothing is sent.
        /// </summary>
        private async Task InitializeCredentialsTextBox()
        {
            try
            {
                // Load credentials and log in with them only if "Remember Me" is checked
                if (IsRemembered)
                {
                    LoadCredentials();

                    // Fire the login API call
                    await MainTrigger();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Finds the first tag with the given key, skips to its value attribute, and HTML-decodes
        /// the text up to the next quote. E.g. &lt;add key="Username" value="a&amp;amp;b"/&gt;
        /// gives "a&amp;b", undoing the escaping done by SaveCredentials. Any missing piece returns
        /// an empty string.
        /// </summary>
        private string ExtractValue(string content, string key)
        {
            int keyIndex = content.IndexOf($"<add key=\"{key}\"");

            // Check if the key is not found
            if (keyIndex == -1)
            {
                return ""; // Key not found, return empty string or handle accordingly
            }

            // Move to the value part
            keyIndex = content.IndexOf("value=\"", keyIndex);

            // Check if the value part is not found
            if (keyIndex == -1)
            {
                return ""; // Value part not found, return empty string or handle accordingly
            }
            // Moves past the marker itself so the substring starts at the first character of the
            // value.
            keyIndex += "value=\"".Length;

            // Find the closing double quote
            int endIndex = content.IndexOf("\"", keyIndex);

            // Check if the closing double quote is not found
            if (endIndex == -1)
            {
                return ""; // Closing double quote not found, return empty string or handle accordingly
            }

            // Extract and return the value
            return WebUtility.HtmlDecode(content.Substring(keyIndex, endIndex - keyIndex));

        }
       

        /// <summary>
        /// Adds a Username and Password entry inside appSettings unless an identical escaped pair
        /// is already there. Failures are shown in a message box rather than thrown, so the login
        /// flow continues.
        /// </summary>
        private void SaveCredentials(string username, string password)
        {
            try
            {             

                // Load the content of the existing configuration file
                string fileContent = File.Exists(settingsFilePath) ? File.ReadAllText(settingsFilePath) : "";
                // Skips writing when the same pair is already stored, so repeated logins do not
                // add duplicate entries.
                if (!ContainsCredentials(fileContent, username, password))
                {
                    // A missing file, or one without the section, gets the layout IPSettings writes
                    if (!fileContent.Contains("<appSettings>") || !fileContent.Contains("</appSettings>"))
                    {
                        // If the file is missing, or lacks either the opening or the closing tag,
                        // its whole content is replaced by this minimal layout, so any other text
                        // in it is dropped.
                        fileContent = "<configuration>\n\t<appSettings>\n\t</appSettings>\n</configuration>";
                    }
                    // With the layout above, the start index falls just after <appSettings> and
                    // the end index at </appSettings>, so the section is "\n\t". The new tags are
                    // appended after that text, placing them just before the closing tag.
                    int appSettingsStart = fileContent.IndexOf("<appSettings>") + "<appSettings>".Length;
                    int appSettingsEnd = fileContent.IndexOf("</appSettings>");
                    string appSettingsSection = fileContent.Substring(appSettingsStart, appSettingsEnd - appSettingsStart);
                    // Escaping keeps quotes, ampersands and angle brackets in the values from
                    // breaking the attribute syntax that ExtractValue later scans.
                    string newCredentials = "<add key=\"Username\" value=\"" + SecurityElement.Escape(username) + "\"/>\n" +
                                            "<add key=\"Password\" value=\"" + SecurityElement.Escape(password) + "\"/>";
                    appSettingsSection += newCredentials;
                    // Removing the old section and inserting the extended one at the same index
                    // rebuilds the file with everything outside appSettings unchanged.
                    fileContent = fileContent.Remove(appSettingsStart, appSettingsEnd - appSettingsStart);
                    fileContent = fileContent.Insert(appSettingsStart, appSettingsSection);
                    // Needed on the first save when the ExSurveyInspection folder does not yet
                    // exist; it does nothing when the folder already exists.
                    Directory.CreateDirectory(settingsFolderPath);
                    File.WriteAllText(settingsFilePath, fileContent);
                }              
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Compares the escaped forms, because stored values are escaped. Each check matches only
        /// up to the value's closing quote, so the way the tag ends does not matter.
        /// </summary>
        private bool ContainsCredentials(string content, string username, string password)
        {
            return content.Contains($"<add key=\"Username\" value=\"{SecurityElement.Escape(username)}\"") &&
                   content.Contains($"<add key=\"Password\" value=\"{SecurityElement.Escape(password)}\"");
        }


        /// <summary>
        /// Does nothing when no file exists; read or write errors are shown in a message box rather
        /// than thrown.
        /// </summary>
        public void RemoveCredentials(string username, string password)
        {
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    // Load the content of the existing configuration file
                    string fileContent = File.ReadAllText(settingsFilePath);

                    // Find and remove the username and password
                    fileContent = RemoveCredentialsFromContent(fileContent, username, password);

                    // Save the updated configuration file
                    File.WriteAllText(settingsFilePath, fileContent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error removing credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Deletes every exact occurrence of each tag in the form SaveCredentials writes, including
        /// the "/&gt;". The newline written after the username tag is left in place. The two tags
        /// are removed independently, so a stored username is dropped even if the password differs.
        /// </summary>
        public string RemoveCredentialsFromContent(string content, string username, string password)
        {
            string usernameValue = $"<add key=\"Username\" value=\"{SecurityElement.Escape(username)}\"/>";
            string passwordValue = $"<add key=\"Password\" value=\"{SecurityElement.Escape(password)}\"/>";

            content = content.Replace(usernameValue, "");
            content = content.Replace(passwordValue, "");

            return content;
        }
        /// <summary>
        /// Thin wrapper that runs LoginApi.
        /// </summary>
        private async Task ExecuteAPI()
        {
            // Call API endpoints
            await LoginApi();
         
        }
        /// <summary>
        /// Deletes all client rows before requesting, so a failed request or bad response leaves
        /// the table empty. The user id comes from LoginModel.ID, which LoginApi sets before this
        /// runs.
        /// </summary>
        public async Task ClientsApi()
        {
            ClearDataBase.DeleteTable("Clients");
            Number = 0;
            // Define the API endpoint
            string apiUrl = Properties.Settings.Default.IP + "/api/clients/getClients?userId=" + LoginModel.ID;

            // A new client is created and disposed for each request.
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var clientData = JsonConvert.DeserializeObject<ClientResponse.ClientData>(responseContent);

                    // Check if deserialization was successful
                    if (clientData != null && clientData.Clients != null)
                    {
                        // Iterate through each Client and access properties
                        foreach (var client in clientData.Clients)
                        {
                            Number++;
                            // Every column here is text, so each value goes through SqlText inside
                            // quotes.
                            var query = "Insert into Clients (ClientID,ClientName,ClientAddress,Location) Values ('" + SqlText(client.ClientID) + "','" + SqlText(client.ClientName) + "','" + SqlText(client.ClientAddress) + "','" + SqlText(client.Location) + "')";
                            DataAccess.ExecuteSQL(query);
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
        /// <summary>
        /// Follows the same clear, fetch and insert pattern as ClientsApi. RigID and ClientID are
        /// inserted as bare numbers, while RigType is written as a quoted literal.
        /// </summary>
        public async Task RigsApi()
        {
            ClearDataBase.DeleteTable("Rigs");
            Number = 0;
            // Define the API endpoint
            string apiUrl = Properties.Settings.Default.IP + "/api/rigs/getRigs?userId=" + LoginModel.ID;

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var RigData = JsonConvert.DeserializeObject<RigResponse.RigData>(responseContent);

                    // Check if deserialization was successful
                    if (RigData != null && RigData.Rigs != null)
                    {
                        // Iterate through each Rig and access properties
                        foreach (var Rig in RigData.Rigs)
                        {
                            Number++;
                            var query = "Insert into Rigs (RigID,ClientID,ClientName,RigName,RigLocation,RigType,RigTypeName) Values (" + Rig.RigID + "," + Rig.ClientID.ToString() + ",'" + SqlText(Rig.ClientName) + "','" + SqlText(Rig.RigName) + "','" + SqlText(Rig.RigLocation) + "','" + Rig.RigType.ToString() + "','" + SqlText(Rig.RigTypeName) + "')";
                            DataAccess.ExecuteSQL(query);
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
        /// <summary>
        /// Same pattern for active jobs, but this method reports its own count and, while checker
        /// is 0, opens the main menu. ShowDialog blocks until the menu closes, so the awaiting
        /// LoginApi and btnLogin_Click resume only afterward.
        /// </summary>
        public async Task JobsApi()
        {
            ClearDataBase.DeleteTable("JobInfo");
            Number = 0;
            // Define the API endpoint
            string apiUrl = Properties.Settings.Default.IP + "/api/jobs/getActiveJobs?userId=" + LoginModel.ID;

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var JobData = JsonConvert.DeserializeObject<JobsResponse.JobsData>(responseContent);

                    // Check if deserialization was successful
                    if (JobData != null && JobData.Jobs != null)
                    {
                        // Iterate through each Job and access properties
                        foreach (var Job in JobData.Jobs)
                        {
                            Number++;
                            var query = "Insert into JobInfo (JobNo,JobNumber,JobDescription,JobStatus,RigID,Rig,InspectionDate,NextInspection,CurrentStage,CreatedOn,ModifiedOn,CreatedBy,ModifiedBy,Client) Values (" + Job.JobNo.ToString() + ",'" + SqlText(Job.JobNumber) + "','" + SqlText(Job.JobDescription) + "'," + Job.JobStatus.ToString() + "," + Job.RigID.ToString() + ",'" + SqlText(Job.Rig) + "','" + SqlText(Job.InspectionDate) + "','" + SqlText(Job.NextInspection) + "'," + Job.CurrentStage.ToString() + ",'" + SqlText(Job.CreatedOn) + "','" + SqlText(Job.ModifiedOn) + "','" + SqlText(Job.CreatedBy) + "','" + SqlText(Job.ModifiedBy) + "','" + SqlText(Job.Client) + "')";
                            DataAccess.ExecuteSQL(query);
                        }
                        // Shown only when the response deserialized; an error path shows its own
                        // message and skips the main menu.
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Jobs Fetched Successfully");
                        if(checker == 0)
                        {
                            MainMenu mainMenu = new MainMenu();
                            this.Hide();
                            mainMenu.ShowDialog();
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
        /// <summary>
        /// Returns early only when both boxes are empty; with just one filled, the request is still
        /// sent.
        /// </summary>
        public async Task LoginApi()
        {
            if (string.IsNullOrEmpty(txtUser.Text) && string.IsNullOrEmpty(txtPass.Password))
            {
                return;
            }

            // Define the API endpoint
            string apiUrl = Properties.Settings.Default.IP + "/api/authentication/ValidateUser";

            // Create the payload
            var payload = new
            {
                username = txtUser.Text,
                password = txtPass.Password
            };

            // Serialize the payload to JSON
            string jsonPayload = JsonConvert.SerializeObject(payload);

            // Create the HttpContent
            HttpContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // The anonymous type acts as a template, with every field read as a string.
                    // inspectorId "12" converts to 12; a null value converts to 0.
                    var responseData = JsonConvert.DeserializeAnonymousType(responseContent, new { Success = "", username = "", id = "", email = "", UserRoles = new[] { new { Role = "" } }, inspectorId = "" });
                    Validate = responseData.Success;
                    // These values are stored before Validate is checked, so LoginModel.ID and
                    // InspectorId change even on a rejected login.
                    ID = responseData.id;
                    LoginModel.ID = ID;
                    inspectorId = Convert.ToInt32( responseData.inspectorId);
                    userRole = responseData.UserRoles.Where(x => x.Role == "Inspetor").ToString();
                    LoginModel.InspectorId = inspectorId;
                    if (Validate != null && Validate == "true") 
                    {
                        // btnLogin_Click saves the Remember Me setting before calling this, so the
                        // choice just made decides whether the pair is written.
                        if (IsRemembered)
                        {
                            SaveCredentials(txtUser.Text, txtPass.Password);
                        }
                        // Takes the first role in the list for the stored row.
                        string userRole = responseData.UserRoles[0].Role;
                        var query = "INSERT INTO Login (UserName, Password, Id, Email, InspectorId, Role) VALUES ('" +
                                            SqlText(responseData.username) + "','" +
                                             SqlText(txtPass.Password) + "','" +
                                            SqlText(responseData.id) + "','" +
                                            SqlText(responseData.email) + "', '" +
                                            SqlText(responseData.inspectorId) + "', '" +
                                            SqlText(userRole) + "')";
                        // This row is what MainTrigger later matches, by username and the typed
                        // password, for offline login.
                        DataAccess.ExecuteSQL(query);
                        AnimatedMessageBox.ShowAnimatedMessageBox("Login Data Fetched Successfully");
                        // The order matters because each fetch resets Number; each count message
                        // must follow its own fetch and precede the next one.
                        await ClientsApi();
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Clients Fetched Successfully");
                        await RigsApi();
                        AnimatedMessageBox.ShowAnimatedMessageBox(Number.ToString() + " Rigs Fetched Successfully");
                        await JobsApi();
                    }
                    else
                    {
                        // Hides the loading overlay that btnLogin_Click showed, since no fetch
                        // will follow.
                        loadingGrid2.Visibility = Visibility.Collapsed;
                        AnimatedMessageBox.ShowAnimatedMessageBox("Authentication Failed, Invalid Username or Password");
                    }
                }
                else
                {
                    loadingGrid2.Visibility = Visibility.Collapsed;
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase, "Error");
                }
            }
        }
       
      

        /// <summary>
        /// Reads the remembered pair and looks it up in the local Login table. On a match it sets
        /// LoginModel.ID from the row and opens the main menu. Both branches run the same query,
        /// with or without a connection; only the offline branch reports a failed match. Nothing
        /// happens when the file is missing.
        /// </summary>
        public async Task MainTrigger()
        {
            string username;
            string password;
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    // Load the content of the existing configuration file
                    string fileContent = File.ReadAllText(settingsFilePath);

                    username = ExtractValue(fileContent, "Username");
                    password = ExtractValue(fileContent, "Password");

                    LoginModel.Username = username;
                    
                    // Online and offline both use only the local lookup here; the server is not
                    // contacted on this path.
                    if (InternetChecker.CheckForInternetConnection() == true)
                    {
                        var query = "Select * from Login where UserName='" + SqlText(username) + "' and Password = '" + SqlText(password) + "'";
                        // Proceeds only when DataChecker returns exactly 1, then reads the first
                        // returned row.
                        if(DataAccess.DataChecker(query) == 1)
                        {
                            DataTable dt = DataAccess.GetDataTable(query);
                            if (dt.Rows.Count > 0)
                            {
                                DataRow row = dt.Rows[0];
                                LoginModel.ID = row["Id"].ToString();
                                MainMenu mainMenu = new MainMenu();
                                this.Hide();
                                mainMenu.ShowDialog();
                            }
                        }
                    }
                    else
                    {
                        var query = "Select * from Login where UserName='" + SqlText(username) + "' and Password = '" + SqlText(password) + "'";
                        if (DataAccess.DataChecker(query) == 1)
                        {
                            DataTable dt = DataAccess.GetDataTable(query);
                            if (dt.Rows.Count > 0)
                            {
                                DataRow row = dt.Rows[0];
                                LoginModel.ID = row["Id"].ToString();
                                MainMenu mainMenu = new MainMenu();
                                this.Hide();
                                mainMenu.ShowDialog();
                            }
                        }
                        else
                        {
                            AnimatedMessageBox.ShowAnimatedMessageBox("Authentication Failed, Invalid Username or Password");
                        }

                    }
                    
                    // Reflects the saved setting in the checkbox so it appears ticked after an
                    // automatic login.
                    if(IsRemembered == true)
                    {
                        rememberMeChk.IsChecked = IsRemembered;
                    }

                    Properties.Settings.Default.Save();
                }
                
            }
           
            catch (Exception ex)
            { 
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }
        #region EventHandlers

        /// <summary>
        /// Lets the user drag the window by pressing the left button anywhere that passes this
        /// event.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        /// <summary>
        /// Closing the window triggers Window_Closed, which shuts the application down.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
            
        }

        /// <summary>
        /// Closing the login window in any way ends the program, even while hidden windows (an
        /// earlier login, an unshown IPSettings) remain.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Requires both boxes to be non-blank; IsNullOrWhiteSpace already covers the IsNullOrEmpty
        /// checks. The server address is read from the text box of a new IPSettings instance that
        /// is not displayed here.
        /// </summary>
        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            IPSettings IP = new IPSettings();
            if (!string.IsNullOrEmpty(txtUser.Text) && !string.IsNullOrWhiteSpace(txtUser.Text) && !string.IsNullOrEmpty(txtPass.Password) && !string.IsNullOrWhiteSpace(txtPass.Password))
            {
                if (InternetChecker.CheckForInternetConnection())
                {
                    // The address is written to settings before the emptiness check, so an empty
                    // address is stored as well.
                    Properties.Settings.Default.IP = IP.txtIP.Text;

                    if (!string.IsNullOrEmpty(IP.txtIP.Text))
                    {
                        LoginModel.Username = txtUser.Text;
                        LoginModel.Password = txtPass.Password;
                        // Local data is cleared before the request, so a failed login leaves the
                        // local tables empty.
                        ClearDataBase.DeleteAllData();
                        loadingGrid2.Visibility = System.Windows.Visibility.Visible;
                        // The flag must be set before LoginApi, because SaveCredentials runs only
                        // when IsRemembered reads true.
                        if (rememberMeChk.IsChecked == true)
                        {
                            Properties.Settings.Default.RemembermeChk = (bool)rememberMeChk.IsChecked;
                        }
                        else
                        {
                            Properties.Settings.Default.RemembermeChk = false;
                            Properties.Settings.Default.Save();
                        }
                        Properties.Settings.Default.Save();

                        // Removes the previously stored pair first, so the file holds only the
                        // pair from this login if it is saved again.
                        if (File.Exists(settingsFilePath))
                        {
                            // Load the content of the existing configuration file
                            string fileContent = File.ReadAllText(settingsFilePath);

                            string username = ExtractValue(fileContent, "Username");
                            string password = ExtractValue(fileContent, "Password");
                            
                            RemoveCredentials(username, password);                          

                        }
                        // Catches network, deserialization and conversion failures from LoginApi
                        // and the fetches it awaits.
                        try
                        {
                            await LoginApi();
                        }
                        catch (Exception ex)
                        {
                            MyMessage.Show("Exception", ex.Message, "Error");
                        }
                        // Runs only after LoginApi completes, which includes the time the main
                        // menu stays open when it was shown.
                        loadingGrid2.Visibility = Visibility.Collapsed;

                    }
                    else
                    {
                        AnimatedMessageBox.ShowAnimatedMessageBox("Enter IP Settings First");
                    }

                }
                else
                {
                    MyMessage.Show("Warning", "No Internet Connection, Please Connect to Internet", "OK");
                }
            }
            else
            {
                // On blank input, both boxes are cleared and focus returns to the username box for
                // a fresh entry.
                txtUser.Clear();
                txtPass.Clear();
                txtUser.Focus();
                AnimatedMessageBox.ShowAnimatedMessageBox("Enter Username & Password Please");
            }
        }
            private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Opens the server-address dialog modally; this window waits until it closes.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            IPSettings IP = new IPSettings();
            IP.ShowDialog();
        }
        #endregion
    }
}
