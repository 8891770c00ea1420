/*
 * Attribute carrying an integer group index for a report column, exposed through Value.
 */
namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportColumnGroupIndexAttribute : Attribute
    {
        public int Value { get; }

        public ReportColumnGroupIndexAttribute(int value)
        {
            Value = value;
        }
    }
}
