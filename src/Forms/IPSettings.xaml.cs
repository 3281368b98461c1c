using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for IPSettings.xaml
    /// </summary>
    public partial class IPSettings : Window
    {
        private string settingsFolderPath;
        private string settingsFilePath;
        public IPSettings()
        {
            InitializeComponent();

            // Settings.config lives in the ExSurveyInspection folder under the user's documents
            // folder.
            settingsFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExSurveyInspection");
            settingsFilePath = Path.Combine(settingsFolderPath, "Settings.config");

            InitializeIPTextBox();
            txtIP.Focus(); // Set keyboard focus to the TextBox only

        }

        private void InitializeIPTextBox()
        {
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    string content = File.ReadAllText(settingsFilePath);

                    // Check if content contains an IP address with a port
                    if (ContainsIPAddress(content))
                    {
                        txtIP.Text = ExtractIPAddress(content);
                    }
                    else
                    {
                        // If no IP address with port found, clear the TextBox
                        txtIP.Text = "";
                    }
                }
                else
                {
                    // Settings file doesn't exist, clear the TextBox
                    txtIP.Text = "";
                }
            }
            catch (Exception ex)
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Error loading IP address: " + ex.Message);
            }
        }

        /// <summary>
        /// This only checks for the IP key line that SaveIPAddress writes, not for its value.
        /// </summary>
        private bool ContainsIPAddress(string content)
        {
            // Check if content contains an IP address with a port directly within the value attribute
            return content.Contains("<add key=\"IP\" ");
        }

        private string ExtractIPAddress(string content)
        {
            // Extract IP address with port directly from the value attribute
            int startIndex = content.IndexOf("value=\"") + "value=\"".Length;
            // This takes the first value attribute anywhere in the file, so it relies on the
            // layout from SaveIPAddress, where the IP entry is the only value.
            int endIndex = content.IndexOf("\"", startIndex);
            return content.Substring(startIndex, endIndex - startIndex);
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string enteredIP = txtIP.Text.Trim();

            // Check if the entered IP is empty
            if (string.IsNullOrWhiteSpace(enteredIP))
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Please enter an IP address with a port.");
                return;
            }

            // Remove trailing slash if present
            enteredIP = enteredIP.TrimEnd('/');

            string pattern = @"[^http://\d.:]"; // Keep only valid characters for a valid IP address with port
            enteredIP = Regex.Replace(enteredIP, pattern, string.Empty);

            // Validate IP address with port format using regular expression
            string ipPattern = @"^http:\/\/\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}$";
            if (!Regex.IsMatch(enteredIP, ipPattern))
            {
                AnimatedMessageBox.ShowAnimatedMessageBox("Please enter a valid IP address with a port.");
                return;
            }

            // Save the cleaned IP address directly; a failed save shows its error and keeps the window open
            if (!SaveIPAddress(enteredIP))
            {
                return;
            }

            // Show success message
            AnimatedMessageBox.ShowAnimatedMessageBox("IP Address saved successfully.");

            // Close the window
            this.Close();
        }



        private bool SaveIPAddress(string ipAddress)
        {
            try
            {
             // The whole file is rewritten each time, in the exact form that ContainsIPAddress and
             // ExtractIPAddress read back.
             string content = "<configuration>\n" +
                         "\t<appSettings>\n" +
                         "\t\t<add key=\"IP\" value=\"" + ipAddress + "\"/>\n" +
                         "\t</appSettings>\n" + 
                         "</configuration>";
                Directory.CreateDirectory(settingsFolderPath);
                File.WriteAllText(settingsFilePath, content);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving IP address: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
