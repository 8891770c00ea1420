// Stand-in for XtraDataLayout (DataLayoutControl.RetrieveFields): one captioned editor per property of DataSource, grouped and ordered from its DataAnnotations, bound two-way.
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;

namespace DevExpress.XtraDataLayout
{
    public class RetrieveFieldParameters
    {
        public string FieldName { get; set; }
        public bool GenerateField { get; set; } = true;
        public Control ControlForField { get; set; }
        public string PropertyName { get; set; } = "EditValue";
    }

    public class RetrieveFieldsParameters
    {
        /// <summary>
        /// RetrieveFields never reads ColumnCount in this stub, unlike DevExpress, which lays the
        /// generated items out in that many columns.
        /// </summary>
        public int ColumnCount { get; set; } = 1;
        public DataSourceUpdateMode DataSourceUpdateMode { get; set; } = DataSourceUpdateMode.OnValidation;
        public List<RetrieveFieldParameters> CustomListParameters { get; set; } = new();
    }

    /// <summary>A layout that generates its items from the public properties of DataSource.</summary>
    public class DataLayoutControl : LayoutControl
    {
        private readonly Dictionary<string, LayoutControlItem> _items = new();
        private readonly Dictionary<string, Control> _controls = new();
        private readonly List<Control> _generated = new();

        public object DataSource { get; set; }

        public LayoutControlItem GetItemByFieldName(string fieldName) => fieldName != null && _items.TryGetValue(fieldName, out var i) ? i : null;
        public Control GetControlByFieldName(string fieldName) => fieldName != null && _controls.TryGetValue(fieldName, out var c) ? c : null;

        /// <summary>Makes the items: properties in [Display(Order)] order (then declaration order), each in the group its
        /// GroupName names ("{Tabs}/Page" a tab page, "&lt;Name&gt;" a group without frame, a trailing "-" puts the group's
        /// children side by side, "|" one under another), skipping [Browsable(false)], AutoGenerateField = false and
        /// GenerateField = false; a given ControlForField replaces the generated editor.</summary>
        public void RetrieveFields(RetrieveFieldsParameters parameters)
        {
            parameters ??= new RetrieveFieldsParameters();
            BeginUpdate();
            try
            {
                Clear();
                if (DataSource == null) return;
                var type = DataSource is Type t ? t : DataSource.GetType();
                var custom = (parameters.CustomListParameters ?? new()).Where(c => c?.FieldName != null)
                    .GroupBy(c => c.FieldName).ToDictionary(g => g.Key, g => g.Last());
                var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(pr => pr.GetIndexParameters().Length == 0)
                    .Select((pr, index) => (pr, index, display: pr.GetCustomAttribute<DisplayAttribute>()))
                    .Where(x => x.pr.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false && x.display?.GetAutoGenerateField() != false)
                    .OrderBy(x => x.display?.GetOrder() ?? 10000).ThenBy(x => x.index).ToList();
                foreach (var (prop, _, display) in props)
                {
                    custom.TryGetValue(prop.Name, out var cp);
                    if (cp is { GenerateField: false }) continue;
                    var control = cp?.ControlForField;
                    var generated = control == null;
                    if (generated)
                    {
                        control = CreateEditor(prop);
                        _generated.Add(control);
                    }
                    control.Name = string.IsNullOrEmpty(control.Name) ? prop.Name + "Edit" : control.Name;
                    if (generated || control.DataBindings.Count == 0)
                        Bind(control, cp?.PropertyName ?? "EditValue", prop, parameters.DataSourceUpdateMode);
                    var caption = display?.GetName() ?? prop.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? prop.Name;
                    var item = new LayoutControlItem { Name = "ItemFor" + prop.Name, Text = caption, Control = control };
                    if (control is MemoEdit or RadioGroup or PictureEdit) item.TextLocation = Utils.Locations.Top;
                    GroupFor(display?.GetGroupName()).Items.Add(item);
                    _items[prop.Name] = item;
                    _controls[prop.Name] = control;
                }
            }
            finally { EndUpdate(); }
        }

        private void Bind(Control control, string property, PropertyInfo prop, DataSourceUpdateMode mode)
        {
            if (control.DataBindings[property] != null) return;
            var binding = new Binding(property, DataSource, prop.Name, true, prop.CanWrite ? mode : DataSourceUpdateMode.Never);
            control.DataBindings.Add(binding);
        }

        private void Clear()
        {
            foreach (var item in _items.Values) item.Parent?.Items.Remove(item);
            foreach (var c in _generated) { c.DataBindings.Clear(); c.Dispose(); }
            _generated.Clear();
            _items.Clear();
            _controls.Clear();
            foreach (var g in Root.Items.Where(i => i is LayoutControlGroup or TabbedControlGroup).ToList()) { g.Hide(); Root.Items.Remove(g); }
        }

