// Stand-in for XtraScheduler (SchedulerControl, SchedulerDataStorage, appointments, labels, DateNavigator): a painted read-only calendar showing appointments by day in their label colours.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using DevExpress.Utils;
using DevExpress.XtraScheduler.Drawing;

namespace DevExpress.XtraScheduler
{
    public enum AppointmentType { Normal, Pattern, Occurrence, ChangedOccurrence, DeletedOccurrence }
    public enum SchedulerViewType { Day, Week, Month, Timeline, WorkWeek, FullWeek, Gantt, Agenda, Year }
    public enum UsedAppointmentType { None, Recurring, NonRecurring, All, Custom }

    public class CustomFieldCollection
    {
        private readonly Dictionary<string, object> _values = new();
        public object this[string name]
        {
            get => _values.TryGetValue(name, out var v) ? v : null;
            set => _values[name] = value;
        }
    }

    public class Appointment
    {
        internal Appointment(AppointmentType type) { Type = type; }
        public AppointmentType Type { get; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public object LabelKey { get; set; }
        public CustomFieldCollection CustomFields { get; } = new();
    }

    public class AppointmentLabel
    {
        public AppointmentLabel(Color color, string displayName, string menuCaption) { Color = color; DisplayName = displayName; MenuCaption = menuCaption; }
        public Color Color { get; set; }
        public string DisplayName { get; set; }
        public string MenuCaption { get; set; }
    }

    public class AppointmentLabelCollection : Collection<AppointmentLabel>
    {
        public AppointmentLabel Add(Color color, string displayName, string menuCaption)
        {
            var l = new AppointmentLabel(color, displayName, menuCaption);
            Add(l);
            return l;
        }
    }

    public class AppointmentStorage : Collection<Appointment>
    {
        private readonly SchedulerDataStorage _owner;
        internal AppointmentStorage(SchedulerDataStorage owner) { _owner = owner; }
        public AppointmentLabelCollection Labels { get; } = new();
        /// <summary>
        /// Only adding, removing or clearing appointments repaints the control; changing an
        /// appointment that is already stored does not, unlike XtraScheduler's storage, which
        /// reports such changes.
        /// </summary>
        protected override void InsertItem(int index, Appointment item) { base.InsertItem(index, item); _owner.Changed(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _owner.Changed(); }
        protected override void ClearItems() { base.ClearItems(); _owner.Changed(); }
    }

    public class SchedulerDataStorage : Component
    {
        public SchedulerDataStorage() { Appointments = new AppointmentStorage(this); }
        public AppointmentStorage Appointments { get; }
        public Appointment CreateAppointment(AppointmentType type) => new(type);
        internal event EventHandler StorageChanged;
        internal void Changed() => StorageChanged?.Invoke(this, EventArgs.Empty);
    }

    public class SchedulerOptionsCustomization
    {
        /// <summary>
        /// None of these settings is read, because this control never lets users create, drag,
        /// resize, edit or delete appointments; XtraScheduler allows all of them by default.
        /// </summary>
        public UsedAppointmentType AllowAppointmentCreate { get; set; } = UsedAppointmentType.All;
        public UsedAppointmentType AllowAppointmentDelete { get; set; } = UsedAppointmentType.All;
        public UsedAppointmentType AllowAppointmentDrag { get; set; } = UsedAppointmentType.All;
        public UsedAppointmentType AllowAppointmentResize { get; set; } = UsedAppointmentType.All;
        public UsedAppointmentType AllowAppointmentEdit { get; set; } = UsedAppointmentType.All;
        public UsedAppointmentType AllowAppointmentCopy { get; set; } = UsedAppointmentType.All;
        public UsedAppointmentType AllowInplaceEditor { get; set; } = UsedAppointmentType.All;
    }

    public class AppointmentViewInfoCustomizingEventArgs : EventArgs
    {
        public AppointmentViewInfoCustomizingEventArgs(AppointmentViewInfo viewInfo) { ViewInfo = viewInfo; }
        public AppointmentViewInfo ViewInfo { get; }
    }
    public delegate void AppointmentViewInfoCustomizingEventHandler(object sender, AppointmentViewInfoCustomizingEventArgs e);

    public class SchedulerHitInfo
    {
        internal SchedulerHitInfo(object viewInfo, DateTime? date) { ViewInfo = viewInfo; Date = date; }
        /// <summary>The appointment's view info under the point, or null.</summary>
        public object ViewInfo { get; }
        public DateTime? Date { get; }
    }

    public class SchedulerViewBase
    {
        private readonly SchedulerControl _owner;
        internal SchedulerViewBase(SchedulerControl owner, SchedulerViewType type) { _owner = owner; Type = type; }
        public SchedulerViewType Type { get; }
        public SchedulerHitInfo CalcHitInfo(Point pt, bool layoutOnly) => _owner.HitTest(pt);
    }

