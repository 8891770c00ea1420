-- Таблицы программы (dbo), их ключи, связи и уникальные индексы.

CREATE TABLE dbo.alerts (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_alerts PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_alerts_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_alerts_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Message nvarchar(max) NOT NULL,
  Header nvarchar(max) NOT NULL,
  Type int NOT NULL,
  Source nvarchar(128) NULL,
  SourceId int NOT NULL,
  Dated datetime NOT NULL
);
GO

CREATE TABLE dbo.customers (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_customers PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_customers_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_customers_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(500) NOT NULL,
  FullName nvarchar(500) NULL,
  Inn nvarchar(12) NULL,
  Kpp nvarchar(9) NULL,
  Ogrn nvarchar(15) NULL,
  Okpo nvarchar(14) NULL,
  Boss nvarchar(300) NULL,
  BossRod nvarchar(300) NULL,
  BossShort nvarchar(300) NULL,
  BossShortRod nvarchar(300) NULL,
  BossPosition nvarchar(300) NULL,
  BossPositionRod nvarchar(300) NULL,
  BossBasis nvarchar(300) NOT NULL,
  BankName nvarchar(300) NULL,
  BankBik nvarchar(9) NULL,
  BankCA nvarchar(20) NULL,
  BankAccount nvarchar(20) NULL,
  Address nvarchar(500) NULL,
  Phone nvarchar(500) NULL,
  Fax nvarchar(500) NULL,
  Email nvarchar(500) NULL
);
GO

CREATE TABLE dbo.brokers (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_brokers PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_brokers_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_brokers_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  CustomerId int NOT NULL,
  PersonNameFull nvarchar(300) NOT NULL,
  PersonNameShort nvarchar(300) NOT NULL,
  Start datetime NOT NULL,
  Expired datetime NULL,
  Email nvarchar(500) NULL,
  CONSTRAINT FK_brokers_CustomerId FOREIGN KEY (CustomerId) REFERENCES dbo.customers (Id)
);
GO

CREATE TABLE dbo.parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(300) NOT NULL,
  Start datetime NOT NULL,
  Expired datetime NULL,
  IsActive bit NOT NULL,
  Tag nvarchar(300) NOT NULL,
  Source int NOT NULL,
  Type int NOT NULL,
  Fraction int NOT NULL,
  OutputFormat int NOT NULL,
  DelimeterType int NOT NULL,
  RangeFrom decimal(18, 4) NULL,
  RangeTo decimal(18, 4) NULL,
  ParameterView int NOT NULL,
  Path nvarchar(max) NULL,
  Sort int NOT NULL,
  Expression nvarchar(max) NULL
);
GO

CREATE TABLE dbo.brokers_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_brokers_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_brokers_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_brokers_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_brokers_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.brokers (Id) ON DELETE CASCADE,
  CONSTRAINT FK_brokers_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.laboratories (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_laboratories PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_laboratories_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_laboratories_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(500) NOT NULL,
  CustomerId int NOT NULL,
  FullName nvarchar(500) NULL,
  LicenseNo nvarchar(200) NULL,
  Phone nvarchar(500) NULL,
  Email nvarchar(500) NULL,
  CONSTRAINT FK_laboratories_CustomerId FOREIGN KEY (CustomerId) REFERENCES dbo.customers (Id)
);
GO

CREATE TABLE dbo.laboratories_address (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_laboratories_address PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_laboratories_address_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_laboratories_address_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  Name nvarchar(300) NOT NULL,
  Address1 nvarchar(max) NOT NULL,
  Address2 nvarchar(max) NULL,
  Address3 nvarchar(max) NULL,
  CONSTRAINT FK_laboratories_address_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id)
);
GO

