-- Представления <таблица>_vw: все столбцы таблицы и отображаемые значения связанных записей.

CREATE VIEW dbo.brokers_vw
AS
SELECT x.*,
       customer.Name AS CustomerName,
       CONCAT(x.PersonNameShort, ' (', customer.Name, ')') AS Name
  FROM dbo.brokers x
       LEFT OUTER JOIN dbo.customers customer ON customer.Id = x.CustomerId;
GO

CREATE VIEW dbo.parameters_vw
AS
SELECT x.*,
       (SELECT cv.Id, cv.Name, cv.IsArchive FROM dbo.parameters_combo_values cv WHERE cv.ParameterId = x.Id ORDER BY cv.Sort, cv.Id FOR JSON PATH) AS ComboValues,
       ISNULL(x.OptimisticLockField, 0) AS VersionSeq
  FROM dbo.parameters x;
GO

CREATE VIEW dbo.brokers_parameters_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.brokers_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.brokers_vw m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.check_docs_vw
AS
SELECT x.*,
       laboratoryaddress.Name AS LaboratoryAddressName,
       ISNULL(x.OptimisticLockField, 0) AS VersionSeq
  FROM dbo.check_docs x
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.contract_kinds_vw
AS
SELECT x.*
  FROM dbo.contract_kinds x;
GO

CREATE VIEW dbo.contracts_vw
AS
SELECT x.*,
       contractkind.Name AS ContractKindName,
       customer.Name AS CustomerName,
       CONCAT(contractkind.Name, N' № ', x.No, N' от ', FORMAT(x.Dated, 'dd.MM.yyyy')) AS Name
  FROM dbo.contracts x
       LEFT OUTER JOIN dbo.contract_kinds contractkind ON contractkind.Id = x.ContractKindId
       LEFT OUTER JOIN dbo.customers customer ON customer.Id = x.CustomerId;
GO

CREATE VIEW dbo.doc_checklists_vw
AS
SELECT x.*,
       CAST(CASE WHEN EXISTS (SELECT 1 FROM dbo.doc_claims c WHERE c.CheckListId = x.Id) THEN 1 ELSE 0 END AS bit) AS Dc,
       laboratoryaddress.Name AS LaboratoryAddressName,
       brand.Name AS BrandName,
       model.Name AS ModelName,
       frame.Name AS FrameName,
       config.Name AS ConfigName,
       CONVERT(date, x.Dated) AS CreatedIndex,
       CONCAT(N'Чек-лист № ', x.Id, N' от ', FORMAT(x.Dated, 'dd.MM.yyyy'), ', VIN ', x.Vin) AS Name
  FROM dbo.doc_checklists x
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId
       LEFT OUTER JOIN dbo.vehicle_brands brand ON brand.Id = x.BrandId
       LEFT OUTER JOIN dbo.vehicle_models model ON model.Id = x.ModelId
       LEFT OUTER JOIN dbo.vehicle_frames frame ON frame.Id = x.FrameId
       LEFT OUTER JOIN dbo.vehicle_configs config ON config.Id = x.ConfigId;
GO

CREATE VIEW dbo.doc_checklists_conditions_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo,
       p.Tag AS ParameterTag
  FROM dbo.doc_checklists_conditions x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.doc_checklists_vw m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.doc_checklists_parameters_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo,
       p.Tag AS ParameterTag
  FROM dbo.doc_checklists_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.doc_checklists_vw m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.doc_claims_vw
