/*
 * Holds one named function of an employee's workplace, mapped to JSON key "name", notifying
 * through the inherited OnPropertyChanged only when Name actually changes.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    public class EmployeeWorkplaceFunctionModel : BaseModel
    {
        private string? _Name;
        [Display(Name = "Наименование")]
        [JsonProperty("name")]
        public string? Name
        {
            get => _Name;
            set { if (_Name == value) return; _Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}
