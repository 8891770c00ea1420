/*
 * Attribute giving the DevExpress summary type and display format for a report column's group
 * summary. Both constructors default the type to Sum.
 */
using DevExpress.Data;

namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportColumnGroupSummaryAttribute : Attribute
    {
        public SummaryItemType Value { get; }
        public string DisplayFormat { get; }

        public ReportColumnGroupSummaryAttribute(SummaryItemType value = SummaryItemType.Sum, string displayFormat = "")
        {
            Value = value;
            DisplayFormat = displayFormat;
        }

        /// <summary>
        /// Lets a format be given on its own, for example "{0:n2}", while the type stays Sum.
        /// </summary>
        public ReportColumnGroupSummaryAttribute(string displayFormat)
        {
            Value = SummaryItemType.Sum;
            DisplayFormat = displayFormat;
        }
    }
}
