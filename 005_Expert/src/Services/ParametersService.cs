using System.ComponentModel.DataAnnotations;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Parameters;

namespace Expert.Services;

public class ParametersService : BaseCrudService<ParameterModel>, IParametersService
{
    /// <summary>
    /// Checks run in a fixed order, and CheckTag trims Tag on the payload itself, so the trimmed
    /// value is what gets saved.
    /// </summary>
    public override Task<int> InsertAsync(ParameterModel? payload, System.Data.IDbTransaction? transaction = null)
    {
        // Predefined and image parameters read their value through Path, so it must be set.
        if(payload?.Source is SourceType.Internal or SourceType.Property && string.IsNullOrWhiteSpace(payload.Path))
            throw new ArgumentException($"Для предопределенного реквизита или изображения должен быть заполнен путь к данным");
        
        // User-field parameters may not be saved from here, which also blocks updates of existing
        // ones.
        if(payload?.Source is SourceType.UserField)
            throw new ArgumentException($"Запрещено создавать реквизиты с типом '{SourceType.UserField:G}'");
        
        CheckCalcParameter(payload);
        CheckTag(payload);
        CheckOutputFormat(payload);

        return base.InsertAsync(payload, transaction);
    }

    public override Task<bool> UpdateAsync(ParameterModel? payload, System.Data.IDbTransaction? transaction = null)
    {
        if(payload?.Source is SourceType.Internal or SourceType.Property && string.IsNullOrWhiteSpace(payload.Path))
            throw new ArgumentException($"Для предопределенного реквизита или изображения должен быть заполнен путь к данным");
        
        if(payload?.Source is SourceType.UserField)
            throw new ArgumentException($"Запрещено создавать реквизиты с типом '{SourceType.UserField:G}'");
        
        CheckCalcParameter(payload);
        CheckTag(payload);
        CheckOutputFormat(payload);
        
        return base.UpdateAsync(payload, transaction);
    }

    private void CheckCalcParameter(ParameterModel? payload)
    {
        // Only active calculated parameters need an expression; the expression is compiled here so
        // a bad formula fails on save rather than at report time; a null payload throws here.
        if(payload!.Source is not SourceType.Calculated || !payload.IsActive) return;
        
        if(string.IsNullOrWhiteSpace(payload.Expression)) throw new Exception("Не указано выражение для вычисления");

        RoslynCodeService.CheckAndCompileCode(payload.Expression);
    }

    private void CheckTag(ParameterModel? payload)
    {
        if (string.IsNullOrWhiteSpace(payload!.Tag))
            return;
        
        payload.Tag = payload.Tag.Trim();
        
        // Braces are refused because the tag is placed in the layout, where braces would be mixed
        // with the surrounding markup.
        if(payload.Tag.Contains('{', System.StringComparison.InvariantCultureIgnoreCase)
           || payload.Tag.Contains('}', System.StringComparison.InvariantCultureIgnoreCase))
            throw new Exception("Обозначение в макете не должно содержать символов { }");
    }

    private void CheckOutputFormat(ParameterModel? payload)
    {
        if(payload?.Type is not ParameterType.Number and not ParameterType.Date)
            return;
        
        if (payload.OutputFormat == OutputFormat.Parent)
            return; // Если формат вывода 'Родительский', то проверять нечего
        
        // The format family is taken from the enum member name prefix, so a member renamed away
        // from "Дата" or "Число" is no longer checked against the type.
        var name = payload.OutputFormat.ToString("G");
        var title = payload.OutputFormat.GetAttribute<DisplayAttribute>()?.Name;
        // The display name goes into the message when present, otherwise the member name.
        title = string.IsNullOrWhiteSpace(title) ? name : title;
        if (name.StartsWith("Дата", StringComparison.InvariantCultureIgnoreCase) && payload.Type != ParameterType.Date) throw new Exception($"Формат вывода {title} применим только к дате");
        if (name.StartsWith("Число", StringComparison.InvariantCultureIgnoreCase) && payload.Type != ParameterType.Number) throw new Exception($"Формат вывода {title} применим только к числу");
    }
}
