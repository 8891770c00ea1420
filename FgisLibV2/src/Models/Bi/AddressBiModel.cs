/*
 * Holds one address as a change-notifying model: a search mode and an address type, a
 * SidNameBiModel reference for each level from country down to house, free text for flat, postcode
 * and full address, and two flags. Every setter follows one pattern: compare the new value with
 * the backing field, return early when they are equal, and otherwise store it and raise
 * PropertyChanged with the property's own name through OnPropertyChanged. The Display and Required
 * attributes only describe the properties for UI and DataAnnotations validation. No setter checks
 * them, so any value, including null, can be assigned.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models.Bi;

public class AddressBiModel : INotifyPropertyChanged
{
    /// <summary>
    /// Stays null until something subscribes; OnPropertyChanged checks for that before raising.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #region Режим
    private AddressBiSearchMode _searchMode;
    [Required]
    [Display(Name = "Режим поиска и заполнения адрес")]
    public AddressBiSearchMode SearchMode
    {
        get
        {
            return _searchMode;
        }
        set
        {
            // Reassigning the current mode returns here, so a binding that writes back the value
            // it just read raises no event.
            if (_searchMode == value)
            {
                return;
            }
            _searchMode = value;
            // The field is written before the event is raised, so handlers that read SearchMode
            // already see the new value.
            OnPropertyChanged(nameof(SearchMode));
        }
    }
    #endregion

    #region IdAddrType
    /// <summary>
    /// Changing the address type does not clear or reset any of the place fields below; each
    /// property changes only itself.
    /// </summary>
    private AddressBiType _idAddrType;
    [Required]
    [Display(Name = "Тип адреса")]
    public AddressBiType IdAddrType
    {
        get
        {
            return _idAddrType;
        }
        set
        {
            if (_idAddrType == value)
            {
                return;
            }
            _idAddrType = value;
            OnPropertyChanged(nameof(IdAddrType));
        }
    }
    #endregion

    #region IdCountry
    /// <summary>
    /// Backs IdCodeOksm, and notifications carry the name IdCodeOksm rather than the field or
    /// region name, so listeners must filter on that string.
    /// </summary>
    private SidNameBiModel _country;
    [Display(Name = "Страна")]
    [Required]
    public SidNameBiModel IdCodeOksm
    {
        get
        {
            return _country;
        }
        set
        {
            // object.Equals treats two nulls as equal and otherwise defers to SidNameBiModel's own
            // Equals, so whether a different instance with the same content counts as a change
            // depends on that type.
            if (Equals(_country, value))
            {
                return;
            }
            _country = value;
            OnPropertyChanged(nameof(IdCodeOksm));
        }
    }
    #endregion
    #region IdSubject
    /// <summary>
    /// Required only affects validation: assigning null here still succeeds and raises
    /// PropertyChanged for IdSubject.
    /// </summary>
    private SidNameBiModel _subject;

    [Display(Name = "Субъект РФ")]
    [Required]
    public SidNameBiModel IdSubject
    {
        get
        {
            return _subject;
        }
        set
        {
            if (Equals(_subject, value))
            {
                return;
            }
            _subject = value;
            OnPropertyChanged(nameof(IdSubject));
        }
    }
    #endregion

    #region IdDistrict
    /// <summary>
    /// District, city, locality, street and house carry no Required attribute, so validation
    /// accepts them as null.
    /// </summary>
    private SidNameBiModel _district;
    [Display(Name = "Район")]
    public SidNameBiModel IdDistrict
    {
        get
        {
            return _district;
        }
        set
        {
            if (Equals(_district, value))
            {
                return;
            }
            _district = value;
            OnPropertyChanged(nameof(IdDistrict));
        }
    }
    #endregion
    #region IdCity
    private SidNameBiModel _cityT;
    [Display(Name = "Город")]
    public SidNameBiModel IdCity
    {
        get
        {
            return _cityT;
        }
        set
        {
            if (Equals(_cityT, value))
            {
                return;
            }
            _cityT = value;
            OnPropertyChanged(nameof(IdCity));
        }
    }
    #endregion

    #region Id
    private SidNameBiModel _locality;
    [Display(Name = "Населенный пункт")]
    public SidNameBiModel IdLocality
    {
        get
        {
            return _locality;
        }
        set
        {
            if (Equals(_locality, value))
            {
                return;
            }
            _locality = value;
            OnPropertyChanged(nameof(IdLocality));
        }
    }
    #endregion
    #region IdStreet
    private SidNameBiModel _street;
    [Display(Name = "Улица")]
    public SidNameBiModel IdStreet
    {
        get
        {
            return _street;
        }
        set
        {
            if (Equals(_street, value))
            {
                return;
            }
            _street = value;
            OnPropertyChanged(nameof(IdStreet));
        }
    }
    #endregion
    #region IdHouse
    /// <summary>
    /// Replacing the house reference raises only IdHouse; Flat keeps its old text until it is set
    /// separately.
    /// </summary>
    private SidNameBiModel _house;
    [Display(Name = "Дом, корпус, строение")]
    public SidNameBiModel IdHouse
    {
        get
        {
            return _house;
        }
        set
        {
            if (Equals(_house, value))
            {
                return;
            }
            _house = value;
            OnPropertyChanged(nameof(IdHouse));
        }
    }
    #endregion

    #region Flat
    private string _flat;
    [Display(Name = "Помещение (квартира, офис, комната и т.д.)")]
    public string Flat
    {
        get
        {
            return _flat;
        }
        set
        {
            // Ordinal comparison is case-sensitive and treats null and "" as different, so
            // changing Flat from null to "" or from "a" to "A" both raise PropertyChanged.
            if (string.Equals(_flat, value, StringComparison.Ordinal))
            {
                return;
            }
            _flat = value;
            OnPropertyChanged(nameof(Flat));
        }
    }
    #endregion
    #region Postcode
    /// <summary>
    /// Postcode is plain text, and the setter does no length or digit check before storing it.
    /// </summary>
    private string _postcode;
    [Display(Name = "Индекс")]
    public string Postcode
    {
        get
        {
            return _postcode;
        }
        set
        {
            if (string.Equals(_postcode, value, StringComparison.Ordinal))
            {
                return;
            }
            _postcode = value;
            OnPropertyChanged(nameof(Postcode));
        }
    }
    #endregion

    #region Zato
    /// <summary>
    /// Zato and IsUniqueAddress are independent flags, and neither setter updates FullAddress or
    /// any place field.
    /// </summary>
    private bool _zato;
    [Display(Name = "Указан адрес закрытого административно-территориального образования")]
    public bool Zato
    {
        get
        {
            return _zato;
        }
        set
        {
            if (_zato == value)
            {
                return;
            }
            _zato = value;
            OnPropertyChanged(nameof(Zato));
        }
    }
    #endregion
    #region IsUniqueAddress
    private bool _isUniqueAddress;
    [Display(Name = "Уникальный адрес (адрес указан в свободной форме)")]
    public bool IsUniqueAddress
    {
        get
        {
            return _isUniqueAddress;
        }
        set
        {
            if (_isUniqueAddress == value)
            {
                return;
            }
            _isUniqueAddress = value;
            OnPropertyChanged(nameof(IsUniqueAddress));
        }
    }
    #endregion
    #region FullAddress
    /// <summary>
    /// Required here makes DataAnnotations validation fail for null, empty and, by default,
    /// whitespace-only text, though the setter itself accepts all three.
    /// </summary>
    private string _fullAddress;
    [Display(Name = "Адрес")]
    [Required]
    public string FullAddress
    {
        get
        {
            return _fullAddress;
        }
        set
        {
            if (string.Equals(_fullAddress, value, StringComparison.Ordinal))
            {
                return;
            }
            _fullAddress = value;
            OnPropertyChanged(nameof(FullAddress));
        }
    }
    #endregion

    /// <summary>
    /// Protected, so derived classes can raise notifications for their own properties; ?.Invoke
    /// reads the event once, so a handler unsubscribed between check and call cannot cause a null
    /// invocation.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
