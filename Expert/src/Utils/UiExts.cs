/*
 * Finds, by reflection over the program's own assembly, which concrete list form, record form,
 * search lookup editor, CRUD service or entity parameter service class belongs to a model type,
 * and creates instances of them. Each lookup scans for classes that derive from or implement the
 * closed generic base for the model. It falls back to the generic base itself when none is found,
 * takes the only match when there is one, and otherwise uses a name attribute or throws. Results
 * are memoized per model in static dictionaries. Created forms and lookups receive a fresh CRUD
 * service instance. The rest are grid, menu, spreadsheet and viewer helpers, plus DocClaims
 * helpers that load data through services and open forms in Program.MainForm.
 */
using System.ComponentModel.DataAnnotations;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using Expert.Controls;
using Expert.Forms.Documents;
using ExpertModels;
using Expert.Services.Interfaces;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.Spreadsheet;
using DevExpress.XtraLayout;
using DevExpress.XtraDataLayout;
using ExpertModels.Documents;
using Expert.Forms.Utils.Viewers;
using Expert.Reports;
using ExpertModels.Parameters;
using ExpertModels.Attributes;
using Expert.Services;
using DevExpress.XtraBars;
using System.Data;
using Expert.Forms.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraBars.Docking2010.Views;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Compression;

namespace Expert.Utils;

public static class UiExts
{
	/// <summary>
	/// Each cache maps a model type to its resolved concrete type, so the assembly scan runs once
	/// per model; entries are never removed, and the form and lookup caches are consulted only when
	/// no predefined type is passed.
	/// </summary>
	private static readonly Dictionary<Type, Type> ListFormTypeCache = new();
	private static readonly Dictionary<Type, Type> RecordFormTypeCache = new();
	private static readonly Dictionary<Type, Type> BaseSearchLookUpEditCache = new();
	private static readonly Dictionary<Type, Type> BaseCrudServiceCache = new();
	private static readonly Dictionary<Type, Type> BaseEntityServiceCache = new();

	/// <summary>
	/// A null column is ignored. The column's editor is replaced by a memo editor that grows the
	/// row height and wraps text; the name is applied only when it is not blank.
	/// </summary>
	public static void ToMemoEdit(this GridColumn? c, string? name = null)
	{
		if (c == null)
			return;

		var editor = new RepositoryItemMemoEdit
		{
			AutoHeight = true,
			WordWrap = true
		};
		// Wrapping is also set on the appearance text options so the displayed text wraps, not
		// only the editor's own setting.
		editor.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
		if (!string.IsNullOrWhiteSpace(name))
			editor.Name = name;
		c.ColumnEdit = editor;
	}

	/// <summary>
	/// Priority is a non-blank altName, then the type's DisplayAttribute.Name, then the bare type
	/// name; e.g. altName null and [Display(Name = "X")] on the type gives "X".
	/// </summary>
	public static string GetBusinessName(this Type type, string? altName = null)
	{
		if (!string.IsNullOrWhiteSpace(altName))
			return altName;
		var displayAttribute = type.GetCustomAttribute<DisplayAttribute>()?.Name;
		if (!string.IsNullOrWhiteSpace(displayAttribute))
			return displayAttribute;
		return type.Name;
	}

	/// <summary>
	/// GetTypes lists type definitions, not constructed generics, so for a closed base such as
	/// BaseListForm&lt;M&gt; only classes that close over M are returned, never the base itself;
	/// abstract classes also pass the IsClass filter.
	/// </summary>
	public static List<Type> FindTypesWithSpecificParentType(Type parent)
	{
		return typeof(Program).Assembly.GetTypes()
				.Where(parent.IsAssignableFrom)
				.Where(w => w.IsClass)
				.ToList();
	}

	/// <summary>
	/// Matches the simple name only, so when two types in different namespaces share a name, the
	/// first in GetTypes order wins; returns null when nothing matches.
	/// </summary>
	public static Type? FindTypeByName(string name)
	{
		return typeof(Program).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
	}