        /// <summary>The group for a GroupName path, made on first use.</summary>
        private LayoutControlGroup GroupFor(string path)
        {
            var group = Root;
            if (string.IsNullOrWhiteSpace(path)) return group;
            var parts = path.Split('/');
            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i].Trim();
                if (part.StartsWith("{") && part.EndsWith("}"))
                {
                    var name = part.Substring(1, part.Length - 2);
                    var tabs = group.Items.OfType<TabbedControlGroup>().FirstOrDefault(x => x.Name == name);
                    if (tabs == null) { tabs = new TabbedControlGroup { Name = name, Text = name }; group.Items.Add(tabs); }
                    var pageName = i + 1 < parts.Length ? parts[++i].Trim() : name;
                    var (pageText, pageHorizontal) = Marks(pageName);
                    var page = tabs.TabPages.FirstOrDefault(x => x.Name == pageText);
                    if (page == null) { page = tabs.AddTabPage(pageText); page.GroupBordersVisible = false; page.Horizontal = pageHorizontal; }
                    group = page;
                    continue;
                }
                var framed = !(part.StartsWith("<") && part.EndsWith(">"));
                var (text, horizontal) = Marks(framed ? part : part.Substring(1, part.Length - 2));
                var next = group.Items.OfType<LayoutControlGroup>().FirstOrDefault(x => x.Name == text);
                if (next == null)
                {
                    next = new LayoutControlGroup { Name = text, Text = text, GroupBordersVisible = framed, TextVisible = framed };
                    next.Horizontal = horizontal;
                    if (group.Horizontal && group.Items.Count > 0) { next.RowKey = group.Items[0].RowKey; next.ColKey = group.Items.Count; next.Placed = true; }
                    group.Items.Add(next);
                }
                group = next;
            }
            return group;
        }

        private static (string text, bool horizontal) Marks(string name) =>
            name.EndsWith("-") ? (name.TrimEnd('-'), true) : name.EndsWith("|") ? (name.TrimEnd('|'), false) : (name, false);

        /// <summary>The editor for a property's type and annotations.</summary>
        private static Control CreateEditor(PropertyInfo prop)
        {
            var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
            var enumType = prop.GetCustomAttribute<EnumDataTypeAttribute>()?.EnumType ?? (type.IsEnum ? type : null);
            var dataType = prop.GetCustomAttribute<DataTypeAttribute>()?.DataType;
            var format = prop.GetCustomAttribute<DisplayFormatAttribute>()?.DataFormatString;
            if (format != null && format.StartsWith("{0:")) format = format.Substring(3).TrimEnd('}');
            BaseEdit edit;
            if (enumType != null)
            {
                var combo = new ImageComboBoxEdit();
                foreach (var v in Enum.GetValues(enumType))
                    combo.Properties.Items.Add(new ImageComboBoxItem(EnumText.Of(v), type.IsEnum ? v : Convert.ChangeType(v, type)));
                combo.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                edit = combo;
            }
            else if (type == typeof(bool)) edit = new CheckEdit();
            else if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
            {
                var date = new DateEdit();
                if (format != null) { date.Properties.FormatString = format; date.Properties.Mask.EditMask = format; }
                edit = date;
            }
            else if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(decimal) || type == typeof(double) || type == typeof(float))
            {
                var spin = new SpinEdit();
                spin.Properties.IsFloatValue = type == typeof(decimal) || type == typeof(double) || type == typeof(float);
                if (prop.PropertyType != type) spin.Properties.AllowNullInput = Utils.DefaultBoolean.True;
                var range = prop.GetCustomAttribute<RangeAttribute>();
                if (range != null) { spin.Properties.MinValue = Convert.ToDecimal(range.Minimum); spin.Properties.MaxValue = Convert.ToDecimal(range.Maximum); }
                edit = spin;
            }
            else if (type == typeof(byte[]) || typeof(Image).IsAssignableFrom(type))
                edit = new PictureEdit { Height = 100 };
            else if (dataType == DataType.MultilineText) edit = new MemoEdit();
            else
            {
                var text = new TextEdit();
                if (dataType == DataType.Password) text.Properties.UseSystemPasswordChar = true;
                var length = prop.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength ?? prop.GetCustomAttribute<MaxLengthAttribute>()?.Length ?? 0;
                if (length > 0) text.Properties.MaxLength = length;
                if (format != null) text.Properties.FormatString = format;
                edit = text;
            }
            // [Editable(false)] keeps a property out of the database writes (UserModel.Password), not out of the form.
            if (!prop.CanWrite || prop.GetSetMethod() == null || prop.GetCustomAttribute<ReadOnlyAttribute>()?.IsReadOnly == true)
                edit.ReadOnly = true;
            return edit;
        }
    }
}
