/*
 * Turns each check's Expression, a block of C# statements, into a compiled class DynamicCode with
 * one Execute(RoslynCheckEvalModel) method, and runs that method by reflection.
 * EnsureAssemblyFileAsync caches the compiled bytes as a file under
 * Program.DataFolder/check_assemblies, named by check Id and VersionSeq. LoadAssemblyAsync reads
 * that file back and loads it from bytes. ExecuteCode then creates DynamicCode, calls Execute and
 * turns its failures into the project's own exceptions. Compilation happens only when the cached
 * file is missing.
 */
using ExpertModels;
using Expert.Utils;
using System.IO;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Scripting;

namespace Expert.Services;

public class RoslynCheckDocService
{
    public const string CodeFolderName = "check_assemblies";

    public static byte[] CheckAndCompileCode(string payload, string add = "")
    {
        // The check text is pasted as the body of Execute. If it never returns, the trailing
        // return gives an empty string. Doubled braces stand for literal braces inside the
        // interpolated string.
        var script = CSharpScript.Create<string>($@"
    using System;
    using ExpertModels;

    public class DynamicCode
    {{
        public object Execute(ExpertModels.RoslynCheckEvalModel payload)
        {{
            {payload}

            return """";
        }}
    }}
",
        ScriptOptions.Default.WithReferences(typeof(BaseModel).Assembly),
        typeof(RoslynCheckEvalModel));

        var compilation = script.GetCompilation();

        // Проверка компиляции
        using var ms = new MemoryStream();
        // Compiles into memory first, so a broken check leaves no file behind. The output assembly
        // name carries the current file time.
        var compileResult = compilation.Emit(ms,
            options: new EmitOptions(outputNameOverride: $"DynCode_{DateTime.Now.ToFileTimeUtc()}"));

        // On success the whole stream content is the assembly image that EnsureAssemblyFileAsync
        // writes to disk.
        if (compileResult.Success)
        {
            ms.Seek(0, SeekOrigin.Begin);
            return ms.ToArray();
        }

        // After a failed emit, Compile returns the script's diagnostics. Their messages are joined
        // into one exception, tagged with the add label, for example "DocType #Id" when called
        // from EnsureAssemblyFileAsync.
        var diagnostics = script.Compile();

        var allErrors = string.Join("\r\n", diagnostics.Select(s => s.GetMessage()).ToList());
        if (!string.IsNullOrWhiteSpace(allErrors))
            throw new Exception($"Ошибки в коде ({add}):\r\n{allErrors}");

        if (!compileResult.Success)
            throw new Exception("Неизвестная ошибка при компиляции кода");

        return null!;
    }

    /// <summary>
    /// Returns null when the file does not exist, instead of throwing.
    /// </summary>
    public static object RoslynExecuteCode(string filename, RoslynCheckEvalModel payload)
    {
        if (!File.Exists(filename))
            return null!;

        var assemblyBytes = File.ReadAllBytes(filename);
        var assembly = Assembly.Load(assemblyBytes);

        // Получаем тип и метод
        var type = assembly.GetTypes().FirstOrDefault(f => f.Name == "DynamicCode");
        // Execute is an instance method, so an object of DynamicCode is created first through its
        // parameterless constructor.
        var instance = Activator.CreateInstance(type!);
        return type!.InvokeMember("Execute", BindingFlags.InvokeMethod, null, instance, [payload])!;
    }

    public static object RoslynExecuteCode(byte[] bytes, RoslynCheckEvalModel payload)
    {
        var assembly = Assembly.Load(bytes);

        // Получаем тип и метод
        var type = assembly.GetTypes().FirstOrDefault(f => f.Name == "DynamicCode");
        var instance = Activator.CreateInstance(type!);
        return type!.InvokeMember("Execute", BindingFlags.InvokeMethod, null, instance, [payload])!;
    }

    /// <summary>
    /// Unlike the two RoslynExecuteCode overloads, this throws clear errors when DynamicCode is
    /// absent and maps what the check code throws.
    /// </summary>
    public static object ExecuteCode(Assembly assembly, RoslynCheckEvalModel payload, CheckDocModel check)
    {
        var type = assembly.GetTypes().FirstOrDefault(f => f.Name == "DynamicCode")
            ?? throw new InvalidOperationException("Тип DynamicCode не найден в сборке.");
        var instance = Activator.CreateInstance(type)
            ?? throw new InvalidOperationException("Не удалось создать экземпляр DynamicCode.");
        try
        {
            return type.InvokeMember("Execute", BindingFlags.InvokeMethod, null, instance, [payload])!;
        }
        catch (TargetInvocationException e)
        {
            // InvokeMember wraps exceptions from Execute in TargetInvocationException, so the
            // inner exception is what the check actually threw.
            var ex = e.InnerException ?? e;
            Program.Log.Error(ex);
            if (ex is ParametersWarningException)
                throw ex;

            // A failed check is re-raised with the check's Name prepended, so the user sees which
            // check rejected the document.
            if (ex is DocCheckException)
                throw new DocCheckException($"Документ не прошел проверку: {check.Name}\r\n" + ex.Message);

            // Any other error keeps the original exception as inner and adds its message and stack
            // trace to the text.
            throw new Exception("Ошибка выполнения динамического кода " + ex.Message + "\r\n" + ex.StackTrace!, ex);
        }
    }

    /// <summary>
    /// Локальное имя файла сборки проверки: только по ключу и версии.
    /// </summary>
    private static string GetAssembyName(CheckDocModel checkDoc) => $"dyn_{checkDoc.Id}_v{checkDoc.VersionSeq}.code";

    /// <summary>
    /// The cache key is only Id and VersionSeq. An existing file with that name is returned as is,
    /// and Expression is compiled only when no such file exists.
    /// </summary>
    private static async Task<string> EnsureAssemblyFileAsync(CheckDocModel checkDoc)
    {
        var dataFolder = Path.Combine(Program.DataFolder, CodeFolderName);
        if (!Directory.Exists(dataFolder))
            Directory.CreateDirectory(dataFolder);
        var assemblyFilename = Path.Combine(dataFolder, GetAssembyName(checkDoc));
        if (File.Exists(assemblyFilename))
            return assemblyFilename;

        var bytes = CheckAndCompileCode(checkDoc.Expression, $"{checkDoc.DocType:G} #{checkDoc.Id}");
        await File.WriteAllBytesAsync(assemblyFilename, bytes);
        return assemblyFilename;
    }

    /// <summary>
    /// Заполняет локальную папку check_assemblies скомпилированным кодом проверок.
    /// Без переданного списка берутся все активные проверки.
    /// </summary>
    public static async Task EnsureAssembliesAsync(List<CheckDocModel> checkDocs = null!)
    {
        // A null list means all checks with IsActive = 1 are read from the database.
        checkDocs ??= await UiExts.GetCrudService<CheckDocModel>().GetListAsync(" IsActive = 1 ");

        foreach (var checkDoc in checkDocs)
            await EnsureAssemblyFileAsync(checkDoc);
    }

    /// <summary>
    /// Загружает код проверки из локального файла.
    /// </summary>
    public static async Task<RoslynLoadedAssembly> LoadAssemblyAsync(CheckDocModel checkDoc)
    {
        var filename = await EnsureAssemblyFileAsync(checkDoc);
        var assemblyBytes = await File.ReadAllBytesAsync(filename);
        // Код проверки компилируется против ExpertModels, который уже загружен в домене; сборка
        // грузится из байтов (файл не блокируется), зависимость разрешается в загруженную сборку.
        var loadedAssembly = Assembly.Load(assemblyBytes);
        // The wrapper's Dispose does nothing, so the loaded assembly stays in the process.
        return new RoslynLoadedAssembly(loadedAssembly);
    }

    public static void CollectUnloadedAssemblies()
    {
        // The second collection reclaims objects whose finalizers ran during the wait.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    /// <summary>
    /// Только заполняет файлы сборок проверок, не загружая их.
    /// </summary>
    public static async Task LoadAssembliesAsync(List<CheckDocModel> checkDocs = null!) => await EnsureAssembliesAsync(checkDocs);

    public static async Task PreloadAsync()
    {
        // Failures are logged and swallowed, so a broken check does not stop the caller of the
        // preload. Such a check is compiled again, and fails again, on its next load.
        try { await LoadAssembliesAsync(); } catch (Exception e) { Program.Log.Error(e); }
    }
}

/// <summary>
/// Результат загрузки проверки (сборка кода проверки).
/// </summary>
public sealed class RoslynLoadedAssembly : IDisposable
{
    public Assembly Assembly { get; }

    /// <summary>
    /// Only code in this assembly can create the wrapper, through LoadAssemblyAsync.
    /// </summary>
    internal RoslynLoadedAssembly(Assembly assembly)
    {
        Assembly = assembly;
    }

    /// <summary>
    /// net48 cannot unload an assembly from the application domain, so there is nothing to release.
    /// </summary>
    public void Dispose() { }
}