CREATE TABLE dbo.check_docs (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_check_docs PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_check_docs_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_check_docs_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(300) NOT NULL,
  DocType int NOT NULL,
  LaboratoryAddressId int NULL,
  Start datetime NOT NULL,
  Expired datetime NULL,
  IsActive bit NOT NULL,
  Sort int NOT NULL,
  Expression nvarchar(max) NOT NULL,
  CONSTRAINT FK_check_docs_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.files (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_files PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_files_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_files_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Type int NOT NULL,
  Filename nvarchar(500) NOT NULL,
  MimeType nvarchar(300) NOT NULL
);
GO

CREATE TABLE dbo.claims_excel (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_claims_excel PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_claims_excel_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_claims_excel_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Npp nvarchar(10) NULL,
  DocClaimId int NULL,
  Client nvarchar(2000) NULL,
  ClientFound nvarchar(2000) NULL,
  ClientDocumentFound nvarchar(max) NULL,
  Passport nvarchar(300) NULL,
  PassportIssued nvarchar(2000) NULL,
  Ogrn nvarchar(15) NULL,
  OgrnFound nvarchar(max) NULL,
  Address nvarchar(2000) NULL,
  AddressFound nvarchar(2000) NULL,
  Inn nvarchar(50) NULL,
  Snils nvarchar(50) NULL,
  Brand nvarchar(500) NULL,
  Model nvarchar(500) NULL,
  Vin nvarchar(50) NULL,
  BodyType nvarchar(50) NULL,
  BrandIdFound int NULL,
  ModelIdFound int NULL,
  VinFound nvarchar(max) NULL,
  BodyKindIdFound int NULL,
  DocChecklistId int NULL,
  ReleaseYear nvarchar(4) NULL,
  VehicleDescription nvarchar(2000) NULL,
  ReleaseYearFound int NULL,
  EngineIdFound int NULL,
  EngineCapacity nvarchar(20) NULL,
  PowerKw nvarchar(20) NULL,
  Weight nvarchar(20) NULL,
  MaxWeight nvarchar(20) NULL,
  Engine nvarchar(250) NULL,
  EngineCapacityFound int NULL,
  PowerKwFound decimal(18, 4) NULL,
  WeightFound int NULL,
  MaxWeightFound int NULL,
  GlonassId nvarchar(500) NULL,
  GlonassModel nvarchar(500) NULL,
  GlonassIdFound nvarchar(500) NULL,
  GlonassModelFound nvarchar(500) NULL,
  FileId int NOT NULL,
  RowIndex int NOT NULL,
  CONSTRAINT FK_claims_excel_FileId FOREIGN KEY (FileId) REFERENCES dbo.files (Id)
);
GO

CREATE TABLE dbo.claims_excel_mappings (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_claims_excel_mappings PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_claims_excel_mappings_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_claims_excel_mappings_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(300) NOT NULL,
  Type int NOT NULL,
  HeaderKey nvarchar(800) NOT NULL
);
GO

CREATE TABLE dbo.claims_excel_mappings_items (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_claims_excel_mappings_items PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_claims_excel_mappings_items_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_claims_excel_mappings_items_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  ColumnIndex int NOT NULL,
  RowIndex int NOT NULL,
  HeaderName nvarchar(100) NOT NULL,
  PropertyName nvarchar(100) NOT NULL,
  ClaimExcelMappingId int NULL,
  CONSTRAINT FK_claims_excel_mappings_items_ClaimExcelMappingId FOREIGN KEY (ClaimExcelMappingId) REFERENCES dbo.claims_excel_mappings (Id)
);
GO

CREATE TABLE dbo.contract_kinds (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_contract_kinds PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_contract_kinds_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_contract_kinds_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(150) NOT NULL,
  Sort int NOT NULL
);
GO

CREATE TABLE dbo.contracts (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_contracts PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_contracts_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_contracts_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  ContractKindId int NOT NULL,
  No nvarchar(100) NOT NULL,
  Dated datetime NOT NULL,
  CustomerId int NULL,
  ValidFrom datetime NULL,
  ValidTo datetime NULL,
  Subject nvarchar(500) NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_contracts_ContractKindId FOREIGN KEY (ContractKindId) REFERENCES dbo.contract_kinds (Id),
  CONSTRAINT FK_contracts_CustomerId FOREIGN KEY (CustomerId) REFERENCES dbo.customers (Id)
);
GO

CREATE TABLE dbo.gl_headers (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gl_headers PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gl_headers_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gl_headers_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  SourceName nvarchar(max) NOT NULL,
  SourceId int NOT NULL
);
GO

CREATE TABLE dbo.vehicle_brands (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_brands PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_brands_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_brands_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(50) NOT NULL,
  Code1C nvarchar(50) NULL
);
GO

CREATE TABLE dbo.vehicle_config_types (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_config_types PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_config_types_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_config_types_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(50) NOT NULL,
  Code1C nvarchar(50) NULL
);
GO

CREATE TABLE dbo.vehicle_categories (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_categories PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_categories_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_categories_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Code nvarchar(4) NOT NULL,
  Name nvarchar(300) NULL,
  Code1C nvarchar(50) NULL
);
GO

CREATE TABLE dbo.vehicle_engines (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_engines PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_engines_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_engines_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  BrandId int NOT NULL,
  Name nvarchar(300) NOT NULL,
  Code1C nvarchar(50) NULL,
  CONSTRAINT FK_vehicle_engines_BrandId FOREIGN KEY (BrandId) REFERENCES dbo.vehicle_brands (Id)
);
GO

CREATE TABLE dbo.vehicle_models (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_models PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_models_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_models_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  BrandId int NOT NULL,
  Name nvarchar(300) NOT NULL,
  Code1C nvarchar(50) NULL,
  CONSTRAINT FK_vehicle_models_BrandId FOREIGN KEY (BrandId) REFERENCES dbo.vehicle_brands (Id)
);
GO

CREATE TABLE dbo.vehicle_frames (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_frames PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_frames_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_frames_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(300) NOT NULL,
  Comments nvarchar(500) NULL,
  ModelId int NOT NULL,
  CategoryId int NOT NULL,
  EngineId int NOT NULL,
  Code1C nvarchar(50) NULL,
  CONSTRAINT FK_vehicle_frames_ModelId FOREIGN KEY (ModelId) REFERENCES dbo.vehicle_models (Id),
  CONSTRAINT FK_vehicle_frames_CategoryId FOREIGN KEY (CategoryId) REFERENCES dbo.vehicle_categories (Id),
  CONSTRAINT FK_vehicle_frames_EngineId FOREIGN KEY (EngineId) REFERENCES dbo.vehicle_engines (Id)
);
GO

CREATE TABLE dbo.vehicle_configs (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_configs PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_configs_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_configs_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FrameId int NOT NULL,
  ConfigTypeId int NOT NULL,
  Name nvarchar(300) NOT NULL,
  Code1C nvarchar(50) NULL,
  CONSTRAINT FK_vehicle_configs_FrameId FOREIGN KEY (FrameId) REFERENCES dbo.vehicle_frames (Id),
  CONSTRAINT FK_vehicle_configs_ConfigTypeId FOREIGN KEY (ConfigTypeId) REFERENCES dbo.vehicle_config_types (Id)
);
GO

CREATE TABLE dbo.doc_checklists (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_checklists PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_checklists_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_checklists_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  LaboratoryAddressId int NOT NULL,
  Dated datetime NOT NULL,
  Vin nvarchar(17) NOT NULL,
  BrandId int NOT NULL,
  ModelId int NOT NULL,
  FrameId int NOT NULL,
  ConfigId int NOT NULL,
  DriveType int NULL,
  TransmissionType int NULL,
  Comments nvarchar(500) NULL,
  CONSTRAINT FK_doc_checklists_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_checklists_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id),
  CONSTRAINT FK_doc_checklists_BrandId FOREIGN KEY (BrandId) REFERENCES dbo.vehicle_brands (Id),
  CONSTRAINT FK_doc_checklists_ModelId FOREIGN KEY (ModelId) REFERENCES dbo.vehicle_models (Id),
  CONSTRAINT FK_doc_checklists_FrameId FOREIGN KEY (FrameId) REFERENCES dbo.vehicle_frames (Id),
  CONSTRAINT FK_doc_checklists_ConfigId FOREIGN KEY (ConfigId) REFERENCES dbo.vehicle_configs (Id)
);
GO