AS
SELECT x.*,
       status.Name AS StatusName,
       laboratory.Name AS LaboratoryName,
       checklist.LaboratoryAddressName AS LaboratoryAddressName,
       broker.Name AS BrokerName,
       brand.Name AS BrandName,
       model.Name AS ModelName,
       frame.Name AS FrameName,
       engine.Name AS EngineName,
       category.Code AS CategoryCode,
       checklist.Name AS CheckListName,
       CONVERT(date, x.Dated) AS CreatedIndex,
       CONCAT(N'Заявка № ', x.No, N' от ', FORMAT(x.Dated, 'dd.MM.yyyy')) AS Name,
       checklist.Comments AS CheckListComments,
       photo1.Filename AS Photo1Name,
       photo2.Filename AS Photo2Name,
       photo3.Filename AS Photo3Name,
       photo4.Filename AS Photo4Name,
       photo5.Filename AS Photo5Name,
       photo6.Filename AS Photo6Name,
       photo7.Filename AS Photo7Name,
       photo8.Filename AS Photo8Name,
       checklist.ConfigName AS ConfigName
  FROM dbo.doc_claims x
       LEFT OUTER JOIN dbo.statuses status ON status.Id = x.StatusId
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId
       LEFT OUTER JOIN dbo.vehicle_categories category ON category.Id = x.CategoryId
       LEFT OUTER JOIN dbo.files photo1 ON photo1.Id = x.Photo1Id
       LEFT OUTER JOIN dbo.files photo2 ON photo2.Id = x.Photo2Id
       LEFT OUTER JOIN dbo.files photo3 ON photo3.Id = x.Photo3Id
       LEFT OUTER JOIN dbo.files photo4 ON photo4.Id = x.Photo4Id
       LEFT OUTER JOIN dbo.files photo5 ON photo5.Id = x.Photo5Id
       LEFT OUTER JOIN dbo.files photo6 ON photo6.Id = x.Photo6Id
       LEFT OUTER JOIN dbo.files photo7 ON photo7.Id = x.Photo7Id
       LEFT OUTER JOIN dbo.files photo8 ON photo8.Id = x.Photo8Id
       LEFT OUTER JOIN dbo.doc_checklists_vw checklist ON checklist.Id = x.CheckListId
       LEFT OUTER JOIN dbo.brokers_vw broker ON broker.Id = x.BrokerId
       LEFT OUTER JOIN dbo.vehicle_brands brand ON brand.Id = x.BrandId
       LEFT OUTER JOIN dbo.vehicle_models model ON model.Id = x.ModelId
       LEFT OUTER JOIN dbo.vehicle_frames frame ON frame.Id = x.FrameId
       LEFT OUTER JOIN dbo.vehicle_engines engine ON engine.Id = x.EngineId;
GO

CREATE VIEW dbo.doc_claims_parameters_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo,
       p.Tag AS ParameterTag
  FROM dbo.doc_claims_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.doc_claims_vw m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.doc_conditions_parameters_vw
AS
SELECT x.*,
       CONCAT(N'Условия № ', m.Id, N' от ', FORMAT(m.Dated, 'dd.MM.yyyy')) AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.doc_conditions_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.doc_conditions m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.doc_conditions_vw
AS
SELECT x.*,
       laboratoryaddress.Name AS LaboratoryAddressName,
       CONVERT(date, x.Dated) AS CreatedIndex
  FROM dbo.doc_conditions x
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.gauges_vw
AS
SELECT x.*,
       gaugetype.Name AS GaugeName,
       laboratoryaddress.Name AS LaboratoryAddressName,
       CONCAT(gaugetype.Name, ' (', x.Tag, ')') AS Name
  FROM dbo.gauges x
       LEFT OUTER JOIN dbo.gauge_types gaugetype ON gaugetype.Id = x.GaugeTypeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.doc_equipment_moves_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       laboratoryaddress.Name AS LaboratoryAddressName,
       statekind.Name AS StateKindName
  FROM dbo.doc_equipment_moves x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId
       LEFT OUTER JOIN dbo.gauge_state_kinds statekind ON statekind.Id = x.StateKindId;
GO

CREATE VIEW dbo.doc_equipment_owners_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       owner.Name AS OwnerName,
       ownershiptype.Name AS OwnershipTypeName,
       contract.Name AS ContractName,
       laboratoryaddress.Name AS LaboratoryAddressName
  FROM dbo.doc_equipment_owners x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.customers owner ON owner.Id = x.OwnerId
       LEFT OUTER JOIN dbo.ownership_types ownershiptype ON ownershiptype.Id = x.OwnershipTypeId
       LEFT OUTER JOIN dbo.contracts_vw contract ON contract.Id = x.ContractId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.doc_equipment_receipts_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       laboratoryaddress.Name AS LaboratoryAddressName,
       statekind.Name AS StateKindName,
       owner.Name AS OwnerName,
       ownershiptype.Name AS OwnershipTypeName,
       contract.Name AS ContractName
  FROM dbo.doc_equipment_receipts x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId
       LEFT OUTER JOIN dbo.gauge_state_kinds statekind ON statekind.Id = x.StateKindId
       LEFT OUTER JOIN dbo.customers owner ON owner.Id = x.OwnerId
       LEFT OUTER JOIN dbo.ownership_types ownershiptype ON ownershiptype.Id = x.OwnershipTypeId
       LEFT OUTER JOIN dbo.contracts_vw contract ON contract.Id = x.ContractId;
GO

