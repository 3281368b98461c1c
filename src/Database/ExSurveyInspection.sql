-- Tables of the local database (Documents\ExSurveyInspection\ExSurveyInspection.db), applied by
-- App.OnStartup on every start: IF NOT EXISTS creates missing tables and leaves existing ones as
-- they are. Column types follow the readers:
--   int      ids read with an (int) cast or GetInt32 (System.Data.SQLite gives Int32 for "int",
--            Int64 for INTEGER); server ids are not keys (0 or NULL until synced).
--   TEXT     read with GetString or a (string) cast; dates stored as culture text.
--   DATETIME bound as DateTime and read back as one.
--   bit      bound as bool and read with Convert.ToBoolean.
-- SyncId is TEXT (numeric text, compared with CAST) unless its table's reader calls GetInt32.
-- ExGasGroup and ExGroupClass are read by position: Id, Name, SyncId must stay first.

CREATE TABLE IF NOT EXISTS Login (
    UserName TEXT, Password TEXT, Id TEXT, Email TEXT, InspectorId TEXT, Role TEXT
);

CREATE TABLE IF NOT EXISTS Clients (
    ClientID int, ClientName TEXT, ClientAddress TEXT, Location TEXT
);

CREATE TABLE IF NOT EXISTS Rigs (
    RigID int, ClientID int, ClientName TEXT, RigName TEXT, RigLocation TEXT, RigType int, RigTypeName TEXT
);

CREATE TABLE IF NOT EXISTS JobInfo (
    JobNo int, JobNumber TEXT, JobDescription TEXT, JobStatus int, RigID int, Rig TEXT,
    InspectionDate TEXT, NextInspection TEXT, CurrentStage int, CreatedOn TEXT, ModifiedOn TEXT,
    CreatedBy TEXT, ModifiedBy TEXT, Client TEXT
);

CREATE TABLE IF NOT EXISTS Inspector (
    InspectorID int, InspectorName TEXT, Qualification TEXT, EmailAddress TEXT, SignatureUrl TEXT,
    SignatureThumbnailUrl TEXT
);

CREATE TABLE IF NOT EXISTS FetchDataParam (
    rigId int, jobNo int, clientId int
);

CREATE TABLE IF NOT EXISTS ExItemInspections (
    ExItemInspectionId int, ExTagNumber TEXT, EquipmentID TEXT, LayoutDrawingNumber TEXT,
    HADrawingNumber2 TEXT, ModelPartNumber TEXT, SerialNumber TEXT, CertificationNumber TEXT,
    InitialInspectionDate DATETIME, RemedialInspectionDate DATETIME,
    ExGroupClassId int, ExGasGroupId int, ExTypeId int, ExCatNumberId int, ExTRatingId int,
    ExIPNameId int, ExCertAuthorityId int, ExInspectTypeId int, ExPassFailId int, ZoneID int,
    SyncId TEXT, JobNo int, InspectorId int, StandardId int, PipeDetailId int, SubcategoryId int,
    Comments TEXT, JobNumber TEXT, RigName TEXT, ClientName TEXT,
    CreatedOn DATETIME, ModifiedOn DATETIME, CreatedBy TEXT, ModifiedBy TEXT,
    ItemtypeId int, ItemtypeName TEXT, LocationId int, ManufactureId int, ExZone2Id int,
    Description TEXT, ZoneName TEXT, Location TEXT, PassFail TEXT, PicturePath TEXT, ThumbnailPath TEXT,
    AddedFromMobile bit, SyncStatus TEXT,
    ExZoneSyncId TEXT, ExItemTypeSyncId TEXT, ExLocationSyncId TEXT, ExManufactureSyncId TEXT,
    ExGroupClassSyncId TEXT, ExZone2SyncId TEXT, ExTypeSyncId TEXT, ExGasGroupSyncId TEXT,
    ExCatNumberSyncId TEXT, ExTRatingSyncId TEXT, ExCertSyncId TEXT, ExInspectTypeSyncId TEXT,
    ExIPNameSyncId TEXT, ExPassFailSyncId TEXT
);

CREATE TABLE IF NOT EXISTS ExItemPictures (
    SyncId TEXT, ExPictureId int, PicturePath TEXT, PictureName TEXT, ExItemInspectionId int,
    ImageBase64 TEXT, CreatedOn DATETIME, ModifiedOn DATETIME, ThumbnailPath TEXT,
    CreatedById TEXT, ModifiedById TEXT, CreatedByName TEXT, ModifiedByName TEXT, SyncStatus TEXT,
    ExItemInspectionSyncId TEXT
);

CREATE TABLE IF NOT EXISTS Corrective_Actions (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    CarID int, LocalItemId int, ItemID int, ExItemInspectionId int, Observation TEXT,
    RecomendedActions TEXT, Status int, Comments TEXT, CreatedOn DATETIME, ModifiedOn DATETIME,
    CreatedById TEXT, ModifiedById TEXT, JobNo int, CriticalityId int,
    LocalInspectionPromptResultId int, InspectionPromptResultId int, SyncId TEXT, IsDeleted bit,
    IsUpdated int, ActiveSince DATETIME, ActionNumber int, ImageBase64 TEXT, CreatedByName TEXT,
    ModifiedByName TEXT, SyncStatus TEXT, ExItemInspectionSyncId TEXT
);

CREATE TABLE IF NOT EXISTS Corrective_Actions_Pictures (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    car_pic_ID int, CarID int, LocalCarId int, PictureName TEXT, PicturePath TEXT,
    CreatedOn DATETIME, ModifiedOn DATETIME, CreatedById TEXT, ModifiedById TEXT, SyncId TEXT,
    IsDeleted bit, ThumbnailPath TEXT, IsUpdated int, CarImageBinary BLOB, ImageBase64 TEXT,
    SyncStatus TEXT, CreatedByName TEXT, ModifiedByName TEXT, BitmapImage TEXT, ExCorrectiveSyncId TEXT
);

