/*
 * Builds a record form that shows child lists on tab pages under the master fields. RegisterDetail
 * creates list options for the child type and hides the link column and any column whose RefSource
 * points to it. It then sets the edit, create and copy flags to fit the parent form's options and
 * places the list on a page from TakeDetailPage. Pages are taken in order from the base form's
 * existing tab pages before new ones are appended. After the base layout runs, SetParametersTab
 * docks the master fields at the top, lets the tab control fill the rest and selects the first
 * detail page.
 */
using DevExpress.XtraTab;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Attributes;
using System.Reflection;
using System.Windows.Forms;

namespace Expert.Controls;

/// <summary>
/// Мастер-детейл для работы с записями
/// </summary>
/// <typeparam name="T"></typeparam>
public class BaseMasterDetailRecordForm<T> : BaseRecordForm<T> where T : BaseModel
{
    /// <summary>
    /// Position of the next page to take from the pool. It only grows, so each registered detail
    /// gets a later page, and once the pool is used up every call appends a new page.
    /// </summary>
    private int _spareIdx;
    private readonly List<XtraTabPage> _detailPages = [];
    public BaseMasterDetailRecordForm(IBaseCrudService<T> crud, BaseRecordFormOptions? parameters = null) : base(crud, parameters)
    {
    }
    
    public BaseMasterDetailRecordForm(IBaseCrudService<T> crud, int id, BaseRecordFormOptions? parameters = null)
        : base(crud, id, parameters)
    {
    }

    public BaseMasterDetailRecordForm(IBaseCrudService<T> crud, T record, BaseRecordFormOptions? parameters = null)
        : base(crud, record, parameters)
    {
    }
    /// <summary>
    /// Метод добавляет таблицу с доп. информацией
    /// </summary>
    /// <typeparam name="TChild">Тип таблицы</typeparam>
    /// <param name="caption">Заголовок закладки детейла</param>
    /// <param name="foreignKeyProperty">Название поля связи с основной таблицей</param>
    /// <param name="editable">Разрешено ли редактировать записи delail-списка</param>
    /// <param name="configure">Дополнительная настройка детейла</param>
    /// <returns>delail-список</returns>
    protected DetailListControl<TChild> RegisterDetail<TChild>(string caption, string foreignKeyProperty, bool editable = true, Action<BaseListFormOptions<TChild>>? configure = null)
        where TChild : BaseModel
    {
        var options = new BaseListFormOptions<TChild>()
        {
            CrudService = UiExts.GetCrudService<TChild>(),
            Title = caption
        };
        if(!editable) options.Editable = false;

        // Автоматически прячем поле связи
        options.HiddenColumns.Add(foreignKeyProperty);
        // Автоматически прячем поля с [RefSource(PropertName = foreignKeyProperty)]
        foreach (var pi in typeof(TChild).GetProperties())
            if (pi.GetCustomAttribute<RefSourceAttribute>()?.PropertName == foreignKeyProperty)
                options.HiddenColumns.Add(pi.Name);

        // Применяем пользовательские настройки
        configure?.Invoke(options);
        
        // A read-only parent makes the detail read-only and drops any custom create handler,
        // overriding what configure set.
        if (Options is { Editable: false })
        {
            options.Editable = false;
            options.CreateAction = null;
        }

        // A custom create handler turns creation on even when editing is off, but copying off.
        // Otherwise creation requires Editable and copying requires creation: Editable false with
        // AllowCreate and AllowCopy true gives both false.
        if (options.CreateAction != null)
        {
            options.AllowCreate = true;
            options.AllowCopy = false;
        }
        else
        {
            options.AllowCreate &= options.Editable;
            options.AllowCopy &= options.AllowCreate;
        }
        options.ShowDeleteButton = options.Editable;

        var detailControl = new DetailListControl<TChild>(foreignKeyProperty, options)
        {
            Dock = DockStyle.Fill,
            LogicalName = caption
        };
        var page = TakeDetailPage(caption);
        page.Controls.Add(detailControl);
        RecordAdds.Add(detailControl);
        _detailPages.Add(page);
        return detailControl;
    }

    /// <summary>
    /// Получает detail-страницу из пула или создаёт новую.
    /// </summary>
    private XtraTabPage TakeDetailPage(string caption)
    {
        // When the form has parameters, ParametersTabPage stays theirs and only two pooled pages
        // remain.
        var pool = Options?.ParametersOptions?.HasParameters ?? false
        // Параметры уже заняли первую страницу в пуле
            ? new[] { Add2TabPage, Add3TabPage }
            : new[] { ParametersTabPage, Add2TabPage, Add3TabPage };

        XtraTabPage tabPage;
        if (_spareIdx < pool.Length)
            tabPage = pool[_spareIdx];
        else
        {
            tabPage = new XtraTabPage();
            ParametersTabCtrl.TabPages.Add(tabPage);
        }
        _spareIdx++;

        tabPage.Text = caption;
        tabPage.PageVisible = true;
        tabPage.Enabled = true;
        // A reused page may still hold controls from the base form, so it is emptied before the
        // list is added.
        tabPage.Controls.Clear();
        return tabPage;
    }

    /// <summary>
    /// With no registered details the base layout is left unchanged.
    /// </summary>
    protected override void SetParametersTab()
    {
        base.SetParametersTab();

        // detail-страницы уже в табе(СвязанныеПроводки), значит вышеперечисленные действия нужно выполнить для Добавлений2 и Добавлений3
        if(_detailPages.Count == 0) return;

        ParametersTabCtrl.SuspendLayout();
        ParametersTabCtrl.Visible = ParametersTabCtrl.Enabled = true;
        var itemsHeight = DataLayout.Root.MinSize.Height;
        // Height is the layout's minimum height plus the optional extra. If that is zero, it falls
        // back to the last item's bottom plus 20: Y 100 and max height 24 give 144.
        if (itemsHeight > 0)
            DataLayout.Height = itemsHeight + (Options?.ParametersOptions?.HeightAdd ?? 0);
        else
        {
            var lastItem = DataLayout.Items.LastOrDefault();
            if (lastItem != null)
                DataLayout.Height = lastItem.Y + lastItem.MaxSize.Height + 20;
        }

        DataLayout.Dock = DockStyle.Top;
        ParametersTabCtrl.Dock = DockStyle.Fill;
        // Bringing the fill-docked tab control to the front makes it dock last, so it takes only
        // the space left below the top-docked layout.
        ParametersTabCtrl.BringToFront();

        // Делаем первую detail-страницу видимой
        ParametersTabCtrl.SelectedTabPage = _detailPages[0];

        ParametersTabCtrl.ResumeLayout();
    }
}