    /// <summary>The calendar: Month (6 weeks), FullWeek, WorkWeek, Day or Year (12 months) from Start, appointments drawn in their days.</summary>
    public class SchedulerControl : Control, ISupportInitialize
    {
        private SchedulerDataStorage _storage;
        private SchedulerViewType _viewType = SchedulerViewType.Day;
        private DateTime _start = DateTime.Today;
        private int _lock;
        private readonly List<(Rectangle rect, AppointmentViewInfo info)> _hits = new();
        private readonly List<(Rectangle rect, DateTime date)> _days = new();
        private readonly ToolTip _tip = new();
        private object _tipped;

        public SchedulerControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
            Font = AppearanceObject.DefaultFont;
        }

        public SchedulerDataStorage DataStorage
        {
            get => _storage;
            set
            {
                if (_storage != null) _storage.StorageChanged -= OnStorageChanged;
                _storage = value;
                if (value != null) value.StorageChanged += OnStorageChanged;
                Invalidate();
            }
        }
        public SchedulerViewType ActiveViewType { get => _viewType; set { _viewType = value; ActiveViewChanged?.Invoke(this, EventArgs.Empty); Invalidate(); } }
        public SchedulerViewBase ActiveView => new(this, _viewType);
        public DateTime Start { get => _start; set { _start = value.Date; VisibleIntervalChanged?.Invoke(this, EventArgs.Empty); Invalidate(); } }
        public SchedulerOptionsCustomization OptionsCustomization { get; } = new();
        public event AppointmentViewInfoCustomizingEventHandler AppointmentViewInfoCustomizing;
        public event EventHandler ActiveViewChanged;
        public event EventHandler VisibleIntervalChanged;

        public void BeginInit() => _lock++;
        public void EndInit() { if (_lock > 0) _lock--; Invalidate(); }
        public void BeginUpdate() => _lock++;
        public void EndUpdate() { if (_lock > 0) _lock--; Invalidate(); }
        private void OnStorageChanged(object s, EventArgs e) { if (_lock == 0) Invalidate(); }

        internal SchedulerHitInfo HitTest(Point pt)
        {
            var hit = _hits.LastOrDefault(h => h.rect.Contains(pt));
            var day = _days.FirstOrDefault(d => d.rect.Contains(pt));
            return new SchedulerHitInfo(hit.info, day.rect.IsEmpty ? null : day.date);
        }

        /// <summary>
        /// Weeks always start on Monday in this stub, whatever the culture; XtraScheduler follows
        /// the system's first day of the week by default.
        /// </summary>
        private static DateTime WeekStart(DateTime d) => d.AddDays(-(((int)d.DayOfWeek + 6) % 7));

