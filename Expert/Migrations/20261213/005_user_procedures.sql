-- Пользователи программы входят в базу под собственными логинами сервера.
-- user_add создаёт логин с паролем и пользователя базы с правами чтения и записи.
CREATE PROCEDURE dbo.user_add
  @login nvarchar(128),
  @pass nvarchar(128)
AS
BEGIN
  DECLARE @createLogin nvarchar(max) = CONCAT('CREATE LOGIN ', QUOTENAME(@login), ' WITH PASSWORD = ', QUOTENAME(@pass, ''''), ', CHECK_POLICY = OFF');
  EXEC (@createLogin);
  DECLARE @createUser nvarchar(max) = CONCAT('CREATE USER ', QUOTENAME(@login), ' FOR LOGIN ', QUOTENAME(@login));
  EXEC (@createUser);
  DECLARE @reader nvarchar(max) = CONCAT('ALTER ROLE db_datareader ADD MEMBER ', QUOTENAME(@login));
  EXEC (@reader);
  DECLARE @writer nvarchar(max) = CONCAT('ALTER ROLE db_datawriter ADD MEMBER ', QUOTENAME(@login));
  EXEC (@writer);
  RETURN 1;
END
GO

-- Смена пароля логина пользователя @id; 1 - успешно, 0 - пользователь не найден.
CREATE PROCEDURE dbo.user_change_password
  @id int,
  @pass nvarchar(128)
AS
BEGIN
  DECLARE @login nvarchar(128) = (SELECT Login FROM dbo.users WHERE Id = @id);
  IF @login IS NULL
    RETURN 0;
  DECLARE @sql nvarchar(max) = CONCAT('ALTER LOGIN ', QUOTENAME(@login), ' WITH PASSWORD = ', QUOTENAME(@pass, ''''));
  EXEC (@sql);
  RETURN 1;
END
GO

-- Блокировка (@disable = 1) или разблокировка (@disable = 0) логина пользователя @id;
-- 1 - успешно, 0 - пользователь не найден.
CREATE PROCEDURE dbo.user_disable
  @id int,
  @disable int
AS
BEGIN
  DECLARE @login nvarchar(128) = (SELECT Login FROM dbo.users WHERE Id = @id);
  IF @login IS NULL
    RETURN 0;
  DECLARE @sql nvarchar(max) = CONCAT('ALTER LOGIN ', QUOTENAME(@login), CASE WHEN @disable = 1 THEN ' DISABLE' ELSE ' ENABLE' END);
  EXEC (@sql);
  RETURN 1;
END
GO
