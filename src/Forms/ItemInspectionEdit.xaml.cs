/*
 * A WPF window built around one inspection row that is passed to its constructor. The constructor
 * loads each lookup table with a SQL query through RetrieveValuesForCombo. Most of those tables
 * are turned into ObservableCollections of the matching API list types by DBNull-tolerant
 * converters. It then reads the job number from a FetchData combo, stores the row as selectedRow
 * and fills the form from that row's id. DataContext is set to the window itself only after all of
 * this, so XAML bindings first resolve against the loaded collections. Pass/fail population and
 * image selection run as async void methods that nothing awaits.
 */
using ExInspectionSurveyApp.HelperMethods;
using ExInspectionSurveyApp.UserControls;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using UIControls = System.Windows.Controls;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionsPicturesResponse;
using static ExInspectionSurveyApp.APIResponses.CorrectiveActionResponse;
using static ExInspectionSurveyApp.APIResponses.ExItemInspectionsResponse;
using static ExInspectionSurveyApp.APIResponses.ExGroupClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExTRatingResponse;
using static ExInspectionSurveyApp.APIResponses.ExTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExZones2Response;
using static ExInspectionSurveyApp.APIResponses.ExInspectTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExIPNameResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse;
using static ExInspectionSurveyApp.APIResponses.ZonesResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using System.Windows.Threading;
using static ExInspectionSurveyApp.APIResponses.ExCertifyingAuthorityResponse;
using static ExInspectionSurveyApp.APIResponses.ExCatNumberResponse;
using ExInspectionSurveyApp.APIResponses;
using static ExInspectionSurveyApp.APIResponses.InternalRigLocationResponse;
using Newtonsoft.Json;
using static ExInspectionSurveyApp.APIResponses.ExGasClassResponse;
using static ExInspectionSurveyApp.APIResponses.InspectionResultPromptResponse;
using System.Linq;

