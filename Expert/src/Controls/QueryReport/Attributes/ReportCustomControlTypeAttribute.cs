/*
 * Attribute storing the Type supplied where it is declared, readable through Value.
 */
namespace Expert.Controls.QueryReport.Attributes
{
    public class ReportCustomControlTypeAttribute : Attribute
    {
        public Type Value { get; }

        public ReportCustomControlTypeAttribute(Type value)
        {
            Value = value;
        }
    }
}
