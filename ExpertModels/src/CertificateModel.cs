/*
 * Plain holder for certificate details with DisplayName captions: common name, serial number,
 * subject, issuer and validity range. It has no base class and its auto-properties raise no change
 * notifications, so bindings do not refresh after later edits.
 */
using System;
using System.ComponentModel;

namespace ExpertModels
{
    public class CertificateModel
    {
        [DisplayName("Общее имя")]
        public string Name { get; set; }

        [DisplayName("Серийный номер")]
        public string SerialNumber { get; set; }

        [DisplayName("Субъект")]
        public string SubjectName { get; set; }

        [DisplayName("Поставщик")]
        public string IssuerName { get; set; }

        [DisplayName("Действителен с")]
        public DateTime ValidFromDate { get; set; }

        [DisplayName("Действителен по")]
        public DateTime ValidToDate { get; set; }
    }
}
