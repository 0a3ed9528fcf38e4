-- Mellatra core database (AA_2.6.7.db3): the tables the repositories read and write.
-- Run once as one script by SqliteDatabaseProviderImpl.CreateNewDatabase; statements end with ';'.
-- Declared types follow how Mono.Data.Sqlite hands values back: INT -> Int32, BIGINT -> Int64,
-- BIT -> Boolean, DECIMAL -> Decimal, DATETIME -> DateTime, TEXT -> String.
-- Ids come from the server; rows created offline get negative ids (ICoreRepository.GetNextOfflineIdentifier).

-- Settings (DbSettingsProviderImpl, Extensions.UpdateSetting): app settings, sync hashes, last sync times
CREATE TABLE Settings (
    SettingKey TEXT NOT NULL PRIMARY KEY,
    Value TEXT
);

-- Locations (AreaRepositoryImpl)
CREATE TABLE Properties (
    PropertyID INT NOT NULL PRIMARY KEY,
    PropertyName TEXT,
    HasCommunication BIT DEFAULT 0,
    HasEmergency BIT DEFAULT 0,
    HasPM BIT DEFAULT 0,
    HasSurvey BIT DEFAULT 0,
    HasTR BIT DEFAULT 0,
    HasTenantCOI BIT DEFAULT 0,
    HasVendorCOI BIT DEFAULT 0,
    HasVS BIT DEFAULT 0,
    HasInspections BIT DEFAULT 0,
    ShowServicesOnMobile BIT DEFAULT 0
);

CREATE TABLE Buildings (
    BuildingID INT NOT NULL PRIMARY KEY,
    BuildingName TEXT,
    PropertyID INT
);

CREATE TABLE Areas (
    AreaID INT NOT NULL PRIMARY KEY,
    BuildingID INT,
    Floor TEXT,
    Suite TEXT,
    IsTr BIT DEFAULT 0,
    IsPm BIT DEFAULT 0,
    IsCommon BIT DEFAULT 0
);

-- Staff directory (EmployeeRepositoryImpl); one PropertyEmployees row per employee and property
CREATE TABLE Employees (
    EmployeeID INT NOT NULL PRIMARY KEY,
    FirstName TEXT,
    LastName TEXT,
    Role INT,
    Phone TEXT,
    EmergencyPhone1 TEXT,
    EmergencyPhone2 TEXT,
    EmergencySms TEXT,
    EmergencyEmail TEXT,
    TrDeviceAddress TEXT,
    TrDeviceType INT,
    PmDeviceAddress TEXT,
    PmDeviceType INT,
    IsPool BIT DEFAULT 0,
    IsVendor BIT DEFAULT 0,
    IsAvailableTr BIT DEFAULT 0,
    IsAvailablePm BIT DEFAULT 0,
    IsAvailablePi BIT DEFAULT 0
);

CREATE TABLE PropertyEmployees (
    PropertyID INT NOT NULL,
    EmployeeID INT NOT NULL
);

-- Tenant-request work orders (WoTrRepositoryImpl, WoHistoryRepositoryImpl, MessageRepositoryImpl)
CREATE TABLE WorkOrderTr (
    WorkOrderID INT NOT NULL PRIMARY KEY,
    RequestID INT,
    DisplayID TEXT,
    SortID TEXT,
    Instructions TEXT,
    Status INT,
    Priority INT,
    RequestTypeID INT,
    RequestTypeDescription TEXT,
    RequestTypeIsBillable BIT DEFAULT 0,
    AreaID INT,
    TenantID INT,
    TenantName TEXT,
    TenantPhoneNumber TEXT,
    TenantIsTaxExempt BIT DEFAULT 0,
    ContactID INT,
    ContactName TEXT,
    ContactPhoneNumber TEXT,
    DateScheduled DATETIME,
    DateDispatched DATETIME,
    DateRejected DATETIME,
    EmployeeID_Assigned INT,
    IsPendingInvoice BIT DEFAULT 0,
    LeaseID INT,
    MissingLease INT,
    InactiveLease INT,
    CustomField TEXT,
    UnRead BIT DEFAULT 0
);

