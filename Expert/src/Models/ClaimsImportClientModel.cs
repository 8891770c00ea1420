/*
 * Plain holder for applicant details taken from an import line, with each item kept as a settable
 * string; nothing here parses, checks or normalises the values.
 */
namespace Expert.Models
{
    /// <summary>
    /// Сведения о заявителе, разобранные из текста строки импорта.
    /// </summary>
    public class ClaimsImportClientModel
    {
        public string Name { get; set; }

        public string Passport { get; set; }

        public string PassportIssued { get; set; }

        public string PassportIssuedBy { get; set; }

        public string PassportNo { get; set; }

        public string Address { get; set; }

        public string Ogrn { get; set; }

        public string Inn { get; set; }

        public string Snils { get; set; }
    }
}
