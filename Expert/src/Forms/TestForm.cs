/*
 * Loads vehicle categories into a multi-select checked combo box when the form loads, showing each
 * category's Code and keeping its Id as the item value; the button handler gathers the Ids of the
 * checked items.
 */
using DevExpress.XtraEditors.Controls;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.Forms;

public partial class TestForm : DevExpress.XtraEditors.XtraForm
{
	public TestForm()
	{
		InitializeComponent();
	}

	private void TestForm_Shown(object sender, EventArgs e)
	{
	}

	private async void TestForm_Load(object sender, EventArgs e)
	{
		checkedComboBoxEdit1.Properties.AllowMultiSelect = true;
		checkedComboBoxEdit1.Properties.SeparatorChar = ',';

		checkedComboBoxEdit1.Properties.DisplayMember = nameof(VehicleCategoryModel.Code);
		checkedComboBoxEdit1.Properties.ValueMember = nameof(VehicleCategoryModel.Id);

		var cats = await UiExts.GetCrudService<VehicleCategoryModel>().GetListAsync();

		checkedComboBoxEdit1.Properties.DataSource = cats;
	}

	private void simpleButton1_Click(object sender, EventArgs e)
	{
		// Cast<int> relies on every item value being the integer Id bound as ValueMember;
		// unchecked and indeterminate items are left out.
		var cnt = checkedComboBoxEdit1.Properties.Items
			.Where(i => i.CheckState == System.Windows.Forms.CheckState.Checked)
			.Select(i => i.Value).Cast<int>().ToList();
	}
}
