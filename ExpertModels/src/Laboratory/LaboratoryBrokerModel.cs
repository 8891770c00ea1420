/*
 * Links a laboratory to a broker as one row of laboratories_brokers. Both ids are required and
 * backed by Source, and the two matching names are read-only, database-computed text. Each name
 * property has a RefSource that points back to its id by nameof. Setters skip equal values, so
 * OnPropertyChanged is raised only on a change.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExpertModels.Attributes;

namespace ExpertModels.Laboratory
{
    [Display(Name = "Брокеры лабораторий")]
    [Table("laboratories_brokers")]
    [UseView]
    [MenuPath("RefMenu|Лаборатории")]
    [Policy("LaboratoryId", "LaboratoryPolicy")]
    public class LaboratoryBrokerModel : BaseModel
    {
        /// <summary>
        /// This property has the same attribute set as LaboratoryId in LaboratoryAddressModel, and
        /// the class Policy refers to it by the same literal string. A rename must therefore update
        /// both string arguments.
        /// </summary>
        [Display(Name = "Лаборатория #")]
        [Required]
        [Source(typeof(LaboratoryModel), "Id", "Name")]
        [ColumnInvisible]
        [DefaultValueName("LaboratoryId")]
        public int LaboratoryId
        {
            get { return _laboratory_id; }
            set { if (_laboratory_id == value) return; _laboratory_id = value; OnPropertyChanged(nameof(LaboratoryId)); }
        }
        private int _laboratory_id;

        /// <summary>
        /// The literal "Name" here matches the member given to Source on LaboratoryId.
        /// LaboratoryAddressModel passes the same string through nameof.
        /// </summary>
        [Display(Name = "Лаборатория")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(LaboratoryId), "Name")]
        public string? LaboratoryName
        {
            get { return _laboratory_name; }
            set { if (string.Equals(_laboratory_name, value, StringComparison.Ordinal)) return; _laboratory_name = value; OnPropertyChanged(nameof(LaboratoryName)); }
        }
        private string? _laboratory_name;

        /// <summary>
        /// Unlike LaboratoryId, BrokerId has no DefaultValueName and is not named in the class
        /// Policy. Its Source takes Id and Name from BrokerModel.
        /// </summary>
        [Display(Name = "Брокер #")]
        [Required]
        [Source(typeof(BrokerModel), "Id", "Name")]
        [ColumnInvisible]
        public int BrokerId
        {
            get { return _broker_id; }
            set { if (_broker_id == value) return; _broker_id = value; OnPropertyChanged(nameof(BrokerId)); }
        }
        private int _broker_id;

        /// <summary>
        /// BrokerName is paired with BrokerId through RefSource in the same way that LaboratoryName
        /// is paired with LaboratoryId.
        /// </summary>
        [Display(Name = "Брокер")]
        [ReadOnly(true)]
        [PropertyInvisible]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(BrokerId), "Name")]
        public string? BrokerName
        {
            get { return _broker_name; }
            set { if (string.Equals(_broker_name, value, StringComparison.Ordinal)) return; _broker_name = value; OnPropertyChanged(nameof(BrokerName)); }
        }
        private string? _broker_name;
    }
}
