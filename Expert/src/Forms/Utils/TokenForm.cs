/*
 * A dialog that asks for a token. Apply stores the typed text in Token and closes with OK, while
 * Cancel closes with Cancel.
 */
using DevExpress.XtraEditors;

namespace Expert.Forms.Utils;

public partial class TokenForm : XtraForm
{
    public string Token { get; set; } = null!;

    public TokenForm()
    {
        InitializeComponent();
    }

    private void CancelBtn_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void ApplyBtn_Click(object sender, EventArgs e)
    {
        // The form is disabled while the input is checked, to block repeated clicks, and finally
        // re-enables it.
        Enabled = false;

        try
        {
            // Blank or whitespace-only input throws; the error is logged and shown, and the dialog
            // stays open. The text is stored as typed, without trimming.
            if (string.IsNullOrWhiteSpace(TokenEdt.Text))
            {
                throw new Exception("Введите токен");
            }

            Token = TokenEdt.Text;

            DialogResult = DialogResult.OK;
            Close();
        }
        catch (Exception exception)
        {
            Program.Log.Error(exception);
            XtraMessageBox.Show("Ошибка: " + exception.Message);
        }
        finally
        {
            Enabled = true;
        }
    }
}
