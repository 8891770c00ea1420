-- Состояние каждого прибора на дату: последняя запись регистра gauge_states с Period <= @date
-- (из двух записей одной даты действует поздняя). Строка есть для каждого прибора; у прибора без
-- записи на дату StateRecordId пуст, а адрес берётся из карточки прибора.
CREATE FUNCTION dbo.gauge_states_at (@date date)
RETURNS TABLE
AS
RETURN
  SELECT g.Id AS GaugeId,
         s.Id AS StateRecordId,
         s.Period,
         s.StateKindId,
         ISNULL(s.LaboratoryAddressId, g.LaboratoryAddressId) AS LaboratoryAddressId,
         s.InstallLocation
    FROM dbo.gauges g
         OUTER APPLY (SELECT TOP (1) x.Id, x.Period, x.StateKindId, x.LaboratoryAddressId, x.InstallLocation
                        FROM dbo.gauge_states x
                       WHERE x.GaugeId = g.Id
                         AND x.Period <= @date
                       ORDER BY x.Period DESC, x.Id DESC) s
GO

-- Диапазоны измерений и погрешности вида оборудования одной строкой.
CREATE FUNCTION dbo.gauge_type_ranges_text (@gaugeTypeId int)
RETURNS TABLE
AS
RETURN
  SELECT STRING_AGG(CONCAT(r.ParameterName, ': ', r.RangeText, ' ', r.MeasureUnit), '; ')
           WITHIN GROUP (ORDER BY r.Sort, r.Id) AS RangesText,
         STRING_AGG(CONCAT(r.ParameterName, ': ', r.ErrorLimit), '; ')
           WITHIN GROUP (ORDER BY r.Sort, r.Id) AS ErrorLimitsText
    FROM dbo.gauge_ranges r
   WHERE r.GaugeTypeId = @gaugeTypeId
GO

-- Строки формы сведений об оборудовании на дату: карточка и вид оборудования, размещение и
-- состояние, владение и поверка, действовавшие на дату. Действует последняя поверка, начатая до
-- даты; непригодный результат гасит прежнее свидетельство.
CREATE FUNCTION dbo.equipment_form_at (@date date)
RETURNS TABLE
AS
RETURN
  SELECT g.Id AS GaugeId,
         g.GaugeTypeId,
         s.LaboratoryAddressId,
         t.GaugeType,
         CAST(ISNULL(k.IsRetired, 0) AS bit) AS IsRetired,
         t.[Name] AS TypeName,
         t.GrsiNo,
         t.SoftwareName,
         g.SoftwareVersion,
         t.Manufacturer,
         t.ManufacturerCountry,
         g.ProducedYear,
         g.FactoryNo,
         g.InvNo,
         (SELECT TOP (1) cs.Period
            FROM dbo.gauge_states cs
                 INNER JOIN dbo.gauge_state_kinds ck ON ck.Id = cs.StateKindId
           WHERE cs.GaugeId = g.Id
             AND ck.IsOperational = 1
             AND cs.Period <= @date
           ORDER BY cs.Period, cs.Id) AS CommissionedOn,
         t.ProductCharacteristics,
         t.TestedObjectGroups,
         t.TechnicalCharacteristics,
         t.Purpose,
         t.AccuracyClass,
         t.CheckIntervalMonths,
         CASE WHEN c.IsSuitable = 1 THEN c.Document END AS CheckDocument,
         CASE WHEN c.IsSuitable = 1 THEN c.[Start] END AS CheckStart,
         CASE WHEN c.IsSuitable = 1 THEN c.Expired END AS CheckExpired,
         CASE WHEN c.IsSuitable = 1 THEN c.ArshinId END AS CheckArshinId,
         ot.[Name] AS OwnershipTypeName,
         oc.[Name] AS OwnerName,
         ct.Name AS ContractName,
         s.InstallLocation,
         la.Address1
    FROM dbo.gauges g
         INNER JOIN dbo.gauge_types t ON t.Id = g.GaugeTypeId
         INNER JOIN dbo.gauge_states_at(@date) s ON s.GaugeId = g.Id
         LEFT OUTER JOIN dbo.gauge_state_kinds k ON k.Id = s.StateKindId
         LEFT OUTER JOIN dbo.laboratories_address la ON la.Id = s.LaboratoryAddressId
         OUTER APPLY (SELECT TOP (1) x.Document, x.[Start], x.Expired, x.ArshinId, x.IsSuitable
                        FROM dbo.gauges_checks x
                       WHERE x.GaugeId = g.Id
                         AND x.[Start] <= @date
                       ORDER BY x.[Start] DESC, x.Id DESC) c
         OUTER APPLY (SELECT TOP (1) x.OwnerId, x.OwnershipTypeId, x.ContractId
                        FROM dbo.gauge_owners x
                       WHERE x.GaugeId = g.Id
                         AND x.Period <= @date
                       ORDER BY x.Period DESC, x.Id DESC) o
         LEFT OUTER JOIN dbo.ownership_types ot ON ot.Id = o.OwnershipTypeId
         LEFT OUTER JOIN dbo.customers oc ON oc.Id = o.OwnerId
         LEFT OUTER JOIN dbo.contracts_vw ct ON ct.Id = o.ContractId
GO