CREATE VIEW dbo.doc_gauge_checks_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       laboratoryaddress.Name AS LaboratoryAddressName
  FROM dbo.doc_gauge_checks x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.doc_maintenances_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       laboratoryaddress.Name AS LaboratoryAddressName,
       maintenancekind.Name AS MaintenanceKindName,
       ISNULL(x.NextDate, DATEADD(day, maintenancekind.PeriodDays, x.Dated)) AS NextDatePlan
  FROM dbo.doc_maintenances x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId
       LEFT OUTER JOIN dbo.maintenance_kinds maintenancekind ON maintenancekind.Id = x.MaintenanceKindId;
GO

CREATE VIEW dbo.fgis_address_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       laboratoryaddress.Name AS LaboratoryAddressName
  FROM dbo.fgis_address x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.staff_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       x.NameFull AS Name
  FROM dbo.staff x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId;
GO

CREATE VIEW dbo.fgis_employee_roles_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       fgisemployee.Name AS FgisEmployeeName,
       staff.Name AS StaffName,
       CONCAT(fgisemployee.Name, N' — ', x.Name) AS DisplayName
  FROM dbo.fgis_employee_roles x
       LEFT OUTER JOIN dbo.staff_vw staff ON staff.Id = x.StaffId
       LEFT OUTER JOIN dbo.fgis_employees fgisemployee ON fgisemployee.Id = x.FgisEmployeeId
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = fgisemployee.LaboratoryId;
GO

CREATE VIEW dbo.fgis_employees_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName
  FROM dbo.fgis_employees x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId;
GO

CREATE VIEW dbo.fgis_equipments_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       CONCAT(x.Name, N' (зав. № ', x.FactoryNumber, ')') AS DisplayName,
       gauge.Name AS GaugeName
  FROM dbo.fgis_equipments x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId;
GO

CREATE VIEW dbo.fgis_laboratory_settings_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName
  FROM dbo.fgis_laboratory_settings x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId;
GO

CREATE VIEW dbo.fgis_protocols_vw
AS
SELECT x.*,
       docclaim.Name AS DocClaimName,
       CONVERT(date, x.Created) AS CreatedIndex
  FROM dbo.fgis_protocols x
       LEFT OUTER JOIN dbo.doc_claims_vw docclaim ON docclaim.Id = x.DocClaimId;
GO

CREATE VIEW dbo.gauge_conditions_vw
AS
SELECT x.*,
       gaugetype.Name AS GaugeTypeName
  FROM dbo.gauge_conditions x
       LEFT OUTER JOIN dbo.gauge_types gaugetype ON gaugetype.Id = x.GaugeTypeId;
GO

CREATE VIEW dbo.gauge_maintenance_kinds_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       laboratoryaddress.Name AS LaboratoryAddressName,
       maintenancekind.Name AS MaintenanceKindName
  FROM dbo.gauge_maintenance_kinds x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId
       LEFT OUTER JOIN dbo.maintenance_kinds maintenancekind ON maintenancekind.Id = x.MaintenanceKindId;
GO

CREATE VIEW dbo.gauge_owners_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       gauge.LaboratoryAddressId AS LaboratoryAddressId,
       owner.Name AS OwnerName,
       ownershiptype.Name AS OwnershipTypeName,
       contract.Name AS ContractName
  FROM dbo.gauge_owners x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.customers owner ON owner.Id = x.OwnerId
       LEFT OUTER JOIN dbo.ownership_types ownershiptype ON ownershiptype.Id = x.OwnershipTypeId
       LEFT OUTER JOIN dbo.contracts_vw contract ON contract.Id = x.ContractId;
GO

CREATE VIEW dbo.gauge_ranges_vw
AS
SELECT x.*,
       gaugetype.Name AS GaugeTypeName
  FROM dbo.gauge_ranges x
       LEFT OUTER JOIN dbo.gauge_types gaugetype ON gaugetype.Id = x.GaugeTypeId;
GO

CREATE VIEW dbo.gauge_state_kinds_vw
AS
SELECT x.*
  FROM dbo.gauge_state_kinds x;
GO

CREATE VIEW dbo.gauge_states_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       statekind.Name AS StateKindName,
       statekind.IsOperational AS IsOperational,
       laboratoryaddress.Name AS LaboratoryAddressName
  FROM dbo.gauge_states x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.gauge_state_kinds statekind ON statekind.Id = x.StateKindId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.gauge_types_vw
AS
SELECT x.*
  FROM dbo.gauge_types x;
GO

