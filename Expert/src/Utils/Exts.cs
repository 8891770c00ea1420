using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data;
using Expert.Controls;
using ExpertModels;
using ExpertModels.Parameters;
using FgisLibV2.Models.Bi;
using Microsoft.Data.SqlClient;
using NameCaseLib;
using Expert.Services.Interfaces;
using Expert.Models;
using Newtonsoft.Json;
using SkiaSharp;


namespace Expert.Utils;

public static class Exts
{
    /// <summary>
    /// Возвращает путь к папке AppName в папке Пользовательские -> Application Data
    /// Создаёт папку если её не существует
    /// </summary>
    /// <param name="appName"></param>
    public static string GetAppDataFolder(this string appName)
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        return path;
    }

    /// <summary>
    /// Вернуть путь к папке с запускаемым приложением
    /// </summary>
    /// <returns></returns>
    public static string GetAppExeFolder()
    {
        return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }

    public static void SetValue<T>(this T target, string propertyName, object value)
    {
        if (target == null)
        {
            return;
        }

        // The lookup is case-sensitive and uses the runtime type, so properties of a derived type
        // are found. An unknown name is silently ignored.
        var property = target.GetType().GetProperties().FirstOrDefault(f =>
            f.Name.Equals(propertyName));
        if (property == null)
        {
            return;
        }

        property.SetValue(target, value);
    }

    public static object GetValue<T>(this T target, string propertyName)
    {
        if (target != null)
        {
            var property = target.GetType().GetProperties().FirstOrDefault(f => f.Name.Equals(propertyName));
            if (property != null)
            {
                return property.GetValue(target);
            }
        }

        return null;
    }

    public static string NormalizeString(this string str)
    {
        // Lower-cases and then keeps only letters and digits, so "Ab-1 c" becomes "ab1c". A null
        // str throws.
        return new string(Array.FindAll(str.ToLowerInvariant().ToCharArray(), char.IsLetterOrDigit));
    }

    /// <summary>
    /// Выполняет код в потоке элемента управления.
    /// Если вызов идёт из другого потока, выполняет через BeginInvoke
    /// </summary>
    /// <param name="ctrl">Элемент управления</param>
    /// <param name="code">Выполняемый код</param>
    public static void SafeAction(this Control ctrl, Action code)
    {
        // BeginInvoke does not wait, so from another thread the method returns before code has
        // run, and exceptions surface on the UI thread.
        if (ctrl.InvokeRequired)
        {
            ctrl.BeginInvoke(code);
        }
        else
        {
            code();
        }
    }


    /// <summary>
    ///     AddRange for BindingList
    /// </summary>
    public static void AddRange<T>(this BindingList<T> list, IEnumerable<T> data)
    {
        if (list == null || data == null)
        {
            return;
        }

        foreach (var item in data)
        {
            list.Add(item);
        }
    }

    /// <summary>
    ///     AddRange for BindingList
    /// </summary>
    public static void AddRangeParallel<T>(this BindingList<T> list, IEnumerable<T> data)
    {
        if (list == null || data == null)
        {
            return;
        }

        // BindingList is not thread-safe, so the items are added one at a time on the calling
        // thread, in the order of data.
        list.AddRange(data);
    }

    public static DateTime Trunc(this DateTime value)
    {
        // Keeps the date but not the Kind, so the result is always DateTimeKind.Unspecified.
        return new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
    }

    public static async Task<byte[]> CompressAsync(this byte[] bytes)
    {
        using var ms = new MemoryStream();
        // The gzip stream must be disposed before ToArray, because the footer is written only on
        // dispose. Reading the buffer inside the block would give truncated data.
        using (var gz = new GZipStream(ms, CompressionLevel.Optimal))
        {
            await gz.WriteAsync(bytes);
        }
        return ms.ToArray();
    }

    public static byte[] Compress(this byte[] bytes)
    {
        using var ms = new MemoryStream();
        using (var gz = new GZipStream(ms, CompressionLevel.Optimal))
        {
            gz.Write(bytes);
        }
        return ms.ToArray();
    }

    /// <summary>
    /// Добавляет или перезаписывает ConnectTimeout в connection string.
    /// </summary>
    public static string WithConnectTimeout(this string connectionString, int seconds)
    {
        var builder = new SqlConnectionStringBuilder(connectionString)
        {
            ConnectTimeout = seconds
        };
        return builder.ConnectionString;
    }

    /// <summary>
    /// Возвращает безопасное имя файла, заменяя недопустимые символы на '_'.
    /// </summary>
    public static string ToSafeFileName(this string name)
    {
        var invalid = Path.GetInvalidFileNameChars();
        var chars = (name ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c);
        return string.Concat(chars).Trim();
    }

    public static async Task<byte[]> DecompressAsync(this byte[] bytes)
    {
        using var ms = new MemoryStream(bytes);
        using var outputStream = new MemoryStream();
        using (var decompressStream = new GZipStream(ms, CompressionMode.Decompress))
        {
            await decompressStream.CopyToAsync(outputStream);
        }
        return outputStream.ToArray();
    }

    /// <summary>
    ///     Получить все типы, помеченные атрибутом T
    /// </summary>
    /// <typeparam name="T">The type of custom attribute.</typeparam>
    public static IEnumerable<Type> GetTypesWithCustomAttribute<T>(this Assembly assembly) where T : Attribute
    {
        return assembly.GetTypes().Where(type => type.GetCustomAttributes(typeof(T), true).Length > 0);
    }

    /// <summary>
    /// Метод копирует класс copyTo из класса copyFrom
    /// </summary>
    /// <typeparam name="T">Тип класса для копирования</typeparam>
    /// <param name="copyFrom">класс источника</param>
    /// <param name="copyTo">класс назначения</param>
    public static void CopyClass<T>(this T copyFrom, T copyTo)
    {
        if (copyFrom is null || copyTo is null)
            return;

        // Properties come from the source's runtime type, so if copyTo is a different subtype of T
        // that lacks one of them, SetValue throws TargetException. Values are assigned as they
        // are, so reference-type properties end up shared between the two objects.
        var fromProperties = copyFrom.GetType().GetProperties().Where(prop => prop.CanRead && prop.CanWrite);
        foreach (var prop in fromProperties)
        {
            var value = prop.GetValue(copyFrom);
                    
            prop.SetValue(copyTo, value);
        }
    }
    

    /// <summary>
    /// Создает экземпляр соответствующего класса с учетом всех combination-параметров. Сначала пытается угодить combination-параметрам, 
    /// а затем - указанным аргументам.
    /// </summary>
    /// <param name="recordFormType">Тип формы, работающей с записями</param>
    /// <typeparam name="T">Тип модели, с которой работает форма</typeparam>
    /// <returns></returns>
    /// <exception cref="Exception">Наследуемый тип не является производным <see cref="ABaseRecordForm{T}"/></exception>
    /// <exception cref="NotImplementedException">Передано больше 3х combination-параметров</exception>
    public static ABaseRecordForm<T> CreateRecordFormInstance<T>(this Type recordFormType, params object[] args) where T : BaseModel
    {
        // IsSubclassOf is false for the base type itself, so ABaseRecordForm<T> cannot be passed
        // here; only a derived type is accepted.
        if (!recordFormType.IsSubclassOf(typeof(ABaseRecordForm<T>)))
        {
            throw new Exception($"{recordFormType.Name} не является производным от {typeof(ABaseRecordForm<T>)}");
        }
        
        // At most three arguments are supported. A null args array skips this check and is handled
        // as "no arguments" below.
        if (args is { Length : > 3 })
        {
            throw new NotImplementedException("Количество параметров для инициализации класса должно быть <= 3");
        }

        var allConstructors = recordFormType.GetConstructors();
        var zeroParamConstructors =
            allConstructors.Where(w => w.GetParameters().Length == 0).ToArray();
        var onePatameterConstructors =
            allConstructors.Where(w => w.GetParameters().Length == 1).ToArray();
        var twoPatameterConstructors =
            allConstructors.Where(w => w.GetParameters().Length == 2).ToArray();
        var threePatameterConstructors =
            allConstructors.Where(w => w.GetParameters().Length == 3).ToArray();

        // With no arguments, a parameterless constructor is tried first, then a single-parameter
        // constructor taking BaseRecordFormOptions with fresh default options. If neither exists,
        // the code falls through to the final CreateInstance call, which receives null args.
        if (args is null || args.Length == 0)
        {
            // создать простой параметр
            if (zeroParamConstructors.Any())
            {
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType);
            }

            // создать c BaseRecordFormOptions
            if (onePatameterConstructors.Any(a => a.GetParameters().Any(a2 => a2.ParameterType == typeof(BaseRecordFormOptions))))
            {
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, new BaseRecordFormOptions());
            }
        }

        
        // With three arguments, a matching three-parameter constructor is preferred. Failing that,
        // the code tries two-parameter constructors that take no options, passing args[0] and
        // args[1]; then a one-parameter constructor taking a T or an int, passing args[1]; then (T
        // or int, options), passing args[1] together with args[2] when it is options and defaults
        // otherwise. The order matters, because the first rule that matches wins.
        if (args is {Length:3})
        {
            if (threePatameterConstructors.Any())
            {
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args);   
            }
            if (twoPatameterConstructors
                .Select(c => new { c, firstParameterType = c.GetParameters().First().ParameterType })
                .Select(a => new { a, secondParameterType = a.c.GetParameters().Last().ParameterType })
                .Where(a => a.a.firstParameterType != typeof(BaseRecordFormOptions) && a.secondParameterType != typeof(BaseRecordFormOptions))
                .Select(a => a.a.firstParameterType).Any())
            {
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[0], args[1]);   
            }
            // Only the parameter type is checked here, not the runtime type of args[1]. If args[1]
            // does not fit, Activator.CreateInstance throws MissingMethodException.
            if (onePatameterConstructors.Select(c => c.GetParameters().First().ParameterType).Any(parameterType => parameterType == typeof(T) || parameterType == typeof(int)))
            {
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[1]);
            }
            if (twoPatameterConstructors
                .Select(c => new { c, firstParameterType = c.GetParameters().First().ParameterType })    
                .Select(a => new { a, secondParameterType = a.c.GetParameters().Last().ParameterType })    
                .Where(a => (a.a.firstParameterType == typeof(T) || a.a.firstParameterType == typeof(int)) && a.secondParameterType == typeof(BaseRecordFormOptions))    
                .Select(a => a.a.firstParameterType).Any())
            {
                var option = new BaseRecordFormOptions();
                if (args[2] is BaseRecordFormOptions optionArg)
                {
                    option = optionArg;
                }
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[1], option);
            }
        }
        
        
        
        // With two arguments, args[0] may be matched either by its exact runtime type or, for a
        // crud service, by assignability to IBaseCrudService<T>. Both elements are dereferenced
        // with GetType, so a null element throws NullReferenceException.
        if (args is {Length:2})
        {
            // попытка cоздать форму через конструктор экземпляр CrudService
            if (twoPatameterConstructors.Any(a => 
                                                  (a.GetParameters().First().ParameterType == args[0].GetType() || 
                                                   (typeof(IBaseCrudService<T>).IsAssignableFrom(a.GetParameters().First().ParameterType) && args[0] is IBaseCrudService<T>)) && 
                                                  a.GetParameters().Last().ParameterType == args[1].GetType()))
            {
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args);
            }
            // This covers a form whose constructor takes (service, id-or-model, options) when the
            // caller supplied only two values; default options are added as the third argument.
            if (threePatameterConstructors.Any(a => 
                    (a.GetParameters().First().ParameterType == args[0].GetType() ||
                     (typeof(IBaseCrudService<T>).IsAssignableFrom(a.GetParameters().First().ParameterType) && args[0] is IBaseCrudService<T>)) &&
                    a.GetParameters()[1].ParameterType == args[1].GetType() && a.GetParameters().Last().ParameterType == typeof(BaseRecordFormOptions)))
            {
                // попытка cоздать форму через конструктор экземпляр CrudService
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[0], args[1], new BaseRecordFormOptions());
            }

            // попытка создать форму через конструктор с параметром Id
            if (args[0].GetType() == typeof(T) || args[0] is int)
            {
                if (onePatameterConstructors.Any(a => a.GetParameters()[0].ParameterType == args[0].GetType()))
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[0]);
                } 
            }
            
            if (args[1].GetType() == typeof(T) || args[1] is int)
            {
                if (onePatameterConstructors.Any(a => a.GetParameters()[0].ParameterType == args[1].GetType()))
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[1]);
                }
                
                // попытка cоздать форму через конструктор экземпляр CrudService и новым BaseRecordFormOptions()
                if (twoPatameterConstructors.Any(a =>
                        a.GetParameters().First().ParameterType == args[1].GetType() && a.GetParameters().Last().ParameterType == typeof(BaseRecordFormOptions)))
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[1], new BaseRecordFormOptions());
                }
            }

            // When the second argument is options and the first is neither the model nor an int, a
            // one-parameter constructor for either argument is tried, and finally the
            // parameterless constructor. The options are then dropped.
            if (args[0].GetType() != typeof(T) && args[0].GetType() != typeof(int) && args[1].GetType() == typeof(BaseRecordFormOptions))
            {
                if (onePatameterConstructors.Any(a => a.GetParameters()[0].ParameterType == args[0].GetType()))
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[0]);
                }
                
                if (onePatameterConstructors.Any(a => a.GetParameters()[0].ParameterType == args[1].GetType()))
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[1]);
                }
                
                // создать простой параметр
                if (zeroParamConstructors.Any())
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType);
                }
            }
        }


        // With one argument, a constructor taking exactly that runtime type wins. Otherwise an id
        // or model is paired with default options. Options alone fall back to the parameterless
        // constructor. Any other value tries, in order: parameterless, options-only, then (service
        // or same type, options).
        if (args is { Length: 1 })
        {
            // A single null argument throws NullReferenceException here.
            Type argType = args[0].GetType();

            // пытаемся конвертировать
            if (onePatameterConstructors.Any(a =>
                    a.GetParameters().Any(a2 => a2.ParameterType == argType)))
            {
                return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[0]);
            }

            // попытка создать форму через конструктор с параметром Id
            if (argType == typeof(T) || argType == typeof(int))
            {
                if (twoPatameterConstructors.Any(a =>
                        a.GetParameters()[0].ParameterType == argType &&
                        a.GetParameters()[1].ParameterType == typeof(BaseRecordFormOptions)))
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[0], new BaseRecordFormOptions());
                }
            }
            // создать c BaseRecordFormOptions
            else if (argType == typeof(BaseRecordFormOptions))
            {
                // создать простой параметр
                if (zeroParamConstructors.Any())
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType);
                }
            }
            else
            {
                // простой способ
                if (zeroParamConstructors.Any())
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType);
                }
                // создать только с BaseRecordFormOptions
                if (onePatameterConstructors.Any(a => a.GetParameters().Any(a2 => a2.ParameterType == typeof(BaseRecordFormOptions))))
                {
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, new BaseRecordFormOptions());
                }
                
                if (twoPatameterConstructors.Any(a => 
                                                      (a.GetParameters().First().ParameterType == args[0].GetType() || 
                                                       (typeof(IBaseCrudService<T>).IsAssignableFrom(a.GetParameters().First().ParameterType) && args[0] is IBaseCrudService<T>)) && 
                                                      a.GetParameters().Last().ParameterType == typeof(BaseRecordFormOptions)))
                {
                    // попытка создать форму через конструктор экземпляр CrudService и новым BaseRecordFormOptions()
                    return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args[0], new BaseRecordFormOptions());
                }
            }
        }

        // This is reached when no rule above produced a form. CreateInstance then does its own
        // overload resolution on args and throws MissingMethodException when nothing fits.
        return (ABaseRecordForm<T>)Activator.CreateInstance(recordFormType, args);
    }

    /// <inheritdoc cref="CreateRecordFormInstance{T}(System.Type,object[])"/>
    public static ABaseRecordForm<T> CreateRecordFormInstance<T>(this Type recordFormType) where T : BaseModel
    {
        // The cast makes null bind to the params array itself, so the main overload sees args ==
        // null and not an array holding one null.
        return recordFormType.CreateRecordFormInstance<T>(null);
    }
    
    public static Type TableNameToType(this string tableName)
    {
        if (string.IsNullOrWhiteSpace(tableName))
        {
            return null;
        }

        var assembly = AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(f => f.FullName.StartsWith("ExpertModels"));
        if (assembly == null)
        {
            return null;
        }

        return assembly.GetTypes().FirstOrDefault(f =>
            f.GetCustomAttribute<TableAttribute>()?.Name == tableName);
    }

    public static string ColumnNameToPropertyName(Type type, string columnName)
    {
        if (type == null || string.IsNullOrWhiteSpace(columnName))
        {
            return null;
        }

        var propertyName = type.GetProperty(columnName);
        // Returns the Display name when the property has one, and otherwise the column name
        // unchanged, including when no such property exists.
        return propertyName?.GetCustomAttribute<DisplayAttribute>()?.Name ?? columnName;
    }


    /// <summary>
    /// Склонение персоны в род. геж. падеж
    /// </summary>
    /// <param name="personName"></param>
    /// <param name="gender"></param>
    /// <returns></returns>
    public static string PersonNameDeclensionRod(this string personName, NCL.Gender gender)
    {
        if (string.IsNullOrWhiteSpace(personName))
        {
            return null;
        }

        var it = new Ru();
        return it.QFullName(personName, NCL.Padeg.RODITLN, gender);
    }


    /// <summary>
    /// Определяет пол по ФИО
    /// </summary>
    /// <param name="personName">Полное ФИО</param>
    /// <returns></returns>
    public static NCL.Gender GetGenderByPersonName(this string personName)
    {
        if (string.IsNullOrWhiteSpace(personName))
        {
            return NCL.Gender.Null;
        }

        var it = new Ru();
        return it.DetectGender(personName);
    }

    /// <summary>
    /// Преобразует входную строку в формат Initcap или первая буква заглавная в остальных маленькие
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public static string InitCap(this string s)
    {
        if (string.IsNullOrWhiteSpace(s))
        {
            return s;
        }
        var ss = s.ToLower().Trim();
        // The string is trimmed after the whitespace check, so a padded input such as "  иВАН "
        // becomes "Иван".
        return ss.Substring(0, 1).ToUpper() + ss.Substring(1, ss.Length - 1);
    }
    
    /// <summary>
    /// Получить сокращенное ФИО
    /// </summary>
    public static string GetShortPersonName(this string name, bool familyFirst = false)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return name;
        }

        var res = new List<string>();
        // Разделяем имя по пробелам
        var tmp = name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();

        for (var i = 1; i < tmp.Length; i++)
        {
            // Преобразуем имя 
            res.Add(tmp[i].ToUpper().Substring(0, 1) + ".");
        }

        return familyFirst ? $"{tmp[0]} {string.Join("", res)}" : $"{string.Join("", res)} {tmp[0]}";
    }


    /// <summary>
    /// Получить название месяца
    /// </summary>
    /// <param name="d"></param>
    /// <param name="rod">Именительный или родительный падеж</param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static string MonthName(this DateTime d, bool rod = false)
    {
        return d.Month switch
        {
            1 => rod ? "января" : "январь",
            2 => rod ? "февраля" : "февраль",
            3 => rod ? "марта" : "март",
            4 => rod ? "апреля" : "апрель",
            5 => rod ? "мая" : "май",
            6 => rod ? "июня" : "июнь",
            7 => rod ? "июля" : "июль",
            8 => rod ? "августа" : "август",
            9 => rod ? "сентября" : "сентябрь",
            10 => rod ? "октября" : "октябрь",
            11 => rod ? "ноября" : "ноябрь",
            12 => rod ? "декабря" : "декабрь",
            _ => throw new ArgumentOutOfRangeException(nameof(d), "В году 12 месяцев"),
        };
    }

    /// <summary>
    /// Генерирует случайное отклонение в диапазоне от -delta до delta
    /// </summary>
    /// <param name="delta">Дельта случайности</param>
    /// <returns></returns>
    public static int RandomDelta(int delta)
    {
        var random = new Random();
        // Random.Next excludes its upper bound, so the result lies in [-delta, delta - 1]. A
        // negative delta makes the minimum exceed the maximum and throws
        // ArgumentOutOfRangeException.
        return random.Next(-delta, delta);
    }

    public static int RandomDelta(int delta, int step)
    {
        if (delta == 0)
        {
            return 0;
        }

        // если шаг не нужен
        if (step == 0)
        {
            return RandomDelta(delta);
        }

        // посчитаем возможные значения
        var pool = new List<int>();
        var bigger = delta;
        var smaller = -delta;
        while (smaller <= bigger)
        {
            pool.Add(smaller);
            smaller += step;
        }

        var random = new Random();
        var index = random.Next(0, pool.Count);

        return pool[index];
    }

    /// <summary>
    /// Генерирует отклонение для округления
    /// </summary>
    /// <param name="delta"></param>
    /// <param name="fraction">Точность округления</param>
    /// <returns></returns>
    public static decimal RandomDelta(decimal delta, int fraction = 0)
    {
        // генерим случайное значение из диапазона
        var random = new Random();
        var delDouble = Convert.ToDouble(delta);
        // NextDouble is in [0, 1), so the value lies in [-delta, delta) before rounding to the
        // given number of decimal places. For example, delta 2 and draw 0.75 give 0.75 * 4 - 2 =
        // 1.
        return Convert.ToDecimal(Math.Round(random.NextDouble() * (delDouble - (-delDouble)) + (-delDouble), fraction));
    }


    /// <summary>
    /// Случайное значения дельты по шагу. 
    /// </summary>
    /// <param name="delta"></param>
    /// <param name="step">должен быть  положительным числом, иначе ничего не делает и вызывает <see cref="RandomDelta(decimal, int)"/>/></param>
    /// <param name="fraction"></param>
    /// <param name="useNegative"></param>
    /// <returns></returns>
    public static decimal RandomDelta(decimal delta, decimal step, int fraction = 0, bool useNegative = true)
    {
        if (delta == decimal.Zero)
        {
            return decimal.Zero;
        }

        // если шаг не нужен
        if (step == decimal.Zero)
        {
            return RandomDelta(delta, fraction);
        }

        // посчитаем возможные значения
        var pool = new List<decimal>();
        var bigger = delta - step;
        // The first value is added only after one step, so the pool never contains the lower bound
        // itself. For example, delta 1, step 0.5 and useNegative set give bigger 0.5 and the pool
        // -0.5, 0, 0.5, 1. With useNegative false the pool is 0.5 and 1. A negative step never
        // ends the loop.
        var smaller = useNegative ? -delta : decimal.Zero;
        while (smaller <= bigger)
        {
            smaller += step;
            pool.Add(smaller);
        }

        var random = new Random();
        var index = random.Next(0, pool.Count);
        
        return pool[index];
    }

        
    /// <summary>
    /// Получить атрибут для элемента перечислений <see cref="Enum"/>
    /// </summary>
    /// <typeparam name="TAttribute">Тип атрибута</typeparam>
    /// <param name="value">Элемент перечисления</param>
    /// <returns></returns>
    public static TAttribute? GetAttribute<TAttribute>(this Enum value) where TAttribute : Attribute
    {
        var type = value.GetType();
        // Combined flag values or undefined numbers have no name, so null is returned.
        // SingleOrDefault throws if the member carries the attribute more than once.
        var name = Enum.GetName(type, value);
        if (name == null)
        {
            return null;
        }

        return type.GetField(name)?
            .GetCustomAttributes(false)
            .OfType<TAttribute>()
            .SingleOrDefault();
    }

    /// <summary>
    /// Повернуть изображение на заданный угол. Перезапись в формате JPEG.
    /// </summary>
    public static void RotateImage(this string filename, double angle)
    {
        // Загружаем исходное изображение
        using var inputStream = new MemoryStream(File.ReadAllBytes(filename));
        using var originalBitmap = SKBitmap.Decode(inputStream);
        // Вычисляем размер нового изображения после поворота
        var radians = Math.PI * angle / 180;
        // The absolute values give the bounding box of the rotated rectangle. For example, 100x50
        // at 90 degrees becomes about 50x100, and at 45 degrees both sides become about 106.
        var sin = (float)Math.Abs(Math.Sin(radians));
        var cos = (float)Math.Abs(Math.Cos(radians));

        var width = originalBitmap.Width;
        var height = originalBitmap.Height;

        var newWidth = (int)(cos * width + sin * height);
        var newHeight = (int)(cos * height + sin * width);

        // Создаём новое изображение для повернутого содержимого
        var rotatedBitmap = new SKBitmap(newWidth, newHeight);

        using (var canvas = new SKCanvas(rotatedBitmap))
        {
            // The new bitmap is cleared to transparent first, so the corners left uncovered by the
            // rotation start empty before JPEG encoding.
            canvas.Clear();

            // Применяем трансформацию: перемещаем в центр, поворачиваем и возвращаем обратно
            canvas.Translate(newWidth / 2, newHeight / 2);
            canvas.RotateDegrees((float)angle);
            canvas.Translate(-width / 2, -height / 2);

            // Рисуем исходное изображение на холсте
            canvas.DrawBitmap(originalBitmap, new SKPoint(0, 0));
        }

        // Записываем обновленное изображение в файл
        using var output = SKImage.FromBitmap(rotatedBitmap);
        using var data = output.Encode(SKEncodedImageFormat.Jpeg, 100); // качество JPEG
        // FileMode.OpenOrCreate does not truncate, so if the new JPEG is shorter than the old
        // file, bytes of the old file remain after it.
        using var outputStream = File.Open(filename, FileMode.OpenOrCreate);
        data.SaveTo(outputStream);
    }
         
    /// <summary>
    /// Метод вызывает утилиту, которая преобразует pdf в excel
    /// </summary>
    /// <param name="pdfFilename"></param>
    /// <param name="excelFilename"></param>
    /// <exception cref="Exception"></exception>
    public static void PdfToExcel(string pdfFilename, string excelFilename)
    {
        var filename = Path.Combine(Program.ExeFolder, "utilities", "pdftoexcel", "PdfToExcelUtil.exe");

        // проверить есть ли файл утилиты
        if (!File.Exists(filename))
        {
            throw new Exception("Утилита преобразования pdf в excel не найдена по пути " + filename);
        }

        // запускаем утилиту, которая сформирует excal
        var process = new System.Diagnostics.Process
        {
            StartInfo =
            {
                UseShellExecute = false,
                FileName = filename,
                CreateNoWindow = true
            }
        };
        // ArgumentList quotes each path separately, so paths containing spaces reach the utility
        // as single arguments.
        process.StartInfo.ArgumentList.Add(pdfFilename ?? string.Empty);
        process.StartInfo.ArgumentList.Add(excelFilename ?? string.Empty);
        process.Start();
        // Blocks the calling thread until the external utility exits. Its exit code is not
        // inspected.
        process.WaitForExit();
    }

    /// <summary>
    /// Проверка, есть ли свойство в классе. Регистр не важен. 
    /// </summary>
    public  static bool IsPropertyExists(this Type type, string propertyName)
    {
        if (type == null)
        {
            return false;
        }
        
        return type.GetProperties().Any(f => f.Name.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Enum скрыт в UI
    /// </summary>
    public static bool IsBrowsableFalse(this Enum enumValue)
    {
        var v = enumValue.GetType().GetField(enumValue.ToString())?.GetCustomAttribute<BrowsableAttribute>();
        return v is { Browsable: false };
    }

    /// <summary>
    /// Добавляет или перезаписывает значения по ключу в словаре
    /// </summary>
    /// <param name="d"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void AddOrUpdate(this Dictionary<string, object> d, string key, object value)
    {
        if (d == null)
        {
            return;
        }
        
        if (d.ContainsKey(key))
        {
            d[key] = value;    
        }
        else
        {
            d.Add(key, value);
        }
    }

        
    private static bool ContainsCyrillic (string text) {
        return text.Any(IsCyrillic);
    }

    private static bool IsCyrillic (char ch) {
        // Covers the basic Russian alphabet А..я (U+0410 to U+044F) plus Ё and ё, which lie
        // outside that range.
        return (ch >= '\u0410' && ch <= '\u044F') || ch == '\u0401' || ch == '\u0451';
    }

    /// <summary>
    /// Транслитерация строки с русского на английский путем замены схожих символов
    /// </summary>
    /// <param name="input">Входная строка для транслитерации</param>
    /// <param name="throwException"></param>
    /// <param name="isVin"></param>
    /// <returns>Транслитерированная строка</returns>
    public static string Transliterate(this string input, bool throwException = true, bool isVin = false)
    {
        if (string.IsNullOrEmpty(input))
            return string.Empty;

        // Словарь соответствий русских букв и их английских аналогов
        var russianToEnglish = new (char russian, char english)[]
        {
            ('А', 'A'), ('а', 'a'), // А -> A
            ('В', 'B'), ('в', 'b'), // В -> B
            ('Е', 'E'), ('е', 'e'), // Е -> E
            ('К', 'K'), ('к', 'k'), // К -> K
            ('М', 'M'), ('м', 'm'), // М -> M
            ('Н', 'H'), ('н', 'h'), // Н -> H
            ('О', 'O'), ('о', 'o'), // О -> O
            ('Р', 'P'), ('р', 'p'), // Р -> P
            ('С', 'C'), ('с', 'c'), // С -> C
            ('Т', 'T'), ('т', 't'), // Т -> T
            ('У', 'Y'), ('у', 'y'), // У -> Y
            ('Х', 'X'), ('х', 'x') // Х -> X
        };

        // Создаем словарь для быстрого поиска
        var translitDictionary = new Dictionary<char, char>();
        foreach (var pair in russianToEnglish)
        {
            translitDictionary[pair.russian] = pair.english;
        }

        var result = new StringBuilder(input.Length);

        foreach (var ch in input)
        {
            // Проверяем, есть ли символ в словаре транслитерации
            if (translitDictionary.TryGetValue(ch, out var translation))
            {
                result.Append(translation);
            }
            else
            {
                // Если символа нет в словаре, оставляем как есть
                result.Append(ch);
            }
        }

        var res = result.ToString();
        if (isVin)
        {
            // For VIN mode, O/o becomes 0 and I/i becomes 1 after transliteration, so a Cyrillic О
            // is first mapped to Latin O and then to 0.
            res = res.Replace("O", "0").Replace("o", "0");
            res = res.Replace("I", "1").Replace("i", "1");
        }
        
        // Any Cyrillic left over, that is, letters not in the table above, either throws or makes
        // the method return the trimmed original input with no substitution at all.
        if (ContainsCyrillic(res))
        {
            if (throwException)
            {
                throw new Exception($"В строке '{res}' есть русские символы");
            }

            return input.Trim();
        }
        
        return res;
    }
        
    /// <summary>
    /// Валидация ОГРН
    /// </summary>
    /// <param name="ogrn">ОГРН</param>
    /// <returns></returns>
    public static bool ValidateOgrn(this string ogrn)
    {
        // Проверяем что ОГРН состоит только из цифр и имеет 13 (ОГРН) или 15 (ОГРНИП) символов
        if ((ogrn.Length != 13 && ogrn.Length != 15) || !long.TryParse(ogrn, out _)) return false;

        var len = ogrn.Length;
        // Вычленяем число без последнего символа
        var mainNumber = long.Parse(ogrn[..(len - 1)]);
        // Вычленяем последний символ
        var lastSymbol = int.Parse(ogrn[^1..]);
        // Делим число без последнего символа на 11 или 13 (для ОГРНИП), остаток от деления на 11 или на 13 также делим на 10 и берем остаток 
        var mod = (int)(mainNumber % (len == 13 ? 11 : 13)) % 10;
        // Если полученное число равняется последнему символу - номер верный
        return lastSymbol == mod;
    }

    /// <summary>
    /// Валидация ИНН
    /// </summary>
    /// <param name="inn"></param>
    public static bool ValidateInn(this string inn)
    {
        // Only the length picks the branch, so a 10-character string goes to the legal-entity
        // rule, a 12-character string goes to the individual rule, and any other length, including
        // empty, gives false. A null argument throws.
        if (inn.Length == 10)
        {
            // ИНН для юрлица
            return ValidateInnForLegalEntity(inn);
        }
        else if (inn.Length == 12)
        {
            // ИНН для физлица
            return ValidateInnForIndividual(inn);
        }

        return false;
    }
        
    private static bool ValidateInnForLegalEntity(string inn)
    {
        // Проверяем что ИНН состоит только из цифр
        if (!long.TryParse(inn, out _)) return false;

        // Весовые коэффициенты для вычисления контрольной суммы
        int[] coefficients = [2, 4, 10, 3, 5, 9, 4, 6, 8];

        // Умножаем каждый символ кроме последнего на соответствующий весовой коэффициент
        var sum = 0;
        // Only the first nine digits are weighted, and the tenth is the check digit compared on
        // the return line.
        for (var i = 0; i < 9; i++)
        {
            sum += (inn[i] - '0') * coefficients[i];
        }

        // Контрольная сумма равна остатку от деления на 11, затем на 10
        return sum % 11 % 10 == inn[9] - '0';
    }

    private static bool ValidateInnForIndividual(string inn)
    {
        // Проверяем что ИНН состоит только из цифр
        if (!long.TryParse(inn, out _)) return false;
        
        // Весовые коэффициенты для вычисления контрольных сумм
        int[] firstCoefficients = [7, 2, 4, 10, 3, 5, 9, 4, 6, 8];
        int[] secondCoefficients = [3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8];

        // Вычисляем контрольные суммы умножая каждый символ на соответствующий весовой коэффициент
        var sum1 = 0;
        var sum2 = 0;
        // The first check digit is computed over digits 0 to 9 and must equal digit 10. The second
        // is computed over digits 0 to 10, which includes the first check digit, and must equal
        // digit 11. Both must hold for the number to be accepted.
        for (var i = 0; i < 10; i++) sum1 += (inn[i] - '0') * firstCoefficients[i];
        for (var i = 0; i < 11; i++) sum2 += (inn[i] - '0') * secondCoefficients[i];

        // Берем остатки от деления на 11, затем еще на 10 для получения контрольных цифр
        var controlDigit1 = sum1 % 11 % 10;
        var controlDigit2 = sum2 % 11 % 10;

        // Проверяем что контрольные суммы соответствуют двум последним цифра инн
        return controlDigit1 == inn[10] - '0' && controlDigit2 == inn[11] - '0';
    }

    public static bool IsCommitted(this ExpertModels.BaseDocModel? payload)
    {
        if (payload == null)
        {
            return false; 
        }
           
        return payload.HeaderId.HasValue;
    }
    
    /// <summary>
    /// Метод возвращает десериализованные данные реквизита
    /// </summary>
    public static object? DeserializeValue(this BaseEntityParameterModel d)
    {
        if (d.Value == null)
        {
            return null;
        }

        // Value is converted to text and then parsed as JSON, so a string parameter must be stored
        // JSON-quoted; a bare word fails and is rethrown below.
        var str = Convert.ToString(d.Value);
            
        if (string.IsNullOrWhiteSpace(str))
        {
            return null;
        }
            
        try
        {
            // отвязываем связь Value с UI. Каждый реквизит возвращает копию. Если это 
            // ссылочный тип, тогда возникает ошибка хранения в БД, 
            // так как типы данных в Value - ссылочные и хранятся как link
            object res = d.ParameterType switch
            {
                ParameterType.Строка => JsonConvert.DeserializeObject<string>(str),
                ParameterType.Число => JsonConvert.DeserializeObject<decimal?>(str),
                // do not JsonConvert.DeserializeObject<DateTime>
                // JSON date must be in yyyy-MM-ddTHH:mm:ss.FFFFFFF format: '2023-05-16T10:51:47.838'
                ParameterType.Дата => JsonConvert.DeserializeObject<DateTime?>(str),
                _ => JsonConvert.DeserializeObject<string>(str)
            };
            return res;
        }
        catch (Exception e)
        {
            throw new Exception($"Не удалось преобразовать значение реквизита {d.ParameterName} #{d.ParameterId} из json. " +
                                $"Проверьте настройки реквизитов. \r\n{e.Message}", e);
        }
    }

    /// <summary>
    /// Метод сериализует данные реквизита
    /// </summary>
    public static object ConvertValue(this BaseEntityParameterModel d)
    {
        try
        {
            // Convert.ToDecimal and Convert.ToDateTime use the current culture for strings. A null
            // Value gives 0 or DateTime.MinValue rather than null, and an empty string for the
            // string types.
            return d.ParameterType switch
            {
                ParameterType.Строка => Convert.ToString(d.Value),
                ParameterType.Число => Convert.ToDecimal(d.Value),
                ParameterType.Дата => Convert.ToDateTime(d.Value),
                _ => Convert.ToString(d.Value)
            };
        }
        catch (Exception e)
        {
            throw new Exception($"Не удалось преобразовать значение реквизита {d.ParameterName} #{d.ParameterId} в json. " +
                                $"Проверьте настройки реквизитов. \r\n{e.Message}", e);
        }
    }

    /// <summary>
    /// Получить имя временного файла с расширением в папке temp пользователя
    /// </summary>
    /// <param name="ext">Без точки</param>
    /// <returns>Полный путь временного файла</returns>
    public static string GetTempFilename(string ext)
    {
        // The file is not created; only a unique path is returned.
        return Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.{ext}");
    }

    public static string? RuInitcap(this string? str)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            return str;
        }

        // ToTitleCase capitalises every word, and the lower-casing first makes it apply to
        // all-caps input too; for example, "ИВАНОВ ИВАН" becomes "Иванов Иван".
        return new CultureInfo("ru-RU").TextInfo.ToTitleCase(str.ToLower());
    }

    /// <summary>
    /// Сливает опции поиска: сервис, скрытые поля <see cref="BaseSearchLookUpEditOptions{T}.Hidden"/>,
    /// ведущее свойство и сортировку. Если <paramref name="org"/> не задан, возвращает <paramref name="merge"/>
    /// </summary>
    /// <param name="org">С каким объектом установка предыдущих опций</param>
    /// <param name="merge">С каким объектом объединяются опции</param>
    /// <typeparam name="T"><inheritdoc cref="BaseSearchLookUpEditOptions{T}"/></typeparam>
    /// <returns></returns>
    public static BaseSearchLookUpEditOptions<T> MergeHiddenCrudLeadOrder<T>(
        this BaseSearchLookUpEditOptions<T> org,
        BaseSearchLookUpEditOptions<T> merge) where T : BaseModel
    {
        // если оба были  null, то и объединение должно быть null
        if (org == null && merge == null)
        {
            return null;
        }

        if (org == null)
        {
            return merge;
        }

        if (merge == null)
        {
            return org;
        }

        // org is modified in place and returned. Its own crud service, lead property and sort
        // entries take priority, and merge only fills gaps or adds missing keys and hidden fields.
        org.CrudService ??= merge.CrudService;
        if (merge.Hidden is {Count: > 0})
        {
            org.Hidden ??= new();
            foreach (var h in merge.Hidden.Where(h => !org.Hidden.Contains(h)))
            {
                org.Hidden.Add(h);
            }
        }

        if (string.IsNullOrWhiteSpace(org.LeadPropertyName))
        {
            org.LeadPropertyName = merge.LeadPropertyName;
        }

        if (merge.Sort is not null && merge.Sort.Any())
        {
            org.Sort ??= new();
            foreach (var s in merge.Sort.Where(s => !org.Sort.ContainsKey(s.Key)))
            {
                org.Sort.Add(s.Key, s.Value);
            }
        }
            
        return org;
    }

    public static bool HasRight(this HashSet<UserType> list, UserType userType)
    {
        if (list == null || list.Count == 0)
        {
            return false;
        }

        return list.Contains(userType);
    }
    
    public static bool HasRight(this UserModel user, UserType userType)
    {
        return user != null && HasRight(user.Roles, userType);
    }
    
    public static bool HasRight(this UserModel user, HashSet<UserType> userTypes)
    {
        // user.Roles is assumed not to be null here, unlike the set-based overload, which checks
        // for null.
        if (user == null || user.Roles.Count == 0)
        {
            return false;
        }

        return user.Roles.Any(userTypes.Contains);
    }

    public static string GetDisplayName(this System.Enum value)
    {
        var name = value.GetType().GetField(value.ToString());
        return name?.GetCustomAttribute<DisplayAttribute>()?.Name ?? value.ToString();
    }

    /// <summary>
    /// Определяет тип заказчика из заявления
    /// </summary>
    public static ConsumerBiType GetConsumerBiType(this FgisDocClaimModel claim)
    {
        ArgumentNullException.ThrowIfNull(claim);
        
        if (claim.ClaimType is ClaimType.ЗаявкаФизическогоЛица or ClaimType.ЗаявкаФизическогоЛицаИспытания)
        {
            return ConsumerBiType.ФизЛицо;
        }
        
        if (claim.ClaimType is ClaimType.ЗаявкаЮридическогоЛица or ClaimType.ЗаявкаЮридическогоЛицаИспытания)
        {
            // Ogrn is trimmed and its length decides the type: 15 characters means an individual
            // entrepreneur and 13 means a legal entity. A null Ogrn throws NullReferenceException,
            // and any other length falls through to the exception below.
            if (claim.Ogrn.Trim().Length == 15)
            {
                return ConsumerBiType.ИП;
            }

            if (claim.Ogrn.Trim().Length == 13)
            {
                return ConsumerBiType.ЮрЛицо;
            }
        }

        throw new ArgumentOutOfRangeException($"Для типа заявки {claim.ClaimType:G} и ОГРН {claim.Ogrn} не удалось определить ФГИС тип заказчика");
    }
    /// <summary>
    /// string.Replace with a comparison (net48 has only the ordinal form): every occurrence of
    /// oldValue, compared as given, is replaced.
    /// </summary>
    public static string Replace(this string str, string oldValue, string? newValue, StringComparison comparison)
    {
        var sb = new StringBuilder();
        var start = 0;
        int index;
        while ((index = str.IndexOf(oldValue, start, comparison)) >= 0)
        {
            sb.Append(str, start, index - start).Append(newValue);
            start = index + oldValue.Length;
        }
        return sb.Append(str, start, str.Length - start).ToString();
    }
}
