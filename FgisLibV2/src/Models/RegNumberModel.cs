/*
 * Describes one registration number with the period it is valid for and an active flag, serialized
 * with Newtonsoft.Json and labelled through Display. Each setter updates its field and calls
 * OnPropertyChanged only when the value changes.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    public class RegNumberModel : BaseModel
    {
        private string _regNumber;
        /// <summary>
        /// BeginDate is a non-nullable DateTime, so a missing beginDate stays DateTime.MinValue.
        /// EndDate is nullable and stays null when absent.
        /// </summary>
        private DateTime _beginDate;
        private Nullable<DateTime> _endDate;
        private bool _active;

        [Display(Name = "Регистрационный номер")]
        [JsonProperty("regNumber")]
        public string RegNumber
        {
            get { return this._regNumber; }
            set
            {
                if (!String.Equals(this._regNumber, value, StringComparison.Ordinal))
                {
                    this._regNumber = value;
                    this.OnPropertyChanged(nameof(RegNumber));
                }
            }
        }

        [Display(Name = "Дата начала действия")]
        [JsonProperty("beginDate")]
        public DateTime BeginDate
        {
            get { return this._beginDate; }
            set
            {
                // DateTime.Equals compares ticks and ignores Kind. Assigning the same instant with
                // a different Kind is therefore treated as no change, and the stored Kind stays as
                // it was.
                if (!DateTime.Equals(this._beginDate, value))
                {
                    this._beginDate = value;
                    this.OnPropertyChanged(nameof(BeginDate));
                }
            }
        }

        [Display(Name = "Дата окончания действия")]
        [JsonProperty("endDate")]
        public DateTime? EndDate
        {
            get { return this._endDate; }
            set
            {
                if (!Nullable.Equals(this._endDate, value))
                {
                    this._endDate = value;
                    this.OnPropertyChanged(nameof(EndDate));
                }
            }
        }

        [Display(Name = "Активно")]
        [JsonProperty("active")]
        public bool Active
        {
            get { return this._active; }
            set
            {
                // Active is stored as given; nothing here derives it from BeginDate or EndDate.
                if (this._active != value)
                {
                    this._active = value;
                    this.OnPropertyChanged(nameof(Active));
                }
            }
        }
    }
}
