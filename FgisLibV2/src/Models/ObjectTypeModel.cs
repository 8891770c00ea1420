/*
 * Extends BaseNsiModel with three reference-entry fields that Newtonsoft.Json maps to JSON keys.
 * Each setter stores the value and calls OnPropertyChanged only when it differs from the current
 * one.
 */
using FgisLibV2.Models.Nsi;
using Newtonsoft.Json;

namespace FgisLibV2.Models
{
    public class ObjectTypeModel : BaseNsiModel
    {
        /// <summary>
        /// Both bools default to false, so a response without isActual or isUsedForTestReport reads
        /// as false rather than unknown.
        /// </summary>
        private bool _isActual;
        private bool _isUsedForTestReport;
        private string _masterId;

        [JsonProperty("isActual")]
        public bool IsActual
        {
            get { return this._isActual; }
            set
            {
                if (this._isActual != value)
                {
                    this._isActual = value;
                    this.OnPropertyChanged(nameof(IsActual));
                }
            }
        }

        [JsonProperty("isUsedForTestReport")]
        public bool IsUsedForTestReport
        {
            get { return this._isUsedForTestReport; }
            set
            {
                if (this._isUsedForTestReport != value)
                {
                    this._isUsedForTestReport = value;
                    this.OnPropertyChanged(nameof(IsUsedForTestReport));
                }
            }
        }

        [JsonProperty("masterId")]
        public string MasterId
        {
            get { return this._masterId; }
            set
            {
                // The comparison is ordinal, so a MasterId that differs only in letter case still
                // counts as a change and notifies.
                if (!String.Equals(this._masterId, value, StringComparison.Ordinal))
                {
                    this._masterId = value;
                    this.OnPropertyChanged(nameof(MasterId));
                }
            }
        }
    }
}