	public static List<Type> FindTypeFromBaseListFormType(Type modelType)
	{
		var openType = typeof(BaseListForm<>);
		Type[] typeArgs = { modelType };
		var baseRecordFormType = openType.MakeGenericType(typeArgs);

		return FindTypesWithSpecificParentType(baseRecordFormType);
	}

	public static List<Type> FindTypeFromBaseRecordFormType(Type modelType)
	{
		var openType = typeof(BaseRecordForm<>);
		Type[] typeArgs = { modelType };
		var baseRecordFormType = openType.MakeGenericType(typeArgs);

		return FindTypesWithSpecificParentType(baseRecordFormType);
	}

	/// <summary>
	/// With no derived form, the generic BaseRecordForm&lt;t&gt; is used; with one, that class;
	/// with several, the one whose simple name equals the model's RecordFormNameAttribute. E.g.
	/// forms A and B with [RecordFormName("B")] gives B, and a missing or unmatched attribute
	/// throws.
	/// </summary>
	public static Type GetRecordFormType(Type t)
	{
		Type result;

		var formTypes = FindTypeFromBaseRecordFormType(t);
		if (formTypes.Count == 0)
			result = GetBaseRecordFormType(t);
		else if (formTypes.Count == 1)
			result = formTypes[0];
		else
		{
			var listFormName = t.GetCustomAttribute<RecordFormNameAttribute>()?.Name;
			if (string.IsNullOrWhiteSpace(listFormName))
				throw new Exception($"Для модели {t.Name} существует несколько типов форм редактирования ({string.Join(",", formTypes.Select(s => s.Name))}). " +
				                    $"Для модели не указан атрибут {nameof(RecordFormNameAttribute)}");

			var resultLookupType = formTypes.FirstOrDefault(f => f.Name == listFormName);
			if (resultLookupType == null)
				throw new Exception($"Для модели {t.Name} существует несколько типов форм редактирования ({string.Join(",", formTypes.Select(s => s.Name))}). " +
				                    $"Не найден тип {listFormName} указанный по имени в {nameof(RecordFormNameAttribute)}");

			result = resultLookupType;
		}

		return result;
	}

	/// <summary>
	/// Same selection as GetRecordFormType, but for list forms and ListFormNameAttribute; these two
	/// methods do not read or fill the caches themselves.
	/// </summary>
	public static Type GetListFormType(Type t)
	{
		Type result;

		var formTypes = FindTypeFromBaseListFormType(t);
		if (formTypes.Count == 0)
			result = GetBaseListFormType(t);
		else if (formTypes.Count == 1)
			result = formTypes[0];
		else
		{
			var listFormName = t.GetCustomAttribute<ListFormNameAttribute>()?.Name;
			if (string.IsNullOrWhiteSpace(listFormName))
				throw new Exception($"Для модели {t.Name} существует несколько типов списочных форм ({string.Join(",", formTypes.Select(s => s.Name))}). " +
				                    $"Для модели не указан атрибут {nameof(ListFormNameAttribute)}");

			var resultLookupType = formTypes.FirstOrDefault(f => f.Name == listFormName);
			if (resultLookupType == null)
				throw new Exception($"Для модели {t.Name} существует несколько типов списочных форм ({string.Join(",", formTypes.Select(s => s.Name))}). " +
				                    $"Не найден тип {listFormName} указанный по имени в {nameof(ListFormNameAttribute)}");

			result = resultLookupType;
		}

		return result;
	}

	/// <summary>
	/// Fallback when no derived list form exists: the generic base form itself is closed over the
	/// model and instantiated.
	/// </summary>
	public static Type GetBaseListFormType(Type t)
	{
		var openType = typeof(BaseListForm<>);
		return openType.MakeGenericType(t);
	}

	public static Type GetBaseRecordFormType(Type t)
	{
		var openType = typeof(BaseRecordForm<>);
		return openType.MakeGenericType(t);
	}

