/*
 * Turns a parameter's C# expression text into an assembly and runs it through reflection.
 * CheckAndCompileCode places the text in the body of DynamicCode.Execute and emits the assembly
 * bytes. EnsureAssemblyFileAsync caches those bytes as one file per parameter id and version under
 * the data folder, and EnsureAssembliesAsync, LoadAssembliesAsync and PreloadAsync fill that cache
 * in bulk. LoadAssemblyAsync and the RoslynExecuteCode overloads load bytes with Assembly.Load.
 * ExecuteCode and RoslynExecuteCode find DynamicCode by simple name, create an instance and invoke
 * Execute with a RoslynEvalModel.
 */
using Expert.Utils;
using ExpertModels;
using ExpertModels.Parameters;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Scripting;
using System.Diagnostics;
using System.Reflection;

namespace Expert.Services;

public static class RoslynCodeService
{
    public const string CodeFolderName = "assemblies";

    /// <summary>
    /// The payload is pasted verbatim as statements inside Execute, so it may return any object,
    /// and if it falls through, the trailing return yields an empty string. The add text only
    /// labels the error message. On success the emitted assembly bytes are returned; on failure
    /// every diagnostic message is thrown, joined by CRLF.
    /// </summary>
    public static byte[] CheckAndCompileCode(string payload, string add = "")
    {
        // Referencing the ExpertModels assembly lets the pasted code use model types, and
        // RoslynEvalModel is also passed as the script globals type.
        var scriptOptions = ScriptOptions.Default
            .WithReferences(typeof(BaseModel).Assembly);
        var script = CSharpScript.Create<string>($@"
    using System;
    using ExpertModels;

    public class DynamicCode
    {{
        public object Execute(ExpertModels.RoslynEvalModel payload)
        {{
            {payload}

            return """";
        }}
    }}
", scriptOptions, typeof(RoslynEvalModel));

        var compilation = script.GetCompilation();

        using var ms = new MemoryStream();
        // The output name is built from the current file time, so each emit gets its own assembly
        // name.
        var emitResult = compilation.Emit(ms, options: new EmitOptions(outputNameOverride: $"DynCode_{DateTime.Now.ToFileTimeUtc()}"));
        if (emitResult.Success)
        {
            ms.Seek(0, SeekOrigin.Begin);
            var bytes = ms.ToArray();
            return bytes;
        }
        else
        {
            // On failure the script is compiled again only to collect its diagnostics; if none
            // carry text, the generic compile-error exception is thrown instead.
            var diagnostics = script.Compile();
            var rv = string.Join("\r\n", diagnostics.Select(s => $"{s.GetMessage()}").ToList());
            if (!string.IsNullOrWhiteSpace(rv))
            {
                throw new Exception("Ошибки в коде (" + add + "):\r\n" + rv);
            }

            if (!emitResult.Success)
            {
                throw new Exception("Неизвестная ошибка при компиляции кода");
            }

            return null;
        }
    }

    /// <summary>
    /// Returns null when the file does not exist; otherwise it loads the file's bytes and calls
    /// Execute the same way as the byte-array overload.
    /// </summary>
    public static object RoslynExecuteCode(string filename, RoslynEvalModel payload)
    {
        if (File.Exists(filename))
        {
            var bytes = File.ReadAllBytes(filename);
            var pluginAssembly = Assembly.Load(bytes);
            // The type is matched by its simple Name only, so any enclosing type or namespace of
            // the class is ignored.
            var type = pluginAssembly.GetTypes().FirstOrDefault(f => f.Name == "DynamicCode");
            var instance = Activator.CreateInstance(type);
            var rv = type.InvokeMember("Execute", BindingFlags.InvokeMethod, null, instance, [payload]);
            return rv;
        }

        return null;
    }

    public static object RoslynExecuteCode(byte[] bytes, RoslynEvalModel payload)
    {
        var pluginAssembly = Assembly.Load(bytes);
        var type = pluginAssembly.GetTypes().FirstOrDefault(f => f.Name == "DynamicCode");
        var instance = Activator.CreateInstance(type);
        var rv = type.InvokeMember("Execute", BindingFlags.InvokeMethod, null, instance, [payload]);
        return rv;
    }

    public static object ExecuteCode(Assembly assembly, RoslynEvalModel payload)
    {
        var type = assembly.GetTypes().FirstOrDefault(f => f.Name == "DynamicCode");
        if (type == null)
            throw new InvalidOperationException("Тип DynamicCode не найден в сборке.");

        var instance = Activator.CreateInstance(type);
        if (instance == null)
            throw new InvalidOperationException("Не удалось создать экземпляр DynamicCode.");

        try
        {
            // Reflection wraps exceptions from Execute in TargetInvocationException. The catch
            // unwraps it, logs the inner error, rethrows ParametersWarningException unchanged and
            // wraps every other exception with its message and stack trace.
            return type.InvokeMember("Execute", BindingFlags.InvokeMethod, null, instance, [payload]);
        }
        catch (TargetInvocationException ex)
        {
            var e = ex.InnerException ?? ex;
            Program.Log.Error(e);
            if (e is ParametersWarningException)
                throw e;
            throw new Exception("Ошибка выполнения динамического кода " + e.Message + "\r\n" + e.StackTrace, e);
        }
    }

    private static string GetAssembyName(ParameterModel parameter)
    {
        // The name is keyed by id and version: for example, Id 12 and VersionSeq 3 give
        // dyn_12_v3.code. A new version therefore compiles to a new file, while older files stay
        // in the folder.
        return $"dyn_{parameter.Id}_v{parameter.VersionSeq}.code";
    }

    private static async Task<string> EnsureAssemblyFileAsync(ParameterModel parameter)
    {
        var codeFolder = Path.Combine(
            Program.DataFolder,
            CodeFolderName);

        if (!Directory.Exists(codeFolder))
            Directory.CreateDirectory(codeFolder);

        var assemblyFilename = Path.Combine(
            codeFolder,
            GetAssembyName(parameter));

        // An existing file is reused without recompiling, so changed expression text only takes
        // effect once VersionSeq changes.
        if (File.Exists(assemblyFilename))
            return assemblyFilename;

        // CheckAndCompileCode throws on compile errors, so no file is written for code that fails
        // to compile.
        var bytes = CheckAndCompileCode(
            parameter.Expression,
            $"{parameter.Name} #{parameter.Id}");

        await File.WriteAllBytesAsync(assemblyFilename, bytes);
        return assemblyFilename;
    }

    public static async Task EnsureAssembliesAsync(
        List<ParameterModel> calcParameters = null)
    {
        // When no list is given, every active parameter whose Source is Вычисляемый is loaded.
        if (calcParameters == null)
        {
            var calcService = new ParametersService();
            calcParameters = await calcService.GetListAsync(
                $" IsActive = 1 AND Source = @source ",
                new { source = SourceType.Вычисляемый });
        }

        // A compile error in one parameter stops the loop, and files already written for earlier
        // parameters remain.
        foreach (var parameter in calcParameters)
        {
            await EnsureAssemblyFileAsync(parameter);
        }
    }

    public static async Task<RoslynLoadedAssembly> LoadAssemblyAsync(ParameterModel parameter)
    {
        var assemblyFilename = await EnsureAssemblyFileAsync(parameter);
        var bytes = await File.ReadAllBytesAsync(assemblyFilename);

        // Loaded from its bytes as RoslynExecuteCode does (net48 has no collectible contexts);
        // ExpertModels resolves to the assembly already loaded, so model types match the caller's.
        var assembly = Assembly.Load(bytes);
        return new RoslynLoadedAssembly(assembly);
    }

    public static void CollectUnloadedAssemblies()
    {
        // The second collection reclaims objects released by the finalizers that ran in between.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    public static async Task LoadAssembliesAsync(
        List<ParameterModel> calcParameters = null)
    {
        // This only ensures the files exist; nothing is loaded into the process here.
        await EnsureAssembliesAsync(calcParameters);
    }

    public static async Task PreloadAsync()
    {
        // Errors are logged and swallowed, so the caller never sees a failed precompile.
        try
        {
            await EnsureAssembliesAsync();
        }
        catch (Exception ex)
        {
            Program.Log.Error(ex);
        }
    }
}
