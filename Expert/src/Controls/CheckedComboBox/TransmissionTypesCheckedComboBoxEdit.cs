/*
 * Checked combo box that lists all TransmissionType members for multi-selection, with a select-all
 * entry. The list comes from the enum once the control's handle exists and is bound on the
 * control's thread. Errors are written to the log and shown in a message box, which leaves the
 * previous data source in place.
 */
using DevExpress.XtraEditors;
using ExpertModels.Documents;
using Expert.Utils;
using Expert.Models;

namespace Expert.Controls.CheckedComboBox
{
    public class TransmissionTypesCheckedComboBoxEdit : CheckedComboBoxEdit
    {
        public TransmissionTypesCheckedComboBoxEdit()
        {
            // These must name properties of CodeNameModel, because LoadData binds a list of those.
            Properties.DisplayMember = "Name";
            Properties.ValueMember = "Id";
            Properties.AllowMultiSelect = true;
            Properties.SeparatorChar = ',';
            Properties.SelectAllItemVisible = true;
            Properties.SelectAllItemCaption = "Все";

            // если надо загрузить данные
            HandleCreated += (_, _) =>
            {
                // Handle creation triggers this, and it does so again each time the handle is
                // recreated.
                LoadData();
            };
        }

        public void LoadData()
        {
            try
            {
                // Each member becomes one item: its integer value fills Id, the same number as a
                // string fills Code, and its display name fills Name.
                var data = Enum.GetValues(typeof(TransmissionType)).Cast<TransmissionType>()
                    .Select(e => new CodeNameModel
                    {
                        Id = Convert.ToInt32(e),
                        Code = Convert.ToInt32(e).ToString(),
                        Name = e.GetDisplayName()
                    })
                    .ToList();

                // Binding is pushed onto the control's thread when LoadData is called from
                // elsewhere.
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
                XtraMessageBox.Show($"Ошибка загрузки данных в TransmissionTypesCheckedComboBoxEdit: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
