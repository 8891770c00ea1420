/*
 * Edits a ParameterModel record through ParametersService. It swaps in a multi-line memo for
 * Expression and a lookup bound by EditValue for Path. It then keeps field availability in step
 * with the Source and Type combo boxes. After load, the current Source and Type values are applied
 * once, and each later change is applied from the value about to be committed. EnableControls
 * holds the mapping: the source kind decides which of Path, Expression and ParameterView can be
 * edited, and the parameter type decides the format, fraction and range fields.
 */
#region

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Expert.Controls;
using Expert.Services;
using ExpertModels.Parameters;

#endregion

namespace Expert.Forms.Refs;

public class ParameterRecordForm : BaseRecordForm<ParameterModel>
{
    /// <summary>
    /// The three constructors differ only in how the record is supplied: new, by id, or as an
    /// object. Each one creates its own ParametersService.
    /// </summary>
    public ParameterRecordForm(BaseRecordFormOptions? parameters = null) : base(new ParametersService(), parameters) { }

    public ParameterRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new ParametersService(), id, parameters) { }

    public ParameterRecordForm(ParameterModel record, BaseRecordFormOptions? parameters = null) :
        base(new ParametersService(), record, parameters) { }

    protected override void SetDataLayout()
    {
        // Options may be null when no options were passed, so both it and its control map are
        // created on demand before entries are added.
        Options ??= new BaseRecordFormOptions();
        Options.CustomControls ??= new Dictionary<string, BaseRecordFormControl>();

        // Entries are added without first removing any existing entry under the same key, so
        // passed-in options must not already hold Expression or Path. The memo editor is built
        // with the argument 5.
        Options.CustomControls.Add("Expression", new BaseRecordFormControl { Control = new BaseMemoEdit(5) });
        Options.CustomControls.Add("Path",
            new BaseRecordFormControl { Control = new LookUps.ClassPropertyDisplayNameLookupEdit(), PropertyName = "EditValue" });

        base.SetDataLayout();
    }

    protected override Task AfterFormOnLoad()
    {
        // The pattern test skips the whole block when there is no Source field or its editor is
        // not an ImageComboBoxEdit.
        if (DataLayout.GetControlByFieldName("Source") is ImageComboBoxEdit sourceCtrl)
        {
            // An empty Source, as on a new record, leaves the controls as they are until a value
            // is chosen.
            if (sourceCtrl.EditValue != null)
            {
                var type = (SourceType)sourceCtrl.EditValue;
                EnableControls(type);
            }

            // EditValueChanging fires before the new value is stored, so the handler reads
            // a.NewValue rather than the editor. Clearing the value (null) leaves the last
            // enablement in place.
            sourceCtrl.EditValueChanging += (_, a) =>
            {
                if (a.NewValue == null) return;
                var type = (SourceType)a.NewValue;
                EnableControls(type);
            };
        }

        // Type is handled apart from Source, so a Type change re-evaluates only the format,
        // fraction and range fields and never touches Path or Expression.
        if (DataLayout.GetControlByFieldName("Type") is ImageComboBoxEdit typeCtrl)
        {
            if (typeCtrl.EditValue != null)
            {
                var type = (ParameterType)typeCtrl.EditValue;
                EnableControls(parameterType: type);
            }

            typeCtrl.EditValueChanging += (_, a) =>
            {
                if (a.NewValue == null) return;
                var type = (ParameterType)a.NewValue;
                EnableControls(parameterType: type);
            };
        }

        return base.AfterFormOnLoad();
    }

    /// <summary>
    /// Either argument may be null, and a null group is left untouched, except the range fields,
    /// which are reset on every call. Example: sourceType Константа gives Path off, Expression on
    /// and ParameterView off; parameterType Число2 gives Fraction and OutputFormat off and
    /// DelimeterType on.
    /// </summary>
    protected void EnableControls(SourceType? sourceType = null, ParameterType? parameterType = null)
    {
        var ctrlDesc = DataLayout.GetControlByFieldName("Expression");
        var ctrlPath = DataLayout.GetControlByFieldName("Path");
        var ctrlFormat = DataLayout.GetControlByFieldName("OutputFormat");
        var ctrlFormatDelNum = DataLayout.GetControlByFieldName("DelimeterType");
        var ctrlFraction = DataLayout.GetControlByFieldName("Fraction");
        var ctrlParameterView = DataLayout.GetControlByFieldName("ParameterView");
        var ctrlRangeFrom = DataLayout.GetControlByFieldName("RangeFrom");
        var ctrlRangeTo = DataLayout.GetControlByFieldName("RangeTo");

        if (sourceType != null)
            switch ((SourceType)sourceType)
            {
                // For these reference and document sources the value is chosen through
                // ParameterView, so Path and Expression are locked.
                case SourceType.СправочникМарки:
                case SourceType.СправочникМодели:
                case SourceType.СправочникКузова:
                case SourceType.СправочникДвигатели:
                case SourceType.ДокументИзменениеДанныхОкружения:
                case SourceType.ДокументЧекЛист:
                case SourceType.СправочникБрокеры:
                case SourceType.СправочникКатегорииТС:
                case SourceType.ДокументЗаявителя:
                    ctrlPath.Enabled = false;
                    ctrlDesc.Enabled = false;
                    ctrlParameterView.Enabled = true;
                    break;
                // Константа and Вычисляемый take their value from the Expression memo.
                case SourceType.Константа:
                case SourceType.Вычисляемый:
                    ctrlPath.Enabled = false;
                    ctrlDesc.Enabled = true;
                    ctrlParameterView.Enabled = false;
                    break;
                // These three are the only sources that enable Path.
                case SourceType.Предопределенный:
                case SourceType.Изображение:
                case SourceType.Факсимиле:
                    ctrlPath.Enabled = true;
                    ctrlDesc.Enabled = false;
                    ctrlParameterView.Enabled = false;
                    break;
                // Any SourceType value not listed here throws, so a new member of that enum needs
                // a case in this switch.
                default: throw new ArgumentOutOfRangeException(nameof(sourceType), sourceType, null);
            }

        // Both range fields start disabled on each call, and only the Число branch turns them back
        // on. A call that passes only a sourceType therefore disables them too.
        ctrlRangeFrom.Enabled = false;
        ctrlRangeTo.Enabled = false;
        if (parameterType != null)
            switch ((ParameterType)parameterType)
            {
                case ParameterType.Строка:
                    ctrlFraction.Enabled = false;
                    ctrlFormat.Enabled = false;
                    ctrlFormatDelNum.Enabled = false;
                    break;
                case ParameterType.Число:
                    ctrlFraction.Enabled = true;
                    ctrlFormat.Enabled = true;
                    ctrlFormatDelNum.Enabled = false;
                    ctrlRangeFrom.Enabled = true;
                    ctrlRangeTo.Enabled = true;
                    break;
                case ParameterType.Выбор:
                    ctrlFraction.Enabled = false;
                    ctrlFormat.Enabled = false;
                    ctrlFormatDelNum.Enabled = false;
                    break;
                case ParameterType.Число2:
                case ParameterType.Число4:
                    ctrlFraction.Enabled = false;
                    ctrlFormat.Enabled = false;
                    ctrlFormatDelNum.Enabled = true;
                    break;
                case ParameterType.Дата:
                    ctrlFraction.Enabled = false;
                    ctrlFormat.Enabled = true;
                    ctrlFormatDelNum.Enabled = false;
                    break;
                // As with the source switch, an unlisted ParameterType throws rather than leaving
                // the controls as they were.
                default: throw new ArgumentOutOfRangeException();
            }
    }
}
