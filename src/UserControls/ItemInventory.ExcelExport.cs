/*
 * Adds two jobs to the ItemInventory control: finding the next numeric sync id for the Manufacture
 * table, and exporting the item inspection grid to an .xlsx file. The export copies six text
 * columns from the grid's ItemsSource into a DataTable and asks the user where to save. ClosedXML
 * then writes that table as an Excel table and places up to four pictures per item to the right of
 * it, on the item's row. BitmapImageToByteArray supplies PNG bytes for each picture and returns
 * null on failure, so the export skips that picture.
 */
using ClosedXML.Excel;
using ExInspectionSurveyApp.APIResponses;
using ExInspectionSurveyApp.HelperMethods;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ExInspectionSurveyApp.UserControls
{
    /// <summary>
    /// Interaction logic for ItemInventory.xaml
    /// </summary>
    public partial class ItemInventory : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Takes the highest SyncId in Manufacture, cast to integer in SQL so ids compare as
        /// numbers (for "9" and "10" the maximum is 10, not "9"), and returns it plus one. An empty
        /// table gives NULL, which arrives as DBNull, so the result is 1.
        /// </summary>
        public async Task<int> GetNextSyncIdForManufactureAsync()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM Manufacture";
                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        // A maximum that does not parse as an int leaves maxSyncId at 0, so the
                        // method returns 1.
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {                           
                            maxSyncId = parsedSyncId;                           
                        }
                    }
                }
            }

            return maxSyncId + 1; // Return the actual numeric sync ID + 1
        }
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            ExportItemInspectionsDataGridToExcel(ItemInspectionsdataGrid);
        }

        public void ExportItemInspectionsDataGridToExcel(DataGrid itemInspectionsDataGrid)
        {
            var source = itemInspectionsDataGrid.ItemsSource as IEnumerable<APIResponses.ExItemInspectionsResponse.ExItemInspectionsList>;

            DataTable dt = new DataTable();
            dt.Columns.Add("Item Description");
            dt.Columns.Add("Tag Number");
            dt.Columns.Add("Serial Number");
            dt.Columns.Add("Location");
            dt.Columns.Add("Inspection Date");
            dt.Columns.Add("Condition");

            // The source is walked twice, once here for the table rows and again for the pictures.
            // Picture rows line up with data rows only because both passes see the items in the
            // same order.
            foreach (var item in source)
            {
                DataRow row = dt.NewRow();
                row["Item Description"] = item.ItemtypeName;
                row["Tag Number"] = item.ExTagNumber;
                row["Serial Number"] = item.SerialNumber;
                row["Location"] = item.LocationWithZone;
                row["Inspection Date"] = item.InitialInspectionDate;
                row["Condition"] = item.PassFail;
                dt.Rows.Add(row);
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                Title = "Save an Excel File",
                FileName = "Item Inspections Data"
            };
            var resultmsg = saveFileDialog.ShowDialog();

            if (resultmsg == true)
            {
                try
                {
                    using (XLWorkbook wb = new XLWorkbook())
                    {
                        var worksheet = wb.Worksheets.Add("Item Inspections Export");
                        // Inserting the table at A1 puts the header on row 1 and the first item on
                        // row 2, which is where the picture pass begins.
                        worksheet.Cell(1, 1).InsertTable(dt);

                        // Adjust column widths
                        foreach (var column in worksheet.ColumnsUsed())
                        {
                            column.AdjustToContents();
                            column.Style.Alignment.WrapText = true;
                        }

                        int pictureRow = 2; // Start from the second row (assuming header is at row 1)
                        foreach (var item in source)
                        {
                            // Pictures begin at column 7, one past the six data columns. Only a
                            // picture that encodes moves this column right, so an item with four
                            // pictures fills columns 7 to 10.
                            int pictureColumn = dt.Columns.Count + 1; // Start after the last column
                            if (item.InspectionItemPictures != null)
                            {
                                foreach (var pictureInfo in item.InspectionItemPictures.Take(4)) // Limit to 4 images per item for export
                                {
                                    try
                                    {
                                        var bitmapImage = pictureInfo.BitmapImage;
                                        var imageBytes = BitmapImageToByteArray(bitmapImage);
                                        // A null byte array skips the picture without moving the
                                        // column, so no empty cell is left between pictures.
                                        if (imageBytes != null)
                                        {
                                            using (var stream = new System.IO.MemoryStream(imageBytes))
                                            {
                                                var picture = worksheet.AddPicture(stream).MoveTo(worksheet.Cell(pictureRow, pictureColumn));
                                                picture.Width = 80; // Set desired image width
                                                picture.Height = 80; // Set desired image height
                                                // These sizes are set after AdjustToContents, so
                                                // they override it for every column and row that
                                                // holds a picture.
                                                worksheet.Column(pictureColumn).Width = 12; // Adjust column width for images
                                                worksheet.Row(pictureRow).Height = 60; // Adjust row height for images
                                            }
                                            pictureColumn++;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failing picture is only logged to the console. The
                                        // loop goes on to the next picture at the same column.
                                        Console.WriteLine("Error processing image: " + ex.Message);
                                    }
                                }
                            }
                            // The row moves on for every item, even one with no pictures, so each
                            // later item's pictures stay on its own data row.
                            pictureRow++;
                        }

                        // Saving is inside the try, so a write failure shows the error message box
                        // instead of escaping the click handler.
                        wb.SaveAs(saveFileDialog.FileName);
                    }
                }
                
                catch (Exception ex)
                {
                    MessageBox.Show("Error exporting data: " + ex.Message, "Export Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            
        }
        }

        /// <summary>
        /// Encodes the image as a one-frame PNG in memory. Any exception during encoding is
        /// swallowed and null is returned, which the export treats as "skip this picture".
        /// </summary>
        private static byte[] BitmapImageToByteArray(BitmapImage bitmapImage)
        {
            byte[] bytes = null;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                    encoder.Save(ms);
                    bytes = ms.ToArray();
                }
            }catch { }
            return bytes;
        }
    }

}
