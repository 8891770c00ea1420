using Expert.Reports;

namespace Expert.Models
{
    /// <summary>
    /// Параметры пакетной обработки: папка результата, формируемые отчеты и выгрузка вложений.
    /// </summary>
    public class ProcessFormParametersModel
    {
        public string Directory { get; set; }

        public List<IDocClaimReport> Reports { get; set; } = [];

        public bool DownloadAttachmentFiles { get; set; }
    }
}
