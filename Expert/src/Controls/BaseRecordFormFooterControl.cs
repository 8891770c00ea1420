/*
 * Binds a record's Id, creation date and creator login to read-only editors in a footer laid out
 * by InitializeComponent, adding an editable comments row only when T implements ICommentsModel.
 * Setup does the binding and sizing, using the record given to the constructor. The classes after
 * the control are plain settings holders for a record form: title, custom controls, default
 * values, read-only properties, files and parameters.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout.Utils;
using ExpertModels;
using ExpertModels.Interfaces;
using Expert.Utils;

namespace Expert.Controls
{
    public partial class BaseRecordFormFooterControl<T> : XtraUserControl where T : BaseModel
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        private readonly T? _record;

        public BaseRecordFormFooterControl()
        {
            InitializeComponent();
        }

        public BaseRecordFormFooterControl(T record)
        {
            InitializeComponent();
            _record = record;
        }

        /// <summary>
        /// Starts from the compact layout (comments row hidden, smaller heights) and grows it only
        /// if T has comments. Each binding is cleared before it is added, because WinForms throws
        /// when a second binding targets the same control property.
        /// </summary>
        public void Setup(bool createdByEvent = true)
        {
            FooterLayoutCtrl.BeginUpdate();
            _emptySpaceItem1.Visibility = LayoutVisibility.Never;
            _commentsCtrlItm.Visibility = LayoutVisibility.Never;
            FooterLayoutCtrl.Height = UiExts.ZoomToHeight(45, 58, 80);
            Height = UiExts.ZoomToHeight(50, 70, 95);

            _idEdt.ReadOnly = true;
            _idEdt.DataBindings.Clear();
            _idEdt.DataBindings.Add("Text", _record, nameof(_record.Id), true, DataSourceUpdateMode.OnPropertyChanged);

            _createdEdt.ReadOnly = true;
            // A record whose Created is default(DateTime) then shows an empty date instead of
            // 01.01.0001.
            _createdEdt.Properties.NullDate = new DateTime(1, 1, 1);
            _createdEdt.DataBindings.Clear();
            _createdEdt.DataBindings.Add("DateTime", _record, nameof(_record.Created), true, DataSourceUpdateMode.OnPropertyChanged);

            _createdByEdt.ReadOnly = true;
            if (createdByEvent)
            {
                // Clicking the button resolves the stored login to a user and shows that user's
                // name; a blank login shows nothing.
                _createdByEdt.Properties.ButtonClick += async (_, _) =>
                {
                    if (string.IsNullOrWhiteSpace(_record!.CreatedBy))
                    {
                        return;
                    }

                    // If no user is found for the login, the message body is an empty string.
                    XtraMessageBox.Show((await _record!.CreatedBy!.GetUserByLogin(null))?.Name ?? "", $"Запись создал {_record!.CreatedBy}", MessageBoxButtons.OK, MessageBoxIcon.Information);
                };
            }

            _createdByEdt.DataBindings.Clear();
            _createdByEdt.DataBindings.Add("Text", _record, nameof(_record.CreatedBy), true, DataSourceUpdateMode.OnPropertyChanged);

            // T is only constrained to BaseModel, so the check happens at runtime, and Comments is
            // bound by its string name because BaseModel does not declare it.
            if (typeof(ICommentsModel).IsAssignableFrom(typeof(T)))
            {
                _emptySpaceItem1.Visibility = LayoutVisibility.Always;
                _commentsCtrlItm.Visibility = LayoutVisibility.Always;
                FooterLayoutCtrl.Height = UiExts.ZoomToHeight(90, 114, 150);
                Height = UiExts.ZoomToHeight(100, 128, 165);

                _commentsEdt.DataBindings.Clear();
                _commentsEdt.DataBindings.Add("EditValue", _record, "Comments", true, DataSourceUpdateMode.OnPropertyChanged);
            }

            // BestFit runs before EndUpdate, so the layout is redrawn only once.
            FooterLayoutCtrl.BestFit();
            FooterLayoutCtrl.EndUpdate();
        }
    }

    public class BaseRecordFormOptions
    {
        public BaseRecordFormOptions() { }

        public string? Title { get; set; }

        public Dictionary<string, BaseRecordFormControl> CustomControls { get; set; } = new();

        public Dictionary<string, object?> DefaultValues { get; set; } = new();

        public bool Editable { get; set; } = true;

        public HashSet<string> ReadOnlyProperties { get; set; } = new();

        public BaseRecordFormFilesParameters FilesParameters { get; set; } = new();

        public BaseRecordFormParametersOptions ParametersOptions { get; set; } = new();

        public int? InitialRecord { get; set; }
    }

    public class BaseRecordFormControl
    {
        /// <summary>
        /// The control property that a custom control binds to; it defaults to EditValue, as with
        /// the DevExpress editors above.
        /// </summary>
        public string PropertyName { get; set; } = "EditValue";
        public Control? Control { get; set; } = null;
    }

    public class BaseRecordFormFilesParameters
    {
        public bool HasFiles { get; set; } = false;
        public FileType DefaultFileType { get; set; } = FileType.Прочее;
        public HashSet<FileType> AvailableFileTypeNames { get; set; } = new();
    }

    public class BaseRecordFormParametersOptions
    {
        public bool HasParameters { get; set; } = false;
        public Type? ParametersListControlType { get; set; } = null;
        public string LogicalName { get; set; } = "BaseParameters";
        public List<ExpertModels.Parameters.SourceType> SourceTypes { get; set; } = new();
        public bool Editable { get; set; } = true;
        public string? TabTitle { get; set; } = null;
        public int HeightAdd { get; set; } = 0;
    }
}
