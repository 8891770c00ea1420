// Stand-in for XtraGrid columns, bands and group summaries (GridColumn, BandedGridColumn, GridBand, GridGroupSummaryItem).
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool FixedWidth { get; set; }
        public bool AllowSort { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
    }

    /// <summary>A column of a grid view: the field it shows, its place among the visible columns, width, sorting and grouping.</summary>
    public class GridColumn : Component
    {
        private bool _visible;
        private int _pendingIndex = -1;
        private int _width = 75;
        private ColumnSortOrder _sortOrder;
        private int _groupIndex = -1;
        private RepositoryItem _columnEdit;

        public GridView View { get; internal set; }
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public string CustomizationSearchCaption => string.IsNullOrEmpty(Caption) ? FieldName : Caption;
        public UnboundColumnType UnboundType { get; set; }
        public bool IsUnbound => UnboundType != UnboundColumnType.Bound;
        public OptionsColumn OptionsColumn { get; } = new();
        public AppearanceObject AppearanceCell { get; } = new();
        public AppearanceObject AppearanceHeader { get; } = new();
        public int MinWidth { get; set; } = 20;
        public int MaxWidth { get; set; }
        /// <summary>Display format of the values ([DisplayFormat] of the bound property).</summary>
        public string FormatString { get; set; }
        internal Type DataType { get; set; }
        /// <summary>
        /// SortIndex is internal in this stub and is set only through SortOrder, whereas DevExpress
        /// GridColumn exposes SortIndex publicly so it can be set directly.
        /// </summary>
        internal int SortIndex { get; set; } = -1;
        internal object Tag2;

        public RepositoryItem ColumnEdit { get => _columnEdit; set { _columnEdit = value; View?.OnColumnsChanged(); } }

        public int Width
        {
            get => _width;
            set { _width = Math.Max(value, 1); if (MaxWidth > 0 && _width > MaxWidth) _width = MaxWidth; View?.OnColumnWidthChanged(this); }
        }

        public bool Visible
        {
            get => View != null ? View.VisibleColumnsList.Contains(this) : _visible;
            set
            {
                if (View == null) { _visible = value; return; }
                if (value == Visible) return;
                if (value) View.VisibleColumnsList.Add(this); else View.VisibleColumnsList.Remove(this);
                View.OnColumnsChanged();
            }
        }

        public int VisibleIndex
        {
            get => View != null ? View.VisibleColumnsList.IndexOf(this) : (_visible ? Math.Max(_pendingIndex, 0) : -1);
            set
            {
                if (View == null) { _pendingIndex = value; _visible = value >= 0; return; }
                var list = View.VisibleColumnsList;
                list.Remove(this);
                if (value >= 0) list.Insert(Math.Min(value, list.Count), this);
                View.OnColumnsChanged();
            }
        }

        internal void Attach(GridView view)
        {
            View = view;
            if (_visible) view.VisibleColumnsList.Insert(_pendingIndex >= 0 ? Math.Min(_pendingIndex, view.VisibleColumnsList.Count) : view.VisibleColumnsList.Count, this);
        }

        public ColumnSortOrder SortOrder
        {
            get => _sortOrder;
            set
            {
                _sortOrder = value;
                if (View == null) return;
                if (value == ColumnSortOrder.None) SortIndex = -1;
                else if (SortIndex < 0) SortIndex = View.Columns.Where(c => c != this).Select(c => c.SortIndex).DefaultIfEmpty(-1).Max() + 1;
                View.OnDataShapeChanged();
            }
        }

        public int GroupIndex
        {
            get => _groupIndex;
            set
            {
                if (View == null) { _groupIndex = value; return; }
                var grouped = View.GroupedColumns.Where(c => c != this).ToList();
                if (value >= 0) grouped.Insert(Math.Min(value, grouped.Count), this);
                foreach (var c in View.Columns) c._groupIndex = grouped.IndexOf(c);
                View.OnDataShapeChanged();
            }
        }

        public void Group() => GroupIndex = View?.GroupedColumns.Count ?? 0;
        public void UnGroup() => GroupIndex = -1;
        public override string ToString() => CustomizationSearchCaption;
    }

    /// <summary>The columns of a view, by position or field name.</summary>
    public class GridColumnCollection : IEnumerable<GridColumn>, IEnumerable
    {
        private readonly List<GridColumn> _items = new();
        private readonly GridView _view;
        protected internal GridColumnCollection(GridView view) { _view = view; }

        public int Count => _items.Count;
        public GridColumn this[int index] => _items[index];
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public GridColumn ColumnByFieldName(string fieldName) => _items.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.Ordinal));
        public GridColumn ColumnByName(string name) => _items.FirstOrDefault(c => c.Name == name);

        public GridColumn Add(GridColumn column)
        {
            if (column == null || _items.Contains(column)) return column;
            _items.Add(column);
            column.Attach(_view);
            if (column.GroupIndex >= 0) column.GroupIndex = column.GroupIndex;
            _view.OnColumnsChanged();
            return column;
        }

        /// <summary>A new column for the field (shown at the end).</summary>
        public GridColumn AddField(string fieldName)
        {
            var column = _view.CreateColumn();
            column.FieldName = fieldName;
            column.Name = "col" + fieldName;
            column.Caption = fieldName;
            column.Visible = true;
            return Add(column);
        }

        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }

        public void Remove(GridColumn column)
        {
            if (column == null || !_items.Remove(column)) return;
            _view.VisibleColumnsList.Remove(column);
            column.View = null;
            _view.OnColumnsChanged();
            _view.OnDataShapeChanged();
        }

        public void Clear()
        {
            foreach (var c in _items) c.View = null;
            _items.Clear();
            _view.VisibleColumnsList.Clear();
            _view.OnColumnsChanged();
        }

        public IEnumerator<GridColumn> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}

