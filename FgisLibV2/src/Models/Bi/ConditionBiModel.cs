/*
 * Describes one measurement condition: the condition indicator and its unit as IdNameBiModel
 * references, and the actual value as free text. Setters skip assignments equal to the current
 * value, and otherwise store the field and raise PropertyChanged with the property name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Bi;

/// <summary>
/// Данные об условии измерения 
/// </summary>
public class ConditionBiModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    #region ConditionIndex
    private IdNameBiModel _conditionIndex;
    /// <summary>
    /// Показатель условий  измерения
    /// </summary>
    [Display(Name = "Показатель условий исследования (испытания), измерения")]
    public IdNameBiModel ConditionIndex
    {
        get
        {
            return _conditionIndex;
        }
        set
        {
            // object.Equals treats two nulls as equal and otherwise lets IdNameBiModel's Equals
            // decide; edits made inside the referenced object, such as renaming it, do not raise
            // ConditionIndex here.
            if (Equals(_conditionIndex, value))
            {
                return;
            }
            _conditionIndex = value;
            OnPropertyChanged(nameof(ConditionIndex));
        }
    }
    #endregion

    #region ActualValue
    /// <summary>
    /// Kept as a string, so no parsing, unit conversion or range check happens when it is set.
    /// </summary>
    private string _actualValue;
    /// <summary>
    /// Фактическое значение
    /// </summary>
    [Display(Name = "Фактическое значение во время исследования (испытания), измерения")]
    public string ActualValue
    {
        get
        {
            return _actualValue;
        }
        set
        {
            // Case-sensitive ordinal comparison: "1,5" and "1.5" are different values and notify.
            if (string.Equals(_actualValue, value, StringComparison.Ordinal))
            {
                return;
            }
            _actualValue = value;
            OnPropertyChanged(nameof(ActualValue));
        }
    }
    #endregion

    #region Measure
    private IdNameBiModel _measure;
    /// <summary>
    /// Единица измерения
    /// </summary>
    [Display(Name = "Единица измерения")]
    public IdNameBiModel Measure
    {
        get
        {
            return _measure;
        }
        set
        {
            if (Equals(_measure, value))
            {
                return;
            }
            _measure = value;
            OnPropertyChanged(nameof(Measure));
        }
    }
    #endregion

    /// <summary>
    /// Raised after each field is stored, so handlers see the updated condition; with no
    /// subscribers nothing happens.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
