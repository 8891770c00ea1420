/*
 * Record form for CheckDocModel whose CRUD service comes from the caller; before the base layout
 * is built, it registers a multi-line memo editor as the custom control for the Expression field.
 */
using Expert.Controls;
using Expert.Services.Interfaces;

using ExpertModels;


namespace Expert.Forms.Refs
{
	public class CheckDocRecordForm : BaseRecordForm<CheckDocModel>
	{
		public CheckDocRecordForm(IBaseCrudService<CheckDocModel> crud, BaseRecordFormOptions parameters = null)
			: base(crud, parameters)
		{ }

		public CheckDocRecordForm(IBaseCrudService<CheckDocModel> crud, int id, BaseRecordFormOptions parameters = null)
			: base(crud, id, parameters)
		{ }

		public CheckDocRecordForm(IBaseCrudService<CheckDocModel> crud, CheckDocModel record, BaseRecordFormOptions parameters = null)
			: base(crud, record, parameters)
		{ }

		protected override void SetDataLayout()
		{
			Options ??= new BaseRecordFormOptions();

			Options.CustomControls ??= [];

			// Registered before base.SetDataLayout runs, so the base layout picks it up for
			// Expression.
			Options.CustomControls.Add(nameof(CheckDocModel.Expression), new BaseRecordFormControl
			{
				Control = new BaseMemoEdit(5)
			});

			base.SetDataLayout();
		}
	}
}
