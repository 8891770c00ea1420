/*
 * Attribute holding an int array for expanded grid groups; the array reference is stored as given.
 */
namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportGridExpandedGroupsAttribute : Attribute
    {
        public int[] Value { get; }

        public ReportGridExpandedGroupsAttribute(int[] value)
        {
            Value = value;
        }
    }
}
