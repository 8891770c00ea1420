/*
 * Holds the report's three editable parameters: form kind, laboratory address and as-of date. Each
 * setter raises PropertyChanged only when the value actually changes. Display attributes give each
 * field its label and position, and the address is edited through a laboratory-address lookup
 * control.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Expert.Controls.QueryReport.Attributes;
using Expert.LookUps;
using Expert.Utils;

namespace Expert.Reports.QueryReports.EquipmentForms;

public class EquipmentFormsReportParametersModel : INotifyPropertyChanged
{
    private EquipmentFormKind _kind;
    [Display(Name = @"Форма", Order = 0)]
    public EquipmentFormKind Kind
    {
        get => _kind;
        set
        {
            // Assigning the current value again is ignored, so no redundant change notification
            // fires.
            if (value == _kind) return;
            _kind = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The property name doubles as the key the report form uses when supplying the user's stored
    /// default, so renaming it drops that default.
    /// </summary>
    private int _laboratoryAddressId;
    [Display(Name = @"Адрес лаборатории", Order = 1)]
    [ReportCustomControlType(typeof(LaboratoryAddressesLookupEdit))]
    public int LaboratoryAddressId
    {
        get => _laboratoryAddressId;
        set
        {
            if (value == _laboratoryAddressId) return;
            _laboratoryAddressId = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Initialised once, when the model is created, from the current time passed through Trunc.
    /// </summary>
    private DateTime _dated = DateTime.Now.Trunc();
    [Display(Name = "По состоянию на", Order = 2)]
    public DateTime Dated
    {
        get => _dated;
        set
        {
            // DateTime.Equals compares ticks only, so values differing only in Kind count as
            // unchanged.
            if (value.Equals(_dated)) return;
            _dated = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the calling property's name, so setters call this without
    /// arguments.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
