using Expert.Utils;
namespace Expert.Forms;

partial class TestForm
{
	/// <summary>
	///  Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	///  Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	///  Required method for Designer support - do not modify
	///  the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		checkedComboBoxEdit1 = new DevExpress.XtraEditors.CheckedComboBoxEdit();
		simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
		((System.ComponentModel.ISupportInitialize)checkedComboBoxEdit1.Properties).BeginInit();
		SuspendLayout();
		// 
		// checkedComboBoxEdit1
		// 
		checkedComboBoxEdit1.Location = new System.Drawing.Point(122, 27);
		checkedComboBoxEdit1.Name = "checkedComboBoxEdit1";
		checkedComboBoxEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
		checkedComboBoxEdit1.Size = new System.Drawing.Size(100, 20);
		checkedComboBoxEdit1.TabIndex = 0;
		// 
		// simpleButton1
		// 
		simpleButton1.Location = new System.Drawing.Point(334, 58);
		simpleButton1.Name = "simpleButton1";
		simpleButton1.Size = new System.Drawing.Size(75, 23);
		simpleButton1.TabIndex = 1;
		simpleButton1.Text = "simpleButton1";
		simpleButton1.Click += simpleButton1_Click;
		// 
		// TestForm
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(771, 400);
		Controls.Add(simpleButton1);
		Controls.Add(checkedComboBoxEdit1);
		Name = "TestForm";
		Text = "TestForm";
		Load += TestForm_Load;
		Shown += TestForm_Shown;
		((System.ComponentModel.ISupportInitialize)checkedComboBoxEdit1.Properties).EndInit();
		ResumeLayout(false);
	}
	#endregion

	private DevExpress.XtraEditors.CheckedComboBoxEdit checkedComboBoxEdit1;
	private DevExpress.XtraEditors.SimpleButton simpleButton1;
}
