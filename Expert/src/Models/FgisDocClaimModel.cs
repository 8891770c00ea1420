using ExpertModels.Documents;
using ExpertModels.Fgis;

namespace Expert.Models
{
    /// <summary>
    /// Заявка (строка doc_claims_vw) с настройками выгрузки во ФГИС лаборатории: одна строка на
    /// каждый выгружаемый тип протокола (ПИ, ПТЭ).
    /// </summary>
    public class FgisDocClaimModel : DocClaimModel
    {
        public FgisProtocolType ProtocolType { get; set; }

        public string FgisPhone { get; set; }

        public string PathToScanProtocols { get; set; }

        public bool HasProtocol { get; set; }

        public string LaboratoryRegNumber { get; set; }

        /// <summary>
        /// Формат номера протокола ({{No}} - номер).
        /// </summary>
        public string NumberMask { get; set; }

        /// <summary>
        /// Задержка после отправки, сек.
        /// </summary>
        public int SendProtocolDelay { get; set; }

        /// <summary>
        /// Трансмиссия (из чек-листа заявки).
        /// </summary>
        public TransmissionType? TransmissionType { get; set; }
    }
}
