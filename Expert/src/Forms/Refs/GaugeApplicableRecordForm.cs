/*
 * Record form for GaugeApplicableModel that uses its own GaugeApplicableService; the ConfigTypes
 * field is edited through a VehicleConfigTypesCheckedComboBoxEdit held by the form.
 */
using Expert.Controls;
using Expert.Controls.CheckedComboBox;
using Expert.Services;

using ExpertModels.Laboratory;

namespace Expert.Forms.Refs
{
	public class GaugeApplicableRecordForm : BaseRecordForm<GaugeApplicableModel>
	{
		private readonly VehicleConfigTypesCheckedComboBoxEdit _configTypes = new();

		public GaugeApplicableRecordForm(BaseRecordFormOptions parameters = null)
			: base(new GaugeApplicableService(), parameters)
		{ }

		public GaugeApplicableRecordForm(int id, BaseRecordFormOptions parameters = null)
			: base(new GaugeApplicableService(), id, parameters)
		{ }

		public GaugeApplicableRecordForm(GaugeApplicableModel record, BaseRecordFormOptions parameters = null)
			: base(new GaugeApplicableService(), record, parameters)
		{ }

		protected override void SetDataLayout()
		{
			Options ??= new BaseRecordFormOptions();

			Options.CustomControls ??= [];

			// Removed first so the Add below never meets an existing ConfigTypes entry, whether it
			// came from the caller's options or from an earlier layout pass; the field's value
			// goes through the control's EditValue.
			Options.CustomControls.Remove(nameof(GaugeApplicableModel.ConfigTypes));

			Options.CustomControls.Add(nameof(GaugeApplicableModel.ConfigTypes), new BaseRecordFormControl
			{
				PropertyName = "EditValue",
				Control = _configTypes
			});

			base.SetDataLayout();
		}
	}
}
