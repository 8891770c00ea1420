/*
 * Describes one employment record of an employee: an organisation id, hire and fire dates kept as
 * raw strings, and a list of EmployeeWorkplaceFunctionModel entries. It implements
 * INotifyPropertyChanged itself rather than deriving from BaseModel.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    public class EmployeeWorkplaceModel : INotifyPropertyChanged
    {
        private string? _AlId;
        private string? _DateIn;
        private string? _DateFire;
        private List<EmployeeWorkplaceFunctionModel>? _Functions;

        [Display(Name = "ID организации (AL)"), JsonProperty("al_id")]
        public string? AlId { get => _AlId; set { if (_AlId == value) return; _AlId = value; OnPropertyChanged(nameof(AlId)); } }

        [Display(Name = "Дата приема на работу"), JsonProperty("dateIn")]
        public string? DateIn { get => _DateIn; set { if (_DateIn == value) return; _DateIn = value; OnPropertyChanged(nameof(DateIn)); } }

        [Display(Name = "Дата увольнения"), JsonProperty("dateFire")]
        public string? DateFire { get => _DateFire; set { if (_DateFire == value) return; _DateFire = value; OnPropertyChanged(nameof(DateFire)); } }

        [Display(Name = "Функции сотрудника"), JsonProperty("functions")]
        public List<EmployeeWorkplaceFunctionModel>? Functions { get => _Functions; set { if (_Functions == value) return; _Functions = value; OnPropertyChanged(nameof(Functions)); } }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
