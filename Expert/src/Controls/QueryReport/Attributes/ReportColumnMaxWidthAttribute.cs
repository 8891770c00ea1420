/*
 * Attribute holding a maximum width for a report column in its public Value field.
 */
namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportColumnMaxWidthAttribute : Attribute
    {
        public int Value;

        public ReportColumnMaxWidthAttribute(int columnWidth)
        {
            Value = columnWidth;
        }
    }
}
