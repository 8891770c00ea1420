/*
 * A string identifier paired with a name, both optional, with change notification woven into their
 * setters and raised through the declared PropertyChanged event.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using PropertyChanged;

namespace FgisLibV2.Models.Bi;

[AddINotifyPropertyChangedInterface]
public class SidNameBiModel : INotifyPropertyChanged
{
	[Display(Name = "#")]
	public string? Id { get; set; }

	[Display(Name = "Наименование")]
	public string? Name { get; set; }

	public event PropertyChangedEventHandler? PropertyChanged;
}
