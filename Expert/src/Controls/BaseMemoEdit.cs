using System.Drawing;
using DevExpress.XtraEditors;

namespace Expert.Controls;

public class BaseMemoEdit : MemoEdit
{
    private void Init(int linesCount)
    {
        Properties.LinesCount = linesCount;
        // The minimum height is 30px per line, less one line, so 3 lines give 60px. linesCount 1
        // gives 0, and 0 or less gives a negative height.
        MinimumSize = new Size(MinimumSize.Width, (linesCount - 1) * 30);
    }

    /// <summary>
    /// Формируем поле для ввода таблиц длиной в 3 строки
    /// </summary>
    public BaseMemoEdit() => Init(3);

    /// <summary>
    /// Формируем поле для ввода таблиц длиной в заданное количество строк
    /// </summary>
    /// <param name="linesCount">Необходимое кол-во строк</param>
    public BaseMemoEdit(int linesCount) => Init(linesCount);
}