CREATE TABLE dbo.doc_checklists_conditions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_checklists_conditions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_checklists_conditions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_checklists_conditions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_doc_checklists_conditions_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.doc_checklists (Id) ON DELETE CASCADE,
  CONSTRAINT FK_doc_checklists_conditions_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.doc_checklists_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_checklists_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_checklists_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_checklists_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_doc_checklists_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.doc_checklists (Id) ON DELETE CASCADE,
  CONSTRAINT FK_doc_checklists_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.statuses (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_statuses PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_statuses_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_statuses_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(300) NOT NULL,
  Type int NOT NULL
);
GO

CREATE TABLE dbo.doc_claims (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_claims PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_claims_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_claims_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  StatusId int NULL,
  LaboratoryId int NOT NULL,
  No int NOT NULL,
  Dated datetime NOT NULL,
  ClaimType int NOT NULL,
  Checked bit NOT NULL,
  BrokerId int NULL,
  Client nvarchar(max) NOT NULL,
  ClientDocument nvarchar(max) NULL,
  ClientAddress nvarchar(max) NULL,
  Ogrn nvarchar(15) NULL,
  BrandId int NULL,
  ModelId int NULL,
  FrameId int NULL,
  EngineId int NULL,
  CategoryId int NULL,
  Vin nvarchar(50) NULL,
  ReleaseYear int NULL,
  EngineCapacity int NULL,
  Power decimal(18, 4) NULL,
  EquipedWeight int NULL,
  MaxWeight int NULL,
  GlonassId nvarchar(300) NULL,
  GlonassModel nvarchar(300) NULL,
  CheckListId int NULL,
  Comments nvarchar(500) NULL,
  Photo1Id int NULL,
  Photo2Id int NULL,
  Photo3Id int NULL,
  Photo4Id int NULL,
  Photo5Id int NULL,
  Photo6Id int NULL,
  Photo7Id int NULL,
  Photo8Id int NULL,
  CONSTRAINT FK_doc_claims_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_claims_StatusId FOREIGN KEY (StatusId) REFERENCES dbo.statuses (Id),
  CONSTRAINT FK_doc_claims_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id),
  CONSTRAINT FK_doc_claims_BrokerId FOREIGN KEY (BrokerId) REFERENCES dbo.brokers (Id),
  CONSTRAINT FK_doc_claims_BrandId FOREIGN KEY (BrandId) REFERENCES dbo.vehicle_brands (Id),
  CONSTRAINT FK_doc_claims_ModelId FOREIGN KEY (ModelId) REFERENCES dbo.vehicle_models (Id),
  CONSTRAINT FK_doc_claims_FrameId FOREIGN KEY (FrameId) REFERENCES dbo.vehicle_frames (Id),
  CONSTRAINT FK_doc_claims_EngineId FOREIGN KEY (EngineId) REFERENCES dbo.vehicle_engines (Id),
  CONSTRAINT FK_doc_claims_CategoryId FOREIGN KEY (CategoryId) REFERENCES dbo.vehicle_categories (Id),
  CONSTRAINT FK_doc_claims_CheckListId FOREIGN KEY (CheckListId) REFERENCES dbo.doc_checklists (Id),
  CONSTRAINT FK_doc_claims_Photo1Id FOREIGN KEY (Photo1Id) REFERENCES dbo.files (Id),
  CONSTRAINT FK_doc_claims_Photo2Id FOREIGN KEY (Photo2Id) REFERENCES dbo.files (Id),
  CONSTRAINT FK_doc_claims_Photo3Id FOREIGN KEY (Photo3Id) REFERENCES dbo.files (Id),
  CONSTRAINT FK_doc_claims_Photo4Id FOREIGN KEY (Photo4Id) REFERENCES dbo.files (Id),
  CONSTRAINT FK_doc_claims_Photo5Id FOREIGN KEY (Photo5Id) REFERENCES dbo.files (Id),
  CONSTRAINT FK_doc_claims_Photo6Id FOREIGN KEY (Photo6Id) REFERENCES dbo.files (Id),
  CONSTRAINT FK_doc_claims_Photo7Id FOREIGN KEY (Photo7Id) REFERENCES dbo.files (Id),
  CONSTRAINT FK_doc_claims_Photo8Id FOREIGN KEY (Photo8Id) REFERENCES dbo.files (Id)
);
GO