-- Messages of a TR work order; MessageID < 0 waits to be pushed
CREATE TABLE Messages (
    MessageID INT NOT NULL PRIMARY KEY,
    EmployeeFromID INT,
    WorkOrderID INT,
    RequestID INT,
    Subject TEXT,
    Body TEXT,
    FromAddress TEXT,
    ToAddress TEXT,
    ContactID INT,
    ContactName TEXT,
    DateReceived DATETIME,
    DateSent DATETIME
);

-- History of TR and PM work orders (TaskID: the PM task); WoHistoryID < 0 waits to be pushed
CREATE TABLE WoHistory (
    WoHistoryID INT NOT NULL PRIMARY KEY,
    WorkOrderID INT,
    TaskID INT,
    Event INT,
    Date DATETIME,
    TimeTaken INT,
    EmployeeID INT,
    EmployeeID_Updated INT,
    Notes TEXT
);

-- Work order attachments (FileAttachmentRepositoryImpl); FileAttachmentID < 0 waits to be uploaded
CREATE TABLE FileAttachments (
    FileAttachmentID INT NOT NULL PRIMARY KEY,
    WorkOrderID INT,
    FileName TEXT,
    FileSize BIGINT,
    DateUpdated DATETIME
);

-- Preventive-maintenance work orders (WoPmRepositoryImpl); DateCompleted set = completion waits to be pushed
CREATE TABLE WorkOrderPm (
    WorkOrderID INT NOT NULL PRIMARY KEY,
    DisplayID TEXT,
    SortID TEXT,
    Instructions TEXT,
    Priority INT,
    AreaID INT,
    DateScheduled DATETIME,
    DateDispatched DATETIME,
    DateCompleted DATETIME,
    DateRejected DATETIME,
    EmployeeID_Assigned INT,
    EquipmentID INT,
    EquipmentAssetCode TEXT,
    EquipmentDetail TEXT,
    EquipmentMake TEXT,
    EquipmentModel TEXT,
    EquipmentName TEXT,
    EquipmentSerial TEXT,
    EquipmentSystem TEXT,
    EquipmentCondition TEXT,
    IsConditionValid BIT DEFAULT 0,
    DateInstall DATETIME,
    InstallCost DECIMAL,
    ReplacementCost DECIMAL,
    EstimatedUsefulLife INT,
    LastAssessmentComment TEXT,
    LastAssessmentDate DATETIME,
    DateWarrantyExpires DATETIME,
    AssetCode TEXT,
    CheckMissingValues BIT DEFAULT 0,
    NotifySupervisor BIT DEFAULT 0,
    Notes TEXT,
    IsImpairment BIT DEFAULT 0,
    Reason TEXT,
    UnRead BIT DEFAULT 0
);

-- PM tasks and their lines (PmTaskRepositoryImpl)
CREATE TABLE PmTasks (
    PmTaskID INT NOT NULL PRIMARY KEY,
    WorkOrderID INT,
    Description TEXT,
    Instructions TEXT,
    TimeTaken INT,
    EmployeeID INT,
    IsImpairment BIT DEFAULT 0,
    DateToCompleteImpairment DATETIME,
    ImpairmentCompleteTimerValue INT,
    ImpairmentCompleteTimerUnit INT,
    ImpairmentStatus INT
);

CREATE TABLE PmTaskLines (
    PmTaskLineID INT NOT NULL PRIMARY KEY,
    PmTaskID INT,
    Type TEXT,
    Detail TEXT,
    CheckingValue INT,
    ReadingValue TEXT
);

-- PM scheduled items (PmScheduledItemRepositoryImpl)
CREATE TABLE PmScheduledItems (
    PmScheduledItemID INT NOT NULL PRIMARY KEY,
    WorkOrderID INT,
    Sequence INT,
    Description TEXT,
    Location TEXT,
    Type TEXT,
    State INT
);

