/*
 * Attribute attaching a SQL query string to a report, exposed unchanged through Value.
 */
namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportSqlQueryAttribute : Attribute
    {
        public string Value { get; }

        public ReportSqlQueryAttribute(string value)
        {
            Value = value;
        }
    }
}