CREATE TABLE dbo.doc_claims_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_claims_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_claims_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_claims_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_doc_claims_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.doc_claims (Id) ON DELETE CASCADE,
  CONSTRAINT FK_doc_claims_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.doc_conditions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_conditions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_conditions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_conditions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  LaboratoryAddressId int NOT NULL,
  Dated datetime NOT NULL,
  CONSTRAINT FK_doc_conditions_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_conditions_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.doc_conditions_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_conditions_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_conditions_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_conditions_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_doc_conditions_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.doc_conditions (Id) ON DELETE CASCADE,
  CONSTRAINT FK_doc_conditions_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.gauge_state_kinds (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauge_state_kinds PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauge_state_kinds_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauge_state_kinds_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(150) NOT NULL,
  IsOperational bit NOT NULL,
  IsRetired bit NOT NULL,
  Sort int NOT NULL
);
GO

CREATE TABLE dbo.gauge_types (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauge_types PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauge_types_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauge_types_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(500) NOT NULL,
  GaugeType int NULL,
  ControlType int NULL,
  GrsiNo nvarchar(50) NULL,
  CheckIntervalMonths int NULL,
  Manufacturer nvarchar(300) NULL,
  ManufacturerCountry nvarchar(150) NULL,
  SoftwareName nvarchar(300) NULL,
  AccuracyClass nvarchar(150) NULL,
  ProductCharacteristics nvarchar(max) NULL,
  TestedObjectGroups nvarchar(max) NULL,
  TechnicalCharacteristics nvarchar(max) NULL,
  Purpose nvarchar(max) NULL,
  CheckMethod nvarchar(500) NULL,
  Note nvarchar(max) NULL
);
GO

CREATE TABLE dbo.gauges (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauges PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauges_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauges_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  GaugeTypeId int NOT NULL,
  Tag nvarchar(300) NOT NULL,
  InvNo nvarchar(300) NULL,
  FactoryNo nvarchar(300) NULL,
  LaboratoryAddressId int NOT NULL,
  ProducedYear int NULL,
  SoftwareVersion nvarchar(300) NULL,
  HasChecks bit NOT NULL,
  Completeness nvarchar(max) NULL,
  CONSTRAINT FK_gauges_GaugeTypeId FOREIGN KEY (GaugeTypeId) REFERENCES dbo.gauge_types (Id),
  CONSTRAINT FK_gauges_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.doc_equipment_moves (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_equipment_moves PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_equipment_moves_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_equipment_moves_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  Dated datetime NOT NULL,
  GaugeId int NOT NULL,
  LaboratoryAddressId int NOT NULL,
  StateKindId int NOT NULL,
  InstallLocation nvarchar(300) NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_doc_equipment_moves_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_equipment_moves_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_doc_equipment_moves_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id),
  CONSTRAINT FK_doc_equipment_moves_StateKindId FOREIGN KEY (StateKindId) REFERENCES dbo.gauge_state_kinds (Id)
);
GO

CREATE TABLE dbo.ownership_types (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_ownership_types PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_ownership_types_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_ownership_types_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(150) NOT NULL,
  IsTemporary bit NOT NULL,
  Sort int NOT NULL
);
GO

CREATE TABLE dbo.doc_equipment_owners (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_equipment_owners PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_equipment_owners_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_equipment_owners_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  Dated datetime NOT NULL,
  GaugeId int NOT NULL,
  OwnerId int NOT NULL,
  OwnershipTypeId int NOT NULL,
  ContractId int NOT NULL,
  IsTemporary bit NOT NULL,
  ReturnDate datetime NULL,
  ChangeAddress bit NOT NULL,
  LaboratoryAddressId int NOT NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_doc_equipment_owners_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_equipment_owners_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_doc_equipment_owners_OwnerId FOREIGN KEY (OwnerId) REFERENCES dbo.customers (Id),
  CONSTRAINT FK_doc_equipment_owners_OwnershipTypeId FOREIGN KEY (OwnershipTypeId) REFERENCES dbo.ownership_types (Id),
  CONSTRAINT FK_doc_equipment_owners_ContractId FOREIGN KEY (ContractId) REFERENCES dbo.contracts (Id),
  CONSTRAINT FK_doc_equipment_owners_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.doc_equipment_receipts (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_equipment_receipts PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_equipment_receipts_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_equipment_receipts_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  Dated datetime NOT NULL,
  GaugeId int NOT NULL,
  LaboratoryAddressId int NOT NULL,
  StateKindId int NOT NULL,
  InstallLocation nvarchar(300) NULL,
  OwnerId int NOT NULL,
  OwnershipTypeId int NOT NULL,
  ContractId int NULL,
  ReturnDate datetime NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_doc_equipment_receipts_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_equipment_receipts_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_doc_equipment_receipts_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id),
  CONSTRAINT FK_doc_equipment_receipts_StateKindId FOREIGN KEY (StateKindId) REFERENCES dbo.gauge_state_kinds (Id),
  CONSTRAINT FK_doc_equipment_receipts_OwnerId FOREIGN KEY (OwnerId) REFERENCES dbo.customers (Id),
  CONSTRAINT FK_doc_equipment_receipts_OwnershipTypeId FOREIGN KEY (OwnershipTypeId) REFERENCES dbo.ownership_types (Id),
  CONSTRAINT FK_doc_equipment_receipts_ContractId FOREIGN KEY (ContractId) REFERENCES dbo.contracts (Id)
);
GO

