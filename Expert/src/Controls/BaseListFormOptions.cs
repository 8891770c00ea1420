using System.Reflection;
using DevExpress.Data;
using Expert.Models;
using Expert.Services.Interfaces;
using ExpertModels;
using ExpertModels.Attributes;

namespace Expert.Controls;

/// <summary>
/// Options for a list form of T. Defaults allow editing, copying, creation and multi-select; a type
/// marked with RegisterAttribute gets read-only defaults in the constructor.
/// </summary>
public class BaseListFormOptions<T> where T : BaseModel
{
    public bool LoadDataOnShown { get; set; } = true;
    /// <summary>
    /// Можно ли редактировать записи
    /// По умолчанию true
    /// </summary>
    public bool Editable { get; set; } = true;
    public bool UseMultiSelect { get; set; } = true;
    /// <summary>
    /// Можно ли создавать копии записей
    /// По умолчанию true кроме регистров
    /// </summary>
    public bool AllowCopy { get; set; } = true;
    /// <summary>
    /// Можно ли создавать записи
    /// По умолчанию true кроме регистров
    /// </summary>
    public bool AllowCreate { get; set; } = true;
    /// <summary>
    /// Keys are property names. The value is the sort direction applied to that column.
    /// </summary>
    public Dictionary<string, ColumnSortOrder> Sort { get; set; } = [];
    /// <summary>
    /// Property name to value. Used as initial values for records created from the list.
    /// </summary>
    public Dictionary<string, object> RecordDefaultValues { get; set; } = [];
    /// <summary>
    /// Property names whose columns are not shown. Adding a name twice has no effect.
    /// </summary>
    public HashSet<string> HiddenColumns { get; set; } = [];

    public BaseListFormOptions()
    {
        // Only the presence of RegisterAttribute matters; its members are not read.
        var attr = typeof(T).GetCustomAttribute<RegisterAttribute>();
        if (attr == null) return;

        // Registers default to view-only: no editing or creating, but cards open in view mode.
        // AllowCopy is cleared here as well, and a caller may enable it if needed.
        Editable = false;
        AllowCopy = false;
        AllowCreate = false;
        ViewEnabled = true;
    }
    /// <summary>
    /// Реализация интерфейса крудного сервиса для взаимодействия с БД.
    /// </summary>
    public IBaseCrudService<T> CrudService { get; set; } = null!;
    /// <summary>
    /// Заголовок формы.
    /// </summary>
    public string Title { get; set; } = null!;

    /// <summary>
    /// Если включено, то можно открывать карточку в режиме просмотра.
    /// По умолчанию false кроме регистров
    /// </summary>
    public bool ViewEnabled { get; set; } = false;

    /// <summary>
    /// Пользовательская форма для редактирования записи.
    /// Если null, будет использоваться форма работы с записями, по умолчанию.
    /// </summary>
    public Type? EditForm { get; set; }

    /// <summary>
    /// Пользовательская форма для редактирования записи.
    /// Если null, будет использоваться форма работы с записями, по умолчанию.
    /// </summary>
    public Type? ViewForm { get; set; }

    /// <summary>
    /// Открывать карточку записи не как внутренний контейнер, а как диалоговое окно.
    /// </summary>
    public bool ShowRecordFormAsDialog { get; set; }
    /// <summary>
    /// Период для поля StartPeriod в новых записях формы.
    /// </summary>
    public PeriodModel? StartPeriod { get; set; }

    /// <summary>
    /// Обработчик кнопки добавления новой записи в списочной форме.
    /// </summary>
    public Func<Task>? CreateAction { get; set; }
    
    /// <summary>
    /// Показывать кнопку "Удалить" в списочной форме.
    /// </summary>
    public bool ShowDeleteButton { get; set; }
    /// <summary>
    /// Автоматически подстроить ширину колонок
    /// </summary>
    public bool AutoFitColumns { get; set; }
    /// <summary>
    /// Имя свойства для фильтрации записей по периоду.
    /// </summary>
    public string? PeriodProperty { get; set; }
}