	/// <summary>
	/// The form type is resolved once per model and cached. A new CRUD service and a new
	/// BaseListFormOptions&lt;t&gt; are created on every call, so each form gets its own service
	/// instance.
	/// </summary>
	public static XtraForm GetListForm(this Type t)
	{
		XtraForm result;
		Type formType;
		if (ListFormTypeCache.TryGetValue(t, out var value))
			formType = value;
		else
		{
			formType = GetListFormType(t);
			if (formType == null)
				throw new Exception("Не удалось найти тип списочной формы для модели " + t.Name);
			ListFormTypeCache.TryAdd(t, formType);
		}

		var serviceType = GetCrudServiceType(t);
		var service = Activator.CreateInstance(serviceType);

		var formOptionsType = typeof(BaseListFormOptions<>).MakeGenericType(t);
		var formOptions = Activator.CreateInstance(formOptionsType);
		// The new service is passed to SetValue on the options object under the name CrudService
		// before the form is constructed.
		formOptions.SetValue("CrudService", service);

		var constructorInfos = formType.GetConstructors();
		var constructorInfoWithoutParameters = constructorInfos.Where(w => w.GetParameters().Length == 0).ToArray();
		var constructorInfoWithOneParameter = constructorInfos.Where(w => w.GetParameters().Length == 1).ToArray();

		// Only the first one-parameter constructor is checked, and its parameter type must equal
		// BaseListFormOptions<t> exactly, otherwise this throws even if a parameterless
		// constructor exists. The parameterless constructor is used only when no one-parameter
		// constructor exists, and constructors with two or more parameters are never used.
		if (constructorInfoWithOneParameter.Any())
		{
			var useConstructor = constructorInfoWithOneParameter.FirstOrDefault();
			var argType = useConstructor?.GetParameters().FirstOrDefault()?.ParameterType;
			if (argType == formOptionsType)
			{
				result = (XtraForm)Activator.CreateInstance(formType, formOptions);
			}
			else
			{
				throw new Exception($"Тип {formType.Name} имеет конструктор с одним параметром, но тип параметра не {formOptions}");
			}
		}
		else if (constructorInfoWithoutParameters.Any())
		{
			result = (XtraForm)Activator.CreateInstance(formType);
		}
		else
		{
			throw new Exception("Тип " + formType.Name + " не имеет ниодного подходящего конструктора");
		}

		return result;
	}

	/// <summary>
	/// The extension receiver is the form type. When it is null, the type is resolved from T and
	/// cached; when it is given, it is used as is, without caching or checking, and args are
	/// forwarded to CreateRecordFormInstance.
	/// </summary>
	public static ABaseRecordForm<T> GetRecordForm<T>(this Type? predefinedType, params object[] args) where T : BaseModel
	{
		var type = typeof(T);
		Type formType;
		if (predefinedType == null)
		{
			if (RecordFormTypeCache.TryGetValue(type, out var value))
				formType = value;
			else
			{
				formType = GetRecordFormType(type);
				if (formType == null)
					throw new Exception("Не удалось найти тип формы редактирования для модели " + type.Name);
				RecordFormTypeCache.TryAdd(type, formType);
			}
		}
		else
			formType = predefinedType;

		return Exts.CreateRecordFormInstance<T>(formType, args);
	}

	/// <summary>
	/// Items are ordered by the Item1 of a Tuple&lt;int, bool&gt; tag; items without such a tag get
	/// 999 and so follow smaller orders; ties are broken by caption. E.g. tags (2,true) "Zeta",
	/// none "Alpha" and (1,false) "Beta" give Beta, then Zeta starting a group, then Alpha.
	/// </summary>
	public static void OrderBarSubMenu(this BarSubItem subMenu)
	{
		if (subMenu == null || !subMenu.ItemLinks.Any())
			return;

		// The items are materialized before the links are cleared, because clearing the link
		// collection would otherwise leave nothing to re-add.
		var sortedLinks = subMenu.ItemLinks
				.OrderBy(ob =>
				{
					if (ob.Item.Tag is Tuple<int, bool> i)
						return i.Item1;
					return 999;
				})
				.ThenBy(tb => tb.Item.Caption)
				.ToList()
				.Select(item => item.Item)
				.ToList();

		// Links are rebuilt from the items in sorted order; the insertion order becomes the
		// display order and Item2 of the tag decides whether a separator precedes the item.
		subMenu.ItemLinks.Clear();

		foreach (var link in sortedLinks)
		{
			var beginGroup = false;
			if (link.Tag is Tuple<int, bool> i)
				beginGroup = i.Item2;
			subMenu.ItemLinks.Add(link, beginGroup);

			// Nested submenus are sorted recursively with the same rules.
			if (link is BarSubItem subItem)
				OrderBarSubMenu(subItem);
		}
	}