CREATE VIEW dbo.gauges_applicable_vw
AS
SELECT x.*,
       laboratoryaddress.Name AS LaboratoryAddressName,
       gauge.Name AS GaugeName
  FROM dbo.gauges_applicable x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = gauge.LaboratoryAddressId;
GO

CREATE VIEW dbo.gauges_checks_vw
AS
SELECT x.*,
       gauge.Name AS GaugeName,
       CAST(0 AS bit) AS IsRevoked,
       laboratory.Name AS LaboratoryName
  FROM dbo.gauges_checks x
       LEFT OUTER JOIN dbo.gauges_vw gauge ON gauge.Id = x.GaugeId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = gauge.LaboratoryAddressId
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = laboratoryaddress.LaboratoryId;
GO

CREATE VIEW dbo.laboratories_address_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName
  FROM dbo.laboratories_address x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId;
GO

CREATE VIEW dbo.laboratories_brokers_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       broker.Name AS BrokerName
  FROM dbo.laboratories_brokers x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId
       LEFT OUTER JOIN dbo.brokers_vw broker ON broker.Id = x.BrokerId;
GO

CREATE VIEW dbo.laboratories_vw
AS
SELECT x.*,
       customer.Name AS CustomerName
  FROM dbo.laboratories x
       LEFT OUTER JOIN dbo.customers customer ON customer.Id = x.CustomerId;
GO

CREATE VIEW dbo.laboratory_signers_count_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName
  FROM dbo.laboratory_signers_count x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId;
GO

CREATE VIEW dbo.maintenance_kinds_vw
AS
SELECT x.*
  FROM dbo.maintenance_kinds x;
GO

CREATE VIEW dbo.map_measures_vw
AS
SELECT x.*,
       laboratoryaddress.Name AS LaboratoryAddressName,
       fgismeasure.Name AS FgisMeasureName,
       fgisunit.Name AS FgisUnitName,
       fgisnormdoc.Name AS FgisNormDocName,
       fgismethodik.Name AS FgisMethodikName
  FROM dbo.map_measures x
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId
       LEFT OUTER JOIN dbo.fgis_measures fgismeasure ON fgismeasure.Id = x.FgisMeasureId
       LEFT OUTER JOIN dbo.fgis_units fgisunit ON fgisunit.Id = x.FgisUnitId
       LEFT OUTER JOIN dbo.fgis_norm_docs fgisnormdoc ON fgisnormdoc.Id = x.FgisNormDocId
       LEFT OUTER JOIN dbo.fgis_testing_methods fgismethodik ON fgismethodik.Id = x.FgisMethodikId;
GO

CREATE VIEW dbo.map_norm_docs_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       fgisnormdoc.Name AS FgisNormDocName
  FROM dbo.map_norm_docs x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId
       LEFT OUTER JOIN dbo.fgis_norm_docs fgisnormdoc ON fgisnormdoc.Id = x.FgisNormDocId;
GO

CREATE VIEW dbo.map_staff_type_fgis_functions_vw
AS
SELECT x.*,
       fgisemployeefunction.Name AS FgisEmployeeFunctionName
  FROM dbo.map_staff_type_fgis_functions x
       LEFT OUTER JOIN dbo.fgis_employee_functions fgisemployeefunction ON fgisemployeefunction.Id = x.FgisEmployeeFunctionId;
GO

CREATE VIEW dbo.ownership_types_vw
AS
SELECT x.*
  FROM dbo.ownership_types x;
GO

CREATE VIEW dbo.parameters_combo_values_vw
AS
SELECT x.*,
       parameter.Name AS ParameterName
  FROM dbo.parameters_combo_values x
       LEFT OUTER JOIN dbo.parameters parameter ON parameter.Id = x.ParameterId;
GO

CREATE VIEW dbo.report_templates_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       laboratoryaddress.Name AS LaboratoryAddressName
  FROM dbo.report_templates x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.select_parameters_vw
AS
SELECT x.*,
       p.Name AS Name,
       p.Tag AS Tag,
       p.Type AS Type
  FROM dbo.select_parameters x
       LEFT OUTER JOIN dbo.parameters p ON p.Id = x.ParameterId;
GO

CREATE VIEW dbo.staff_plan_vw
AS
SELECT x.*,
       staff.LaboratoryName AS LaboratoryName,
       laboratoryaddress.Name AS LaboratoryAddressName,
       pos.Name AS PositionName,
       staff.Name AS StaffName
  FROM dbo.staff_plan x
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId
       LEFT OUTER JOIN dbo.staff_positions pos ON pos.Id = x.PositionId
       LEFT OUTER JOIN dbo.staff_vw staff ON staff.Id = x.StaffId;
