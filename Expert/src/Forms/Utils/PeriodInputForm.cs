/*
 * A dialog for a list period has two optional dates. An unchecked picker means that bound is open
 * and reads as null. The start reads as the start of its day, and the end reads as the last tick
 * of its day, so a filter compared against them takes in whole days. Clear unchecks both pickers.
 */
using DevExpress.XtraEditors;

namespace Expert.Forms.Utils
{
    /// <summary>
    /// Диалог ввода периода списка; снятая галочка у даты означает "без границы" (null).
    /// </summary>
    public class PeriodInputForm : XtraForm
    {
        /// <summary>
        /// Both pickers start unchecked, so a new dialog reads as a period with no bounds.
        /// </summary>
        private readonly DateTimePicker _startEdit = new() { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false, Width = 140 };
        private readonly DateTimePicker _endEdit = new() { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false, Width = 140 };

        public PeriodInputForm()
        {
            Text = "Период";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(260, 130);

            var okBtn = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(80, 90), Width = 80 };
            var cancelBtn = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(170, 90), Width = 80 };
            var clearBtn = new Button { Text = "Очистить", Location = new Point(10, 90), Width = 65 };
            // Clear only unchecks the pickers and does not close the dialog.
            clearBtn.Click += (_, _) => { StartPeriod = null; EndPeriod = null; };

            Controls.Add(new Label { Text = "Начало", Location = new Point(10, 16), AutoSize = true });
            _startEdit.Location = new Point(100, 12);
            Controls.Add(_startEdit);
            Controls.Add(new Label { Text = "Окончание", Location = new Point(10, 52), AutoSize = true });
            _endEdit.Location = new Point(100, 48);
            Controls.Add(_endEdit);
            Controls.AddRange([okBtn, cancelBtn, clearBtn]);
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
        }

        public DateTime? StartPeriod
        {
            // Only the date part is kept, so the start is midnight of the chosen day.
            get => _startEdit.Checked ? _startEdit.Value.Date : null;
            set => SetDate(_startEdit, value);
        }

        /// <summary>
        /// Окончание включает весь последний день.
        /// </summary>
        public DateTime? EndPeriod
        {
            // The end is midnight of the next day minus one tick, that is 23:59:59.9999999 of the
            // chosen day.
            get => _endEdit.Checked ? _endEdit.Value.Date.AddDays(1).AddTicks(-1) : null;
            set => SetDate(_endEdit, value);
        }

        private static void SetDate(DateTimePicker edit, DateTime? value)
        {
            // Null and DateTime.MinValue both count as no bound: the picker is unchecked and keeps
            // its previous value.
            var has = value.HasValue && value.Value != DateTime.MinValue;
            if (has)
                edit.Value = value.Value;
            edit.Checked = has;
        }
    }
}