	public static List<Type> FindTypeFromBaseSearchLookUpEditType(Type modelType)
	{
		var openType = typeof(BaseSearchLookUpEdit<>);
		Type[] typeArgs = { modelType };
		var baseSearchLookupEditType = openType.MakeGenericType(typeArgs);

		return FindTypesWithSpecificParentType(baseSearchLookupEditType);
	}

	public static Type GetBaseSearchLookupEditType(Type t)
	{
		var openType = typeof(BaseSearchLookUpEdit<>);
		return openType.MakeGenericType(t);
	}

	/// <summary>
	/// Unlike the form lookups there is no attribute tie-break here: several implementations always
	/// throw.
	/// </summary>
	public static Type GetSearchLookupEditType(Type t)
	{
		Type result;

		var lookupTypes = FindTypeFromBaseSearchLookUpEditType(t);
		if (lookupTypes.Count == 0)
			result = GetBaseSearchLookupEditType(t);
		else if (lookupTypes.Count == 1)
			result = lookupTypes[0];
		else
			throw new Exception($"Существует несколько реализаций ({string.Join(",", lookupTypes.Select(s => s.Name))}) " +
			                    $"типа {"BaseSearchLookUpEdit"} для {t.Name}. Используй аттрибут {nameof(SearchLookUpNameAttribute)} для свойства");
		return result;
	}

	/// <summary>
	///     Получить SearchLookUpEdit
	/// </summary>
	/// <param name="modelType">Тип модели</param>
	/// <param name="predefinedType">Тип элемента, если пустой, то тип будет выбираться из базовых форм</param>
	/// <param name="options">Кастомные параметры для созданный форм</param>
	public static SearchLookUpEdit GetBaseSearchLookUpEdit(Type modelType, Type? predefinedType = null, object? options = null)
	{
		// Uses the same cache-or-resolve path as the forms when predefinedType is null; a
		// predefined type bypasses resolution and the cache.
		Type formType;
		if (predefinedType == null)
		{
			if (BaseSearchLookUpEditCache.TryGetValue(modelType, out var value))
			{
				formType = value;
			}
			else
			{
				formType = GetSearchLookupEditType(modelType);
				if (formType == null)
					throw new Exception("Не удалось найти тип BaseSearchLookUpEdit для модели " + modelType.Name);
				BaseSearchLookUpEditCache.TryAdd(modelType, formType);
			}
		}
		else
			formType = predefinedType;

		var constructorInfos = formType.GetConstructors();
		var constructorInfoWithoutParameters = constructorInfos.Where(w => w.GetParameters().Length == 0).ToArray();
		var constructorInfoWithOneParameter = constructorInfos.Where(w => w.GetParameters().Length == 1).ToArray();

		SearchLookUpEdit searchLookUpEdit;

		// The one-parameter constructor is used only when its parameter type equals the runtime
		// type of options exactly. With options null the comparison fails, so such a type throws
		// instead of falling back to a parameterless constructor.
		if (constructorInfoWithOneParameter.Any())
		{
			var useConstructor = constructorInfoWithOneParameter.FirstOrDefault();
			var argType = useConstructor?.GetParameters().FirstOrDefault()?.ParameterType;
			if (argType == options?.GetType())
			{
				searchLookUpEdit =(SearchLookUpEdit)Activator.CreateInstance(formType, options);
			}
			else
			{
				throw new Exception("Тип " + formType.Name + " имеет конструктор с одним параметром, но тип параметра не " + options?.GetType().Name);
			}
		}
		else if (constructorInfoWithoutParameters.Any())
		{
			searchLookUpEdit = (SearchLookUpEdit)Activator.CreateInstance(formType);
		}
		else
		{
			throw new Exception("Тип " + formType.Name + " не имеет ниодного подходящего конструктора");
		}

		// When GetValue yields an Options object but no CrudService from it, a new CRUD service
		// for modelType is set on it, so a service already supplied through options is kept.
		var data = searchLookUpEdit.GetValue("Options");
		var service = data?.GetValue<object>("CrudService");
		if (data != null && service == null)
		{
			var serviceType = GetCrudServiceType(modelType);
			object value = Activator.CreateInstance(serviceType);
			data.SetValue("CrudService", value);
		}

		return searchLookUpEdit;
	}

