/*
 * Manages the picture attachments of the item inspection window and of its corrective-action
 * popup, along with a few nearby event handlers. SelectImagesAsync lets the user pick up to four
 * files and shows each as a thumbnail with a delete button in ImagesPanel. In adding or editing
 * mode it also builds a picture record, adds it to SelectedImages and inserts it into the local
 * ExItemPictures table as NOT SYNCED. UploadImagesAsync later posts each SelectedImages entry to
 * the server and marks its row SYNCED, or leaves the rows NOT SYNCED when the connectivity check
 * fails. Corrective pictures take the same UI path into ImagesPanel2 and SelectedCorrectiveImages,
 * but this code keeps them in memory only. New sync ids come from MAX(SyncId)+1 queries, so each
 * one depends on the rows already stored when it is asked for.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.Classes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Security.AccessControl;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using DataTable = System.Data.DataTable;
using Point = System.Windows.Point;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// Each picture occupies one StackPanel child of ImagesPanel, so the child count is the
        /// number of attached pictures. If the new selection would take the total past four, the
        /// whole selection is rejected and nothing is added; for example, 3 existing plus 2
        /// selected gives 5, so the message is shown and the method returns. When neither isAdding
        /// nor isEditing is set, the thumbnail is still shown, but no record is created and no row
        /// is written.
        /// </summary>
        public async Task SelectImagesAsync()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg|All files (*.*)|*.*",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                // The count is read once, before the loop, and is used only for the all-or-nothing
                // limit check.
                int existingImagesCount = ImagesPanel.Children.Count;
                string[] selectedFiles = openFileDialog.FileNames;

                if (existingImagesCount + selectedFiles.Length > 4)
                {
                    ImageLimitMessage.Text = "Maximum 4 images are allowed.";
                    ImageLimitMessage.Visibility = Visibility.Visible;
                    return;
                }
                // A selection that passes the check hides any limit message left over from an
                // earlier rejected attempt.
                ImageLimitMessage.Visibility = Visibility.Collapsed;

                foreach (var fileName in selectedFiles)
                {
                    // The loop awaits between files, so the panel count is checked again on every
                    // pass, and adding stops once four pictures are shown.
                    if (ImagesPanel.Children.Count >= 4)
                        break;

                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // The dialog returns full paths, which the Uri constructor needs here because
                    // a relative path would throw.
                    bitmap.UriSource = new Uri(fileName);
                    bitmap.EndInit();

                    Image image = new Image
                    {
                        Source = bitmap,
                        Width = 100,
                        Height = 100,
                        Margin = new Thickness(5)
                    };

                    Image deleteIcon = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.png")),
                        Width = 16,
                        Height = 16,
                        Margin = new Thickness(0),
                    };

                    // The Tag holds the file path, which is the only key the delete handler has
                    // for finding the in-memory record and the database row.
                    Button deleteButton = new Button
                    {
                        Content = deleteIcon,
                        Width = 24,
                        Height = 24,
                        Margin = new Thickness(5),
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        Tag = fileName
                    };

                    // The button's parent is the per-picture StackPanel, because the button is
                    // added to that container further down, so removing the parent removes both
                    // the thumbnail and the button and frees one of the four slots.
                    deleteButton.Click += async (s, e) =>
                    {
                        var btn = s as Button;
                        var fileToDelete = btn.Tag.ToString();

                        var container = btn.Parent as StackPanel;
                        ImagesPanel.Children.Remove(container);

                        // If the same file was attached twice, only the first record with that
                        // path is removed from SelectedImages.
                        var imageToRemove = SelectedImages.FirstOrDefault(img => img.PicturePath == fileToDelete);
                        if (imageToRemove != null)
                        {
                            SelectedImages.Remove(imageToRemove);
                        }

                        // The delete matches by PicturePath, so every ExItemPictures row with this
                        // path is removed, including rows that belong to other attachments of the
                        // same file.
                        await DeleteImageFromDatabaseAsync(fileToDelete);
                    };

                    var imageContainer = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(5)
                    };

                    if (isAdding)
                    {
                        // The picture row is inserted inside this loop, so the next file's call to
                        // GetNextSyncIdForPictureAsync already sees this row and gets the following
                        // number.
                        int newSyncId = await GetNextSyncIdForPictureAsync();
                        // This value is stored as the picture's ExItemInspectionSyncId. That links
                        // the picture to its inspection by sync id, because a new inspection may
                        // not have a server id yet.
                        int ItemInspectionSyncId = await GetNextSyncIdAsync();

                        string imageBase64 = await ConvertImageToBase64(fileName);
                        // base64img is overwritten on every pass, so after the loop it holds the
                        // encoding of the last file processed.
                        base64img = imageBase64;

                        // ExItemInspectionId falls back to ItemIdforImage whenever selectedRow
                        // still has id 0. UploadImagesAsync applies the same fallback when it
                        // builds the payload and when it updates the row.
                        var imageDetails = new ExItemInspectionsResponse.ExInspection_Item_Pictures
                        {
                            SyncId = newSyncId.ToString(),
                            ExPictureId = 0,
                            PicturePath = fileName,
                            PictureName = System.IO.Path.GetFileName(fileName),
                            ExItemInspectionId = (selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId),
                            ImageBase64 = imageBase64,
                            CreatedOn = DateTime.Now,
                            ModifiedOn = DateTime.Now,
                            ThumbnailPath = "",
                            CreatedById = LoginModel.ID,
                            ModifiedById = LoginModel.ID,
                            CreatedByName = LoginModel.Username,
                            ModifiedByName = LoginModel.Username,
                            ExItemInspectionSyncId = ItemInspectionSyncId.ToString(),

                        };
                        // The record joins SelectedImages before the insert runs. If the insert
                        // throws, the list keeps the record, but the thumbnail is never added,
                        // because the panel is only updated after the database work.
                        SelectedImages.Add(imageDetails);

                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            // SyncStatus is written as the literal 'NOT SYNCED'. UploadImagesAsync
                            // changes it to 'SYNCED' once the server accepts the picture, and it
                            // matches the row by this SyncId.
                            var insertQuery = @"INSERT INTO ExItemPictures(SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName, SyncStatus, ExItemInspectionSyncId)
                  VALUES (@SyncId, @ExPictureId, @PicturePath, @PictureName, @ExItemInspectionId, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName, 'NOT SYNCED',@ExItemInspectionSyncId)";

                            using (var command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                command.Parameters.AddWithValue("@ExPictureId", imageDetails.ExPictureId);
                                command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                                command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                                command.Parameters.AddWithValue("@ExItemInspectionId", imageDetails.ExItemInspectionId);
                                command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                                command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                                command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                                command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                                command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                                command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                                command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                                command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                                command.Parameters.AddWithValue("@ExItemInspectionSyncId", imageDetails.ExItemInspectionSyncId);

                                await command.ExecuteNonQueryAsync();
                            }
                        }
                    }
                    else if (isEditing)
                    {
                        // The editing branch matches the adding branch except for one thing: the
                        // inspection sync id comes from the existing selectedRow.SyncId instead of
                        // a newly computed number.
                        int newSyncId = await GetNextSyncIdForPictureAsync();
                        string imageBase64 = await ConvertImageToBase64(fileName);
                        base64img = imageBase64;

                        var imageDetails = new ExItemInspectionsResponse.ExInspection_Item_Pictures
                        {
                            SyncId = newSyncId.ToString(),
                            ExPictureId = 0,
                            PicturePath = fileName,
                            PictureName = System.IO.Path.GetFileName(fileName),
                            ExItemInspectionId = (selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId),
                            ImageBase64 = imageBase64,
                            CreatedOn = DateTime.Now,
                            ModifiedOn = DateTime.Now,
                            ThumbnailPath = "",
                            CreatedById = LoginModel.ID,
                            ModifiedById = LoginModel.ID,
                            CreatedByName = LoginModel.Username,
                            ModifiedByName = LoginModel.Username,
                            ExItemInspectionSyncId = selectedRow.SyncId,
                        };
                        SelectedImages.Add(imageDetails);

                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            var insertQuery = @"INSERT INTO ExItemPictures(SyncId, ExPictureId, PicturePath, PictureName, ExItemInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, CreatedByName, ModifiedByName, SyncStatus, ExItemInspectionSyncId)
                  VALUES (@SyncId, @ExPictureId, @PicturePath, @PictureName, @ExItemInspectionId, @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById, @CreatedByName, @ModifiedByName, 'NOT SYNCED',@ExItemInspectionSyncId)";


                            using (var command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                command.Parameters.AddWithValue("@ExPictureId", imageDetails.ExPictureId);
                                command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                                command.Parameters.AddWithValue("@PictureName", imageDetails.PictureName);
                                command.Parameters.AddWithValue("@ExItemInspectionId", imageDetails.ExItemInspectionId);
                                command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                                command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                                command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                                command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                                command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                                command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                                command.Parameters.AddWithValue("@CreatedByName", imageDetails.CreatedByName);
                                command.Parameters.AddWithValue("@ModifiedByName", imageDetails.ModifiedByName);
                                command.Parameters.AddWithValue("@ExItemInspectionSyncId", imageDetails.ExItemInspectionSyncId);

                                await command.ExecuteNonQueryAsync();
                            }
                        }
                    }
                    // The container is only filled and shown after any record and insert work has
                    // finished, which keeps the on-screen order the same as the order of the
                    // files.
                    imageContainer.Children.Add(image);
                    imageContainer.Children.Add(deleteButton);

                    ImagesPanel.Children.Add(imageContainer);
                }
            }
        }

        /// <summary>
        /// Opens its own connection and removes every row whose PicturePath equals the given path.
        /// When no row matches, the statement affects nothing and no error is raised.
        /// </summary>
        private async Task DeleteImageFromDatabaseAsync(string filePath)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                var deleteQuery = @"DELETE FROM ExItemPictures WHERE PicturePath = @PicturePath";

                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    command.Parameters.AddWithValue("@PicturePath", filePath);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Sends each SelectedImages entry in its own request, as a value collection that holds a
        /// single picture. ExItemInspectionId is recomputed from selectedRow or ItemIdforImage at
        /// send time, and ExItemInspectionSyncId is not copied into the payload. Exceptions thrown
        /// by the request or by parsing propagate and stop the remaining uploads.
        /// </summary>
        public async Task UploadImagesAsync(int ItemId)
        {
            if (InternetChecker.CheckForInternetConnection())
            {
                // Records that were already uploaded are sent again on every call, because nothing
                // is removed from SelectedImages here.
                foreach (var imageDetails in SelectedImages)
                {
                    var payload = new
                    {
                        value = new ObservableCollection<ExItemInspectionsResponse.ExInspection_Item_Pictures>
                        {
                           new ExItemInspectionsResponse.ExInspection_Item_Pictures
                           {
                                 SyncId = imageDetails.SyncId,
                                 ExPictureId = imageDetails.ExPictureId,
                                 PicturePath = imageDetails.PicturePath,
                                 PictureName = imageDetails.PictureName,
                                 ExItemInspectionId = (selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId),
                                 ImageBase64 = imageDetails.ImageBase64,
                                 CreatedOn = imageDetails.CreatedOn,
                                 ModifiedOn = imageDetails.ModifiedOn,
                                 ThumbnailPath = imageDetails.ThumbnailPath,
                                 CreatedById = imageDetails.CreatedById,
                                 ModifiedById = imageDetails.ModifiedById,
                                 CreatedByName = imageDetails.CreatedByName,
                                 ModifiedByName = imageDetails.ModifiedByName
                                  }
                        }
                    };

                    // A new HttpClient is created and disposed for every picture.
                    using (HttpClient httpClient = new HttpClient())
                    {
                        string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(payload);
                        // The endpoint is the configured base address with the save-pictures path
                        // appended, so the IP setting must include the scheme and must not end
                        // with a slash.
                        string apiUrl = Properties.Settings.Default.IP + "/api/ExSurvey/saveExInspectionitemPictures";

                        var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                        HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode)
                        {
                            string responseContent = await response.Content.ReadAsStringAsync();

                            // The body is read as a list of SyncResponse. Only the first element
                            // is used, because each request carries one picture, and an empty or
                            // null list leaves the local row untouched.
                            var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                            if (responseObject != null && responseObject.Count > 0)
                            {
                                var syncResponse = responseObject[0];
                                int entityId = syncResponse.EntityId;

                                // Passes the server's SyncId and its EntityId on, before the
                                // status update below.
                                await UpdatePictureIdInDatabaseAsync(syncResponse.SyncId, entityId);

                                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    await connection.OpenAsync();

                                    // This update matches on the local record's SyncId instead of
                                    // the one the server returned, and it also rewrites
                                    // ExItemInspectionId with the same fallback used in the
                                    // payload.
                                    var updateQuery = @"UPDATE ExItemPictures
                                                   SET SyncStatus = 'SYNCED',
                                                    ExItemInspectionId = @ExItemInspectionId
                                                   WHERE SyncId = @SyncId";

                                    using (var command = new SQLiteCommand(updateQuery, connection))
                                    {
                                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                        command.Parameters.AddWithValue("@ExItemInspectionId", (selectedRow.ExItemInspectionId == 0 ? ItemIdforImage : selectedRow.ExItemInspectionId));

                                        await command.ExecuteNonQueryAsync();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A failed status shows a message and moves on to the next picture,
                            // and the row for the failed one stays NOT SYNCED.
                            MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                        }
                    }
                }
            }
            else
            {
                // Without a connection, each picture's row is set to NOT SYNCED again, which keeps
                // rows written by SelectImagesAsync in that state.
                foreach (var imageDetails in SelectedImages)
                {
                    using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        await connection.OpenAsync();

                        var updateQuery = @"UPDATE ExItemPictures
                                       SET SyncStatus = 'NOT SYNCED'
                                       WHERE SyncId = @SyncId";

                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);

                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Single-selection highlight: every Border in stackPanelBorders is reset to light gray,
        /// and then the clicked one is painted in its criticality colour. If the sender's Tag is
        /// not a CriticalityList, all borders end up gray and selectedCriticalityId keeps its
        /// previous value.
        /// </summary>
        private void Border_Click(object sender, MouseButtonEventArgs e)
        {
            foreach (var child in stackPanelBorders.Children)
            {
                if (child is Border border)
                {
                    border.Background = new SolidColorBrush(Colors.LightGray);
                }
            }

            if (sender is Border clickedBorder && clickedBorder.Tag is CriticalityResponse.CriticalityList criticalityList)
            {
                // ColorHexCode must be a string that ColorConverter accepts, such as #RRGGBB. Any
                // other value throws before selectedCriticalityId is set.
                clickedBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(criticalityList.ColorHexCode));

                selectedCriticalityId = criticalityList.CriticalityId;
            }
        }

        /// <summary>
        /// Reads the whole file into memory. A null or empty path throws ArgumentException, and a
        /// missing file throws FileNotFoundException. Any read failure after the existence check,
        /// such as a locked file, is written to the console and returns null instead of throwing.
        /// </summary>
        public byte[] ConvertImageToBinary(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                throw new ArgumentException("Image path cannot be null or empty.", nameof(imagePath));
            }

            if (!File.Exists(imagePath))
            {
                throw new FileNotFoundException("Image file not found.", imagePath);
            }

            try
            {
                return File.ReadAllBytes(imagePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred while converting the image to binary: " + ex.Message);
                return null; 
            }
        }

        /// <summary>
        /// Follows the same limit and thumbnail flow as SelectImagesAsync, but for ImagesPanel2 and
        /// SelectedCorrectiveImages, with smaller 65 pixel thumbnails. Records are built only in
        /// memory, and the delete handler does not touch the database. The method is async void, so
        /// exceptions cannot be awaited or caught by uploadCorrectiveImg_Click.
        /// </summary>
        public async void SelectCorrectiveImages()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg|All files (*.*)|*.*",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                int existingImagesCount = ImagesPanel2.Children.Count;
                string[] selectedFiles = openFileDialog.FileNames;

                if (existingImagesCount + selectedFiles.Length > 4)
                {
                    ImageLimitMessage2.Text = "Maximum 4 images are allowed.";
                    ImageLimitMessage2.Visibility = Visibility.Visible;
                    return;
                }
                ImageLimitMessage2.Visibility = Visibility.Collapsed;

                foreach (var fileName in selectedFiles)
                {
                    if (ImagesPanel2.Children.Count >= 4)
                        break;

                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(fileName);
                    bitmap.EndInit();

                    Image image = new Image
                    {
                        Source = bitmap,
                        Width = 65,
                        Height = 65,
                        Margin = new Thickness(5)
                    };

                    Image deleteIcon = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/Images/delete.png")),
                        Width = 16,
                        Height = 16,
                        Margin = new Thickness(0),
                    };

                    Button deleteButton = new Button
                    {
                        Content = deleteIcon,
                        Width = 24,
                        Height = 24,
                        Margin = new Thickness(5),
                        Background = Brushes.Transparent,
                        Tag = fileName
                    };

                    // Removes the thumbnail container and the first corrective record with the
                    // same path. Unlike the inspection picture handler, it deletes no database
                    // row, because none was written.
                    deleteButton.Click += (s, e) =>
                    {
                        var btn = s as Button;
                        var fileToDelete = btn.Tag.ToString();

                        var container = btn.Parent as StackPanel;
                        ImagesPanel2.Children.Remove(container);

                        var imageToRemove = SelectedCorrectiveImages.FirstOrDefault(img => img.PicturePath == fileToDelete);
                        if (imageToRemove != null)
                        {
                            SelectedCorrectiveImages.Remove(imageToRemove);
                        }
                    };

                    var imageContainer = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(5)
                    };

                    imageContainer.Children.Add(image);
                    imageContainer.Children.Add(deleteButton);

                    // Here the thumbnail is shown before the sync ids and encodings are computed,
                    // so a failure further down leaves a thumbnail on screen without a record.
                    ImagesPanel2.Children.Add(imageContainer);

                    // Both ids come from MAX+1 over their tables, and this method inserts nothing.
                    // So every file in one selection gets the same values until rows are written
                    // elsewhere; for example, with a current maximum of 7, each file gets 8.
                    int newSyncId = await GetNextSyncIdAsyncCorrectivePicture();
                    int correctiveActionSyncId = await GetNextSyncIdAsyncCorrectiveAction();
                    string imageBase64 = await ConvertImageToBase64(fileName);
                    // The picture is kept both as Base64 text and as raw bytes. A file removed
                    // after it was chosen makes this call throw FileNotFoundException.
                    byte[] imageBinary = ConvertImageToBinary(fileName);
                    base64img = imageBase64;
                    // Only the adding record carries ExCorrectiveSyncId, taken from the next
                    // corrective-action number. The editing record leaves it unset, and both use
                    // CarIdforImage as CarID.
                    if (isAdding)
                    {
                        var imageDetails = new CorrectiveActionsPicturesResponse.CorrectiveActionPictures
                        {
                            SyncId = newSyncId.ToString(),
                            car_pic_ID = 0,
                            PicturePath = fileName,
                            PictureName = System.IO.Path.GetFileName(fileName),
                            CarID = CarIdforImage,
                            ImageBase64 = imageBase64,
                            CreatedOn = DateTime.Now,
                            ModifiedOn = DateTime.Now,
                            ThumbnailPath = "",
                            CreatedById = LoginModel.ID,
                            ModifiedById = LoginModel.ID,
                            CreatedByName = LoginModel.Username,
                            ModifiedByName = LoginModel.Username,
                            CarImageBinary = imageBinary,
                            ExCorrectiveSyncId = correctiveActionSyncId.ToString()
                        };

                        SelectedCorrectiveImages.Add(imageDetails);
                    }
                    else if (isEditing)
                    {
                        var imageDetails = new CorrectiveActionsPicturesResponse.CorrectiveActionPictures
                        {
                            SyncId = newSyncId.ToString(),
                            car_pic_ID = 0,
                            PicturePath = fileName,
                            PictureName = System.IO.Path.GetFileName(fileName),
                            CarID = CarIdforImage,
                            ImageBase64 = imageBase64,
                            CreatedOn = DateTime.Now,
                            ModifiedOn = DateTime.Now,
                            ThumbnailPath = "",
                            CreatedById = LoginModel.ID,
                            ModifiedById = LoginModel.ID,
                            CreatedByName = LoginModel.Username,
                            ModifiedByName = LoginModel.Username,
                            CarImageBinary = imageBinary,
                        };

                        SelectedCorrectiveImages.Add(imageDetails);
                    }
                }
            }
        }

        /// <summary>
        /// Returns one more than the largest SyncId in Corrective_Actions_Pictures, cast to an
        /// integer. An empty table gives NULL and so returns 1, and a maximum of 12 returns 13. A
        /// maximum beyond the int range fails TryParse and also yields 1.
        /// </summary>
        private async Task<int> GetNextSyncIdAsyncCorrectivePicture()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                var query = @"SELECT MAX(CAST(SyncId AS INT)) FROM Corrective_Actions_Pictures";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }

        /// <summary>
        /// Same MAX+1 calculation as the corrective picture version, run over Corrective_Actions.
        /// Empty or unparsable results start at 1.
        /// </summary>
        private async Task<int> GetNextSyncIdAsyncCorrectiveAction()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                var query = @"SELECT MAX(CAST(SyncId AS INT)) FROM Corrective_Actions";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }

        /// <summary>
        /// Static and synchronous. It returns the SyncId of the first Corrective_Actions row whose
        /// ExItemInspectionSyncId matches, converted to int, and returns 0 when ExecuteScalar finds
        /// no row.
        /// </summary>
        public static int GetCarIdByExInspectionId(int syncId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                var command = new SQLiteCommand("SELECT SyncId FROM Corrective_Actions WHERE ExItemInspectionSyncId = @ExItemInspectionSyncId", connection);
                command.Parameters.AddWithValue("@ExItemInspectionSyncId", syncId);
                var result = command.ExecuteScalar();

                return result != null ? Convert.ToInt32(result) : 0;
            }
        }

        /// <summary>
        /// Starts the async void picker and returns at once, without waiting for the selection or
        /// the processing to finish.
        /// </summary>
        private void uploadCorrectiveImg_Click(object sender, RoutedEventArgs e)
        {
            SelectCorrectiveImages();
        }

        /// <summary>
        /// Only hides the popup. The corrective thumbnails and SelectedCorrectiveImages remain as
        /// they are for the next time it is opened.
        /// </summary>
        private void closeCorrectivePopupBtn_Click(object sender, RoutedEventArgs e)
        {
            correctivePopup.IsOpen = false;
        }

        private void saveInspectionPromptResult_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Clearing the selection gives null here, so SelectedInspectionPromptId keeps the last
        /// selected prompt's id.
        /// </summary>
        private void InspectionDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = InspectionDataGrid.SelectedItem as ItemInspectionPromptResponse.ItemInspectionPromptList;
            if (selectedItem != null)
            {
                SelectedInspectionPromptId = selectedItem.InspectionPromptId;
            }
        }

        /// <summary>
        /// The loading overlay covers the window for as long as the corrective-action send is being
        /// awaited.
        /// </summary>
        private async void saveCorrectiveActionBtn_Click(object sender, RoutedEventArgs e)
        {
            loadingGrid2.Visibility = Visibility.Visible;

            await SendJsonDataAsyncForCorrectiveActions();

            loadingGrid2.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// String-keyed counterpart of GetCarIdByExInspectionId. It returns the matching corrective
        /// action's SyncId as text, or an empty string when there is no row or the column is NULL.
        /// </summary>
        private async Task<string> GetSyncIdByExItemInspectionSyncIdAsync(string exItemInspectionSyncId)
        {
            string syncId = string.Empty;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                var query = "SELECT SyncId FROM Corrective_Actions WHERE ExItemInspectionSyncId = @ExItemInspectionSyncId";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ExItemInspectionSyncId", exItemInspectionSyncId);

                    var result = await command.ExecuteScalarAsync();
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
