/*
 * Holds one measured indicator of a protocol. The unit, method document, indicator and methodik
 * each come as a reference entry beside a free-text field and a flag for an entry missing from the
 * reference book. Nothing in this class ties the flag to which of the two fields is filled.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using PropertyChanged;

namespace FgisLibV2.Models.Bi;

[AddINotifyPropertyChangedInterface]
public class ResearchObjInfoBiModel : INotifyPropertyChanged
{
	[Display(Name = "Наименование показателя")]
	public IdNameBiModel? MeasuredProperty { get; set; }

	[Display(Name = "Фактическое значение показателя")]
	public string? FactValue { get; set; }

	[Display(Name = "Единица измерения")]
	public IdNameBiModel? Mark { get; set; }

	[Display(Name = "Единица измерения отсутствует в справочнике")]
	public bool MissingMark { get; set; } = false;

	[Display(Name = "Единица измерения (текст)")]
	public string? MarkText { get; set; }

	[Display(Name = "Методика проведения испытаний/измерений (нормативный документ)")]
	public IdNameBiModel? IdMethod { get; set; }

	[Display(Name = "Документ отсутствует в справочнике")]
	public bool MissingMethodDocument { get; set; } = false;

	[Display(Name = "Методика проведения испытаний/измерений (нормативный документ) в случае отсутствия в справочнике")]
	public string? Method { get; set; }

	[Display(Name = "Показатель в случае отсутствия в справочнике")]
	public string? MeasuredPropertyText { get; set; }

	[Display(Name = "Показатель отсутствует в справочнике")]
	public bool MissingMeasuredPropertyDocument { get; set; } = false;

	[Display(Name = "Методика в случае отсутствия в справочнике")]
	public string? Methodik { get; set; }

	[Display(Name = "Методика")]
	public IdNameBiModel? IdMethodik { get; set; }

	[Display(Name = "Методика отсутствует в справочнике")]
	public bool MissingMethodikDocument { get; set; } = false;

	/// <summary>
	/// Declaring the event makes the class implement INotifyPropertyChanged itself, and the woven
	/// setters raise this event.
	/// </summary>
	public event PropertyChangedEventHandler? PropertyChanged;
}
