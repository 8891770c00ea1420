/*
 * Records protocols sent out, in fgis_protocols, each linking a required DocClaimModel id to a
 * required FgisId, a protocol type and an optional send time. DocClaimName and CreatedIndex are
 * database-computed, so Entity Framework leaves them out of inserts and updates and fills them on
 * read. CreatedIndex is the date the class exposes to satisfy ICreatedIndexModel. Every setter
 * skips equal values and otherwise stores the value and calls OnPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;
using ExpertModels.Documents;
using ExpertModels.Interfaces;

namespace ExpertModels.Fgis
{
    [Table("fgis_protocols")]
    [Display(Name = "Выгруженные во ФГИС протоколы")]
    [UseView]
    [MenuPath("RefMenu|ФГИС", order: 999, false, name: null, MenuFormType.List, Caption = "Протоколы")]
    public class FgisProtocolModel : BaseModel, ICreatedIndexModel
    {
        /// <summary>
        /// Non-nullable, so a new instance starts at 0. Source names DocClaimModel's Id and Name as
        /// the lookup.
        /// </summary>
        [Display(Name = "Документ заявителя #")]
        [Required]
        [Source(typeof(DocClaimModel), "Id", "Name")]
        [ColumnInvisible(invisible: true)]
        public int DocClaimId
        {
            get { return _DocClaimId; }
            set
            {
                if (_DocClaimId == value)
                    return;

                _DocClaimId = value;
                OnPropertyChanged(nameof(DocClaimId));
            }
        }
        private int _DocClaimId;

        /// <summary>
        /// RefSource ties this text to DocClaimId. The database computes it, so it is not saved
        /// from here.
        /// </summary>
        [Display(Name = "Документ заявителя")]
        [ReadOnly(true)]
        [PropertyInvisible(invisible: true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource("DocClaimId", "Name")]
        public string DocClaimName
        {
            get { return _DocClaimName; }
            set
            {
                if (_DocClaimName == value)
                    return;

                _DocClaimName = value;
                OnPropertyChanged(nameof(DocClaimName));
            }
        }
        private string _DocClaimName;

        /// <summary>
        /// A required int without a range, so 0 on an unset instance is stored as is.
        /// </summary>
        [Display(Name = "Протокол ФГИС #")]
        [Required]
        public int FgisId
        {
            get { return _FgisId; }
            set
            {
                if (_FgisId == value)
                    return;

                _FgisId = value;
                OnPropertyChanged(nameof(FgisId));
            }
        }
        private int _FgisId;

        /// <summary>
        /// EnumDataType validation fails for a numeric value that is not a defined FgisProtocolType
        /// member, for example a cast from an unused number.
        /// </summary>
        [Display(Name = "Вид протокола")]
        [Required]
        [EnumDataType(typeof(FgisProtocolType))]
        public FgisProtocolType Type
        {
            get { return _Type; }
            set
            {
                if (_Type == value)
                    return;

                _Type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        private FgisProtocolType _Type;

        /// <summary>
        /// Null means no send time has been recorded. DateTime equality compares ticks and ignores
        /// Kind, so a value that differs only in Kind is treated as unchanged and raises no
        /// notification.
        /// </summary>
        [Display(Name = "Дата/время отправки")]
        public DateTime? SendDate
        {
            get { return _SendDate; }
            set
            {
                if (_SendDate == value)
                    return;

                _SendDate = value;
                OnPropertyChanged(nameof(SendDate));
            }
        }
        private DateTime? _SendDate;

        /// <summary>
        /// Hidden from property grids by Browsable(false) and computed by the database. The format
        /// shows day.month.four-digit year and drops the time part.
        /// </summary>
        [Display(Name = "Дата")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [DisplayFormat(DataFormatString = "dd.MM.yyyy")]
        public DateTime? CreatedIndex
        {
            get { return _CreatedIndex; }
            set
            {
                if (_CreatedIndex == value)
                    return;

                _CreatedIndex = value;
                OnPropertyChanged(nameof(CreatedIndex));
            }
        }
        private DateTime? _CreatedIndex;
    }
}
