/*
 * Checks parameter records before handing them to the base CRUD insert or update, and both paths
 * run the same chain of checks. Predefined and image parameters need a data path, and the
 * facsimile source is rejected. Active calculated parameters must have an expression that compiles
 * through RoslynCodeService. The tag is trimmed on the payload itself, so the trimmed value is
 * what gets saved. Output formats are checked against the parameter type.
 */
using System.ComponentModel.DataAnnotations;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Parameters;

namespace Expert.Services;

public class ParametersService : BaseCrudService<ParameterModel>, IParametersService
{
    public override Task<int> InsertAsync(ParameterModel? payload, System.Data.IDbTransaction? transaction = null)
    {
        if(payload?.Source is SourceType.Предопределенный or SourceType.Изображение && string.IsNullOrWhiteSpace(payload.Path))
            throw new ArgumentException($"Для предопределенного реквизита или изображения должен быть заполнен путь к данным");
        
        if(payload?.Source is SourceType.Факсимиле)
            throw new ArgumentException($"Запрещено создавать реквизиты с типом '{SourceType.Факсимиле:G}'");
        
        CheckCalcParameter(payload);
        CheckTag(payload);
        CheckOutputFormat(payload);

        return base.InsertAsync(payload, transaction);
    }

    public override Task<bool> UpdateAsync(ParameterModel? payload, System.Data.IDbTransaction? transaction = null)
    {
        if(payload?.Source is SourceType.Предопределенный or SourceType.Изображение && string.IsNullOrWhiteSpace(payload.Path))
            throw new ArgumentException($"Для предопределенного реквизита или изображения должен быть заполнен путь к данным");
        
        if(payload?.Source is SourceType.Факсимиле)
            throw new ArgumentException($"Запрещено создавать реквизиты с типом '{SourceType.Факсимиле:G}'");
        
        CheckCalcParameter(payload);
        CheckTag(payload);
        CheckOutputFormat(payload);
        
        return base.UpdateAsync(payload, transaction);
    }

    /// <summary>
    /// Only active parameters with the calculated source are checked. Inactive ones may be stored
    /// with an empty or uncompiled expression.
    /// </summary>
    private void CheckCalcParameter(ParameterModel? payload)
    {
        if(payload!.Source is not SourceType.Вычисляемый || !payload.IsActive) return;
        
        if(string.IsNullOrWhiteSpace(payload.Expression)) throw new Exception("Не указано выражение для вычисления");

        RoslynCodeService.CheckAndCompileCode(payload.Expression);
    }

    /// <summary>
    /// The trim changes the payload before the base save. A tag that contains "{" or "}" anywhere
    /// throws.
    /// </summary>
    private void CheckTag(ParameterModel? payload)
    {
        if (string.IsNullOrWhiteSpace(payload!.Tag))
            return;
        
        payload.Tag = payload.Tag.Trim();
        
        if(payload.Tag.Contains('{', System.StringComparison.InvariantCultureIgnoreCase)
           || payload.Tag.Contains('}', System.StringComparison.InvariantCultureIgnoreCase))
            throw new Exception("Обозначение в макете не должно содержать символов { }");
    }

    /// <summary>
    /// Applies only to number and date parameters. Which type a format belongs to is decided by its
    /// enum member name: a name starting with "Дата" needs a date parameter, and one starting with
    /// "Число" needs a number. So a "Число…" format on a date parameter throws. The message shows
    /// the Display attribute name, or the enum name when that is missing.
    /// </summary>
    private void CheckOutputFormat(ParameterModel? payload)
    {
        if(payload?.Type is not ParameterType.Число and not ParameterType.Дата)
            return;
        
        if (payload.OutputFormat == OutputFormat.ПоУмолчанию)
            return; // Если формат вывода 'Родительский', то проверять нечего
        
        var name = payload.OutputFormat.ToString("G");
        var title = payload.OutputFormat.GetAttribute<DisplayAttribute>()?.Name;
        title = string.IsNullOrWhiteSpace(title) ? name : title;
        if (name.StartsWith("Дата", StringComparison.InvariantCultureIgnoreCase) && payload.Type != ParameterType.Дата) throw new Exception($"Формат вывода {title} применим только к дате");
        if (name.StartsWith("Число", StringComparison.InvariantCultureIgnoreCase) && payload.Type != ParameterType.Число) throw new Exception($"Формат вывода {title} применим только к числу");
    }
}
