using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dapper;
using ExpertModels;
using ExpertModels.Attributes;
using Microsoft.Data.SqlClient;

namespace Expert.Utils;

public static class DbExts
{
    /// <summary>
    /// Берет имя представления для использования в запросе из типа объекта
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static string GetTableViewName(this Type t)
    {
        // Returns a view name when UseView names one, otherwise the table name, with the table
        // schema in front when one is given; null when neither is known.
        var result = "";
        // если тип модели не передали - ничего не знаем
        if (t == null)
        {
            return null;
        }

        var tableAttribute = t.GetCustomAttribute<TableAttribute>();
        var useViewAttribute = t.GetCustomAttribute<UseViewAttribute>();

        // если для модели не указано ни имя таблицы, ни имя представления, которое надо использовать - ничего не знаем
        if (tableAttribute == null && useViewAttribute == null)
        {
            return null;
        }

        // если указали имя представления, которое надо использовать, запоминаем
        if (!string.IsNullOrWhiteSpace(useViewAttribute?.ViewName))
        {
            result = useViewAttribute.ViewName;
        }

        // если заполнено имя таблицы, а имя запроса нет, берем имя таблицы как имя запроса
        else if (!string.IsNullOrWhiteSpace(tableAttribute?.Name))
        {
            result = tableAttribute.Name;
        }

        if (string.IsNullOrWhiteSpace(result))
        {
            return null;
        }

        // если таблица указала нестандартную схему, добавляем в имя
        if (!string.IsNullOrWhiteSpace(tableAttribute?.Schema))
        {
            // Schema is taken from the Table attribute even when the name came from UseView, for
            // example "lab.Orders_vw".
            result = tableAttribute.Schema + "." + result;
        }

        // если имеем modelAttribute без указанного имени представления
        // добавляем "_vw"
        if (useViewAttribute != null && string.IsNullOrWhiteSpace(useViewAttribute.ViewName) && useViewAttribute.UseView)
        {
            // "_vw" is added only when UseView has no name of its own, so a named view is never
            // given the suffix.
            result += "_vw";
        }

        return result;
    }

    /// <summary>
    /// Берет имя таблицы для использования в запросе из типа объекта
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static string GetTableName(this Type t)
    {
        if (t == null)
        {
            return null;
        }

        var tableAttribute = t.GetCustomAttribute<TableAttribute>();

        if (tableAttribute == null)
        {
            return null;
        }

        // вычисляем имя таблицы
        var result = tableAttribute.Name;

        if (string.IsNullOrWhiteSpace(result))
        {
            return null;
        }

        // если таблица указала нестандартную схему, добавляем в имя
        if (!string.IsNullOrWhiteSpace(tableAttribute.Schema))
        {
            result = tableAttribute.Schema + "." + result;
        }

        return result;
    }

    public static async Task<UserModel> GetUserByLogin(this string login, IDbTransaction transaction = null)
    {
        if (transaction != null)
        {
            return await transaction.Connection.QueryFirstOrDefaultAsync<UserModel>("select * from users where Login = @login",
                new { login }, transaction);
        }

        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        await using var _ = db.ConfigureAwait(false);
        // Returns null when no user has that login. With a transaction, the query runs on the
        // transaction's own connection instead of the one opened here.
        return await db.QueryFirstOrDefaultAsync<UserModel>("select * from users where Login = @login",
            new { login }, transaction);
    }

    public static async Task<T> ExecuteProcedureWithRetValAsync<T>(this IDbConnection connection,
        string procedureName,
        object parameters = null,
        IDbTransaction transaction = null,
        int? commandTimeout = null)
    {
        // Создаем параметры для вызова хранимой процедуры
        var resultParameters = new DynamicParameters(parameters);
        // The procedure's RETURN value comes back through this parameter; it is always an int, so
        // T has to be convertible from Int32.
        resultParameters.Add("@RetVal", DbType.Int32, direction: ParameterDirection.ReturnValue);

        // Выполняем процедуру и получаем результат
        await connection.ExecuteAsync(procedureName, resultParameters, transaction, commandTimeout,
            CommandType.StoredProcedure);
        // Read only after ExecuteAsync completes, because output and return values are filled in
        // when the command finishes.
        return resultParameters.Get<T>("@RetVal");
    }

    /// <summary>
    /// Получает описание для exception из sql unique index
    /// </summary>
    /// <param name="message"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static async Task<string> GetSqlUniqueIndexExceptionDescription<T>(this string message)
    {
        // Returns the original message unchanged whenever the index, table or columns cannot be
        // resolved, so callers can always show the result.
        if (string.IsNullOrWhiteSpace(message))
        {
            return message;
        }

        // Matches both English and Russian server messages and takes the index name between
        // quotes.
        var pattern = @"(?:unique index|уникальным индексом)\s[""'](?<index>[^""']+)[""']";
        var match = Regex.Match(message, pattern);
        if (!match.Success)
        {
            return message;
        }

        var index = string.Empty;

        foreach (Group group in match.Groups)
        {
            if (!group.Success || group.Name != "index")
            {
                continue;
            }

            index = group.Value;
            break;
        }

        if (string.IsNullOrWhiteSpace(index))
        {
            return message;
        }

        // Only the Table name is used, without schema, because the query filters on
        // sys.objects.name.
        var tableName = typeof(T).GetCustomAttribute<TableAttribute>()?.Name;
        if (string.IsNullOrWhiteSpace(tableName))
        {
            return message;
        }

        var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        await using var _ = db.ConfigureAwait(false);
        var sql = @"SELECT col.[name] AS ColumnName
                    /*t.[name] AS TableName, i.[name] AS IndexName, col.[name] AS ColumnName*/
                    FROM sys.objects t
                         INNER JOIN sys.indexes i ON t.object_id = i.object_id
                         INNER JOIN sys.index_columns ic
                            ON ic.object_id = t.object_id AND ic.index_id = i.index_id
                         INNER JOIN sys.columns col
                            ON ic.object_id = col.object_id AND ic.column_id = col.column_id
                    WHERE i.[name] = @indexName AND t.[name] = @tableName";

        // Each column is shown by the Display name of the model property with the same name, plus
        // the column in brackets; with no Display name, just the column.
        var columns = (await db.QueryAsync<string>(sql, new { tableName, indexName = index }))
            .ToList()
            .Select(column => new
            {
                column,
                propertyDisplayName = typeof(T).GetProperty(column)?.GetCustomAttribute<DisplayAttribute>()?.Name
            }).Select(a => string.IsNullOrWhiteSpace(a.propertyDisplayName) ? a.column : a.propertyDisplayName + " (" + a.column + ")")
            .ToList();

        string value = string.Empty;
        // Takes the first bracketed text in the message as the duplicate values, for example "(42,
        // ABC)" gives "42, ABC".
        var valuesPattern = @"\((?<value>[^)]+)\)";
        match = Regex.Match(message, valuesPattern);
        foreach (Group group in match.Groups)
        {
            if (!group.Success || group.Name != "value")
            {
                continue;
            }

            value = group.Value;
            break;
        }

        return (@"Запрещено вставлять повторяющиеся значения для `" + string.Join(',', columns) +
               (string.IsNullOrWhiteSpace(value) ? "`." : @". Значения `" + value + @"`")).Trim();
    }
}
