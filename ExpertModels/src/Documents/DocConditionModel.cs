/*
 * Holds one record of the doc_conditions table: a required laboratory address id with its
 * read-only name, a required date that hides the base Dated, and a nullable index date. Every
 * setter follows one pattern: it compares the new value with the field, and only when they differ
 * does it store the value and raise OnPropertyChanged with the property name as a span. Assigning
 * the same value again therefore raises no notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ExpertModels.Attributes;
using ExpertModels.Interfaces;

namespace ExpertModels.Documents;

/// <summary>
/// Документ "Изменение Данных Условий"
/// </summary>
[Display(Name = "Изменение данных окружения")]
[Table("doc_conditions")]
[MenuPath("DocMenu", 999, false, null, MenuFormType.List, null, null)]
[UseView()]
[Policy(nameof(LaboratoryAddressId), "LaboratoryAddressPolicy")]
public class DocConditionModel : BaseDocModel, ICreatedIndexModel
{

	private int laboratoryAddressId;
	/// <summary>
	/// Aдрес лаборатории
	/// </summary>
	[Display(Name = "Адрес лаборатории #"), Required]
	[Source(typeof(Laboratory.LaboratoryAddressModel), nameof(Laboratory.LaboratoryAddressModel.Id), nameof(Laboratory.LaboratoryAddressModel.Name)), ColumnInvisible(true)]
	[DefaultValueName(nameof(LaboratoryAddressId))]
	public int LaboratoryAddressId
	{
		get => laboratoryAddressId;
		set
		{
			// Setting 7 twice stores the value and notifies once, because the second call finds no
			// difference.
			if (laboratoryAddressId != value)
			{
				laboratoryAddressId = value;
				OnPropertyChanged(nameof(LaboratoryAddressId).AsSpan());
			}
		}
	}

	private string laboratoryAddressName;
	/// <summary>
	/// Aдрес лаборатории
	/// </summary>
	[Display(Name = "Адрес лаборатории"), ReadOnly(true)]
	[PropertyInvisible(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[RefSource(nameof(LaboratoryAddressId), "Name")]
	public string LaboratoryAddressName
	{
		get => laboratoryAddressName;
		set
		{
			// Ordinal comparison is case-sensitive and ignores culture, so a change of letter case
			// alone counts as a change, and so does null versus an empty string.
			if (!string.Equals(laboratoryAddressName, value, StringComparison.Ordinal))
			{
				laboratoryAddressName = value;
				OnPropertyChanged(nameof(LaboratoryAddressName).AsSpan());
			}
		}
	}

	private DateTime dated;
	/// <summary>
	/// Aктуальность данных
	/// </summary>
	[Display(Name = "Дата"), Required]
	[DefaultValueName(nameof(DateTime.Now))]
	public new DateTime Dated
	{
		get => dated;
		set
		{
			// DateTime.Equals compares ticks and ignores Kind, so a value that differs only in
			// Kind raises no notification.
			if (!DateTime.Equals(dated, value))
			{
				dated = value;
				OnPropertyChanged(nameof(Dated).AsSpan());
			}
		}
	}

	private DateTime? createdIndex;
	/// <summary>
	/// Дата создания индекса
	/// </summary>
	[Display(Name = "Дата (индекс)"), Browsable(false), ReadOnly(true)]
	[DatabaseGenerated(DatabaseGeneratedOption.Computed)]
	[DisplayFormat(DataFormatString = "dd.MM.yyyy")]
	public DateTime? CreatedIndex
	{
		get => createdIndex;
		set
		{
			if (!Nullable.Equals(createdIndex, value))
			{
				createdIndex = value;
				OnPropertyChanged(nameof(CreatedIndex).AsSpan());
			}
		}
	}

}