namespace DevExpress.XtraGrid
{
    using DevExpress.XtraGrid.Columns;

    /// <summary>A summary shown in each group row, computed over the group's data rows.</summary>
    public class GridGroupSummaryItem
    {
        public GridGroupSummaryItem() { }
        public GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
        {
            SummaryType = summaryType; FieldName = fieldName; ShowInGroupColumnFooter = showInGroupColumnFooter; DisplayFormat = displayFormat;
        }
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public GridColumn ShowInGroupColumnFooter { get; set; }
        public string DisplayFormat { get; set; }

        /// <summary>The summary of the values, or null when there is none.</summary>
        internal object Calculate(IList<object> values)
        {
            var nums = values.Where(v => v != null && v is not DBNull).ToList();
            switch (SummaryType)
            {
                case SummaryItemType.Count: return values.Count;
                case SummaryItemType.Sum: return nums.Sum(v => Convert.ToDecimal(v));
                case SummaryItemType.Average: return nums.Count == 0 ? null : nums.Average(v => Convert.ToDecimal(v));
                case SummaryItemType.Min: return nums.Count == 0 ? null : nums.Min();
                case SummaryItemType.Max: return nums.Count == 0 ? null : nums.Max();
                // A Custom summary always gives null here, so nothing is shown for it. DevExpress
                // instead raises the view's CustomSummaryCalculate event to compute it.
                default: return null;
            }
        }

        internal string Format(object value)
        {
            if (value == null) return null;
            if (!string.IsNullOrEmpty(DisplayFormat)) return string.Format(DisplayFormat, value);
            var name = SummaryType switch
            {
                SummaryItemType.Sum => "Сумма", SummaryItemType.Count => "Кол-во", SummaryItemType.Average => "Среднее",
                SummaryItemType.Min => "Мин", SummaryItemType.Max => "Макс", _ => SummaryType.ToString(),
            };
            return $"{name}={value}";
        }
    }

    public class GridGroupSummaryItemCollection : Collection<GridGroupSummaryItem>
    {
        public void AddRange(GridGroupSummaryItem[] items) { foreach (var i in items) Add(i); }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    using DevExpress.XtraGrid.Columns;