CREATE TABLE dbo.doc_gauge_checks (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_gauge_checks PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_gauge_checks_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_gauge_checks_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  Dated datetime NOT NULL,
  GaugeId int NOT NULL,
  LaboratoryAddressId int NOT NULL,
  Document nvarchar(max) NOT NULL,
  CheckFrom datetime NOT NULL,
  CheckTo datetime NOT NULL,
  Checker nvarchar(300) NULL,
  IsSuitable bit NOT NULL,
  ArshinId nvarchar(50) NULL,
  Delimeter int NOT NULL,
  Format int NOT NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_doc_gauge_checks_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_gauge_checks_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_doc_gauge_checks_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.maintenance_kinds (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_maintenance_kinds PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_maintenance_kinds_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_maintenance_kinds_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(300) NOT NULL,
  PeriodDays int NULL,
  Note nvarchar(max) NULL
);
GO

CREATE TABLE dbo.doc_maintenances (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_doc_maintenances PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_doc_maintenances_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_doc_maintenances_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  Dated datetime NOT NULL,
  GaugeId int NOT NULL,
  LaboratoryAddressId int NOT NULL,
  MaintenanceKindId int NOT NULL,
  NextDate datetime NULL,
  Executor nvarchar(300) NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_doc_maintenances_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id),
  CONSTRAINT FK_doc_maintenances_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_doc_maintenances_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id),
  CONSTRAINT FK_doc_maintenances_MaintenanceKindId FOREIGN KEY (MaintenanceKindId) REFERENCES dbo.maintenance_kinds (Id)
);
GO

CREATE TABLE dbo.fgis_address (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_address PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_address_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_address_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL,
  LaboratoryId int NOT NULL,
  LaboratoryAddressId int NULL,
  UsePi bit NOT NULL,
  UsePte bit NOT NULL,
  CONSTRAINT FK_fgis_address_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id),
  CONSTRAINT FK_fgis_address_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.fgis_consumer_types (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_consumer_types PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_consumer_types_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_consumer_types_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId nvarchar(max) NULL,
  Name nvarchar(max) NULL,
  ClaimTypes nvarchar(max) NULL,
  IsIp bit NOT NULL
);
GO

CREATE TABLE dbo.fgis_employee_functions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_employee_functions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_employee_functions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_employee_functions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL
);
GO

CREATE TABLE dbo.fgis_employees (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_employees PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_employees_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_employees_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL,
  LaboratoryId int NOT NULL,
  CONSTRAINT FK_fgis_employees_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id)
);
GO

CREATE TABLE dbo.staff (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_staff PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_staff_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_staff_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  NameFull nvarchar(300) NOT NULL,
  NameRod nvarchar(300) NULL,
  NameShort nvarchar(300) NOT NULL,
  NameShortRod nvarchar(300) NULL,
  CONSTRAINT FK_staff_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id)
);
GO

CREATE TABLE dbo.fgis_employee_roles (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_employee_roles PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_employee_roles_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_employee_roles_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL,
  FgisEmployeeId int NOT NULL,
  StaffId int NULL,
  StaffType int NULL,
  CONSTRAINT FK_fgis_employee_roles_FgisEmployeeId FOREIGN KEY (FgisEmployeeId) REFERENCES dbo.fgis_employees (Id),
  CONSTRAINT FK_fgis_employee_roles_StaffId FOREIGN KEY (StaffId) REFERENCES dbo.staff (Id)
);
GO

CREATE TABLE dbo.fgis_equipments (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_equipments PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_equipments_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_equipments_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL,
  LaboratoryId int NOT NULL,
  FactoryNumber nvarchar(max) NULL,
  InventoryNumber nvarchar(max) NULL,
  GaugeId int NULL,
  CONSTRAINT FK_fgis_equipments_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id),
  CONSTRAINT FK_fgis_equipments_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id)
);
GO

CREATE TABLE dbo.fgis_laboratory_settings (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_laboratory_settings PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_laboratory_settings_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_laboratory_settings_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  FgisPhone nvarchar(max) NULL,
  PathToScanProtocols nvarchar(max) NULL,
  UsePi bit NOT NULL,
  UsePte bit NOT NULL,
  PiMask nvarchar(200) NULL,
  PteMask nvarchar(200) NULL,
  SendProtocolDelay int NOT NULL,
  CONSTRAINT FK_fgis_laboratory_settings_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id)
);
GO

CREATE TABLE dbo.fgis_measure_values (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_measure_values PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_measure_values_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_measure_values_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(max) NOT NULL
);
GO

CREATE TABLE dbo.fgis_measures (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_measures PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_measures_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_measures_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL
);
GO

CREATE TABLE dbo.fgis_norm_docs (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_norm_docs PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_norm_docs_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_norm_docs_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL,
  IsMethod bit NULL
);
GO

CREATE TABLE dbo.fgis_protocols (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_protocols PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_protocols_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_protocols_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  DocClaimId int NOT NULL,
  FgisId int NOT NULL,
  Type int NOT NULL,
  SendDate datetime NULL,
  CONSTRAINT FK_fgis_protocols_DocClaimId FOREIGN KEY (DocClaimId) REFERENCES dbo.doc_claims (Id)
);
GO

CREATE TABLE dbo.fgis_test_conditions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_test_conditions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_test_conditions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_test_conditions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL,
  Path nvarchar(max) NULL
);
GO

CREATE TABLE dbo.fgis_testing_methods (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_testing_methods PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_testing_methods_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_testing_methods_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(max) NOT NULL,
  FgisId int NULL
);
GO

CREATE TABLE dbo.fgis_units (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_fgis_units PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_fgis_units_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_fgis_units_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  FgisId int NULL,
  Name nvarchar(max) NULL
);
GO

CREATE TABLE dbo.files_sources (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_files_sources PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_files_sources_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_files_sources_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Source nvarchar(255) NOT NULL,
  SourceId int NOT NULL,
  FileId int NOT NULL,
  CONSTRAINT FK_files_sources_FileId FOREIGN KEY (FileId) REFERENCES dbo.files (Id)
);
GO

