/*
 * Holds one phone of a person: the number, the Annex text and a flag for a Russian Federation
 * number, each raising PropertyChanged only on a real change.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Bi;
/// <summary>
/// телефон лица
/// </summary>
public class ConsumerPhoneBiModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    #region Number

    /// <summary>
    /// The +7XXXXXXXXXX format appears only in the comment and display name; the setter stores any
    /// string, including null, without checking it.
    /// </summary>
    private string _number;
    /// <summary>
    /// Phone number (format +7XXXXXXXXXX)
    /// </summary>
    [Display(Name = "Номер телефона в формате +7XXXXXXXXXX")]
    public string Number
    {
        get
        {
            return _number;
        }
        set
        {
            if (string.Equals(_number, value, StringComparison.Ordinal))
            {
                return;
            }
            _number = value;
            OnPropertyChanged(nameof(Number));
        }
    }
    #endregion

    #region Annex

    private string _annex;
    /// <summary>
    /// Annex
    /// </summary>
    [Display(Name = "Добавочный")]
    public string Annex
    {
        get
        {
            return _annex;
        }
        set
        {
            // Ordinal comparison, so null and "" count as different and switching between them
            // notifies.
            if (string.Equals(_annex, value, StringComparison.Ordinal))
            {
                return;
            }
            _annex = value;
            OnPropertyChanged(nameof(Annex));
        }
    }
    #endregion

    #region Russian Federation number

    private bool _isRf;
    /// <summary>
    /// Russian Federation number
    /// </summary>
    [Display(Name = "Номер РФ")]
    public bool IsRf
    {
        get
        {
            return _isRf;
        }
        set
        {
            // IsRf is independent of Number; toggling it neither checks nor reformats the stored
            // number.
            if (_isRf == value)
            {
                return;
            }
            _isRf = value;
            OnPropertyChanged(nameof(IsRf));
        }
    }
    #endregion

    /// <summary>
    /// Called after the field is written, so listeners reading the property get the new value.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
