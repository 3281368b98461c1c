/*
 * Loads the lookup lists for the inspection screens from the local SQLite database into bindable
 * collections, all inside the constructor. Each list comes from one SELECT * run through
 * RetrieveValuesForCombo, which hands back null for an empty table or a failed query. Each
 * converter turns that null into an empty ObservableCollection, or otherwise builds one entry per
 * row. Inspectors alone is kept as the raw DataTable and can stay null. A separate async method
 * writes a manufacturer id back to the database by its sync id, on its own connection.
 */
using static ExInspectionSurveyApp.APIResponses.ExCatNumberResponse;
using static ExInspectionSurveyApp.APIResponses.ExCertifyingAuthorityResponse;
using static ExInspectionSurveyApp.APIResponses.ExGasClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExGroupClassResponse;
using static ExInspectionSurveyApp.APIResponses.ExInspectTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExIPNameResponse;
using static ExInspectionSurveyApp.APIResponses.ExPassFailResponse;
using static ExInspectionSurveyApp.APIResponses.ExTRatingResponse;
using static ExInspectionSurveyApp.APIResponses.ExTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ExZones2Response;
using static ExInspectionSurveyApp.APIResponses.InternalRigLocationResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeManufactureResponse;
using static ExInspectionSurveyApp.APIResponses.ItemTypeResponse;
using static ExInspectionSurveyApp.APIResponses.ZonesResponse;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Windows;

namespace ExInspectionSurveyApp.HelperMethods
{
    /// <summary>
    /// Every list is filled once, when the object is built. Nothing in this class reloads them, so
    /// later database changes show up only in a new instance or through the public setters.
    /// </summary>
    public class HelperClassForImportingData
    {
        /// <summary>
        /// Raw rows of the Inspector table, or null when that table is empty or its query fails, so
        /// readers must check for null before touching Rows.
        /// </summary>
        public DataTable Inspectors { get; set; }
        public ObservableCollection<ItemTypeList> ItemTypes { get; set; }
        public ObservableCollection<ItemTypeManufacturer> Manufactures { get; set; }
        public DataTable ExLocations { get; set; }
        public ObservableCollection<ExGasGroupList> ExGasGroups { get; set; }
        public ObservableCollection<ExInspectionZoneList> Zones { get; set; }
        public ObservableCollection<GroupClassList> GroupClasses { get; set; }
        public ObservableCollection<Zones2List> Zones2List { get; set; }
        public ObservableCollection<ExTypeList> ExTypes { get; set; }
        public ObservableCollection<ExCatNumberList> ExCatNumbers { get; set; }
        public ObservableCollection<ExTRatingList> ExTRatingList { get; set; }
        public ObservableCollection<ExCertificationAuthorityList> ExCertAuthority { get; set; }
        public ObservableCollection<ExInspectTypeList> ExInspectType { get; set; }
        public ObservableCollection<IPNameList> ExIPName { get; set; }
        public ObservableCollection<LocationList> Locations { get; set; }
        public ObservableCollection<ExPassFailList> ExPassFail { get; set; }
        /// <summary>
        /// The queries run one after another on the calling thread. A failed query only leaves its
        /// own list empty, because RetrieveValuesForCombo swallows the error. A missing column or a
        /// bad cast inside a converter is not caught, though, and escapes from the constructor.
        /// </summary>
        public HelperClassForImportingData()
        {
           
            Zones = ConvertDataTableToExZones(RetrieveValuesForCombo("Select * from ExInspectionZone"));
            ExGasGroups = ConvertDataTableToExGasGroupList(RetrieveValuesForCombo("Select * from ExGasGroup"));

            // Item types go through GetItemTypes, which uses direct casts rather than the DBNull
            // checks the other converters use.
            ItemTypes = GetItemTypes();
            Manufactures = ConvertDataTableToItemTypeManufacturer(RetrieveValuesForCombo("Select * from ItemTypeManufacturer"));

            Inspectors = RetrieveValuesForCombo("Select * from Inspector");
            GroupClasses = ConvertDataTableToExGroupClass(RetrieveValuesForCombo("Select * from ExGroupClass"));
            Zones2List = ConvertDataTableToExZone2(RetrieveValuesForCombo("Select * from ExZones2"));
            ExTypes = ConvertDataTableToExType(RetrieveValuesForCombo("Select * from ExTypes"));
            ExCatNumbers = ConvertDataTableToExCatNumber(RetrieveValuesForCombo("Select * from ExCatNumbers"));
            ExTRatingList = ConvertDataTableToExTRating(RetrieveValuesForCombo("Select * from ExTRating"));
            ExCertAuthority = ConvertDataTableToExCert(RetrieveValuesForCombo("Select * from ExCertAuthority"));
            ExInspectType = ConvertDataTableToExInspectType(RetrieveValuesForCombo("Select * from ExInspectType"));
            ExIPName = ConvertDataTableToExIPName(RetrieveValuesForCombo("Select * from ExIPName"));
            ExPassFail = ConvertDataTableToExPassFail(RetrieveValuesForCombo("Select * from ExPassFail"));
            Locations = ConvertDataTableToInternalRigLocations(RetrieveValuesForCombo("Select * from ExInternalRigLocations"));
        }

