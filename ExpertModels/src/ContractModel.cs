/*
 * Holds a numbered, dated basis document stored in the contracts table. It links to a document
 * kind through a required ContractKindId and, optionally, to a customer through CustomerId. Each
 * property keeps a private field and calls OnPropertyChanged only when the new value differs.
 * ContractKindName, CustomerName and Name are read-only and marked as generated by the database on
 * insert and update, so their values come from storage rather than from assignments in code.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ExpertModels;

[Display(Name = "Договоры и основания владения")]
[Table("contracts")]
[UseView]
[MenuPath("MetrologyMenu", 300, true, "Договоры и основания владения")]
public class ContractModel : BaseModel
{
    /// <summary>
    /// The kind id is non-nullable, so a new instance holds 0 until it is assigned, and Required
    /// cannot reject that 0 because an int is never null.
    /// </summary>
    private int _contractKindId;
    private string _contractKindName;
    private string _no;
    private DateTime _dated;
    /// <summary>
    /// Unlike the kind id, this is nullable, so a contract may have no customer; Nullable.Equals in
    /// the setter treats two nulls as equal, so null to null raises nothing.
    /// </summary>
    private int? _customerId;
    private string _customerName;
    private DateTime? _validFrom;
    private DateTime? _validTo;
    private string _subject;
    private string _note;
    private string _name;

    [Display(Name = "Вид документа #")]
    [Required()]
    [Source(typeof(ContractKindModel), "Id", "Name")]
    [ColumnInvisible(true)]
    public int ContractKindId
    {
        get { return _contractKindId; }
        set
        {
            if (_contractKindId != value)
            {
                _contractKindId = value;
                OnPropertyChanged(nameof(ContractKindId));
            }
        }
    }

    /// <summary>
    /// Display counterpart of ContractKindId, named to RefSource with that id and the Name column.
    /// The ContractKindId setter does not touch this value, so changing the id leaves the old name
    /// here until the database supplies a new one.
    /// </summary>
    [Display(Name = "Вид документа")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource("ContractKindId", "Name")]
    public string ContractKindName
    {
        get { return _contractKindName; }
        set
        {
            if (!String.Equals(_contractKindName, value, StringComparison.Ordinal))
            {
                _contractKindName = value;
                OnPropertyChanged(nameof(ContractKindName));
            }
        }
    }

    [Display(Name = "Номер")]
    [StringLength(100)]
    [Required()]
    public string No
    {
        get { return _no; }
        set
        {
            if (!String.Equals(_no, value, StringComparison.Ordinal))
            {
                _no = value;
                OnPropertyChanged(nameof(No));
            }
        }
    }

    /// <summary>
    /// DateTime.Equals compares ticks only and ignores Kind. A change of time of day therefore
    /// notifies even though dd.MM.yyyy shows the same text, and day 5 of month 3 shows as 05.03
    /// followed by the four-digit year. Until it is set, the field holds DateTime.MinValue, which
    /// Required does not reject.
    /// </summary>
    [Display(Name = "Дата")]
    [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    [Required()]
    [DefaultValueName("Now")]
    public DateTime Dated
    {
        get { return _dated; }
        set
        {
            if (!DateTime.Equals(_dated, value))
            {
                _dated = value;
                OnPropertyChanged(nameof(Dated));
            }
        }
    }

    [Display(Name = "Контрагент #")]
    [Source(typeof(CustomerModel), "Id", "Name")]
    [ColumnInvisible(true)]
    public int? CustomerId
    {
        get { return _customerId; }
        set
        {
            if (!Nullable.Equals(_customerId, value))
            {
                _customerId = value;
                OnPropertyChanged(nameof(CustomerId));
            }
        }
    }

    /// <summary>
    /// Filled by the database in the same way as ContractKindName, keyed on CustomerId.
    /// </summary>
    [Display(Name = "Контрагент")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    [RefSource("CustomerId", "Name")]
    public string CustomerName
    {
        get { return _customerName; }
        set
        {
            if (!String.Equals(_customerName, value, StringComparison.Ordinal))
            {
                _customerName = value;
                OnPropertyChanged(nameof(CustomerName));
            }
        }
    }

    /// <summary>
    /// Either bound may stay null; the setters treat null to null as no change but null to a date
    /// as a change.
    /// </summary>
    [Display(Name = "Действует с")]
    [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? ValidFrom
    {
        get { return _validFrom; }
        set
        {
            if (!Nullable.Equals(_validFrom, value))
            {
                _validFrom = value;
                OnPropertyChanged(nameof(ValidFrom));
            }
        }
    }

    [Display(Name = "Действует по")]
    [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
    public DateTime? ValidTo
    {
        get { return _validTo; }
        set
        {
            if (!Nullable.Equals(_validTo, value))
            {
                _validTo = value;
                OnPropertyChanged(nameof(ValidTo));
            }
        }
    }

    [Display(Name = "Предмет")]
    [StringLength(500)]
    public string Subject
    {
        get { return _subject; }
        set
        {
            if (!String.Equals(_subject, value, StringComparison.Ordinal))
            {
                _subject = value;
                OnPropertyChanged(nameof(Subject));
            }
        }
    }

    /// <summary>
    /// Unlike Subject, this carries no StringLength limit.
    /// </summary>
    [Display(Name = "Примечание")]
    [UseMemo(0)]
    public string Note
    {
        get { return _note; }
        set
        {
            if (!String.Equals(_note, value, StringComparison.Ordinal))
            {
                _note = value;
                OnPropertyChanged(nameof(Note));
            }
        }
    }

    /// <summary>
    /// It is database-generated like the two lookup names but has no RefSource, and no property
    /// here writes to it.
    /// </summary>
    [Display(Name = "Реквизиты")]
    [ReadOnly(true)]
    [PropertyInvisible(true)]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public string Name
    {
        get { return _name; }
        set
        {
            if (!String.Equals(_name, value, StringComparison.Ordinal))
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }
}