CREATE TABLE IF NOT EXISTS CorrectiveActionStatus (
    Id int, Name TEXT, CreatedOn DATETIME, ModifiedOn DATETIME, CreatedBy TEXT, ModifiedBy TEXT
);

CREATE TABLE IF NOT EXISTS Criticality (
    CriticalityId int, CriticalityName TEXT, ColorCode TEXT, ColorHexCode TEXT
);

CREATE TABLE IF NOT EXISTS ExItemTypes (
    ItemTypeID int, ItemTypeName TEXT, SOP TEXT, SOPKSA TEXT, CreatedOn DATETIME, ModifiedOn DATETIME,
    Categories TEXT, SyncId TEXT, CreatedBy TEXT, ModifiedBy TEXT, SubCategoryId int,
    CreatedByName TEXT, ModifiedByName TEXT, CategoryTypeId int, CategoryTypeName TEXT, CHECKLIST int,
    IsContainsSections bit, CategoryID TEXT, Sections TEXT, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExInspectionZone (
    ZoneID int, ZoneName TEXT, RigID int, ZoneOrder int, CreatedOn DATETIME, ModifiedOn DATETIME,
    SyncId int, CreatedById TEXT, ModifiedById TEXT, CreatedBy TEXT, ModifiedBy TEXT, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExInternalRigLocations (
    Id int, Name TEXT, RigTypeName TEXT, RigsTypeId int, CreatedBy TEXT, SelectedRigTypes TEXT,
    CreatedOn DATETIME, ModifiedBy TEXT, ModifiedOn DATETIME, RigId int, RigTypes TEXT,
    RigTypesId TEXT, SyncId TEXT, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExLocations (
    LocationId int, LocationName TEXT, InternalRigLocationId int, ClientId int, ClientName TEXT,
    RigId int, RigName TEXT, SyncId TEXT, CreatedBy TEXT, CreatedOn DATETIME, ModifiedBy TEXT,
    ModifiedOn DATETIME
);

CREATE TABLE IF NOT EXISTS Manufacture (
    ManufactureId int, ManufactureName TEXT, ItemtypeId int, ItemtypeIdlist TEXT, SyncId TEXT,
    Address TEXT, ClientID int, ItemtypeName TEXT, SyncStatus TEXT, ExItemTypeSyncId TEXT
);

CREATE TABLE IF NOT EXISTS ItemTypeManufacturer (
    ItemTypeManufactureId int, ManufactureId int, ManufactureName TEXT, ItemTypeId int,
    ItemTypeName TEXT, SyncId TEXT, SyncStatus TEXT, ExItemTypeSyncId TEXT
);

-- The ten lookup tables: <Id>, <Name>, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn, SyncStatus.
CREATE TABLE IF NOT EXISTS ExGroupClass (
    ExGroupClassId int, ExGroupClassName TEXT, SyncId TEXT, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExZones2 (
    ExZone2Id int, ExZone2Name TEXT, SyncId TEXT, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExTypes (
    ExTypeId int, ExTypeName TEXT, SyncId int, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExGasGroup (
    ExGasGroupId int, ExGasGroupName TEXT, SyncId int, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExCatNumbers (
    ExCatNumberId int, ExCatNumberName TEXT, SyncId int, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExTRating (
    ExTRatingId int, ExTRatingName TEXT, SyncId int, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExCertAuthority (
    ExCertAuthorityId int, ExCertAuthorityName TEXT, SyncId int, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExInspectType (
    ExInspectTypeId int, ExInspectTypeName TEXT, SyncId int, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS ExIPName (
    ExIPNameId int, ExName TEXT, SyncId int, CreatedBy TEXT, CreatedOn DATETIME,
    ModifiedBy TEXT, ModifiedOn DATETIME, SyncStatus TEXT
);

-- FetchData stores CreatedOn/ModifiedOn as DateTime.ToString() culture text, hence TEXT here.
CREATE TABLE IF NOT EXISTS ExPassFail (
    ExPassFailId int, ExPassFailName TEXT, SyncId int, CreatedBy TEXT, CreatedOn TEXT,
    ModifiedBy TEXT, ModifiedOn TEXT, SyncStatus TEXT
);

CREATE TABLE IF NOT EXISTS Item_Inspection_Prompt (
    InspectionPromptId int, PromptText TEXT, IsShowDateAndCert bit, SectionId int,
    CreatedOn DATETIME, ModifiedOn DATETIME, CreatedBy TEXT, ModifiedBy TEXT, SyncId TEXT,
    IsUpdated int, InspectionPromptOrder int, AMC TEXT
);

CREATE TABLE IF NOT EXISTS InspectionPromptOption (
    PromptOptionsId int, InspectionPromptId int, OptionValue TEXT, PromptOrder int,
    ModifiedBy TEXT, CreatedBy TEXT, CreatedOn DATETIME, ModifiedOn DATETIME
);

CREATE TABLE IF NOT EXISTS Section (
    SectionId int, ItemTypeId int, SectionOrder TEXT, SectionName TEXT, IsShowSection bit,
    CreatedBy TEXT, CreatedOn DATETIME, ModifiedBy TEXT, ModifiedOn DATETIME, IsUpdated int, SyncId TEXT
);

CREATE TABLE IF NOT EXISTS ItemTypeCategory (
    ItemtypeCategoryId int, ItemtypeId int, CategoryId int
);

CREATE TABLE IF NOT EXISTS InspectionResultOption (
    Id INTEGER PRIMARY KEY AUTOINCREMENT, InspecPromptResultOptionId int, Name TEXT, Abbreviation TEXT
);
