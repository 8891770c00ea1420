namespace ReportLib;

/// <summary>Бланк нельзя заполнить: он пуст, не docx, или значений и строк для него не хватает.</summary>
public class DocxTemplateException : Exception
{
    public DocxTemplateException(string message) : base(message)
    {
    }

    public DocxTemplateException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
