/*
 * Extends BaseEntityParameterModel with a source kind, a layout tag and a file name, each setter
 * raising the inherited change notification only when the value differs, strings compared
 * ordinally.
 */
using System;

namespace ExpertModels.Parameters
{
	public class ParameterValueModel : BaseEntityParameterModel
	{
		private SourceType _SourceType;
		public SourceType SourceType { get => _SourceType; set { if (_SourceType == value) { return; } _SourceType = value; OnPropertyChanged(nameof(SourceType)); } }

		private string _Tag;
		public string Tag { get => _Tag; set { if (String.Equals(_Tag, value, StringComparison.Ordinal)) { return; } _Tag = value; OnPropertyChanged(nameof(Tag)); } }

		private string _Filename;
		public string Filename { get => _Filename; set { if (String.Equals(_Filename, value, StringComparison.Ordinal)) { return; } _Filename = value; OnPropertyChanged(nameof(Filename)); } }
	}
}