namespace ExInspectionSurveyApp.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        #region public declarations

        /// <summary>
        /// Set once in the constructor from fetchData's job combo selection; it stays 0 when
        /// nothing is selected, because Convert.ToInt32 turns a null SelectedValue into 0.
        /// </summary>
        public int JobNo = 0;

        private int Number = 0;

        public int Checker = 0;

        /// <summary>
        /// A FetchData instance created by this window when it is constructed, not one handed in.
        /// The constructor reads its CmboJob selection, so JobNo reflects whatever that new
        /// instance has selected at that moment.
        /// </summary>
        private FetchData fetchData = new FetchData();
        public int ItemIdforImage = 0;
        public int CarIdforImage = 0;

        public bool isGasGroup = false;
        public bool isGroupClass = false;
        public bool isZone2 = false;
        public bool isExType = false;
        public bool isCatNumber = false;
        public bool isTRating = false;
        public bool isCertifyingAuthority = false;
        public bool isInspectType = false;
        public bool isIPName = false;
        public bool isCondition = false;

        private bool ShowCorrectiveActionTab { get; set; } = false;

        public bool isEditing = false;
        public bool isAdding = false;

        public string base64img { get; set; }

        private int? selectedCriticalityId = null;

        private string lastAddedLocationName = string.Empty;

        public int inspSyncId = 0;
        public int inspectionItemId { get; set; }
        private int SelectedInspectionPromptId = 0;
        private int SelectedOptionId = 0;
        private string NewItemSyncId = string.Empty;

        public DataTable Inspectors { get; set; }

        /// <summary>
        /// The inspection row being worked on. The constructor assigns it from its argument before
        /// using its ExItemInspectionId, so it is non-null from then on whenever a non-null row was
        /// passed.
        /// </summary>
        public ExItemInspectionsResponse.ExItemInspectionsList selectedRow { get; set; }
        public CorrectiveActionResponse.CorrectiveActionList selectedCorrectiveRow { get; set; }
        public ObservableCollection<ItemTypeList> ItemTypes { get; set; }
        public DataTable ExLocations { get; set; }
        public ObservableCollection<ExGasGroupList> ExGasGroups { get; set; }
        public ObservableCollection<ExInspectionZoneList> Zones { get; set; }
        public ObservableCollection<GroupClassList> GroupClasses { get; set; }
        public ObservableCollection<ExTypeList> ExTypes { get; set; }
        public ObservableCollection<ExCatNumberList> ExCatNumbers { get; set; }
        public ObservableCollection<ExCertificationAuthorityList> ExCertAuthority { get; set; }
        public ObservableCollection<ExInspectTypeList> ExInspectType { get; set; }
        public ObservableCollection<IPNameList> ExIPName { get; set; }
        public ObservableCollection<LocationList> Locations { get; set; }
        /// <summary>
        /// This empty table is replaced in the constructor by the query result. That result is null
        /// when the CorrectiveActionStatus table has no rows or the read fails.
        /// </summary>
        public DataTable CorrectiveActionStatus { get; set; } = new DataTable();
        /// <summary>
        /// These collections start empty rather than null, so a binding or an Add on them works
        /// before any pictures or prompts are loaded.
        /// </summary>
        public ObservableCollection<ExItemInspectionsResponse.ExInspection_Item_Pictures> SelectedImages { get; set; } = new ObservableCollection<ExInspection_Item_Pictures>();
        public ObservableCollection<CorrectiveActionPictures> SelectedCorrectiveImages { get; set; } = new ObservableCollection<CorrectiveActionPictures>();
        public ObservableCollection<InspectionResultPrompt> InspectionPromptResultOptForMobileList { get; set; } = new ObservableCollection<InspectionResultPrompt>();

        #endregion


        /// <summary>
        /// Build order matters here: lookup collections and JobNo are filled first, then
        /// selectedRow, then the form is loaded for that row, and DataContext is set last. A null
        /// MyselectedRow throws when its ExItemInspectionId is read.
        /// </summary>
        public ItemInspectionEdit(ExItemInspectionsResponse.ExItemInspectionsList MyselectedRow)
        {
            InitializeComponent();
            // BindExPassFail is async void, so the constructor does not wait for it. Any work in
            // PopulatePassFailAsync after its first incomplete await continues on the dispatcher
            // after construction goes on.
            BindExPassFail();
            LoadCriticalityData();

            // Initialize collections with default or fetched values  

            var zoneTable = RetrieveValuesForCombo("Select * from ExInspectionZone");
            // When ExInspectionZone has no rows or cannot be read, the helper gets null and Zones
            // becomes an empty collection rather than null; the same holds for each Convert* call
            // below.
            Zones = ConvertDataTableToExZones(zoneTable);

            var gasGroupTable = RetrieveValuesForCombo("Select * from ExGasGroup");
            ExGasGroups = ConvertDataTableToExGasGroupList(gasGroupTable);

            // GetItemTypes runs its own query instead of taking a table from here.
            ItemTypes = GetItemTypes();

            // Manufactures starts empty and is not filled during construction.
            Manufactures = new ObservableCollection<ItemTypeManufacturer>();

            // Inspectors keeps the raw DataTable, so unlike the converted lists it is null when
            // the Inspector table is empty or the read fails.
            Inspectors = RetrieveValuesForCombo("Select * from Inspector");

            var GroupClassTable = RetrieveValuesForCombo("Select * from ExGroupClass");
            GroupClasses = ConvertDataTableToExGroupClass(GroupClassTable);

            var Zone2DataTable = RetrieveValuesForCombo("Select * from ExZones2");
            Zones2List = ConvertDataTableToExZone2(Zone2DataTable);

            var ExTypeTable = RetrieveValuesForCombo("Select * from ExTypes");
            ExTypes = ConvertDataTableToExType(ExTypeTable);

            var ExCatNumberTable = RetrieveValuesForCombo("Select * from ExCatNumbers");
            ExCatNumbers = ConvertDataTableToExCatNumber(ExCatNumberTable);

            var ExTRatingTable = RetrieveValuesForCombo("Select * from ExTRating");
            ExTRatingList = ConvertDataTableToExTRating(ExTRatingTable);

            var ExCertAuthTable = RetrieveValuesForCombo("Select * from ExCertAuthority");
            ExCertAuthority = ConvertDataTableToExCert(ExCertAuthTable);

            var ExInsTypeTable = RetrieveValuesForCombo("Select * from ExInspectType");
            ExInspectType = ConvertDataTableToExInspectType(ExInsTypeTable);

            var ExIPNameTable = RetrieveValuesForCombo("Select * from ExIPName");
            ExIPName = ConvertDataTableToExIPName(ExIPNameTable);

            var ExInternalRigLocationTable = RetrieveValuesForCombo("Select * from ExInternalRigLocations");
            Locations = ConvertDataTableToInternalRigLocations(ExInternalRigLocationTable);

            CorrectiveActionStatus = RetrieveValuesForCombo("Select * from CorrectiveActionStatus");

            // SelectedValue is object: a numeric string such as "12" converts to 12, null gives 0,
            // and a non-numeric string throws FormatException out of the constructor.
            JobNo = Convert.ToInt32(fetchData.CmboJob.SelectedValue);

            selectedRow = MyselectedRow;
            // The handler is attached before the form is filled, so it is in place even if later
            // steps throw after this point.
            Closing += Window_Closing;

            // selectedRow is assigned just above, so it is already set when this call runs, and
            // the form is filled from the row passed in.
            FetchDataForUpdate(selectedRow.ExItemInspectionId);

            // Setting DataContext last means the first binding pass already sees every collection
            // assigned above. The auto-properties shown here raise no change notification when
            // reassigned.
            this.DataContext = this;
        }

        #region Data Table conversion to Object

        /// <summary>
        /// Every converter follows the same pattern: null table gives an empty collection, and each
        /// DBNull cell gives a default. Here a DBNull ExGasGroupId becomes null, while
        /// ConvertDataTableToExZones maps a DBNull ZoneID to 0. A missing column throws
        /// ArgumentException from the row indexer.
        /// </summary>
        private ObservableCollection<ExGasGroupList> ConvertDataTableToExGasGroupList(DataTable table)
        {
            var result = new ObservableCollection<ExGasGroupList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var gasGroup = new ExGasGroupList()
                {
                    ExGasGroupId = row["ExGasGroupId"] != DBNull.Value ? Convert.ToInt32(row["ExGasGroupId"]) : (int?)null,
                    ExGasGroupName = row["ExGasGroupName"] != DBNull.Value ? row["ExGasGroupName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(gasGroup);
            }

            return result;
        }

        /// <summary>
        /// Maps the Id, Name and SyncId columns onto the lower-case id, name and syncId members. A
        /// DBNull Id stays null rather than 0.
        /// </summary>
        private ObservableCollection<LocationList> ConvertDataTableToInternalRigLocations(DataTable table)
        {
            var result = new ObservableCollection<LocationList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var location = new LocationList()
                {
                    id = row["Id"] != DBNull.Value ? Convert.ToInt32(row["Id"]) : (int?)null,
                    name = row["Name"] != DBNull.Value ? row["Name"].ToString() : string.Empty,
                    syncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(location);
            }

            return result;
        }

        /// <summary>
        /// ZoneID defaults to 0 on DBNull, so a row with no id cannot be told apart from a real id
        /// of 0 here.
        /// </summary>
        private ObservableCollection<ExInspectionZoneList> ConvertDataTableToExZones(DataTable table)
        {
            var result = new ObservableCollection<ExInspectionZoneList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var zone = new ExInspectionZoneList
                {
                    ZoneID = row["ZoneID"] != DBNull.Value ? Convert.ToInt32(row["ZoneID"]) : 0,
                    ZoneName = row["ZoneName"] != DBNull.Value ? row["ZoneName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(zone);
            }

            return result;
        }

        /// <summary>
        /// Same pattern with ExGroupClassId defaulting to 0 on DBNull.
        /// </summary>
        private ObservableCollection<GroupClassList> ConvertDataTableToExGroupClass(DataTable table)
        {
            var result = new ObservableCollection<GroupClassList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var ExGroupClass = new GroupClassList
                {
                    ExGroupClassId = row["ExGroupClassId"] != DBNull.Value ? Convert.ToInt32(row["ExGroupClassId"]) : 0,
                    ExGroupClassName = row["ExGroupClassName"] != DBNull.Value ? row["ExGroupClassName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(ExGroupClass);
            }

            return result;
        }

        /// <summary>
        /// Like the gas group converter, it keeps a DBNull ExZone2Id as null, and its result
        /// becomes Zones2List in the constructor.
        /// </summary>
        private ObservableCollection<Zones2List> ConvertDataTableToExZone2(DataTable table)
        {
            var result = new ObservableCollection<Zones2List>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var zone = new Zones2List
                {
                    ExZone2Id = row["ExZone2Id"] != DBNull.Value ? Convert.ToInt32(row["ExZone2Id"]) : (int?)null,
                    ExZone2Name = row["ExZone2Name"] != DBNull.Value ? row["ExZone2Name"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(zone);
            }

            return result;
        }
        /// <summary>
        /// DBNull ExTypeId becomes 0 and DBNull names become empty strings.
        /// </summary>
        private ObservableCollection<ExTypeList> ConvertDataTableToExType(DataTable table)
        {
            var result = new ObservableCollection<ExTypeList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var exType = new ExTypeList
                {
                    ExTypeId = row["ExTypeId"] != DBNull.Value ? Convert.ToInt32(row["ExTypeId"]) : 0,
                    ExTypeName = row["ExTypeName"] != DBNull.Value ? row["ExTypeName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(exType);
            }

            return result;
        }

        /// <summary>
        /// Convert.ToInt32 accepts any numeric column type here, such as a 64-bit integer, but
        /// throws OverflowException when the value exceeds the int range.
        /// </summary>
        private ObservableCollection<ExCatNumberList> ConvertDataTableToExCatNumber(DataTable table)
        {
            var result = new ObservableCollection<ExCatNumberList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var exCatNumberList = new ExCatNumberList
                {
                    ExCatNumberId = row["ExCatNumberId"] != DBNull.Value ? Convert.ToInt32(row["ExCatNumberId"]) : 0,
                    ExCatNumberName = row["ExCatNumberName"] != DBNull.Value ? row["ExCatNumberName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(exCatNumberList);
            }

            return result;
        }
        /// <summary>
        /// Produces the ExTRatingList assigned in the constructor; DBNull ids become 0.
        /// </summary>
        private ObservableCollection<ExTRatingList> ConvertDataTableToExTRating(DataTable table)
        {
            var result = new ObservableCollection<ExTRatingList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var exTRatingList = new ExTRatingList
                {
                    ExTRatingId = row["ExTRatingId"] != DBNull.Value ? Convert.ToInt32(row["ExTRatingId"]) : 0,
                    ExTRatingName = row["ExTRatingName"] != DBNull.Value ? row["ExTRatingName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(exTRatingList);
            }

            return result;
        }

        /// <summary>
        /// The certifying-authority ids default to 0 on DBNull, matching the other non-nullable
        /// converters.
        /// </summary>
        private ObservableCollection<ExCertificationAuthorityList> ConvertDataTableToExCert(DataTable table)
        {
            var result = new ObservableCollection<ExCertificationAuthorityList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var exCertificatioList = new ExCertificationAuthorityList
                {
                    ExCertAuthorityId = row["ExCertAuthorityId"] != DBNull.Value ? Convert.ToInt32(row["ExCertAuthorityId"]) : 0,
                    ExCertAuthorityName = row["ExCertAuthorityName"] != DBNull.Value ? row["ExCertAuthorityName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(exCertificatioList);
            }

            return result;
        }

        /// <summary>
        /// Same pattern for ExInspectType rows, with a DBNull ExInspectTypeId read as 0.
        /// </summary>
        private ObservableCollection<ExInspectTypeList> ConvertDataTableToExInspectType(DataTable table)
        {
            var result = new ObservableCollection<ExInspectTypeList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var exInspectTypeList = new ExInspectTypeList
                {
                    ExInspectTypeId = row["ExInspectTypeId"] != DBNull.Value ? Convert.ToInt32(row["ExInspectTypeId"]) : 0,
                    ExInspectTypeName = row["ExInspectTypeName"] != DBNull.Value ? row["ExInspectTypeName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(exInspectTypeList);
            }

            return result;
        }

        /// <summary>
        /// The name comes from the ExName column, not a column named after the type.
        /// </summary>
        private ObservableCollection<IPNameList> ConvertDataTableToExIPName(DataTable table)
        {
            var result = new ObservableCollection<IPNameList>();

            if (table == null)
            {
                return result;
            }

            foreach (DataRow row in table.Rows)
            {
                var exIPName = new IPNameList
                {
                    ExIPNameId = row["ExIPNameId"] != DBNull.Value ? Convert.ToInt32(row["ExIPNameId"]) : 0,
                    ExName = row["ExName"] != DBNull.Value ? row["ExName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                };
                result.Add(exIPName);
            }

            return result;
        }

        /// <summary>
        /// ItemTypeID and ItemTypeName are cast directly instead of going through Convert. The
        /// cells must therefore hold a boxed int and a string; a DBNull or a differently typed cell
        /// throws InvalidCastException. Only SyncId is checked for DBNull.
        /// </summary>
        private ObservableCollection<ItemTypeList> GetItemTypes()
        {
            var itemTypes = new ObservableCollection<ItemTypeList>();
            var itemTypeTable = RetrieveValuesForCombo("Select * from ExItemTypes");
            // An empty or failed query yields an empty collection, matching the Convert* helpers.
            if (itemTypeTable == null) return itemTypes;

            foreach (DataRow row in itemTypeTable.Rows)
            {
                itemTypes.Add(new ItemTypeList
                {
                    ItemTypeID = (int?)row["ItemTypeID"],
                    Name = (string)row["ItemTypeName"],
                    syncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty
                });
            }

            return itemTypes;
        }

        /// <summary>
        /// Returns null both when the query finds no rows and when it throws; a failed read is
        /// also shown. The Convert* helpers turn null into an empty collection, but Inspectors and
        /// CorrectiveActionStatus receive the null directly.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query)
        {
            try
            {
                DataTable dataSource = DataAccess.GetDataTable(query);
                // Rows.Count is read before anything else, so a null table from DataAccess would
                // throw here and land in the catch below.
                if (dataSource.Rows.Count > 0)
                {
                    return dataSource;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Each failing query shows its own message. During construction, a database that
                // cannot be read can therefore show one message for each lookup load.
                Classes.MyMessage.Show("Exception", ex.Message, "Error");
                return null;
            }
        }
        #endregion

        /// <summary>
        /// In this async void handler, an exception from SelectImagesAsync is rethrown on the WPF
        /// dispatcher, because no caller can observe it.
        /// </summary>
        private async void UploadImage_Click(object sender, RoutedEventArgs e)
        {
            await SelectImagesAsync();
        }

        /// <summary>
        /// Public and async void, so neither the constructor nor any other caller can await it or
        /// catch its exceptions; completion order against the rest of the setup is not guaranteed.
        /// </summary>
        public async void BindExPassFail()
        {
            await PopulatePassFailAsync();
        }
    }
}