        /// <summary>
        /// Uses direct casts, so a DBNull ItemTypeName, or an ItemTypeID that is DBNull or not
        /// boxed as int, throws InvalidCastException out of the constructor. A DBNull SyncId
        /// becomes an empty string. The result is empty when the table is empty or its query fails.
        /// </summary>
        private ObservableCollection<ItemTypeList> GetItemTypes()
        {
            ObservableCollection<ItemTypeList> itemTypes = new ObservableCollection<ItemTypeList>();

            DataTable itemTypesTable = RetrieveValuesForCombo("Select * from ExItemTypes");
            if (itemTypesTable == null)
            {
                return itemTypes;
            }
            foreach (DataRow row in itemTypesTable.Rows)
            {
                itemTypes.Add(new ItemTypeList
                {
                    ItemTypeID = (int)row["ItemTypeID"],
                    itemTypeName = (string)row["ItemTypeName"],
                    syncId = (row["SyncId"] != DBNull.Value) ? row["SyncId"].ToString() : string.Empty,
                });
            }

            return itemTypes;
        }


        /// <summary>
        /// Returns the table only when it has at least one row. An empty result and any exception
        /// both come back as null, so callers cannot tell a failed query from an empty table. The
        /// query text runs as given, with no parameters.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query)
        {

            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                // Check if there are any rows in the dataTable
                if (dt.Rows.Count > 0)
                {
                    return dt;
                }
                else
                {
                    // There are no rows in the dataTable
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Here a NULL ExGasGroupId stays null rather than becoming 0, so an entry with no id
        /// differs from one with id 0.
        /// </summary>
        private ObservableCollection<ExGasGroupList> ConvertDataTableToExGasGroupList(DataTable table)
        {
            ObservableCollection<ExGasGroupList> gasGroups = new ObservableCollection<ExGasGroupList>();
            if (table == null)
            {
                return gasGroups;
            }
            foreach (DataRow row in table.Rows)
            {
                ExGasGroupList group = new ExGasGroupList
                {
                    ExGasGroupId = row["ExGasGroupId"] == DBNull.Value ? null : (int?)Convert.ToInt32(row["ExGasGroupId"]),
                    ExGasGroupName = row["ExGasGroupName"] != DBNull.Value ? row["ExGasGroupName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                gasGroups.Add(group);
            }
            return gasGroups;
        }
        /// <summary>
        /// One entry per item type and manufacturer link. A NULL ItemTypeId stays null, as in the
        /// gas group list; NULL link and manufacturer ids become 0.
        /// </summary>
        private ObservableCollection<ItemTypeManufacturer> ConvertDataTableToItemTypeManufacturer(DataTable table)
        {
            ObservableCollection<ItemTypeManufacturer> ManufacturerList = new ObservableCollection<ItemTypeManufacturer>();
            if (table == null)
            {
                return ManufacturerList;
            }
            foreach (DataRow row in table.Rows)
            {
                ItemTypeManufacturer addManufacturer = new ItemTypeManufacturer
                {
                    ItemTypeManufactureId = row["ItemTypeManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ItemTypeManufactureId"]) : 0,
                    ManufactureId = row["ManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ManufactureId"]) : 0,
                    ManufactureName = row["ManufactureName"] != DBNull.Value ? row["ManufactureName"].ToString() : string.Empty,
                    ItemTypeId = row["ItemTypeId"] == DBNull.Value ? null : (int?)Convert.ToInt32(row["ItemTypeId"]),
                    ItemTypeName = row["ItemTypeName"] != DBNull.Value ? row["ItemTypeName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                ManufacturerList.Add(addManufacturer);
            }
            return ManufacturerList;
        }
        /// <summary>
        /// Reads the Id, Name and SyncId columns of ExInternalRigLocations. A NULL Id stays null,
        /// and a NULL Name or SyncId becomes an empty string.
        /// </summary>
        private ObservableCollection<LocationList> ConvertDataTableToInternalRigLocations(DataTable table)
        {
            ObservableCollection<LocationList> locations = new ObservableCollection<LocationList>();

            if (table == null)
            {
                return locations;
            }

            foreach (DataRow row in table.Rows)
            {
                LocationList addLocation = new LocationList
                {
                    id = row["Id"] == DBNull.Value ? null : (int?)Convert.ToInt32(row["Id"]),
                    name = row["Name"] != DBNull.Value ? row["Name"].ToString() : string.Empty,
                    syncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                locations.Add(addLocation);
            }

            return locations;
        }
        /// <summary>
        /// A NULL ZoneID becomes 0 here, so a zone stored without an id looks the same as one with
        /// id 0 to anything that matches on ZoneID.
        /// </summary>
        private ObservableCollection<ExInspectionZoneList> ConvertDataTableToExZones(DataTable table)
        {
            ObservableCollection<ExInspectionZoneList> ExZones = new ObservableCollection<ExInspectionZoneList>();
            if (table == null)
            {
                return ExZones;
            }
            foreach (DataRow row in table.Rows)
            {
                ExInspectionZoneList addNew = new ExInspectionZoneList
                {
                    ZoneID = row["ZoneID"] != DBNull.Value ? Convert.ToInt32(row["ZoneID"]) : 0,
                    ZoneName = row["ZoneName"] != DBNull.Value ? row["ZoneName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                ExZones.Add(addNew);
            }

            return ExZones;
        }

        /// <summary>
        /// A NULL ExGroupClassId maps to 0, and a NULL name or sync id maps to an empty string. An
        /// empty or failed ExGroupClass query gives an empty list.
        /// </summary>
        private ObservableCollection<GroupClassList> ConvertDataTableToExGroupClass(DataTable table)
        {
            ObservableCollection<GroupClassList> groupClasses = new ObservableCollection<GroupClassList>();

            if (table == null)
            {
                return groupClasses;
            }

            foreach (DataRow row in table.Rows)
            {
                GroupClassList addNew = new GroupClassList
                {
                    ExGroupClassId = row["ExGroupClassId"] != DBNull.Value ? Convert.ToInt32(row["ExGroupClassId"]) : 0,
                    ExGroupClassName = row["ExGroupClassName"] != DBNull.Value ? row["ExGroupClassName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                groupClasses.Add(addNew);
            }
            return groupClasses;
        }

        /// <summary>
        /// Unlike the first zone list, a NULL ExZone2Id stays null here instead of turning into 0.
        /// </summary>
        private ObservableCollection<Zones2List> ConvertDataTableToExZone2(DataTable table)
        {
            ObservableCollection<Zones2List> Zone2List = new ObservableCollection<Zones2List>();
            if (table == null)
            {
                return Zone2List;
            }
            foreach (DataRow row in table.Rows)
            {
                Zones2List addZone2 = new Zones2List
                {
                    ExZone2Id = row["ExZone2Id"] == DBNull.Value ? null : (int?)Convert.ToInt32(row["ExZone2Id"]),
                    ExZone2Name = row["ExZone2Name"] != DBNull.Value ? row["ExZone2Name"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                Zone2List.Add(addZone2);
            }

            return Zone2List;
        }

        /// <summary>
        /// A NULL ExTypeId becomes 0, and text columns fall back to an empty string. Each row
        /// yields exactly one entry, in the order the query returned them.
        /// </summary>
        private ObservableCollection<ExTypeList> ConvertDataTableToExType(DataTable table)
        {
            ObservableCollection<ExTypeList> exTypes = new ObservableCollection<ExTypeList>();
            if (table == null)
            {
                return exTypes;
            }
            foreach (DataRow row in table.Rows)
            {
                ExTypeList addExType = new ExTypeList
                {
                    ExTypeId = row["ExTypeId"] != DBNull.Value ? Convert.ToInt32(row["ExTypeId"]) : 0,
                    ExTypeName = row["ExTypeName"] != DBNull.Value ? row["ExTypeName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                exTypes.Add(addExType);
            }
            return exTypes;
        }

        /// <summary>
        /// Same mapping as the other lookups: a NULL ExCatNumberId gives 0, and NULL text gives an
        /// empty string. An id too large for int throws OverflowException.
        /// </summary>
        private ObservableCollection<ExCatNumberList> ConvertDataTableToExCatNumber(DataTable table)
        {
            ObservableCollection<ExCatNumberList> newExCatNumberList = new ObservableCollection<ExCatNumberList>();
            if (table == null)
            {
                return newExCatNumberList;
            }
            foreach (DataRow row in table.Rows)
            {
                ExCatNumberList addNew = new ExCatNumberList
                {
                    ExCatNumberId = row["ExCatNumberId"] != DBNull.Value ? Convert.ToInt32(row["ExCatNumberId"]) : 0,
                    ExCatNumberName = row["ExCatNumberName"] != DBNull.Value ? row["ExCatNumberName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                newExCatNumberList.Add(addNew);
            }
            return newExCatNumberList;
        }
        /// <summary>
        /// A NULL ExTRatingId becomes 0. The rating name is taken as text through ToString, so a
        /// numeric value stored in ExTRatingName still reads as a string.
        /// </summary>
        private ObservableCollection<ExTRatingList> ConvertDataTableToExTRating(DataTable table)
        {
            ObservableCollection<ExTRatingList> TRatingList = new ObservableCollection<ExTRatingList>();
            if (table == null)
            {
                return TRatingList;
            }
            foreach (DataRow row in table.Rows)
            {
                ExTRatingList AddExTRating = new ExTRatingList
                {
                    ExTRatingId = row["ExTRatingId"] != DBNull.Value ? Convert.ToInt32(row["ExTRatingId"]) : 0,
                    ExTRatingName = row["ExTRatingName"] != DBNull.Value ? row["ExTRatingName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                TRatingList.Add(AddExTRating);
            }
            return TRatingList;
        }
        /// <summary>
        /// Reads ExCertAuthorityId, ExCertAuthorityName and SyncId. A NULL id gives 0, and NULL
        /// text gives an empty string.
        /// </summary>
        private ObservableCollection<ExCertificationAuthorityList> ConvertDataTableToExCert(DataTable table)
        {
            ObservableCollection<ExCertificationAuthorityList> CertAuthority = new ObservableCollection<ExCertificationAuthorityList>();
            if (table == null)
            {
                return CertAuthority;
            }
            foreach (DataRow row in table.Rows)
            {
                ExCertificationAuthorityList AddCertAuthority = new ExCertificationAuthorityList
                {
                    ExCertAuthorityId = row["ExCertAuthorityId"] != DBNull.Value ? Convert.ToInt32(row["ExCertAuthorityId"]) : 0,
                    ExCertAuthorityName = row["ExCertAuthorityName"] != DBNull.Value ? row["ExCertAuthorityName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };
                CertAuthority.Add(AddCertAuthority);
            }
            return CertAuthority;
        }

        /// <summary>
        /// A NULL ExInspectTypeId becomes 0, and an empty or failed ExInspectType query leaves the
        /// list empty.
        /// </summary>
        private ObservableCollection<ExInspectTypeList> ConvertDataTableToExInspectType(DataTable table)
        {
            ObservableCollection<ExInspectTypeList> inspectTypeColl = new ObservableCollection<ExInspectTypeList>();
            if (table == null)
            {
                return inspectTypeColl;
            }
            foreach (DataRow row in table.Rows)
            {
                ExInspectTypeList addInspectType = new ExInspectTypeList
                {
                    ExInspectTypeId = row["ExInspectTypeId"] != DBNull.Value ? Convert.ToInt32(row["ExInspectTypeId"]) : 0,
                    ExInspectTypeName = row["ExInspectTypeName"] != DBNull.Value ? row["ExInspectTypeName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                inspectTypeColl.Add(addInspectType);
            }
            return inspectTypeColl;
        }

        /// <summary>
        /// The name comes from the column ExName, not ExIPNameName, so the table must carry that
        /// exact column or the indexer throws ArgumentException.
        /// </summary>
        private ObservableCollection<IPNameList> ConvertDataTableToExIPName(DataTable table)
        {
            ObservableCollection<IPNameList> IPNameColl = new ObservableCollection<IPNameList>();
            if (table == null)
            {
                return IPNameColl;
            }
            foreach (DataRow row in table.Rows)
            {
                IPNameList addIPName = new IPNameList
                {
                    ExIPNameId = row["ExIPNameId"] != DBNull.Value ? Convert.ToInt32(row["ExIPNameId"]) : 0,
                    ExName = row["ExName"] != DBNull.Value ? row["ExName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                IPNameColl.Add(addIPName);
            }
            return IPNameColl;
        }

        /// <summary>
        /// A NULL ExPassFailId becomes 0, and NULL text becomes an empty string. A table with no
        /// rows gives an empty list.
        /// </summary>
        private ObservableCollection<ExPassFailList> ConvertDataTableToExPassFail(DataTable table)
        {
            ObservableCollection<ExPassFailList> list = new ObservableCollection<ExPassFailList>();
            if (table == null)
            {
                return list;
            }
            foreach (DataRow row in table.Rows)
            {
                ExPassFailList passFail = new ExPassFailList
                {
                    ExPassFailId = row["ExPassFailId"] != DBNull.Value ? Convert.ToInt32(row["ExPassFailId"]) : 0,
                    ExPassFailName = row["ExPassFailName"] != DBNull.Value ? row["ExPassFailName"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                };

                list.Add(passFail);
            }
            return list;
        }


        /// <summary>
        /// Being async void, callers cannot await it, so code that reads Manufacture right after
        /// calling it may still see the old ManufactureId. Every failure, including the connection
        /// or the command, is caught and shown in a message box instead of being thrown.
        /// </summary>
        public async void UpdateManufactureIdInDatabase(int syncid, int entityId)
        {
            try
            {
                // Opens its own connection from the shared connection string rather than reusing
                // DataAccess.Connection, and disposes it when the update ends.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Sets ManufactureId on every Manufacture row whose SyncId matches. If no row
                    // matches, nothing changes and no error is raised.
                    string updateQuery = "UPDATE Manufacture SET ManufactureId=@entityId WHERE SyncId=@syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        // Both values are bound as parameters, so neither number is pasted into
                        // the SQL text.
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ItemTypeID in database: " + ex.Message);
            }
        }

    }
}