	/// <summary>
	/// Any class implementing IBaseCrudService&lt;modelType&gt; counts, whether it derives from
	/// BaseCrudService&lt;&gt; or not.
	/// </summary>
	public static List<Type> FindTypeFromBaseCrudServiceType(Type modelType)
	{
		var openType = typeof(IBaseCrudService<>);
		Type[] typeArgs = { modelType };
		var baseSearchLookupEditType = openType.MakeGenericType(typeArgs);

		return FindTypesWithSpecificParentType(baseSearchLookupEditType);
	}

	public static Type GetBaseCrudServiceType(Type t)
	{
		var openType = typeof(BaseCrudService<>);
		return openType.MakeGenericType(t);
	}

	/// <summary>
	/// A hit returns at once. After a scan the result is cached with Add, which cannot collide
	/// because the key was just checked. When there are several implementations, nothing is cached,
	/// so every call rescans and throws again.
	/// </summary>
	public static Type GetCrudServiceType(this Type t)
	{
		if (BaseCrudServiceCache.TryGetValue(t, out var value))
			return value;

		Type result;
		var subTypes = FindTypeFromBaseCrudServiceType(t);
		if (subTypes.Count == 0)
			result = GetBaseCrudServiceType(t);
		else if (subTypes.Count == 1)
			result = subTypes[0];
		else
			throw new Exception($"Существует несколько реализаций ({string.Join(",", subTypes.Select(s => s.Name))}) " +
			                    $"типа {"IBaseCrudService"} для {t.Name}");
		BaseCrudServiceCache.Add(t, result);
		return result;
	}

	/// <summary>
	/// Creates a new service instance on each call through the public parameterless constructor of
	/// the resolved type.
	/// </summary>
	public static IBaseCrudService<T> GetCrudService<T>() where T : BaseModel
	{
		var type = GetCrudServiceType(typeof(T));
		var result = (IBaseCrudService<T>)Activator.CreateInstance(type);
		return result;
	}

	/// <summary>
	/// Only properties with a column of the same field name are touched;
	/// ColumnVisibleIndexAttribute sets the position and ColumnInvisibleAttribute sets the
	/// visibility.
	/// </summary>
	public static void SetGridColumns(this GridView gridVw, Type rowType, bool ignoreShowCreatedCreatedBySettings = false)
	{
		var properties = rowType.GetProperties();
		foreach (var propertyInfo in properties)
		{
			var column = gridVw.Columns.ColumnByFieldName(propertyInfo.Name);
			if (column == null)
				continue;
			var visibleIndex = propertyInfo.GetCustomAttribute<ColumnVisibleIndexAttribute>();
			var invisible = propertyInfo.GetCustomAttribute<ColumnInvisibleAttribute>();
			if (visibleIndex != null)
				column.VisibleIndex = visibleIndex.VisibleIndex;
			if (invisible != null)
				column.Visible = !invisible.ColumnInvisible;
		}

		if (ignoreShowCreatedCreatedBySettings)
			return;

		// Unless the flag is set, the Created and CreatedBy columns follow the local settings, and
		// this runs after the attributes, so the settings override any attribute on those two
		// columns.
		var createdColumn = gridVw.Columns.ColumnByFieldName(nameof(BaseModel.Created));
		if (createdColumn != null)
			createdColumn.Visible = Program.LocalSettings.ShowCreated;
		var createdByColumn = gridVw.Columns.ColumnByFieldName(nameof(BaseModel.CreatedBy));
		if (createdByColumn != null)
			createdByColumn.Visible = Program.LocalSettings.ShowCreatedBy;
	}

