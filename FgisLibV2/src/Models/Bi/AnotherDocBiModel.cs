/*
 * Carries the name and number of another normative document as two strings, each raising
 * PropertyChanged only when its text changes under ordinal comparison.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Bi;
/// <summary>
/// Данные о другом документе
/// </summary>
public class AnotherDocBiModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    #region AnotherDocName
    private string _anotherDocName;

    [Display(Name = "Наименование нормативного документа")]
    public string AnotherDocName
    {
        get
        {
            return _anotherDocName;
        }
        set
        {
            // Ordinal equality: null and "" differ, as do texts that differ only in case, so each
            // such assignment notifies.
            if (string.Equals(_anotherDocName, value, StringComparison.Ordinal))
            {
                return;
            }
            _anotherDocName = value;
            OnPropertyChanged(nameof(AnotherDocName));
        }
    }
    #endregion

    #region AnotherDocNumber
    private string _anotherDocNumber;

    [Display(Name = "Номер нормативного документа")]
    public string AnotherDocNumber
    {
        get
        {
            return _anotherDocNumber;
        }
        set
        {
            if (string.Equals(_anotherDocNumber, value, StringComparison.Ordinal))
            {
                return;
            }
            _anotherDocNumber = value;
            OnPropertyChanged(nameof(AnotherDocNumber));
        }
    }
    #endregion

    /// <summary>
    /// Both setters call this after storing the field, so listeners read the new value; with no
    /// subscribers the null check makes it do nothing.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