CREATE TABLE dbo.gauge_conditions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauge_conditions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauge_conditions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauge_conditions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  GaugeTypeId int NOT NULL,
  ConditionKind int NOT NULL,
  ParameterName nvarchar(300) NOT NULL,
  AllowedText nvarchar(300) NULL,
  MeasureUnit nvarchar(50) NULL,
  Sort int NOT NULL,
  CONSTRAINT FK_gauge_conditions_GaugeTypeId FOREIGN KEY (GaugeTypeId) REFERENCES dbo.gauge_types (Id)
);
GO

CREATE TABLE dbo.gauge_maintenance_kinds (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauge_maintenance_kinds PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauge_maintenance_kinds_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauge_maintenance_kinds_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  GaugeId int NOT NULL,
  LaboratoryAddressId int NOT NULL,
  MaintenanceKindId int NOT NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_gauge_maintenance_kinds_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_gauge_maintenance_kinds_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id),
  CONSTRAINT FK_gauge_maintenance_kinds_MaintenanceKindId FOREIGN KEY (MaintenanceKindId) REFERENCES dbo.maintenance_kinds (Id)
);
GO

CREATE TABLE dbo.gauge_owners (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauge_owners PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauge_owners_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauge_owners_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  GaugeId int NOT NULL,
  Period datetime NOT NULL,
  OwnerId int NOT NULL,
  OwnershipTypeId int NOT NULL,
  ContractId int NULL,
  IsTemporary bit NOT NULL,
  ReturnDate datetime NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_gauge_owners_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id) ON DELETE CASCADE,
  CONSTRAINT FK_gauge_owners_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_gauge_owners_OwnerId FOREIGN KEY (OwnerId) REFERENCES dbo.customers (Id),
  CONSTRAINT FK_gauge_owners_OwnershipTypeId FOREIGN KEY (OwnershipTypeId) REFERENCES dbo.ownership_types (Id),
  CONSTRAINT FK_gauge_owners_ContractId FOREIGN KEY (ContractId) REFERENCES dbo.contracts (Id)
);
GO

CREATE TABLE dbo.gauge_ranges (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauge_ranges PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauge_ranges_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauge_ranges_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  GaugeTypeId int NOT NULL,
  ParameterName nvarchar(300) NOT NULL,
  RangeText nvarchar(300) NULL,
  MeasureUnit nvarchar(50) NULL,
  ErrorLimit nvarchar(1000) NULL,
  Sort int NOT NULL,
  CONSTRAINT FK_gauge_ranges_GaugeTypeId FOREIGN KEY (GaugeTypeId) REFERENCES dbo.gauge_types (Id)
);
GO

CREATE TABLE dbo.gauge_states (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauge_states PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauge_states_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauge_states_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  HeaderId int NULL,
  GaugeId int NOT NULL,
  Period datetime NOT NULL,
  StateKindId int NOT NULL,
  LaboratoryAddressId int NULL,
  InstallLocation nvarchar(300) NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_gauge_states_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id) ON DELETE CASCADE,
  CONSTRAINT FK_gauge_states_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_gauge_states_StateKindId FOREIGN KEY (StateKindId) REFERENCES dbo.gauge_state_kinds (Id),
  CONSTRAINT FK_gauge_states_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.gauges_applicable (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauges_applicable PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauges_applicable_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauges_applicable_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  GaugeId int NOT NULL,
  ConfigTypes nvarchar(max) NULL,
  DateBegin datetime NOT NULL,
  DateEnd datetime NULL,
  CONSTRAINT FK_gauges_applicable_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id)
);
GO

CREATE TABLE dbo.gauges_checks (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_gauges_checks PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_gauges_checks_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_gauges_checks_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  GaugeId int NOT NULL,
  Document nvarchar(max) NOT NULL,
  Start datetime NOT NULL,
  Expired datetime NOT NULL,
  Delimeter int NOT NULL,
  Format int NOT NULL,
  HeaderId int NULL,
  Checker nvarchar(300) NULL,
  IsSuitable bit NOT NULL,
  ArshinId nvarchar(50) NULL,
  CONSTRAINT FK_gauges_checks_GaugeId FOREIGN KEY (GaugeId) REFERENCES dbo.gauges (Id),
  CONSTRAINT FK_gauges_checks_HeaderId FOREIGN KEY (HeaderId) REFERENCES dbo.gl_headers (Id) ON DELETE CASCADE
);
GO

CREATE TABLE dbo.laboratories_brokers (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_laboratories_brokers PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_laboratories_brokers_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_laboratories_brokers_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  BrokerId int NOT NULL,
  CONSTRAINT FK_laboratories_brokers_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id),
  CONSTRAINT FK_laboratories_brokers_BrokerId FOREIGN KEY (BrokerId) REFERENCES dbo.brokers (Id)
);
GO

CREATE TABLE dbo.laboratory_signers_count (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_laboratory_signers_count PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_laboratory_signers_count_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_laboratory_signers_count_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  BossCnt int NOT NULL,
  ExpertCnt int NOT NULL,
  Trainee int NOT NULL,
  Agent int NOT NULL,
  Other int NOT NULL,
  DateBegin datetime NOT NULL,
  DateEnd datetime NULL,
  CONSTRAINT FK_laboratory_signers_count_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id)
);
GO

CREATE TABLE dbo.logs (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_logs PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_logs_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_logs_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Operation int NOT NULL,
  Source nvarchar(128) NOT NULL,
  SourceId int NOT NULL,
  Data nvarchar(max) NULL,
  CreatedIndex date NULL CONSTRAINT DF_logs_CreatedIndex DEFAULT (CONVERT(date, getdate()))
);
GO

