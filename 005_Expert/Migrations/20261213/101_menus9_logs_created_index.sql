-- Журнал изменений: CreatedIndex - дата записи, как у других моделей с периодом (CONVERT(date, ...)).
-- Список отбирает период по ней (CreatedIndex <= конец периода), и записи за последний день
-- периода с временем в CreatedIndex в него не попадали.
ALTER TABLE dbo.logs DROP CONSTRAINT DF_logs_CreatedIndex;
GO

ALTER TABLE dbo.logs DROP COLUMN CreatedIndex;
GO

ALTER TABLE dbo.logs ADD CreatedIndex date NULL CONSTRAINT DF_logs_CreatedIndex DEFAULT (CONVERT(date, getdate()));
GO

UPDATE dbo.logs SET CreatedIndex = CONVERT(date, Created);
GO
