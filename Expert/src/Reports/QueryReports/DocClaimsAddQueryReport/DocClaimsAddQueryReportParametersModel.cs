/*
 * Holds the report filter: a laboratory address and a date range, named like the SQL placeholders.
 * Each setter raises PropertyChanged only when the value actually changes. The form's
 * default-values method fills the address by this property's name. Both dates start from
 * DateTime.Now passed through Trunc.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Expert.Controls.QueryReport.Attributes;
using Expert.LookUps;
using Expert.Utils;

#nullable enable
namespace Expert.Reports.QueryReports.DocClaimsAddQueryReport
{
    public class DocClaimsAddQueryReportParametersModel : INotifyPropertyChanged
    {
        #region Поля

        private int _laboratoryAddressId;

        #endregion Поля

        #region Свойства

        /// <summary>
        /// Order puts it first among the filters; it is edited through the laboratory-address
        /// lookup control.
        /// </summary>
        [Display(Name = "Адрес лаборатории", Order = 0)]
        [ReportCustomControlType(typeof(LaboratoryAddressesLookupEdit))]
        public int LaboratoryAddressId
        {
            get => _laboratoryAddressId;
            set
            {
                // Assigning the same value raises no notification.
                if (value == _laboratoryAddressId)
                    return;
                _laboratoryAddressId = value;
                OnPropertyChanged();
            }
        }

        [Display(Name = "Начало периода", Order = 1)]
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                // Equals compares the full DateTime value; an equal value raises no event.
                if (value.Equals(_startDate))
                    return;
                _startDate = value;
                OnPropertyChanged();
            }
        }

        private DateTime _startDate = DateTime.Now.Trunc();

        [Display(Name = "Окончание периода", Order = 2)]
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (value.Equals(_endDate))
                    return;
                _endDate = value;
                OnPropertyChanged();
            }
        }

        private DateTime _endDate = DateTime.Now.Trunc();

        #endregion Свойства

        #region События

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, e.g. "EndDate".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion События
    }
}