CREATE TABLE dbo.map_measures (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_map_measures PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_map_measures_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_map_measures_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryAddressId int NOT NULL,
  ClaimTypes nvarchar(max) NULL,
  ConfigTypes nvarchar(max) NULL,
  ProtocolType int NOT NULL,
  Categories nvarchar(max) NULL,
  Transmissions nvarchar(max) NULL,
  FgisMeasureId int NULL,
  HasCustomMeasure bit NOT NULL,
  CustomMeasure nvarchar(2000) NULL,
  Value nvarchar(max) NULL,
  FgisUnitId int NULL,
  HasCustomMark bit NOT NULL,
  CustomMark nvarchar(max) NULL,
  FgisNormDocId int NULL,
  HasCustomNormDoc bit NOT NULL,
  CustomNormDoc nvarchar(200) NULL,
  FgisMethodikId int NULL,
  HasCustomMethodik bit NOT NULL,
  CustomMethodik nvarchar(2000) NULL,
  StartDate datetime NOT NULL,
  EndDate datetime NULL,
  CONSTRAINT FK_map_measures_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id),
  CONSTRAINT FK_map_measures_FgisMeasureId FOREIGN KEY (FgisMeasureId) REFERENCES dbo.fgis_measures (Id),
  CONSTRAINT FK_map_measures_FgisUnitId FOREIGN KEY (FgisUnitId) REFERENCES dbo.fgis_units (Id),
  CONSTRAINT FK_map_measures_FgisNormDocId FOREIGN KEY (FgisNormDocId) REFERENCES dbo.fgis_norm_docs (Id),
  CONSTRAINT FK_map_measures_FgisMethodikId FOREIGN KEY (FgisMethodikId) REFERENCES dbo.fgis_testing_methods (Id)
);
GO

CREATE TABLE dbo.map_norm_docs (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_map_norm_docs PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_map_norm_docs_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_map_norm_docs_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  FgisNormDocId int NOT NULL,
  CONSTRAINT FK_map_norm_docs_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id),
  CONSTRAINT FK_map_norm_docs_FgisNormDocId FOREIGN KEY (FgisNormDocId) REFERENCES dbo.fgis_norm_docs (Id)
);
GO

CREATE TABLE dbo.map_staff_type_fgis_functions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_map_staff_type_fgis_functions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_map_staff_type_fgis_functions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_map_staff_type_fgis_functions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  StaffType int NOT NULL,
  FgisEmployeeFunctionId int NOT NULL,
  CONSTRAINT FK_map_staff_type_fgis_functions_FgisEmployeeFunctionId FOREIGN KEY (FgisEmployeeFunctionId) REFERENCES dbo.fgis_employee_functions (Id)
);
GO

CREATE TABLE dbo.parameters_combo_values (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_parameters_combo_values PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_parameters_combo_values_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_parameters_combo_values_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  ParameterId int NOT NULL,
  Name nvarchar(1000) NULL,
  Sort int NOT NULL,
  IsArchive bit NOT NULL,
  CONSTRAINT FK_parameters_combo_values_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.report_templates (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_report_templates PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_report_templates_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_report_templates_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  LaboratoryAddressId int NULL,
  Name nvarchar(300) NOT NULL,
  Start datetime NOT NULL,
  Expired datetime NULL,
  IsActive bit NOT NULL,
  Note nvarchar(max) NULL,
  CONSTRAINT FK_report_templates_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id),
  CONSTRAINT FK_report_templates_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.select_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_select_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_select_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_select_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  ReportSort int NOT NULL,
  ReportName nvarchar(50) NOT NULL,
  ParameterId int NOT NULL,
  CONSTRAINT FK_select_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.staff_positions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_staff_positions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_staff_positions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_staff_positions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(300) NOT NULL,
  NameRod nvarchar(300) NULL
);
GO

CREATE TABLE dbo.staff_plan (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_staff_plan PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_staff_plan_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_staff_plan_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryAddressId int NULL,
  StaffType int NOT NULL,
  PositionId int NOT NULL,
  StaffId int NOT NULL,
  ClaimTypes nvarchar(max) NULL,
  ConfigTypes nvarchar(max) NULL,
  Start datetime NOT NULL,
  Expired datetime NULL,
  Sort int NOT NULL,
  CONSTRAINT FK_staff_plan_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id),
  CONSTRAINT FK_staff_plan_PositionId FOREIGN KEY (PositionId) REFERENCES dbo.staff_positions (Id),
  CONSTRAINT FK_staff_plan_StaffId FOREIGN KEY (StaffId) REFERENCES dbo.staff (Id)
);
GO

CREATE TABLE dbo.sys_options (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_sys_options PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_sys_options_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_sys_options_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  VinClipboard bit NOT NULL,
  UseEquipmentsByConfigTypes bit NOT NULL,
  GaugeChecksPlanDays int NOT NULL,
  GaugeChecksWarnDays int NOT NULL,
  GaugeChecksUrgentDays int NOT NULL,
  DadataKey nvarchar(250) NULL,
  DadataToken nvarchar(250) NULL
);
GO

CREATE TABLE dbo.sys_user_list_views (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_sys_user_list_views PRIMARY KEY,
  SourceName nvarchar(128) NOT NULL,
  CreatedBy nvarchar(128) NOT NULL CONSTRAINT DF_sys_user_list_views_CreatedBy DEFAULT (suser_sname()),
  ZipXml varbinary(max) NULL
);
GO

CREATE TABLE dbo.sys_user_periods (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_sys_user_periods PRIMARY KEY,
  SourceName nvarchar(128) NOT NULL,
  CreatedBy nvarchar(128) NOT NULL CONSTRAINT DF_sys_user_periods_CreatedBy DEFAULT (suser_sname()),
  [Start] datetime NULL,
  [End] datetime NULL
);
GO

