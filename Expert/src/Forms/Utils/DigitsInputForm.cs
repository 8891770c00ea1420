/*
 * A dialog with count numeric boxes, each showing fraction decimal places, reads and writes their
 * values as one "/"-separated string in the current culture through Values. The constructor clamps
 * the arguments, lays the boxes out in a row and sizes the window to fit. The getter rounds and
 * formats each box, and the setter parses the string part by part into the boxes.
 */
using System.Globalization;
using DevExpress.XtraEditors;

namespace Expert.Forms.Utils
{
    /// <summary>
    /// Диалог ввода нескольких чисел с заданным числом знаков после запятой. Значения хранятся
    /// одной строкой через "/", например "12,5/13,0".
    /// </summary>
    public class DigitsInputForm : XtraForm
    {
        private const char Separator = '/';
        private readonly NumericUpDown[] _edits;
        private readonly int _fraction;

        public DigitsInputForm(int count, int fraction)
        {
            // A negative number of decimal places is treated as 0.
            _fraction = Math.Max(0, fraction);
            Text = "Ввод чисел";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;

            // At least one box is always created, even for count 0 or below.
            _edits = new NumericUpDown[Math.Max(1, count)];
            for (var i = 0; i < _edits.Length; i++)
            {
                // The increment is one unit in the last decimal place: fraction 2 gives 0.01.
                _edits[i] = new NumericUpDown
                {
                    DecimalPlaces = _fraction,
                    Minimum = decimal.MinValue,
                    Maximum = decimal.MaxValue,
                    Increment = _fraction == 0 ? 1 : 1 / (decimal)Math.Pow(10, _fraction),
                    Location = new Point(10 + i * 110, 12),
                    Width = 100
                };
                Controls.Add(_edits[i]);
            }

            // Each box takes 110 pixels. Three boxes give a width of 350, and one box gives 130,
            // which is raised to the minimum of 200.
            var width = 20 + _edits.Length * 110;
            ClientSize = new Size(Math.Max(width, 200), 80);
            var okBtn = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(ClientSize.Width - 180, 45), Width = 80 };
            var cancelBtn = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(ClientSize.Width - 90, 45), Width = 80 };
            Controls.AddRange([okBtn, cancelBtn]);
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
        }

        public string Values
        {
            get => string.Join(Separator.ToString(),
                _edits.Select(s => Math.Round(s.Value, _fraction).ToString("F" + _fraction, CultureInfo.CurrentCulture)));
            set
            {
                var parts = (value ?? "").Split(Separator);
                for (var i = 0; i < _edits.Length; i++)
                {
                    // A missing or unparsable part sets its box to 0, and parts beyond the number
                    // of boxes are ignored.
                    _edits[i].Value = i < parts.Length && decimal.TryParse(parts[i].Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out var d)
                        ? d
                        : 0;
                }
            }
        }
    }
}
