/*
 * Holds the options of the maintenance print forms dialog and raises PropertyChanged for each
 * changed property, so bound editors refresh. Every setter returns early on an equal value, and
 * then no event fires. PeriodFrom also copies its value into FirstDate until FirstDate is set
 * directly; after that the two are independent.
 */
namespace Expert.Reports.QueryReports.MetrologyPrintForms;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

using Expert.Controls.QueryReport.Attributes;
using Expert.LookUps;
using Expert.Utils;

/// <summary>
/// Параметры диалога печатных форм обслуживания
/// </summary>
public class MetrologyPrintParametersModel : INotifyPropertyChanged
{
	[Display(Name = "Вид", Order = 0)]
	public MetrologyPrintKind Kind
	{
		get => _kind;
		set
		{
			if (value == _kind) return;
			_kind = value;
			OnPropertyChanged();
		}
	}
	private MetrologyPrintKind _kind;

	[Display(Name = "Адрес лаборатории", Order = 1)]
	[ReportCustomControlType(typeof(LaboratoryAddressesLookupEdit))]
	public int LaboratoryAddressId
	{
		get => _laboratoryAddressId;
		set
		{
			if (value == _laboratoryAddressId) return;
			_laboratoryAddressId = value;
			OnPropertyChanged();
		}
	}
	private int _laboratoryAddressId;
	
	[Display(Name = "По состоянию на", Order = 2)]
	public DateTime Dated
	{
		get => _dated;
		set
		{
			if (value.Equals(_dated)) return;
			_dated = value;
			OnPropertyChanged();
		}
	}
	private DateTime _dated = DateTime.Now.Trunc();

	[Display(Name = "Период с", Order = 3)]
	public DateTime PeriodFrom
	{
		get => _periodFrom;
		set
		{
			if (value == _periodFrom) return;
			_periodFrom = value;
			OnPropertyChanged();
			
			// For example, setting PeriodFrom to 1 March before FirstDate has been edited also
			// sets FirstDate to 1 March and raises a second event, for FirstDate.
			if (!_firstDateTouched && _firstDate != value)
			{
				_firstDate = value;
				OnPropertyChanged(nameof(FirstDate));
			}
		}
	}
	private DateTime _periodFrom = new(DateTime.Today.Year, 1, 1);
	
	[Display(Name = "Период по", Order = 4)]
	public DateTime PeriodTo
	{
		get => _periodTo;
		set
		{
			if (value == _periodTo) return;
			_periodTo = value;
			OnPropertyChanged();
		}
	}
	private DateTime _periodTo = new(DateTime.Today.Year, 12, 31);

	[Display(Name = "Дата первого ТО", Order = 5)]
	public DateTime FirstDate
	{
		get => _firstDate;
		set
		{
			if (value == _firstDate) return;
			_firstDate = value;
			// The flag is set only after the equality check, so giving FirstDate its current value
			// does not stop it following PeriodFrom. Once set, the flag is never cleared.
			_firstDateTouched = true;
			OnPropertyChanged();
		}
	}
	private DateTime _firstDate = new(DateTime.Today.Year, 1, 1);
	private bool _firstDateTouched;
	
	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// CallerMemberName supplies the calling property's name when no argument is passed.
	/// </summary>
	private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