GO

CREATE VIEW dbo.templates_vw
AS
SELECT x.*,
       laboratory.Name AS LaboratoryName,
       laboratoryaddress.Name AS LaboratoryAddressName
  FROM dbo.templates x
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.users_default_values_vw
AS
SELECT x.*,
       usr.Name AS UserName,
       laboratoryaddress.Name AS LaboratoryAddressName
  FROM dbo.users_default_values x
       LEFT OUTER JOIN dbo.users usr ON usr.Id = x.UserId
       LEFT OUTER JOIN dbo.laboratories_address laboratoryaddress ON laboratoryaddress.Id = x.LaboratoryAddressId;
GO

CREATE VIEW dbo.users_laboratories_vw
AS
SELECT x.*,
       usr.Name AS UserName,
       laboratory.Name AS LaboratoryName
  FROM dbo.users_laboratories x
       LEFT OUTER JOIN dbo.users usr ON usr.Id = x.UserId
       LEFT OUTER JOIN dbo.laboratories laboratory ON laboratory.Id = x.LaboratoryId;
GO

CREATE VIEW dbo.users_rights_vw
AS
SELECT x.*,
       usr.Name AS UserName
  FROM dbo.users_rights x
       LEFT OUTER JOIN dbo.users usr ON usr.Id = x.UserId;
GO

CREATE VIEW dbo.users_vw
AS
SELECT x.*,
       CAST(ISNULL(sp.is_disabled, 0) AS bit) AS Locked,
       CAST(NULL AS nvarchar(128)) AS Password
  FROM dbo.users x
       LEFT OUTER JOIN sys.server_principals sp ON sp.name = x.Login;
GO

CREATE VIEW dbo.vehicle_brands_parameters_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.vehicle_brands_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.vehicle_brands m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.vehicle_categories_conditions_vw
AS
SELECT x.*,
       m.Code AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.vehicle_categories_conditions x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.vehicle_categories m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.vehicle_categories_parameters_vw
AS
SELECT x.*,
       m.Code AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.vehicle_categories_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.vehicle_categories m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.vehicle_configs_vw
AS
SELECT x.*,
       frame.Name AS FrameName,
       configtype.Name AS ConfigTypeName
  FROM dbo.vehicle_configs x
       LEFT OUTER JOIN dbo.vehicle_frames frame ON frame.Id = x.FrameId
       LEFT OUTER JOIN dbo.vehicle_config_types configtype ON configtype.Id = x.ConfigTypeId;
GO

CREATE VIEW dbo.vehicle_engines_parameters_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.vehicle_engines_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.vehicle_engines m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.vehicle_engines_vw
AS
SELECT x.*,
       brand.Name AS BrandName
  FROM dbo.vehicle_engines x
       LEFT OUTER JOIN dbo.vehicle_brands brand ON brand.Id = x.BrandId;
GO

CREATE VIEW dbo.vehicle_frames_parameters_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.vehicle_frames_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.vehicle_frames m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.vehicle_frames_vw
AS
SELECT x.*,
       model.Name AS ModelName,
       category.Code AS CategoryCode,
       engine.Name AS EngineName
  FROM dbo.vehicle_frames x
       LEFT OUTER JOIN dbo.vehicle_models model ON model.Id = x.ModelId
       LEFT OUTER JOIN dbo.vehicle_categories category ON category.Id = x.CategoryId
       LEFT OUTER JOIN dbo.vehicle_engines engine ON engine.Id = x.EngineId;
GO

CREATE VIEW dbo.vehicle_models_parameters_vw
AS
SELECT x.*,
       m.Name AS MasterName,
       p.Name AS ParameterName,
       p.Type AS ParameterType,
       p.Fraction AS ParameterFraction,
       p.ComboValues AS ParameterComboValues,
       p.Sort AS Sort,
       p.OutputFormat AS OutputFormat,
       p.RangeFrom AS RangeFrom,
       p.RangeTo AS RangeTo
  FROM dbo.vehicle_models_parameters x
       LEFT OUTER JOIN dbo.parameters_vw p ON p.Id = x.ParameterId
       LEFT OUTER JOIN dbo.vehicle_models m ON m.Id = x.MasterId;
GO

CREATE VIEW dbo.vehicle_models_vw
AS
SELECT x.*,
       brand.Name AS BrandName
  FROM dbo.vehicle_models x
       LEFT OUTER JOIN dbo.vehicle_brands brand ON brand.Id = x.BrandId;
GO
