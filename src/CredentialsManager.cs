/*
 * Stores a username and password as `<add key="..." value="..."/>` entries inside the appSettings
 * section of Settings.config in the user's Documents\ExSurveyInspection folder, and fills a Login
 * window's user and password boxes from them. The file is handled as plain text with string
 * searches rather than parsed as XML, so only entries in the exact shape SaveCredentials writes
 * are found and removed. Values are escaped with SecurityElement.Escape when written and decoded
 * with WebUtility.HtmlDecode when read. SaveCredentials replaces the stored pair with a new one,
 * RemoveCredentials deletes a given pair, and file errors in either are shown in a message box
 * instead of being thrown.
 */
using ExInspectionSurveyApp.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Windows;


namespace ExInspectionSurveyApp
{
   public class CredentialsManager
    {
        /// <summary>
        /// Same folder that DataAccess formats into the SQLite connection string; SaveCredentials
        /// creates it if it is missing before writing.
        /// </summary>
        private string settingsFolderPath;
        private string settingsFilePath;
        /// <summary>
        /// Window whose txtUser and txtPass boxes LoadCredentials writes into.
        /// </summary>
        Login login;

        /// <summary>
        /// Loads the saved credentials into the given login window, the one the user sees.
        /// </summary>
        private CredentialsManager(Login login)
        {
            this.login = login;
            settingsFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExSurveyInspection");
            settingsFilePath = Path.Combine(settingsFolderPath, "Settings.config");
        }


        public void LoadCredentials()
        {
            // A missing file clears both boxes; a file lacking one of the keys sets that box to an
            // empty string through ExtractValue.
            if (System.IO.File.Exists(settingsFilePath))
            {
                string fileContent = System.IO.File.ReadAllText(settingsFilePath);

                // Extract username and password values from the file contents

                login.txtUser.Text = ExtractValue(fileContent, "Username");
                login.txtPass.Password = ExtractValue(fileContent, "Password");
            }
            else
            {
                login.txtUser.Text = "";
                login.txtPass.Password = "";
            }
        }

        public string ExtractValue(string content, string key)
        {
            // The search text ends with the key's closing quote, so "User" cannot match
            // "Username"; if a key appears twice, the first occurrence wins.
            int keyIndex = content.IndexOf($"<add key=\"{key}\"");
            if (keyIndex == -1)
            {
                return "";
            }

            // Takes the first value attribute after the key. Example: `<add key="Username"
            // value="a&amp;b"/>` yields the raw text a&amp;b, which is decoded to a&b.
            int valueIndex = content.IndexOf("value=\"", keyIndex);
            if (valueIndex == -1)
            {
                return "";
            }
            valueIndex += "value=\"".Length;

            // The value ends at the next quote, which works because SecurityElement.Escape turns
            // quotes inside saved values into &quot;.
            int endIndex = content.IndexOf("\"", valueIndex);
            if (endIndex == -1)
            {
                return "";
            }

            return WebUtility.HtmlDecode(content.Substring(valueIndex, endIndex - valueIndex));
        }


        /// <summary>
        /// If the file already holds exactly this pair, nothing is written. Otherwise the pair
        /// currently found in the file is removed first, so only the new pair written here remains,
        /// and that pair is appended at the end of the appSettings section.
        /// </summary>
        public void SaveCredentials(string username, string password)
        {
            try
            {
                // Read the existing settings file
                string fileContent = File.Exists(settingsFilePath)
                    ? System.IO.File.ReadAllText(settingsFilePath)
                    : "";

                // Check if the file contains the new credentials
                if (!ContainsCredentials(fileContent, username, password))
                {
                    // Drop the stored credentials, so that the new ones are the ones loaded
                    fileContent = RemoveCredentialsFromContent(fileContent, ExtractValue(fileContent, "Username"), ExtractValue(fileContent, "Password"));

                    // A missing file, or one without the section, gets the layout IPSettings writes
                    if (!fileContent.Contains("<appSettings>") || !fileContent.Contains("</appSettings>"))
                    {
                        // Replaces the whole content, so any other text in a file lacking either
                        // tag is discarded.
                        fileContent = "<configuration>\n\t<appSettings>\n\t</appSettings>\n</configuration>";
                    }

                    // Append the new credentials to the existing file contents
                    int appSettingsStartIndex = fileContent.IndexOf("<appSettings>") + "<appSettings>".Length;
                    int appSettingsEndIndex = fileContent.IndexOf("</appSettings>");
                    // Example: with the default layout the section text is "\n\t"; after appending
                    // it becomes "\n\t" followed by the Username and Password entries. The Remove
                    // and Insert below then put it back in place of the old section text, just
                    // before </appSettings>.
                    string appSettingsContent = fileContent.Substring(appSettingsStartIndex, appSettingsEndIndex - appSettingsStartIndex);

                    string newCredentials = $"<add key=\"Username\" value=\"{SecurityElement.Escape(username)}\"/>\n<add key=\"Password\" value=\"{SecurityElement.Escape(password)}\"/>";
                    appSettingsContent += newCredentials;

                    fileContent = fileContent.Remove(appSettingsStartIndex, appSettingsEndIndex - appSettingsStartIndex);
                    fileContent = fileContent.Insert(appSettingsStartIndex, appSettingsContent);

                    // Save the updated settings file
                    Directory.CreateDirectory(settingsFolderPath);
                    System.IO.File.WriteAllText(settingsFilePath, fileContent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public bool ContainsCredentials(string content, string username, string password)
        {
            // Compares escaped forms, so it matches only the exact text SaveCredentials writes,
            // and both entries must be present.
            return content.Contains($"<add key=\"Username\" value=\"{SecurityElement.Escape(username)}\"") &&
                   content.Contains($"<add key=\"Password\" value=\"{SecurityElement.Escape(password)}\"");
        }

        /// <summary>
        /// Unlike saving, a missing file is left missing and nothing is created.
        /// </summary>
        public void RemoveCredentials(string username, string password)
        {
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    string fileContent = File.ReadAllText(settingsFilePath);

                    // Find and remove the credentials from the file contents
                    fileContent = RemoveCredentialsFromContent(fileContent, username, password);

                    // Save the updated settings file
                    File.WriteAllText(settingsFilePath, fileContent);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error removing credentials: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes every exact occurrence of each entry independently, so the username entry can go
        /// even when the password entry differs. The newline between the two entries stays in the
        /// content.
        /// </summary>
        private string RemoveCredentialsFromContent(string content, string username, string password)
        {
            // Find the start and end index of the credentials in the file content
            string startStr = "<add key=\"Username\" value=\"" + SecurityElement.Escape(username) + "\"/>";
            string endstr = "<add key=\"Password\" value=\"" + SecurityElement.Escape(password) + "\"/>";

            // Remove the credentials from the file content
            content = content.Replace(startStr, "");
            content = content.Replace(endstr, "");
            return content;
        }    
    }
}
