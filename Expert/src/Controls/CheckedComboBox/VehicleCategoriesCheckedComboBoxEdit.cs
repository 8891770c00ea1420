/*
 * Checked combo box filled with vehicle categories from a service, displayed by Code and keyed by
 * Id, with a select-all entry. Loading starts when the control's handle is created, and the data
 * is bound on the control's thread. Errors are logged and reported to the user in a message box.
 */
using DevExpress.XtraEditors;
using ExpertModels.Vehicle;
using Expert.Models;
using Expert.Services;

namespace Expert.Controls.CheckedComboBox
{
    public class VehicleCategoriesCheckedComboBoxEdit : CheckedComboBoxEdit
    {
        public VehicleCategoriesCheckedComboBoxEdit()
        {
            // The category code is shown rather than a name, and the same members are set again
            // after binding.
            Properties.DisplayMember = "Code";
            Properties.ValueMember = "Id";
            Properties.AllowMultiSelect = true;
            Properties.SeparatorChar = ',';
            Properties.SelectAllItemVisible = true;
            Properties.SelectAllItemCaption = "Все";

            // если надо загрузить данные
            HandleCreated += (_, _) =>
            {
                LoadData();
            };
        }

        public void LoadData()
        {
            // The service is created outside the try, so only failures from GetList and from
            // binding are caught here.
            var service = new VehicleCategoriesService();
            try
            {
                var data = service.GetList();

                // Invoke blocks until the binding finishes on the UI thread when LoadData is
                // called from another thread.
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        Properties.DataSource = data;
                        Properties.DisplayMember = "Code";
                        Properties.ValueMember = "Id";
                    }));
                }
                else
                {
                    Properties.DataSource = data;
                    Properties.DisplayMember = "Code";
                    Properties.ValueMember = "Id";
                }
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show($"Ошибка загрузки данных в VehicleCategoriesCheckedComboBoxEdit: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