    /// <summary>A column of a banded view; its row/column place inside the band is kept as set (columns show in band order, one row).</summary>
    public class BandedGridColumn : GridColumn
    {
        public int RowIndex { get; set; }
        public int RowCount { get; set; } = 1;
        public int ColVIndex { get; set; }
        public GridBand OwnerBand { get; internal set; }
    }

    public class OptionsBand
    {
        public bool ShowCaption { get; set; } = true;
        public bool AllowMove { get; set; } = true;
    }

    /// <summary>A group of columns under a common header; bands order the visible columns.</summary>
    public class GridBand : Component
    {
        public GridBand() { Columns = new GridBandColumnCollection(this); }
        public string Caption { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public OptionsBand OptionsBand { get; } = new();
        public GridBandColumnCollection Columns { get; }
        public AdvBandedGridView View { get; internal set; }
    }

    public class GridBandColumnCollection : Collection<BandedGridColumn>
    {
        private readonly GridBand _band;
        internal GridBandColumnCollection(GridBand band) { _band = band; }
        protected override void InsertItem(int index, BandedGridColumn item)
        {
            item.OwnerBand?.Columns.Remove(item);
            item.OwnerBand = _band;
            base.InsertItem(index, item);
            _band.View?.OnColumnsChanged();
        }
        protected override void RemoveItem(int index)
        {
            this[index].OwnerBand = null;
            base.RemoveItem(index);
            _band.View?.OnColumnsChanged();
        }
    }

    /// <summary>The columns of a banded view (banded columns).</summary>
    public class BandedGridColumnCollection : GridColumnCollection
    {
        internal BandedGridColumnCollection(GridView view) : base(view) { }
        public new BandedGridColumn this[int index] => (BandedGridColumn)base[index];
        public new BandedGridColumn this[string fieldName] => (BandedGridColumn)base[fieldName];
        public new BandedGridColumn ColumnByFieldName(string fieldName) => (BandedGridColumn)base.ColumnByFieldName(fieldName);
        public new BandedGridColumn AddField(string fieldName) => (BandedGridColumn)base.AddField(fieldName);
    }

    public class GridBandCollection : Collection<GridBand>
    {
        private readonly AdvBandedGridView _view;
        internal GridBandCollection(AdvBandedGridView view) { _view = view; }
        public void AddRange(GridBand[] bands) { foreach (var b in bands) Add(b); }
        protected override void InsertItem(int index, GridBand item) { item.View = _view; base.InsertItem(index, item); _view.OnColumnsChanged(); }
    }

    /// <summary>A grid view whose columns are arranged under bands.</summary>
    public class AdvBandedGridView : GridView
    {
        public AdvBandedGridView() { Bands = new GridBandCollection(this); }
        public GridBandCollection Bands { get; }
        public new BandedGridColumnCollection Columns => (BandedGridColumnCollection)base.Columns;
        protected override GridColumnCollection CreateColumnCollection() => new BandedGridColumnCollection(this);
        public override GridColumn CreateColumn() => new BandedGridColumn();

        /// <summary>Visible columns in band order (band by band, then by row and column inside the band), then those in no band.</summary>
        protected internal override List<GridColumn> DisplayColumns()
        {
            var visible = base.DisplayColumns();
            var result = new List<GridColumn>();
            foreach (var band in Bands.Where(b => b.Visible))
                result.AddRange(band.Columns.Select((c, i) => (c, i)).OrderBy(x => x.c.RowIndex).ThenBy(x => x.c.ColVIndex).ThenBy(x => x.i)
                    .Select(x => (GridColumn)x.c).Where(visible.Contains));
            // Visible columns that are in no band, or whose band is hidden, are still shown here
            // after the banded ones. In DevExpress banded views, such columns are not displayed.
            result.AddRange(visible.Where(c => !result.Contains(c)));
            return result;
        }
    }
}
