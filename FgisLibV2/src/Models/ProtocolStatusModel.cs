/*
 * Extends BaseNsiModel with a status entry's three name forms, a master id and an actual flag, all
 * bound to JSON keys through Newtonsoft.Json. Setters store the value and call OnPropertyChanged
 * only on a real change.
 */
using FgisLibV2.Models.Nsi;
using Newtonsoft.Json;

namespace FgisLibV2.Models
{
    public class ProtocolStatusModel : BaseNsiModel
    {
        private string _maleName;
        private string _masterId;
        private bool _isActual;
        private string _averageName;
        private string _femaleName;

        /// <summary>
        /// Each name form maps to its own key, so JSON that supplies only maleName leaves
        /// AverageName and FemaleName null.
        /// </summary>
        [JsonProperty("maleName")]
        public string MaleName
        {
            get { return this._maleName; }
            set
            {
                // String.Equals returns true for two nulls, so setting null over null raises
                // nothing, while null over an empty string does.
                if (!String.Equals(this._maleName, value, StringComparison.Ordinal))
                {
                    this._maleName = value;
                    this.OnPropertyChanged(nameof(MaleName));
                }
            }
        }

        [JsonProperty("masterId")]
        public string MasterId
        {
            get { return this._masterId; }
            set
            {
                if (!String.Equals(this._masterId, value, StringComparison.Ordinal))
                {
                    this._masterId = value;
                    this.OnPropertyChanged(nameof(MasterId));
                }
            }
        }

        /// <summary>
        /// IsActual is a plain bool, so a missing isActual key leaves false, the same as an
        /// explicit false.
        /// </summary>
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

        [JsonProperty("averageName")]
        public string AverageName
        {
            get { return this._averageName; }
            set
            {
                if (!String.Equals(this._averageName, value, StringComparison.Ordinal))
                {
                    this._averageName = value;
                    this.OnPropertyChanged(nameof(AverageName));
                }
            }
        }

        /// <summary>
        /// Follows the same ordinal rule as the other names: a change of case alone, such as "A" to
        /// "a", notifies.
        /// </summary>
        [JsonProperty("femaleName")]
        public string FemaleName
        {
            get { return this._femaleName; }
            set
            {
                if (!String.Equals(this._femaleName, value, StringComparison.Ordinal))
                {
                    this._femaleName = value;
                    this.OnPropertyChanged(nameof(FemaleName));
                }
            }
        }
    }
}