	/// <summary>
	/// Returns the focused row only when it is a T; other rows and a missing focus give default,
	/// which is null for reference types.
	/// </summary>
	public static T? GetFocusedRowData<T>(this GridView gridVw)
	{
		var row = gridVw.GetFocusedRow();
		if (row is T d)
			return d;
		return default;
	}

	public static int? GetFocusedRowDataId<T>(this GridView gridVw)
	{
		// Reads Id from the focused T row and casts it to int?; the stored value must be an int or
		// null for the cast to work.
		return (int?)GetFocusedRowData<T>(gridVw).GetValue("Id");
	}

	/// <summary>
	/// Cells are read row by row, left to right, from the active worksheet. Blank display texts are
	/// skipped, so the non-blank ones are joined with single spaces; e.g. A1 "a", B1 empty and A2
	/// "c" give "a c".
	/// </summary>
	public static string GetRangeDisplayText(this SpreadsheetControl ctrl, CellRange range)
	{
		if (range == null || ctrl == null)
			return string.Empty;
		var items = new List<string>();
		for (var rowIndex = range.TopRowIndex; rowIndex <= range.BottomRowIndex; rowIndex++)
		{
			for (var columnIndex = range.LeftColumnIndex; columnIndex <= range.RightColumnIndex; columnIndex++)
			{
				var cell = ctrl.ActiveWorksheet.Cells[rowIndex, columnIndex];
				if (cell != null && !string.IsNullOrWhiteSpace(cell.DisplayText))
					items.Add(cell.DisplayText);
			}
		}

		return string.Join(' ', items);
	}

	/// <summary>
	/// A blank name or a missing file gives null; only the two Excel MIME types have a viewer here,
	/// and any other type throws with mimeType as the parameter name.
	/// </summary>
	public static Form? GetFileViewerForm(string? filename, string mimeType, string? title = null)
	{
		if (string.IsNullOrWhiteSpace(filename))
			return null;
		if (!File.Exists(filename))
			return null;

		if (new[] { "application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" }.Contains(mimeType))
			return new ExcelViewForm(filename, title);

		throw new ArgumentOutOfRangeException(mimeType);
	}

	public static BarButtonItem AddButton(this PopupMenu menu, string name, string caption, bool beginGroup = false, object? tag = null)
	{
		var button = new BarButtonItem
		{
			Name = name,
			Caption = caption,
			Tag = tag
		};
		// The link is added between BeginInit and EndInit, and the button is returned so the
		// caller can attach handlers.
		menu.BeginInit();
		menu.LinksPersistInfo.Add(new LinkPersistInfo(button, beginGroup));
		menu.EndInit();

		return button;
	}

	/// <summary>
	/// Rows whose data is not a T are skipped, so the result can be shorter than the selection;
	/// order follows GetSelectedRows.
	/// </summary>
	public static List<T?> GetSelectedRowsData<T>(this GridView gridVw)
	{
		var list = new List<T?>();
		var selectedRows = gridVw.GetSelectedRows();
		if (selectedRows == null || selectedRows.Length == 0)
			return list;

		foreach (var s in selectedRows)
		{
			var row = gridVw.GetRow(s);
			if (row is T d)
			{
				list.Add(d);
			}
		}

		return list;
	}

