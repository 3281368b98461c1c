/*
 * Builds inspection items from a DataTable, reads each item's pictures from the local SQLite
 * database, and defines the types both land in. MapDataTableToRoot walks the table row by row and
 * turns each row into an ExItemInspectionsList. For each row it calls
 * RetrievePicturesForInspection, which opens its own connection and returns
 * ExInspection_Item_Pictures carrying a path and a BitmapImage. The finished items are collected
 * into a Root, and the mapping leaves that envelope's other fields at their defaults. The caller
 * must supply a table that has every column the mapping reads, because a missing column stops the
 * whole mapping.
 */
using ExInspectionSurveyApp.Classes;
using ExInspectionSurveyApp.HelperMethods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Windows.Media.Imaging;

namespace ExInspectionSurveyApp.APIResponses
{
    /// <summary>
    /// Static mapping helpers plus the nested item, picture and envelope types they produce; the
    /// outer class holds no state of its own.
    /// </summary>
    public class ExItemInspectionsResponse
    {
        #region ItemInspections LocalFunctions
        /// <summary>
        /// Returns the pictures for one inspection. It looks them up by numeric id when that id is
        /// nonzero and by sync id otherwise, so an inspection whose id is 0 is matched through
        /// ExItemInspectionSyncId instead. It reads from ExItemPictures only and touches no other
        /// table.
        /// </summary>
        public static ObservableCollection<ExInspection_Item_Pictures> RetrievePicturesForInspection(int inspectionId, string syncId)
        {
            // Holds the current row's path; each pass of the loop overwrites it, and the value is
            // used only inside that pass.
            string path = string.Empty;
            ObservableCollection<ExInspection_Item_Pictures> list = new ObservableCollection<ExInspection_Item_Pictures>();
            // The connection belongs to this call alone. The reader's using declaration ends with
            // this block, so the reader is disposed before the connection closes.
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                SQLiteCommand cmd;
                // Zero counts as no id. For example, (0, "abc") queries by sync id, while (12,
                // "abc") queries by id 12 and ignores the sync id.
                if (inspectionId != 0)
                {
                    cmd = new SQLiteCommand("SELECT PicturePath FROM ExItemPictures WHERE ExItemInspectionId = @InspectionId", connection);
                    // The id is bound as text rather than as an integer, so the comparison against
                    // ExItemInspectionId follows SQLite's affinity rules for that column.
                    cmd.Parameters.AddWithValue("@InspectionId", inspectionId.ToString());
                }
                else
                {
                    cmd = new SQLiteCommand("SELECT PicturePath FROM ExItemPictures WHERE ExItemInspectionSyncId = @InspectionId", connection);
                    cmd.Parameters.AddWithValue("@InspectionId", syncId);
                }

                using SQLiteDataReader reader = cmd.ExecuteReader();
                // Each returned row yields one picture, so two rows with the same path give two
                // entries.
                while (reader.Read())
                {
                    // A NULL PicturePath comes back as an empty string through ToString.
                    path = reader["PicturePath"].ToString();
                    // Only PicturePath and BitmapImage are filled; every other picture field keeps
                    // its default of null, 0 or DateTime.MinValue. RelativeOrAbsolute lets both a
                    // full path and a relative path form the Uri.
                    ExInspection_Item_Pictures picture = new ExInspection_Item_Pictures
                    {
                        PicturePath = path,
                        BitmapImage = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute))
                    };
                    // Pictures keep the order the reader returns them in. The query has no ORDER
                    // BY, so that order is whatever SQLite yields.
                    list.Add(picture);
                }
            }
            // Returns an empty collection when no picture rows match.
            return list;
        }
        /// <summary>
        /// Flattened record of one inspection item: raw lookup ids, the display names that go with
        /// them, job and audit fields, pictures, corrective actions and the lookups' sync ids, all
        /// as plain auto-properties.
        /// </summary>
        public class ExItemInspectionsList : INotifyPropertyChanged
        {
            public int ExItemInspectionId { get; set; }
            public string ExTagNumber { get; set; }
            public string EquipmentID { get; set; }
            public string LayoutDrawingNumber { get; set; }
            public string HADrawingNumber2 { get; set; }
            public string ModelPartNumber { get; set; }
            public string SerialNumber { get; set; }
            public string CertificationNumber { get; set; }
            public DateTime? InitialInspectionDate { get; set; }
            public DateTime? RemedialInspectionDate { get; set; }
            public int? ExGroupClassId { get; set; }
            public int? ExGasGroupId { get; set; }
            public int? ExTypeId { get; set; }
            public int? ExCatNumberId { get; set; }
            public int? ExTRatingId { get; set; }
            public int? ExIPNameId { get; set; }
            public int? ExCertAuthorityId { get; set; }
            public int? ExInspectTypeId { get; set; }
            public int? ExPassFailId { get; set; }
            public int? ZoneID { get; set; }
            public int? ItemtypeId { get; set; }
            public string ItemtypeName { get; set; }
            public int? LocationId { get; set; }
            public string SyncId { get; set; }
            /// <summary>
            /// Nullable in type, yet MapDataTableToRoot never leaves it null: Convert.ToInt32
            /// either returns a number or throws.
            /// </summary>
            public int? JobNo { get; set; }
            public int? InspectorId { get; set; }
            public int? StandardId { get; set; }
            public int PipeDetailId { get; set; }
            public int SubcategoryId { get; set; }
            public int? ManufactureId { get; set; }
            public int? ExZone2Id { get; set; }
            public string Comments { get; set; }
            public string JobNumber { get; set; }
            public string RigName { get; set; }
            public string ClientName { get; set; }
            public DateTime? CreatedOn { get; set; }
            public DateTime? ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string Description { get; set; }
            public string ZoneName { get; set; }
            public string Location { get; set; }
            public string PassFail { get; set; }
            /// <summary>
            /// Read from the inspection row itself and separate from the paths inside
            /// InspectionItemPictures.
            /// </summary>
            public string PicturePath { get; set; }
            public string ThumbnailPath { get; set; }
            /// <summary>
            /// Convert.ToBoolean turns a stored number into true when it is nonzero, and it accepts
            /// text only as True or False in any letter case.
            /// </summary>
            public bool? AddedFromMobile { get; set; }
            public string SyncStatus { get; set; }
            /// <summary>
            /// The mapping gives each item its own collection, filled from the picture table.
            /// </summary>
            public ObservableCollection<ExInspection_Item_Pictures> InspectionItemPictures { get; set; }
            /// <summary>
            /// MapDataTableToRoot sets neither this nor ExItemInspectionForm, so both stay null
            /// after mapping.
            /// </summary>
            public ObservableCollection<CorrectiveActionResponse.CorrectiveActionList> CorrectiveActions { get; set; }
            public ExItemInspectionForm ExItemInspectionForm { get; set; }
            /// <summary>
            /// Computed on each read. For example, Location "Deck A" and ZoneName "Zone 1" give
            /// "Deck A - Zone 1"; with both empty, as the mapping leaves NULL columns, it reads " -
            /// ".
            /// </summary>
            public string LocationWithZone => Location + " - " + ZoneName;
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// The sync ids of the lookups the ids above point to. MapDataTableToRoot reads them
            /// from the row, a NULL as null.
            /// </summary>
            public string ExGasGroupSyncId { get; set; }
            public string ExGroupClassSyncId { get; set; }
            public string ExZone2SyncId { get; set; }
            public string ExTypeSyncId { get; set; }
            public string ExCatNumberSyncId { get; set; }
            public string ExTRatingSyncId { get; set; }
            public string ExCertSyncId { get; set; }
            public string ExInspectTypeSyncId { get; set; }
            public string ExIPNameSyncId { get; set; }
            public string ExPassFailSyncId { get; set; }
            public string ExItemTypeSyncId { get; set; }
            public string ExManufactureSyncId { get; set; }
            public string ExZoneSyncId { get; set; }
            public string ExLocationSyncId { get; set; }
        }
        /// <summary>
        /// A single picture attached to an inspection item, tied to it both by ExItemInspectionId
        /// and by ExItemInspectionSyncId.
        /// </summary>
        public class ExInspection_Item_Pictures : INotifyPropertyChanged
        {
            public string PicturePath { get; set; }
            /// <summary>
            /// Json.NET passes this property to BitmapImageConverter instead of serializing the
            /// image object's own members.
            /// </summary>
            [JsonConverter(typeof(BitmapImageConverter))]
            public BitmapImage BitmapImage { get; set; }
            public string ThumbnailPath { get; set; }
            public string SyncId { get; set; }
            public int ExPictureId { get; set; }
            public string PictureName { get; set; }
            public int ExItemInspectionId { get; set; }
            public string ImageBase64 { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string CreatedById { get; set; }
            public string ModifiedById { get; set; }
            public string CreatedByName { get; set; }
            public string ModifiedByName { get; set; }
            public string SyncStatus { get; set; }
            public string ExItemInspectionSyncId { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Envelope for a list of inspection items. MapDataTableToRoot fills only InspectionItems,
        /// so Success stays false, TotalRecords and Id stay 0, and Errors stays null.
        /// </summary>
        public class Root
        {
            public ObservableCollection<ExItemInspectionsList> InspectionItems { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so it takes whatever JSON value arrives.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
        /// <summary>
        /// Builds a Root from a table in which each row describes one inspection item, and keeps
        /// the table's row order. Every column the initializer names must exist, or the DataRow
        /// indexer throws ArgumentException. An empty table yields a Root with an empty
        /// InspectionItems. A conversion failure on any row stops the whole mapping, and no partial
        /// Root comes back.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable dataTable)
        {
            // The collection is created up front so the caller always gets a non-null list, even
            // when there are no rows.
            Root root = new Root
            {
                InspectionItems = new ObservableCollection<ExItemInspectionsList>()
            };

            // Each item is complete, pictures included, before it is added, so a failure partway
            // through a row adds nothing for that row.
            foreach (DataRow row in dataTable.Rows)
            {
                // Null text columns become empty strings, and null ids and dates become null. Null
                // PipeDetailId, SubcategoryId and ExItemInspectionId become 0. JobNo must hold a
                // value in every row, because Convert.ToInt32 throws InvalidCastException on
                // DBNull. Dates stored as text are parsed with the current culture. A null
                // AddedFromMobile reads false, never null. Each row also runs its own picture
                // query on a fresh connection. That query is keyed on the id, or on SyncId when
                // the id is 0. The lookups' sync ids, text as well, stay null when NULL.
                ExItemInspectionsList item = new ExItemInspectionsList
                {
                    ExItemInspectionId = row["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(row["ExItemInspectionId"]) : 0,
                    ExTagNumber = row["ExTagNumber"] != DBNull.Value ? row["ExTagNumber"].ToString() : string.Empty,
                    EquipmentID = row["EquipmentID"] != DBNull.Value ? row["EquipmentID"].ToString() : string.Empty,
                    LayoutDrawingNumber = row["LayoutDrawingNumber"] != DBNull.Value ? row["LayoutDrawingNumber"].ToString() : string.Empty,
                    HADrawingNumber2 = row["HADrawingNumber2"] != DBNull.Value ? row["HADrawingNumber2"].ToString() : string.Empty,
                    ModelPartNumber = row["ModelPartNumber"] != DBNull.Value ? row["ModelPartNumber"].ToString() : string.Empty,
                    SerialNumber = row["SerialNumber"] != DBNull.Value ? row["SerialNumber"].ToString() : string.Empty,
                    CertificationNumber = row["CertificationNumber"] != DBNull.Value ? row["CertificationNumber"].ToString() : string.Empty,
                    InitialInspectionDate = row["InitialInspectionDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["InitialInspectionDate"]),
                    RemedialInspectionDate = row["RemedialInspectionDate"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["RemedialInspectionDate"]),
                    ExGroupClassId = row["ExGroupClassId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExGroupClassId"]),
                    ManufactureId = row["ManufactureId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ManufactureId"]),
                    ExGasGroupId = row["ExGasGroupId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExGasGroupId"]),
                    ExTypeId = row["ExTypeId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExTypeId"]),
                    ExCatNumberId = row["ExCatNumberId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExCatNumberId"]),
                    ExTRatingId = row["ExTRatingId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExTRatingId"]),
                    ExIPNameId = row["ExIPNameId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExIPNameId"]),
                    ExCertAuthorityId = row["ExCertAuthorityId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExCertAuthorityId"]),
                    ExInspectTypeId = row["ExInspectTypeId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExInspectTypeId"]),
                    ExPassFailId = row["ExPassFailId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExPassFailId"]),
                    ZoneID = row["ZoneID"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ZoneID"]),
                    ExZone2Id = row["ExZone2Id"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ExZone2Id"]),
                    LocationId = row["LocationId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["LocationId"]),
                    ItemtypeId = row["ItemtypeId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ItemtypeId"]),
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                    JobNo = Convert.ToInt32(row["JobNo"]),
                    InspectorId = row["InspectorId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["InspectorId"]),
                    StandardId = row["StandardId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["StandardId"]),
                    PipeDetailId = row["PipeDetailId"] != DBNull.Value ? Convert.ToInt32(row["PipeDetailId"]) : 0,
                    SubcategoryId = row["SubcategoryId"] != DBNull.Value ? Convert.ToInt32(row["SubcategoryId"]) : 0,
                    Comments = row["Comments"] != DBNull.Value ? row["Comments"].ToString() : string.Empty,
                    JobNumber = row["JobNumber"] != DBNull.Value ? row["JobNumber"].ToString() : string.Empty,
                    RigName = row["RigName"] != DBNull.Value ? row["RigName"].ToString() : string.Empty,
                    ItemtypeName = row["ItemtypeName"] != DBNull.Value ? row["ItemtypeName"].ToString() : string.Empty,
                    ClientName = row["ClientName"] != DBNull.Value ? row["ClientName"].ToString() : string.Empty,
                    CreatedOn = row["CreatedOn"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["CreatedOn"]),
                    ModifiedOn = row["ModifiedOn"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["ModifiedOn"]),
                    CreatedBy = row["CreatedBy"] != DBNull.Value ? row["CreatedBy"].ToString() : string.Empty,
                    ModifiedBy = row["ModifiedBy"] != DBNull.Value ? row["ModifiedBy"].ToString() : string.Empty,
                    Description = row["Description"] != DBNull.Value ? row["Description"].ToString() : string.Empty,
                    ZoneName = row["ZoneName"] != DBNull.Value ? row["ZoneName"].ToString() : string.Empty,
                    Location = row["Location"] != DBNull.Value ? row["Location"].ToString() : string.Empty,
                    PassFail = row["PassFail"] != DBNull.Value ? row["PassFail"].ToString() : string.Empty,
                    PicturePath = row["PicturePath"] != DBNull.Value ? row["PicturePath"].ToString() : string.Empty,
                    ThumbnailPath = row["ThumbnailPath"] != DBNull.Value ? row["ThumbnailPath"].ToString() : string.Empty,
                    AddedFromMobile = row["AddedFromMobile"] != DBNull.Value ? Convert.ToBoolean(row["AddedFromMobile"]) : false,
                    ExGasGroupSyncId = row["ExGasGroupSyncId"] != DBNull.Value ? row["ExGasGroupSyncId"].ToString() : null,
                    ExGroupClassSyncId = row["ExGroupClassSyncId"] != DBNull.Value ? row["ExGroupClassSyncId"].ToString() : null,
                    ExZone2SyncId = row["ExZone2SyncId"] != DBNull.Value ? row["ExZone2SyncId"].ToString() : null,
                    ExTypeSyncId = row["ExTypeSyncId"] != DBNull.Value ? row["ExTypeSyncId"].ToString() : null,
                    ExCatNumberSyncId = row["ExCatNumberSyncId"] != DBNull.Value ? row["ExCatNumberSyncId"].ToString() : null,
                    ExTRatingSyncId = row["ExTRatingSyncId"] != DBNull.Value ? row["ExTRatingSyncId"].ToString() : null,
                    ExCertSyncId = row["ExCertSyncId"] != DBNull.Value ? row["ExCertSyncId"].ToString() : null,
                    ExInspectTypeSyncId = row["ExInspectTypeSyncId"] != DBNull.Value ? row["ExInspectTypeSyncId"].ToString() : null,
                    ExIPNameSyncId = row["ExIPNameSyncId"] != DBNull.Value ? row["ExIPNameSyncId"].ToString() : null,
                    ExPassFailSyncId = row["ExPassFailSyncId"] != DBNull.Value ? row["ExPassFailSyncId"].ToString() : null,
                    ExItemTypeSyncId = row["ExItemTypeSyncId"] != DBNull.Value ? row["ExItemTypeSyncId"].ToString() : null,
                    ExManufactureSyncId = row["ExManufactureSyncId"] != DBNull.Value ? row["ExManufactureSyncId"].ToString() : null,
                    ExZoneSyncId = row["ExZoneSyncId"] != DBNull.Value ? row["ExZoneSyncId"].ToString() : null,
                    ExLocationSyncId = row["ExLocationSyncId"] != DBNull.Value ? row["ExLocationSyncId"].ToString() : null,
                    InspectionItemPictures = RetrievePicturesForInspection(
                    row["ExItemInspectionId"] != DBNull.Value ? Convert.ToInt32(row["ExItemInspectionId"]) : 0,
                    row["SyncId"].ToString())
                };

                root.InspectionItems.Add(item);
            }
            return root;
        }
        #endregion
    }
}
