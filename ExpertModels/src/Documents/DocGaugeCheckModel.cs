/*
 * Defines a persisted document record, derived from BaseDocModel and mapped to doc_gauge_checks,
 * that describes one check of a gauge. It holds the check document text, a validity window from
 * CheckFrom to CheckTo, the checker, a suitability flag, a registry id and two enum settings,
 * Delimeter and Format. Properties use the same setter that returns early on equal values, so
 * NotifyChanged fires only on a real change. Movements are registered for GaugesCheckModel at
 * order 10, then GaugeStateModel at order 20.
 */
using ExpertModels.Attributes;
using ExpertModels.Laboratory;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Documents
{
    /// <summary>
    /// As in the receipt document, Policy names LaboratoryAddressId by a string, so the property
    /// and this string must be renamed together.
    /// </summary>
    [Display(Name = "Поверка оборудования")]
    [MenuPath("MetrologyMenu|Документы по оборудованию#20,true", 40)]
    [Table("doc_gauge_checks")]
    [UseView]
    [RegisterMovement(typeof(GaugesCheckModel), Caption = "Поверки", Order = 10)]
    [RegisterMovement(typeof(GaugeStateModel), Caption = "Размещение и состояние", Order = 20)]
    [ExpertModels.Attributes.Policy("LaboratoryAddressId", "LaboratoryAddressPolicy")]
    public class DocGaugeCheckModel : BaseDocModel
    {
        [Display(Name = "Дата")]
        [Required]
        [DefaultValueName("Now")]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime Dated { get => m_Dated; set { if (m_Dated == value) return; m_Dated = value; NotifyChanged(nameof(Dated)); } }
        DateTime m_Dated;

        [Display(Name = "Оборудование #")]
        [ColumnInvisible(true)]
        [Required]
        [Source(typeof(GaugeModel), nameof(GaugeModel.Id), nameof(GaugeModel.Name))]
        public int GaugeId { get => m_GaugeId; set { if (m_GaugeId == value) return; m_GaugeId = value; NotifyChanged(nameof(GaugeId)); } }
        int m_GaugeId;

        [ReadOnly(true)]
        [Display(Name = "Оборудование")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(GaugeId), nameof(ExpertModels.Laboratory.GaugeModel.Name))]
        [PropertyInvisible(true)]
        public string GaugeName { get => m_GaugeName; set { if (string.Equals(m_GaugeName, value, StringComparison.Ordinal)) return; m_GaugeName = value; NotifyChanged(nameof(GaugeName)); } }
        string m_GaugeName;

        /// <summary>
        /// Here LaboratoryAddressId is read-only, hidden and not required, with no default. This
        /// class never sets it, so a new instance holds 0 until a value is assigned from outside.
        /// </summary>
        [Display(Name = "Адрес лаборатории #")]
        [ColumnInvisible(true)]
        [ReadOnly(true)]
        [Source(typeof(LaboratoryAddressModel), nameof(LaboratoryAddressModel.Id), nameof(LaboratoryAddressModel.Name))]
        [PropertyInvisible(true)]
        public int LaboratoryAddressId { get => m_LaboratoryAddressId; set { if (m_LaboratoryAddressId == value) return; m_LaboratoryAddressId = value; NotifyChanged(nameof(LaboratoryAddressId)); } }
        int m_LaboratoryAddressId;

        [ReadOnly(true)]
        [Display(Name = "Адрес лаборатории")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(LaboratoryAddressId), nameof(ExpertModels.Laboratory.LaboratoryAddressModel.Name))]
        [PropertyInvisible(true)]
        public string LaboratoryAddressName { get => m_LaboratoryAddressName; set { if (string.Equals(m_LaboratoryAddressName, value, StringComparison.Ordinal)) return; m_LaboratoryAddressName = value; NotifyChanged(nameof(LaboratoryAddressName)); } }
        string m_LaboratoryAddressName;

        /// <summary>
        /// Document is required free text with no declared length cap and uses UseMemo(0).
        /// </summary>
        [Display(Name = "Документ поверки")]
        [Required]
        [UseMemo(0)]
        public string Document { get => m_Document; set { if (string.Equals(m_Document, value, StringComparison.Ordinal)) return; m_Document = value; NotifyChanged(nameof(Document)); } }
        string m_Document;

        /// <summary>
        /// CheckFrom and CheckTo are both non-nullable and required; until assigned, each holds
        /// DateTime.MinValue.
        /// </summary>
        [Display(Name = "Действует с")]
        [Required]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime CheckFrom { get => m_CheckFrom; set { if (m_CheckFrom == value) return; m_CheckFrom = value; NotifyChanged(nameof(CheckFrom)); } }
        DateTime m_CheckFrom;

        [Display(Name = "Действует по")]
        [Required]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime CheckTo { get => m_CheckTo; set { if (m_CheckTo == value) return; m_CheckTo = value; NotifyChanged(nameof(CheckTo)); } }
        DateTime m_CheckTo;

        [Display(Name = "Поверитель")]
        [StringLength(300)]
        public string Checker { get => m_Checker; set { if (string.Equals(m_Checker, value, StringComparison.Ordinal)) return; m_Checker = value; NotifyChanged(nameof(Checker)); } }
        string m_Checker;

        /// <summary>
        /// The field initializer makes a new check start as suitable. Required cannot fail on a
        /// bool, because a value type is never null.
        /// </summary>
        [Display(Name = "Пригоден к применению")]
        [Required]
        public bool IsSuitable { get => m_IsSuitable; set { if (m_IsSuitable == value) return; m_IsSuitable = value; NotifyChanged(nameof(IsSuitable)); } }
        bool m_IsSuitable = true;

        /// <summary>
        /// ArshinId is limited to 50 characters by StringLength.
        /// </summary>
        [Display(Name = "Запись в Аршине")]
        [StringLength(50)]
        public string ArshinId { get => m_ArshinId; set { if (string.Equals(m_ArshinId, value, StringComparison.Ordinal)) return; m_ArshinId = value; NotifyChanged(nameof(ArshinId)); } }
        string m_ArshinId;

        /// <summary>
        /// The field starts at DelimeterType.ПереносНаСтроку rather than at the enum's zero value,
        /// so a freshly created document keeps that choice until it is changed.
        /// </summary>
        [Display(Name = "Разделитель док.поверки - даты поверки")]
        [Required]
        [EnumDataType(typeof(ExpertModels.Parameters.DelimeterType))]
        public ExpertModels.Parameters.DelimeterType Delimeter { get => m_Delimeter; set { if (m_Delimeter == value) return; m_Delimeter = value; NotifyChanged(nameof(Delimeter)); } }
        ExpertModels.Parameters.DelimeterType m_Delimeter = ExpertModels.Parameters.DelimeterType.ПереносНаСтроку;

        /// <summary>
        /// Format has no initializer, so a new instance holds the zero value of
        /// GaugesCheckDateFormat.
        /// </summary>
        [Display(Name = "Форматирование вывода даты поверки")]
        [Required]
        [EnumDataType(typeof(GaugesCheckDateFormat))]
        public GaugesCheckDateFormat Format { get => m_Format; set { if (m_Format == value) return; m_Format = value; NotifyChanged(nameof(Format)); } }
        GaugesCheckDateFormat m_Format;

        /// <summary>
        /// Note has no length limit here, like the receipt document's note.
        /// </summary>
        [Display(Name = "Примечание")]
        [UseMemo(0)]
        public string Note { get => m_Note; set { if (string.Equals(m_Note, value, StringComparison.Ordinal)) return; m_Note = value; NotifyChanged(nameof(Note)); } }
        string m_Note;
    }
}