	/// <summary>
	/// The selection wins; the focused row is used only when no T rows are selected, so the result
	/// holds at most one focused item.
	/// </summary>
	public static List<T?> GetSelectedFocusedRowsData<T>(this GridView gridVw)
	{
		var list = GetSelectedRowsData<T>(gridVw) ?? [];
		if (list.Count > 0)
			return list;

		var currentRowData = GetFocusedRowData<T>(gridVw);
		if (currentRowData != null)
			list.Add(currentRowData);

		return list.Distinct().ToList();
	}

	/// <summary>
	/// Throws when the item is missing, is not a LayoutControlItem, or holds a control other than
	/// BaseSearchLookUpEdit&lt;T&gt;.
	/// </summary>
	public static BaseSearchLookUpEdit<T>? GetLookup<T>(this DataLayoutControl dataLayout, string fieldName) where T : BaseModel
	{
		var item = dataLayout.GetItemByFieldName(fieldName);
		if (item is LayoutControlItem c && c.Control is BaseSearchLookUpEdit<T> d)
			return d;
		throw new Exception("Control " + fieldName + " does not found");
	}

	#region EntityParametersCrudService

	public static List<Type> FindTypeFromBaseEntityServiceType(Type modelType)
	{
		var openType = typeof(IBaseEntityParameterService<>);
		Type[] typeArgs = { modelType };
		var baseSearchLookupEditType = openType.MakeGenericType(typeArgs);

		return FindTypesWithSpecificParentType(baseSearchLookupEditType);
	}

	public static Type GetBaseEntityServiceType(Type t)
	{
		var openType = typeof(BaseEntityParameterService<>);
		return openType.MakeGenericType(t);
	}

	/// <summary>
	/// Mirrors GetCrudServiceType for entity parameter services: cache first, then the generic
	/// base, the only match, or an exception for several.
	/// </summary>
	public static Type GetEntityServiceType(Type t)
	{
		if (BaseEntityServiceCache.TryGetValue(t, out var value))
			return value;

		Type result;
		var subTypes = FindTypeFromBaseEntityServiceType(t);
		if (subTypes.Count == 0)
			result = GetBaseEntityServiceType(t);
		else if (subTypes.Count == 1)
			result = subTypes[0];
		else
			throw new Exception($"Существует несколько реализаций ({string.Join(",", subTypes.Select(s => s.Name))}) " +
			                    $"типа {"IBaseEntityParameterService"} для {t.Name}");
		BaseEntityServiceCache.Add(t, result);
		return result;
	}

	public static IBaseEntityParameterService<T> GetEntityService<T>() where T : BaseEntityParameterModel
	{
		var type = GetEntityServiceType(typeof(T));
		var result = (IBaseEntityParameterService<T>)Activator.CreateInstance(type);
		return result;
	}

	#endregion

	#region DocClaims work

	/// <summary>
	/// Открытие заявки
	/// </summary>
	public static async Task OpenDocClaimsFormFromDocCheckListAsync(List<int>? docChecklistIds)
	{
		// A null list does nothing. Checklists are handled one after another; for each, every
		// matching claim opens its own record form under a key built from the form, model and
		// claim id.
		if (docChecklistIds == null)
			return;

		var docClaimCrud = new DocClaimsService();
		foreach (var docCheckListId in docChecklistIds)
		{
			// The id is bound to @docCheckListId through the anonymous object rather than written
			// into the SQL text.
			var docClaims = await docClaimCrud.GetListAsync(" CheckListId = @docCheckListId ", new { docCheckListId });
			foreach (var docClaim in docClaims)
			{
				var docClaimForm = new DocClaimRecordForm(docClaim.Id);
				var docClaimFormKey = $"{nameof(DocClaimRecordForm)}_{nameof(DocClaimModel)}_{docClaim.Id}";
				Program.MainForm.OpenForm(docClaimForm, docClaimFormKey);
			}
		}
	}

