/*
 * Base for JSON models, giving each an integer Id bound to the "id" key plus change notification;
 * the PropertyChanged weaver attribute makes property setters call the OnPropertyChanged helpers
 * below.
 */
using Newtonsoft.Json;
using PropertyChanged;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FgisLibV2.Models
{
    [Display(Name = "Базовый класс")]
    [AddINotifyPropertyChangedInterface]
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);

        [Display(Name = "#")]
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
