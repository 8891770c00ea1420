/*
 * Checked combo box that offers every ClaimType member as a multi-select item, plus a select-all
 * entry. The items are built from the enum when the control's handle is created and are bound on
 * the control's thread. Any failure is logged and shown to the user in a message box.
 */
using DevExpress.XtraEditors;
using ExpertModels.Parameters;
using Expert.Utils;
using Expert.Models;

namespace Expert.Controls.CheckedComboBox
{
    public class ClaimTypesCheckedComboBoxEdit : CheckedComboBoxEdit
    {
        public ClaimTypesCheckedComboBoxEdit()
        {
            // These member names must match the CodeNameModel properties that LoadData fills.
            Properties.DisplayMember = "Name";
            Properties.ValueMember = "Id";
            Properties.AllowMultiSelect = true;
            Properties.SeparatorChar = ',';
            Properties.SelectAllItemVisible = true;
            Properties.SelectAllItemCaption = "Все";

            // если надо загрузить данные
            HandleCreated += (_, _) =>
            {
                // This runs on every handle creation, so a recreated handle rebuilds the list.
                LoadData();
            };
        }

        public void LoadData()
        {
            try
            {
                // Id and Code both carry the member's numeric value: a member whose value is 2
                // gets Id 2 and Code "2".
                var data = Enum.GetValues(typeof(ClaimType)).Cast<ClaimType>()
                    .Select(e => new CodeNameModel
                    {
                        Id = Convert.ToInt32(e),
                        Code = Convert.ToInt32(e).ToString(),
                        Name = e.GetDisplayName()
                    })
                    .ToList();

                // LoadData is public, so a caller on another thread is marshalled to the control's
                // thread before the data is bound.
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
                XtraMessageBox.Show($"Ошибка загрузки данных в ClaimTypesCheckedComboBoxEdit: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
