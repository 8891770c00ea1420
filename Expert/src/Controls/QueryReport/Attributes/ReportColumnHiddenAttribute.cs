/*
 * Attribute marking a report column as hidden; applied with no argument, it sets Value to true.
 */
namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportColumnHiddenAttribute : Attribute
    {
        public bool Value { get; }

        public ReportColumnHiddenAttribute(bool value = true)
        {
            Value = value;
        }
    }
}
