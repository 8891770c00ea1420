namespace Expert.Models
{
    /// <summary>
    /// Путь к свойству модели документа ("DocX|Field|SubField") и его читаемое наименование.
    /// </summary>
    public class ClassPropertyDisplayName
    {
        public string ClassProperty { get; set; }

        public string DisplayName { get; set; }
    }
}
