/*
 * Attribute holding a fixed width for a report column in its public Value field.
 */
namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportColumnWidthAttribute : Attribute
    {
        public int Value;

        public ReportColumnWidthAttribute(int columnWidth)
        {
            Value = columnWidth;
        }


    }
}