CREATE TABLE dbo.templates (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_templates PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_templates_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_templates_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  LaboratoryId int NOT NULL,
  LaboratoryAddressId int NULL,
  Name nvarchar(300) NOT NULL,
  ClaimType int NULL,
  Configs nvarchar(max) NULL,
  Categories nvarchar(max) NULL,
  TemplateType int NULL,
  IsActive bit NOT NULL,
  Start datetime NOT NULL,
  Expired datetime NULL,
  CONSTRAINT FK_templates_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id),
  CONSTRAINT FK_templates_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.users (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_users PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_users_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_users_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  Name nvarchar(250) NOT NULL,
  Type int NOT NULL,
  ShowAlerts bit NOT NULL,
  Login nvarchar(128) NOT NULL
);
GO

CREATE TABLE dbo.users_alerts_read (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_users_alerts_read PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_users_alerts_read_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_users_alerts_read_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  AlertId int NOT NULL
);
GO

CREATE TABLE dbo.users_default_values (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_users_default_values PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_users_default_values_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_users_default_values_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  UserId int NOT NULL,
  LaboratoryAddressId int NULL,
  CONSTRAINT FK_users_default_values_UserId FOREIGN KEY (UserId) REFERENCES dbo.users (Id),
  CONSTRAINT FK_users_default_values_LaboratoryAddressId FOREIGN KEY (LaboratoryAddressId) REFERENCES dbo.laboratories_address (Id)
);
GO

CREATE TABLE dbo.users_laboratories (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_users_laboratories PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_users_laboratories_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_users_laboratories_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  UserId int NOT NULL,
  LaboratoryId int NOT NULL,
  CONSTRAINT FK_users_laboratories_UserId FOREIGN KEY (UserId) REFERENCES dbo.users (Id),
  CONSTRAINT FK_users_laboratories_LaboratoryId FOREIGN KEY (LaboratoryId) REFERENCES dbo.laboratories (Id)
);
GO

CREATE TABLE dbo.users_menu_visible (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_users_menu_visible PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_users_menu_visible_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_users_menu_visible_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MenuType nvarchar(max) NOT NULL,
  UserType int NOT NULL,
  Visible bit NOT NULL
);
GO

CREATE TABLE dbo.users_rights (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_users_rights PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_users_rights_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_users_rights_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  UserId int NOT NULL,
  UserType int NOT NULL,
  CONSTRAINT FK_users_rights_UserId FOREIGN KEY (UserId) REFERENCES dbo.users (Id)
);
GO

CREATE TABLE dbo.users_roles_rights (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_users_roles_rights PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_users_roles_rights_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_users_roles_rights_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  UserType int NOT NULL,
  ObjectType nvarchar(max) NOT NULL,
  HasRead bit NOT NULL,
  HasWrite bit NOT NULL,
  HasDelete bit NOT NULL,
  HasDoc bit NOT NULL
);
GO

CREATE TABLE dbo.vehicle_brands_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_brands_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_brands_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_brands_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_vehicle_brands_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.vehicle_brands (Id) ON DELETE CASCADE,
  CONSTRAINT FK_vehicle_brands_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.vehicle_categories_conditions (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_categories_conditions PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_categories_conditions_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_categories_conditions_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  ClaimType int NOT NULL,
  CONSTRAINT FK_vehicle_categories_conditions_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.vehicle_categories (Id) ON DELETE CASCADE,
  CONSTRAINT FK_vehicle_categories_conditions_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.vehicle_categories_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_categories_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_categories_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_categories_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_vehicle_categories_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.vehicle_categories (Id) ON DELETE CASCADE,
  CONSTRAINT FK_vehicle_categories_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.vehicle_engines_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_engines_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_engines_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_engines_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_vehicle_engines_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.vehicle_engines (Id) ON DELETE CASCADE,
  CONSTRAINT FK_vehicle_engines_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.vehicle_frames_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_frames_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_frames_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_frames_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_vehicle_frames_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.vehicle_frames (Id) ON DELETE CASCADE,
  CONSTRAINT FK_vehicle_frames_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE TABLE dbo.vehicle_models_parameters (
  Id int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_vehicle_models_parameters PRIMARY KEY,
  CreatedBy nvarchar(128) NULL CONSTRAINT DF_vehicle_models_parameters_CreatedBy DEFAULT (suser_sname()),
  Created datetime NULL CONSTRAINT DF_vehicle_models_parameters_Created DEFAULT (getdate()),
  OptimisticLockField int NULL,
  MasterId int NOT NULL,
  ParameterId int NOT NULL,
  Value nvarchar(max) NULL,
  CONSTRAINT FK_vehicle_models_parameters_MasterId FOREIGN KEY (MasterId) REFERENCES dbo.vehicle_models (Id) ON DELETE CASCADE,
  CONSTRAINT FK_vehicle_models_parameters_ParameterId FOREIGN KEY (ParameterId) REFERENCES dbo.parameters (Id)
);
GO

CREATE UNIQUE INDEX UX_users_Login ON dbo.users (Login);
GO

CREATE UNIQUE INDEX UX_sys_user_periods_CreatedBy_SourceName ON dbo.sys_user_periods (CreatedBy, SourceName);
GO

CREATE UNIQUE INDEX UX_sys_user_list_views_CreatedBy_SourceName ON dbo.sys_user_list_views (CreatedBy, SourceName);
GO

CREATE UNIQUE INDEX UX_users_alerts_read_AlertId_CreatedBy ON dbo.users_alerts_read (AlertId, CreatedBy);
GO