	/// <summary>
	/// Открытие акта к заявкам
	/// </summary>
	public static async Task OpenDocCheckListsFormFromDocClaimAsync(this List<int>? docClaimIds)
	{
		if (docClaimIds == null)
			return;

		var docClaimCrud = new DocClaimsService();
		foreach (var docClaimId in docClaimIds)
		{
			// Claims that are missing or have no CheckListId are skipped; claims sharing a
			// checklist each open that checklist under the same key.
			var docClaim = await docClaimCrud.GetAsync(docClaimId);

			if (docClaim is { CheckListId: not null })
			{
				var openDocCheckListForm = new DocChecklistRecordForm(docClaim.CheckListId.Value);
				var docCheckListFormKey = $"{nameof(DocChecklistRecordForm)}_{nameof(DocChecklistModel)}_{docClaim.CheckListId.Value}";
				Program.MainForm.OpenForm(openDocCheckListForm, docCheckListFormKey);
			}
		}
	}

	/// <summary>
	/// Открытие отчета к заявкам
	/// </summary>
	public static async Task OpenDocClaimsReportsAsync(this List<DocClaimModel> rows, List<IDocClaimReport> reports)
	{
		// Rows run concurrently; within a row, the parameter values are loaded once and the
		// reports run one after another. Task.WhenAll keeps row order, so the flattened results
		// follow the rows.
		var reportResult = (await Task.WhenAll(rows.Select(async row =>
		{
			var service = new ParametersValuesService(row.Id);
			var parametersValues = await service.ExecuteAsync(true);
			var localResult = new List<ReportResultModel>();
			foreach (var report in reports)
			{
				var itemResult = await report.ExecuteAsync(row, parametersValues);
				localResult.AddRange(itemResult);
			}

			return localResult;
		}))).SelectMany(x => x).ToList();

		// Maps a SourceId to the value returned when its first result form opened with the third
		// argument true; later results of that source open into the document group found from that
		// value.
		var formData = new Dictionary<int, string>();
		foreach (var report in reportResult)
		{
			Form form;
			// Only xlsx and docx results are shown; any other type throws in the middle of the
			// loop, after earlier forms have already opened.
			if (report.MimeType == "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
				form = new ExcelViewForm(report.Filename, report.Title);
			else if (report.MimeType == "application/vnd.openxmlformats-officedocument.wordprocessingml.document")
				form = new WordViewForm(report.Filename, report.Title);
			else
				throw new Exception("Необработанный тип документа " + report.MimeType + " для просмотра");

			if (!formData.ContainsKey(report.SourceId))
				formData[report.SourceId] = Program.MainForm.OpenForm(form, $"view_form_{Guid.NewGuid():D}", true);
			else
			{
				DocumentGroup? group = Program.MainForm.GetDocumentGroup(formData[report.SourceId]);
				Program.MainForm.OpenForm(form, $"view_form_{Guid.NewGuid():D}", false, group);
			}
		}
	}

	#endregion

	public static int ZoomToHeight(int normal, int z125, int z150)
	{
		// Any zoom other than Z125 and Z150 gives the normal height.
		var scale = Program.CurrentZoom;
		return scale switch
		{
			UiZoom.Z125 => z125,
			UiZoom.Z150 => z150,
			_ => normal,
		};
	}

	public static void OpenViewerDialog(FileModel file)
	{
		// The viewer opens modally on the stored file path; PDF, Excel and Word (including
		// application/msword) get their own viewers, and every other MIME type goes to the image
		// viewer.
		var filePath = FilesCrudService.GetStorageFilePath(file.Id);
		if (file.MimeType == "application/pdf")
		{
			var form = new PdfViewForm(filePath, file.Filename);
			form.ShowDialog();
		}
		else if (file.MimeType is "application/vnd.ms-excel" or "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
		{
			var form = new ExcelViewForm(filePath, file.Filename);
			form.ShowDialog();
		}
		else if (file.MimeType is "application/vnd.openxmlformats-officedocument.wordprocessingml.document" or "application/msword")
		{
			var form = new WordViewForm(filePath, file.Filename);
			form.ShowDialog();
		}
		else
		{
			var form = new ImageViewForm(filePath, file.Filename);
			form.ShowDialog();
		}
	}
}
