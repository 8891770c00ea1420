namespace Expert.Forms.Utils.Viewers
{
	partial class WordViewForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WordViewForm));
			this.richEditControl1 = new DevExpress.XtraRichEdit.RichEditControl();
			this.SuspendLayout();
			// 
			// richEditControl1
			// 
			this.richEditControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richEditControl1.Location = new System.Drawing.Point(0, 0);
			this.richEditControl1.Name = "richEditControl1";
			this.richEditControl1.Options.DocumentSaveOptions.CurrentFormat = DevExpress.XtraRichEdit.DocumentFormat.PlainText;
			this.richEditControl1.Size = new System.Drawing.Size(624, 438);
			this.richEditControl1.TabIndex = 0;
			// 
			// WordViewForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(624, 438);
			this.Controls.Add(this.richEditControl1);
			this.IconOptions.Image = ((System.Drawing.Image)(resources.GetObject("WordViewForm.IconOptions.Image")));
			this.Name = "WordViewForm";
			this.Text = "WordViewForm";
			this.Load += new System.EventHandler(this.WordViewForm_Load);
			this.ResumeLayout(false);
		}

		private DevExpress.XtraRichEdit.RichEditControl richEditControl1;
	}
}
