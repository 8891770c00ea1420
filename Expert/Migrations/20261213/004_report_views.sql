-- Предстоящие поверки: приборы, требующие поверки и не выведенные из учёта на сегодня, с последней
-- записью о поверке. Зона считается по дням до окончания поверки и границам из sys_options.
CREATE VIEW dbo.gauges_upcoming_vw
AS
SELECT q.*,
       CASE WHEN q.CheckId IS NULL THEN 5
            WHEN q.IsSuitable = 0 OR q.DaysLeft < 0 THEN 0
            WHEN q.DaysLeft <= o.GaugeChecksUrgentDays THEN 1
            WHEN q.DaysLeft <= o.GaugeChecksWarnDays THEN 2
            WHEN q.DaysLeft <= o.GaugeChecksPlanDays THEN 3
            ELSE 4
       END AS Zone
  FROM (SELECT g.Id,
               g.Created,
               g.CreatedBy,
               g.OptimisticLockField,
               s.LaboratoryAddressId,
               la.[Name] AS LaboratoryAddressName,
               g.[Name],
               g.GaugeName,
               g.Tag,
               g.InvNo,
               g.FactoryNo,
               s.InstallLocation,
               t.GaugeType,
               t.ControlType,
               t.GrsiNo,
               t.CheckIntervalMonths,
               c.Id AS CheckId,
               c.IsSuitable,
               c.Document,
               c.[Start] AS CheckFrom,
               c.Expired AS CheckTo,
               DATEDIFF(day, CONVERT(date, GETDATE()), c.Expired) AS DaysLeft,
               c.ArshinId
          FROM dbo.gauges_vw g
               INNER JOIN dbo.gauge_types t ON t.Id = g.GaugeTypeId
               INNER JOIN dbo.gauge_states_at(CONVERT(date, GETDATE())) s ON s.GaugeId = g.Id
               LEFT OUTER JOIN dbo.gauge_state_kinds k ON k.Id = s.StateKindId
               LEFT OUTER JOIN dbo.laboratories_address la ON la.Id = s.LaboratoryAddressId
               OUTER APPLY (SELECT TOP (1) x.Id, x.IsSuitable, x.Document, x.[Start], x.Expired, x.ArshinId
                              FROM dbo.gauges_checks x
                             WHERE x.GaugeId = g.Id
                             ORDER BY x.[Start] DESC, x.Id DESC) c
         WHERE g.HasChecks = 1
           AND ISNULL(k.IsRetired, 0) = 0) q
       LEFT OUTER JOIN dbo.sys_options o ON o.Id = 1;
GO

-- Данные для выгрузки протоколов во ФГИС: по строке на проведённую заявку.
CREATE VIEW dbo.fgis_draft_protocols_vw
AS
SELECT c.Id,
       c.Created,
       c.CreatedBy,
       c.OptimisticLockField,
       c.LaboratoryId,
       c.LaboratoryName,
       c.LaboratoryAddressName,
       c.ConfigName,
       c.[No] AS ClaimNo,
       c.Dated AS ClaimDated,
       l.LicenseNo AS LaboratoryRegNumber,
       CASE WHEN c.ClaimType IN (0, 2) THEN 0
            WHEN LEN(TRIM(c.Ogrn)) = 15 THEN 2
            WHEN LEN(TRIM(c.Ogrn)) = 13 THEN 1
       END AS ConsumerType,
       c.Client AS ConsumerName,
       c.Ogrn AS ConsumerOgrn,
       CONCAT(c.BrandName, ' ', c.ModelName, ', VIN ', c.Vin) AS FullName,
       (SELECT STRING_AGG(CONCAT(p.FgisId, ''), ', ') FROM dbo.fgis_protocols p
         WHERE p.DocClaimId = c.Id AND p.[Type] = 0) AS FgisProtocolsPi,
       (SELECT STRING_AGG(CONCAT(p.FgisId, ''), ', ') FROM dbo.fgis_protocols p
         WHERE p.DocClaimId = c.Id AND p.[Type] = 1) AS FgisProtocolsTek,
       CONVERT(date, c.Created) AS CreatedIndex,
       c.[Name] AS ClaimName
  FROM dbo.doc_claims_vw c
       INNER JOIN dbo.laboratories l ON l.Id = c.LaboratoryId
 WHERE c.HeaderId IS NOT NULL;
GO