        /// <summary>The cells of the view: (first day, number of days, caption) each.</summary>
        private List<(DateTime from, int days, string caption)> Cells(out int cols)
        {
            var culture = CultureInfo.CurrentCulture;
            var cells = new List<(DateTime, int, string)>();
            switch (_viewType)
            {
                case SchedulerViewType.Year:
                    cols = 4;
                    for (var m = 0; m < 12; m++)
                    {
                        var first = new DateTime(_start.Year, 1, 1).AddMonths(m);
                        cells.Add((first, DateTime.DaysInMonth(first.Year, first.Month), culture.DateTimeFormat.GetMonthName(first.Month)));
                    }
                    break;
                case SchedulerViewType.Month:
                    cols = 7;
                    var begin = WeekStart(new DateTime(_start.Year, _start.Month, 1));
                    for (var i = 0; i < 42; i++) { var d = begin.AddDays(i); cells.Add((d, 1, d.Day == 1 ? d.ToString("d MMM", culture) : d.Day.ToString())); }
                    break;
                // The Day view is one cell listing the day's appointments with no time scale,
                // unlike XtraScheduler's Day view, which shows time slots.
                case SchedulerViewType.Day:
                    cols = 1;
                    cells.Add((_start, 1, _start.ToString("D", culture)));
                    break;
                // Timeline, Gantt, Agenda and FullWeek all land here and show as a seven-day row;
                // in XtraScheduler, Timeline, Gantt and Agenda are different views.
                default:
                    cols = _viewType == SchedulerViewType.WorkWeek ? 5 : 7;
                    var ws = WeekStart(_start);
                    for (var i = 0; i < cols; i++) { var d = ws.AddDays(i); cells.Add((d, 1, d.ToString("ddd d MMM", culture))); }
                    break;
            }
            return cells;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _hits.Clear();
            _days.Clear();
            var g = e.Graphics;
            var cells = Cells(out var cols);
            var rows = (cells.Count + cols - 1) / cols;
            var header = 0;
            var area = ClientRectangle;
            if (_viewType == SchedulerViewType.Month)
            {
                header = Font.Height + 6;
                var ws = WeekStart(_start);
                for (var c = 0; c < 7; c++)
                {
                    var r = new Rectangle(area.Width * c / 7, 0, area.Width / 7, header);
                    TextRenderer.DrawText(g, ws.AddDays(c).ToString("dddd", CultureInfo.CurrentCulture), Font, r, Color.DimGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
            var apps = _storage?.Appointments.ToList() ?? new List<Appointment>();
            var lineH = Font.Height + 4;
            using var grid = new Pen(Color.Gainsboro);
            for (var i = 0; i < cells.Count; i++)
            {
                var (from, days, caption) = cells[i];
                var rect = new Rectangle(area.Width * (i % cols) / cols, header + (area.Height - header) * (i / cols) / rows,
                    area.Width / cols, (area.Height - header) / rows);
                _days.Add((rect, from));
                var other = _viewType == SchedulerViewType.Month && from.Month != _start.Month;
                using (var back = new SolidBrush(from == DateTime.Today && days == 1 ? Color.FromArgb(255, 250, 225) : other ? Color.FromArgb(245, 245, 245) : BackColor)) g.FillRectangle(back, rect);
                g.DrawRectangle(grid, rect);
                TextRenderer.DrawText(g, caption, Font, new Rectangle(rect.X + 2, rect.Y + 1, rect.Width - 4, lineH), other ? Color.Gray : ForeColor, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                var y = rect.Y + lineH;
                var to = from.AddDays(days);
                // Appointments are drawn as stored, so a Pattern is not expanded into occurrences;
                // XtraScheduler shows each occurrence of a recurring appointment.
                var inCell = apps.Where(a => a.Start < to && (a.End > from || a.End <= a.Start && a.Start >= from)).OrderBy(a => a.Start).ThenBy(a => a.Subject).ToList();
                for (var k = 0; k < inCell.Count; k++)
                {
                    if (y + lineH > rect.Bottom)
                    {
                        TextRenderer.DrawText(g, $"… ещё {inCell.Count - k}", Font, new Rectangle(rect.X + 2, rect.Bottom - lineH, rect.Width - 4, lineH), Color.DimGray, TextFormatFlags.Right);
                        break;
                    }
                    var a = inCell[k];
                    var box = new Rectangle(rect.X + 2, y, rect.Width - 4, lineH - 1);
                    var info = new AppointmentViewInfo(a, box);
                    if (a.LabelKey is int key && _storage != null && key >= 0 && key < _storage.Appointments.Labels.Count)
                        info.Appearance.BackColor = _storage.Appointments.Labels[key].Color;
                    AppointmentViewInfoCustomizing?.Invoke(this, new AppointmentViewInfoCustomizingEventArgs(info));
                    var ap = info.Appearance;
                    var fill = ap.Options.UseBackColor && !ap.BackColor.IsEmpty ? ap.BackColor : Color.LightSteelBlue;
                    using (var brush = new SolidBrush(fill)) g.FillRectangle(brush, box);
                    TextRenderer.DrawText(g, a.Subject ?? "", Font, box, ap.Options.UseForeColor && !ap.ForeColor.IsEmpty ? ap.ForeColor : Color.Black, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    _hits.Add((box, info));
                    y += lineH;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var info = HitTest(e.Location).ViewInfo as AppointmentViewInfo;
            if (ReferenceEquals(info?.Appointment, _tipped)) return;
            _tipped = info?.Appointment;
            if (info == null) _tip.Hide(this);
            else _tip.Show((info.Appointment.Subject + Environment.NewLine + info.Appointment.Description).Trim(), this, e.X + 12, e.Y + 18);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            var step = e.Delta > 0 ? -1 : 1;
            Start = _viewType switch
            {
                SchedulerViewType.Month => _start.AddMonths(step), SchedulerViewType.Year => _start.AddYears(step),
                SchedulerViewType.Day => _start.AddDays(step), _ => _start.AddDays(7 * step),
            };
        }
    }

    /// <summary>A month calendar that moves its scheduler to the chosen date.</summary>
    public class DateNavigator : MonthCalendar, ISupportInitialize
    {
        private SchedulerControl _scheduler;
        public DateNavigator() { MaxSelectionCount = 1; DateSelected += (_, e) => { if (_scheduler != null) _scheduler.Start = e.Start; }; }
        public SchedulerControl SchedulerControl
        {
            get => _scheduler;
            set { _scheduler = value; if (value != null) { SetDate(value.Start); value.VisibleIntervalChanged += (_, _) => { if (SelectionStart != value.Start) SetDate(value.Start); }; } }
        }
        public int RowCount { get => CalendarDimensions.Height; set => CalendarDimensions = new Size(CalendarDimensions.Width, Math.Max(1, value)); }
        public int ColumnCount { get => CalendarDimensions.Width; set => CalendarDimensions = new Size(Math.Max(1, value), CalendarDimensions.Height); }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraScheduler.Drawing
{
    /// <summary>The drawn box of one appointment.</summary>
    public class AppointmentViewInfo
    {
        internal AppointmentViewInfo(Appointment appointment, Rectangle bounds) { Appointment = appointment; Bounds = bounds; }
        public Appointment Appointment { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; } = new();
    }
}

namespace DevExpress.XtraScheduler.Native { }
