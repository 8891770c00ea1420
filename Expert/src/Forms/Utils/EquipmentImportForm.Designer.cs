using System.ComponentModel;

namespace Expert.Forms.Utils;

partial class EquipmentImportForm
{
   private IContainer components = null!;

   protected override void Dispose(bool disposing)
   {
      if (disposing && components != null)
         components.Dispose();

      base.Dispose(disposing);
   }

   private void InitializeComponent()
   {
      components = new Container();

      SuspendLayout();

      AutoScaleDimensions = new SizeF(7F, 15F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(1200, 700);
      Text = "Загрузка оборудования";
      IconOptions.ShowIcon = false;
      Name = "EquipmentImportForm";
      StartPosition = FormStartPosition.CenterScreen;
      WindowState = FormWindowState.Maximized;

      ResumeLayout(false);
   }
}
