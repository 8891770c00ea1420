/*
 * Describes one piece of equipment for JSON exchange, with an id, a commissioning date kept as
 * text, a name, and factory and inventory numbers. Each property is bound to a JSON key through
 * JsonProperty, and its Display name serves as a label. Every setter skips unchanged values and
 * otherwise reports the change through BaseModel's OnPropertyChanged.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    [Display(Name = "Оборудование")]
    public class EquipmentModel : BaseModel
    {
        private string? _alId;
        private string? _dateIn;
        private string? _equipmentName;
        private string? _factoryNumber;
        private string? _inventoryNumber;

        /// <summary>
        /// The key here is "alId", while EmployeeWorkplaceModel maps its AlId to "al_id", so the
        /// two payloads are not interchangeable.
        /// </summary>
        [JsonProperty("alId")]
        public string? AlId
        {
            get => _alId;
            // String equality is by value, so assigning an equal string from a freshly parsed
            // payload triggers no notification.
            set { if (_alId == value) return; _alId = value; OnPropertyChanged(nameof(AlId)); }
        }

        /// <summary>
        /// Kept as a string, so whatever date format arrives is passed through unchanged.
        /// </summary>
        [Display(Name = "Дата ввода")]
        [JsonProperty("dateIn")]
        public string? DateIn
        {
            get => _dateIn;
            set { if (_dateIn == value) return; _dateIn = value; OnPropertyChanged(nameof(DateIn)); }
        }

        [Display(Name = "Наименование")]
        [JsonProperty("equipment_name")]
        public string? EquipmentName
        {
            get => _equipmentName;
            set { if (_equipmentName == value) return; _equipmentName = value; OnPropertyChanged(nameof(EquipmentName)); }
        }

        [Display(Name = "Заводской номер")]
        [JsonProperty("factory_number")]
        public string? FactoryNumber
        {
            get => _factoryNumber;
            set { if (_factoryNumber == value) return; _factoryNumber = value; OnPropertyChanged(nameof(FactoryNumber)); }
        }

        [Display(Name = "Инвентарный номер")]
        [JsonProperty("inventory_number")]
        public string? InventoryNumber
        {
            get => _inventoryNumber;
            set { if (_inventoryNumber == value) return; _inventoryNumber = value; OnPropertyChanged(nameof(InventoryNumber)); }
        }
    }
}