-- PM gauge readings (GaugeReadingRepositoryImpl)
CREATE TABLE GaugeReadings (
    GaugeReadingID INT NOT NULL PRIMARY KEY,
    GaugeId INT,
    WorkOrderID INT,
    GaugeTitle TEXT,
    UnitName TEXT,
    UnitAbbreviation TEXT,
    MinValue DECIMAL,
    MaxValue DECIMAL,
    Value DECIMAL,
    DateReadingTaken DATETIME
);

-- Equipment attachments, joined to WorkOrderPm by EquipmentID (EquipmentAttachmentRepositoryImpl)
CREATE TABLE EquipmentAttachments (
    EquipmentAttachmentID INT NOT NULL PRIMARY KEY,
    EquipmentID INT,
    FileName TEXT,
    FileSize BIGINT
);

-- Inspection templates (InspectionTemplateRepositoryImpl)
CREATE TABLE InspectionTemplate (
    TemplateID INT NOT NULL PRIMARY KEY,
    Name TEXT,
    EmployeeID_Created INT
);

-- Rating scale of a template; Value NULL = not applicable
CREATE TABLE ScaleDefinition (
    ScaleID INT NOT NULL PRIMARY KEY,
    TemplateID INT,
    Value INT,
    Text TEXT,
    IsFailure BIT DEFAULT 0
);

CREATE TABLE TemplateSection (
    TemplateSectionID INT NOT NULL PRIMARY KEY,
    TemplateID INT,
    Sequence INT,
    Title TEXT,
    TotalSectionScore INT,
    DateInactive DATETIME
);

-- Rows are inserted without a key: TemplateSectionTaskID is the local row id
CREATE TABLE TemplateSectionTask (
    TemplateSectionTaskID INTEGER PRIMARY KEY,
    TemplateSectionID INT,
    TemplateTaskID INT,
    Sequence INT,
    Description TEXT,
    Weight INT
);

-- Inspections (InspectionRepositoryImpl); dates are written as ISO 8601 text
CREATE TABLE Inspection (
    InspectionID INT NOT NULL PRIMARY KEY,
    TemplateID INT,
    Status INT,
    ExpectedCompletionDate DATETIME,
    DateCreated DATETIME,
    DateCompleted DATETIME,
    DateUpdated DATETIME,
    AutoCancelDate DATETIME,
    EstimatedCompletionTime INT,
    LocationDetails TEXT,
    GeneralInspectionNote TEXT,
    PropertyID INT,
    BuildingID INT,
    EmployeeID_Assigned INT,
    EmployeeID_Completed INT,
    IanaTimeZoneId TEXT,
    UnRead BIT DEFAULT 0
);

-- HistoryID < 0 waits to be pushed
CREATE TABLE InspectionHistory (
    HistoryID INT NOT NULL PRIMARY KEY,
    InspectionID INT,
    Event INT,
    HistoryDate DATETIME,
    WorkStartedDate DATETIME,
    Duration INT,
    EmployeeID INT,
    EmployeeName TEXT,
    EmployeeUpdatedID INT,
    EmployeeUpdatedName TEXT,
    Notes TEXT
);

-- Task results (InspectionTaskRepositoryImpl); SyncRequired = 1 waits to be pushed
CREATE TABLE InspectionTask (
    TaskID INT NOT NULL PRIMARY KEY,
    InspectionID INT,
    TemplateTaskID INT,
    AreaID INT,
    Notes TEXT,
    RequiresCorrection BIT DEFAULT 0,
    ScaleID INT,
    WorkOrderID INT,
    SyncRequired BIT DEFAULT 0
);

-- Task photos (InspectionTaskAttachmentRepositoryImpl); AttachmentId < 0 waits to be uploaded,
-- DeleteSyncRequired = 1 waits to be deleted on the server
CREATE TABLE InspectionTaskAttachment (
    AttachmentId INT NOT NULL PRIMARY KEY,
    InspectionTaskID INT,
    FileName TEXT,
    DeleteSyncRequired BIT DEFAULT 0
);
