-- Строки, которые нужны программе: настройки (Id 1), администратор - логин, применивший первую
-- миграцию, и записи справочников, которые загрузка оборудования ищет по имени.
INSERT INTO dbo.sys_options (VinClipboard, UseEquipmentsByConfigTypes, GaugeChecksPlanDays, GaugeChecksWarnDays, GaugeChecksUrgentDays)
VALUES (0, 0, 90, 30, 7);
GO

INSERT INTO dbo.users (Name, Type, ShowAlerts, Login)
VALUES (SUSER_SNAME(), 9, 1, SUSER_SNAME());
GO

INSERT INTO dbo.gauge_state_kinds (Name, IsOperational, IsRetired, Sort)
VALUES (N'В эксплуатации', 1, 0, 10),
       (N'На хранении', 0, 0, 20),
       (N'В ремонте', 0, 0, 30),
       (N'Списано', 0, 1, 40);
GO

INSERT INTO dbo.ownership_types (Name, IsTemporary, Sort)
VALUES (N'Собственность', 0, 10),
       (N'Аренда', 1, 20),
       (N'Безвозмездное пользование', 1, 30);
GO

INSERT INTO dbo.contract_kinds (Name, Sort)
VALUES (N'Договор купли-продажи', 10),
       (N'Договор аренды', 20),
       (N'Договор безвозмездного пользования', 30),
       (N'Иное', 40);
GO
