/*
 * Checked combo box that lists vehicle configuration types from a service by Name, keyed by Id,
 * with a select-all entry. The data loads when the control's handle is created and is bound on the
 * control's thread. A failure is logged and shown in a message box.
 */
using DevExpress.XtraEditors;
using ExpertModels.Vehicle;
using Expert.Models;
using Expert.Services;

namespace Expert.Controls.CheckedComboBox
{
    public class VehicleConfigTypesCheckedComboBoxEdit : CheckedComboBoxEdit
    {
        public VehicleConfigTypesCheckedComboBoxEdit()
        {
            // These names must match properties of the models returned by the service.
            Properties.DisplayMember = "Name";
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
            // Constructed before the try block, so any exception from this constructor is not
            // caught below.
            var service = new VehicleConfigTypesService();
            try
            {
                var data = service.GetList();

                // When called off the UI thread, the assignments are marshalled through Invoke.
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        Properties.DataSource = data;
                        Properties.DisplayMember = "Name";
                        Properties.ValueMember = "Id";
                    }));
                }
                else
                {
                    Properties.DataSource = data;
                    Properties.DisplayMember = "Name";
                    Properties.ValueMember = "Id";
                }
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
                XtraMessageBox.Show($"Ошибка загрузки данных в VehicleConfigTypesCheckedComboBoxEdit: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
