/*
 * Represents a vehicle model tied to a brand and mapped to vehicle_models. BrandId points at a
 * VehicleBrandModel, BrandName is supplied by the database and is read-only, and Name and Code1C
 * are editable strings. GroupName places the properties under two paths beneath {Tabs}: BrandId,
 * BrandName and Name share one, and Code1C has its own. Each setter writes the value and calls
 * OnPropertyChanged only when it actually changes.
 */
using ExpertModels.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExpertModels.Vehicle
{
    /// <summary>
    /// &#x41C;&#x43E;&#x434;&#x435;&#x43B;&#x44C; (&#x422;&#x430;&#x431;&#x43B;&#x438;&#x446;&#x430; &#x252D; vehicle_models)
    /// </summary>
    [Display(Name = "Модели")]
    [Table("vehicle_models")]
    [MenuPath("RefMenu|Транспортные средства", 999, false, null, MenuFormType.List, null, null)]
    [UseView]
    public class VehicleModelModel : BaseModel
    {
        #region [ Private Variables ]

        private int _brandId;
        private string _brandName;
        private string _name;
        private string _Code1C;

        #endregion

        #region [ Public Properties ]

        /// <summary>
        /// Required cannot reject an int, so a BrandId of zero still validates even though no brand
        /// has been chosen.
        /// </summary>
        [Display(Name = "Марка #", GroupName = "{Tabs}/Основные")]
        [Required]
        [ColumnInvisible(true)]
        [Source(typeof(VehicleBrandModel), nameof(VehicleBrandModel.Id), nameof(VehicleBrandModel.Name))]
        public int BrandId
        {
            get
            {
                return _brandId;
            }
            set
            {
                if (_brandId != value)
                {
                    _brandId = value;
                    OnPropertyChanged(ModelProperties.BrandId);
                }
            }
        }

		[Display(Name = "Марка", GroupName = "{Tabs}/Основные")]
		[ReadOnly(true)]
		[PropertyInvisible(true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        [RefSource(nameof(VehicleModelModel.BrandId), nameof(VehicleBrandModel.Name))]
        public string BrandName
        {
            get
            {
                return _brandName;
            }
            set
            {
                if (!String.Equals(_brandName, value, StringComparison.Ordinal))
                {
                    _brandName = value;
                    OnPropertyChanged(ModelProperties.BrandName);
                }
            }
        }

        /// <summary>
        /// Required rejects null, empty and whitespace-only names by default, and StringLength caps
        /// them at 300 characters, so a 301-character name fails.
        /// </summary>
        [Display(Name = "Наименование", GroupName = "{Tabs}/Основные")]
        [Required]
        [StringLength(300)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (!String.Equals(_name, value, StringComparison.Ordinal))
                {
                    _name = value;
                    OnPropertyChanged(ModelProperties.Name);
                }
            }
        }

		/// <summary>
		/// Optional: null passes StringLength, and any text of up to 50 characters is accepted.
		/// </summary>
		[Display(Name = "Код 1С", GroupName = "{Tabs}/Дополнительно")]
		[StringLength(50)]
		public string Code1C
		{
			get
			{
				return _Code1C;
			}
			set
			{
				// Ordinal comparison, so a code that differs only in letter case counts as a
				// change and calls OnPropertyChanged.
				if (!String.Equals(_Code1C, value, StringComparison.Ordinal))
				{
					_Code1C = value;
					OnPropertyChanged(ModelProperties.Code1C);
				}
			}
		}

		#endregion
	}
}
