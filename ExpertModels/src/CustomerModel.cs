/*
 * Holds one counterparty row of the customers table as string properties covering names, short
 * codes, signatory details in several grammatical cases, bank details and contacts. Each setter
 * compares the new value ordinally with the stored field and calls OnPropertyChanged only on a
 * real change. Every property except Name and FullName carries a Display GroupName, which sorts
 * them into four groups: Реквизиты, Подписи, Банковский счет and Контакты. Only Name and BossBasis
 * are required. The three bank codes must have an exact length when they are present, while all
 * other limits are maximums only.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace ExpertModels;

[Display(Name = "Контрагенты")]
[Table("customers")]
[MenuPath("RefMenu", 999, false)]
public class CustomerModel : BaseModel
{
    /// <summary>
    /// All backing fields start as null. Every StringLength check accepts null, and only the two
    /// Required properties reject it, so a freshly created instance fails validation on Name and
    /// BossBasis alone.
    /// </summary>
    private string _name;
    private string _fullName;
    private string _inn;
    private string _kpp;
    private string _ogrn;
    private string _okpo;
    private string _boss;
    private string _bossRod;
    private string _bossShort;
    private string _bossShortRod;
    private string _bossPosition;
    private string _bossPositionRod;
    private string _bossBasis;
    private string _bankName;
    private string _bankBik;
    private string _bankCA;
    private string _bankAccount;
    private string _address;
    private string _phone;
    private string _fax;
    private string _email;

    /// <summary>
    /// By default, Required rejects null, empty and whitespace-only text, and at most 500
    /// characters pass. Changing only the letter case still notifies because the comparison is
    /// ordinal.
    /// </summary>
    [Display(Name = "Наименование")]
    [StringLength(500)]
    [Required()]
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

    /// <summary>
    /// This is optional and independent of Name, and nothing here copies one into the other.
    /// </summary>
    [Display(Name = "Полное наименование")]
    [StringLength(500)]
    public string FullName
    {
        get { return _fullName; }
        set
        {
            if (!String.Equals(_fullName, value, StringComparison.Ordinal))
            {
                _fullName = value;
                OnPropertyChanged(nameof(FullName));
            }
        }
    }

    /// <summary>
    /// The four codes in the Реквизиты group have maximum limits only: 12, 9, 15 and 14 characters.
    /// A shorter or empty value still validates, for example an eight-character Kpp or an empty
    /// Inn.
    /// </summary>
    [Display(Name = "ИНН", GroupName = "{Tabs}/Реквизиты")]
    [StringLength(12)]
    public string Inn
    {
        get { return _inn; }
        set
        {
            if (!String.Equals(_inn, value, StringComparison.Ordinal))
            {
                _inn = value;
                OnPropertyChanged(nameof(Inn));
            }
        }
    }

    [Display(Name = "КПП", GroupName = "{Tabs}/Реквизиты")]
    [StringLength(9)]
    public string Kpp
    {
        get { return _kpp; }
        set
        {
            if (!String.Equals(_kpp, value, StringComparison.Ordinal))
            {
                _kpp = value;
                OnPropertyChanged(nameof(Kpp));
            }
        }
    }

    [Display(Name = "ОГРН", GroupName = "{Tabs}/Реквизиты")]
    [StringLength(15)]
    public string Ogrn
    {
        get { return _ogrn; }
        set
        {
            if (!String.Equals(_ogrn, value, StringComparison.Ordinal))
            {
                _ogrn = value;
                OnPropertyChanged(nameof(Ogrn));
            }
        }
    }

    [Display(Name = "ОКПО", GroupName = "{Tabs}/Реквизиты")]
    [StringLength(14)]
    public string Okpo
    {
        get { return _okpo; }
        set
        {
            if (!String.Equals(_okpo, value, StringComparison.Ordinal))
            {
                _okpo = value;
                OnPropertyChanged(nameof(Okpo));
            }
        }
    }

    /// <summary>
    /// The Подписи group keeps the signatory name in full and short forms, each also in the
    /// genitive case per its label, plus the position in two cases and the basis text. All are
    /// capped at 300 characters, and none is derived from another, so each form must be entered
    /// separately.
    /// </summary>
    [Display(Name = "Руководитель", GroupName = "{Tabs}/Подписи")]
    [StringLength(300)]
    public string Boss
    {
        get { return _boss; }
        set
        {
            if (!String.Equals(_boss, value, StringComparison.Ordinal))
            {
                _boss = value;
                OnPropertyChanged(nameof(Boss));
            }
        }
    }

    [Display(Name = "Руководитель (род.падеж)", GroupName = "{Tabs}/Подписи")]
    [StringLength(300)]
    public string BossRod
    {
        get { return _bossRod; }
        set
        {
            if (!String.Equals(_bossRod, value, StringComparison.Ordinal))
            {
                _bossRod = value;
                OnPropertyChanged(nameof(BossRod));
            }
        }
    }

    [Display(Name = "Руководитель, фамилия и инициалы", GroupName = "{Tabs}/Подписи")]
    [StringLength(300)]
    public string BossShort
    {
        get { return _bossShort; }
        set
        {
            if (!String.Equals(_bossShort, value, StringComparison.Ordinal))
            {
                _bossShort = value;
                OnPropertyChanged(nameof(BossShort));
            }
        }
    }

    [Display(Name = "Руководитель, фамилия и инициалы (род.падеж)", GroupName = "{Tabs}/Подписи")]
    [StringLength(300)]
    public string BossShortRod
    {
        get { return _bossShortRod; }
        set
        {
            if (!String.Equals(_bossShortRod, value, StringComparison.Ordinal))
            {
                _bossShortRod = value;
                OnPropertyChanged(nameof(BossShortRod));
            }
        }
    }

    [Display(Name = "Должность", GroupName = "{Tabs}/Подписи")]
    [StringLength(300)]
    public string BossPosition
    {
        get { return _bossPosition; }
        set
        {
            if (!String.Equals(_bossPosition, value, StringComparison.Ordinal))
            {
                _bossPosition = value;
                OnPropertyChanged(nameof(BossPosition));
            }
        }
    }

    [Display(Name = "Должность (род.падеж)", GroupName = "{Tabs}/Подписи")]
    [StringLength(300)]
    public string BossPositionRod
    {
        get { return _bossPositionRod; }
        set
        {
            if (!String.Equals(_bossPositionRod, value, StringComparison.Ordinal))
            {
                _bossPositionRod = value;
                OnPropertyChanged(nameof(BossPositionRod));
            }
        }
    }

    /// <summary>
    /// This is the only required field of the Подписи group, so null, empty or whitespace-only text
    /// fails validation, and at most 300 characters pass.
    /// </summary>
    [Display(Name = "Действует на основании", GroupName = "{Tabs}/Подписи")]
    [StringLength(300)]
    [Required()]
    [DefaultValueName("BossBasis")]
    public string BossBasis
    {
        get { return _bossBasis; }
        set
        {
            if (!String.Equals(_bossBasis, value, StringComparison.Ordinal))
            {
                _bossBasis = value;
                OnPropertyChanged(nameof(BossBasis));
            }
        }
    }

    [Display(Name = "Банк", GroupName = "{Tabs}/Банковский счет")]
    [StringLength(300)]
    public string BankName
    {
        get { return _bankName; }
        set
        {
            if (!String.Equals(_bankName, value, StringComparison.Ordinal))
            {
                _bankName = value;
                OnPropertyChanged(nameof(BankName));
            }
        }
    }

    /// <summary>
    /// Setting MinimumLength equal to the maximum makes the length exact, so a non-null value must
    /// be exactly 9 characters and 8 or 10 fail. StringLength passes null but measures an empty
    /// string as length 0, so null validates and an empty string fails.
    /// </summary>
    [Display(Name = "Банк, БИК", GroupName = "{Tabs}/Банковский счет", ShortName = "БИК")]
    [StringLength(9, MinimumLength = 9)]
    public string BankBik
    {
        get { return _bankBik; }
        set
        {
            if (!String.Equals(_bankBik, value, StringComparison.Ordinal))
            {
                _bankBik = value;
                OnPropertyChanged(nameof(BankBik));
            }
        }
    }

    /// <summary>
    /// The same exact-length rule applies with 20, so a 19-character value fails; ShortName
    /// supplies the shorter label К/с.
    /// </summary>
    [Display(Name = "Банк, к/с", GroupName = "{Tabs}/Банковский счет", ShortName = "К/с")]
    [StringLength(20, MinimumLength = 20)]
    public string BankCA
    {
        get { return _bankCA; }
        set
        {
            if (!String.Equals(_bankCA, value, StringComparison.Ordinal))
            {
                _bankCA = value;
                OnPropertyChanged(nameof(BankCA));
            }
        }
    }

    /// <summary>
    /// This must also be exactly 20 characters when set, and no check ties it to BankCA or BankBik.
    /// </summary>
    [Display(Name = "Банк, счет", GroupName = "{Tabs}/Банковский счет", ShortName = "Счет")]
    [StringLength(20, MinimumLength = 20)]
    public string BankAccount
    {
        get { return _bankAccount; }
        set
        {
            if (!String.Equals(_bankAccount, value, StringComparison.Ordinal))
            {
                _bankAccount = value;
                OnPropertyChanged(nameof(BankAccount));
            }
        }
    }

    /// <summary>
    /// The Контакты group has four free-text fields of up to 500 characters each, and none of them,
    /// Email included, has a format check.
    /// </summary>
    [Display(Name = "Адрес", GroupName = "{Tabs}/Контакты")]
    [StringLength(500)]
    public string Address
    {
        get { return _address; }
        set
        {
            if (!String.Equals(_address, value, StringComparison.Ordinal))
            {
                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }
    }

    [Display(Name = "Телефон", GroupName = "{Tabs}/Контакты")]
    [StringLength(500)]
    public string Phone
    {
        get { return _phone; }
        set
        {
            if (!String.Equals(_phone, value, StringComparison.Ordinal))
            {
                _phone = value;
                OnPropertyChanged(nameof(Phone));
            }
        }
    }

    [Display(Name = "Факс", GroupName = "{Tabs}/Контакты")]
    [StringLength(500)]
    public string Fax
    {
        get { return _fax; }
        set
        {
            if (!String.Equals(_fax, value, StringComparison.Ordinal))
            {
                _fax = value;
                OnPropertyChanged(nameof(Fax));
            }
        }
    }

    [Display(Name = "Email", GroupName = "{Tabs}/Контакты")]
    [StringLength(500)]
    public string Email
    {
        get { return _email; }
        set
        {
            if (!String.Equals(_email, value, StringComparison.Ordinal))
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
    }
}
