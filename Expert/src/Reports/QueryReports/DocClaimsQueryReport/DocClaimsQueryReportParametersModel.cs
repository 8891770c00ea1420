/*
 * Holds the report's filter values and raises PropertyChanged whenever one actually changes. Its
 * property names match the SQL parameters in the row model's query, and the Display Order values
 * 0, 1 and 2 number the address, start and end fields. Both dates start from DateTime.Now passed
 * through Trunc. The address id starts at 0 until it is set, for example from the user defaults
 * the form supplies.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Expert.Controls.QueryReport.Attributes;
using Expert.LookUps;
using Expert.Utils;

namespace Expert.Reports.QueryReports.DocClaimsQueryReport;

public class DocClaimsQueryReportParametersModel : INotifyPropertyChanged
{
    private DateTime _startDate = DateTime.Now.Trunc();
    private DateTime _endDate = DateTime.Now.Trunc();
    private int _laboratoryAddressId;

    /// <summary>
    /// The custom control attribute names a lookup editor type for choosing the address.
    /// </summary>
    [Display(Name= "Адрес лаборатории",Order = 0)]
    [ReportCustomControlType(typeof(LaboratoryAddressesLookupEdit))]
    public int LaboratoryAddressId
    {
        get => _laboratoryAddressId;
        set
        {
            // Assigning the current value returns early, so no change event fires for no-op
            // assignments.
            if (value == _laboratoryAddressId) return;
            _laboratoryAddressId = value;
            OnPropertyChanged();
        }
    }

    [Display(Name= "Начало периода", Order = 1)]
    public DateTime StartDate
    {
        get => _startDate;
        set
        {
            if (value.Equals(_startDate)) return;
            _startDate = value;
            OnPropertyChanged();
        }
    }

    [Display(Name= "Окончание периода", Order = 2)]
    public DateTime EndDate
    {
        get => _endDate;
        set
        {
            if (value.Equals(_endDate)) return;
            _endDate = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling setter's name, e.g. "StartDate", so the setters pass
    /// no argument.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
