/*
 * A DevExpress wait form that passes caption and description updates to the base WaitForm and then
 * copies them onto its one progress panel, which sizes its own height.
 */
using System;
using DevExpress.XtraWaitForm;

namespace Expert.Forms;

public partial class LoadingWaitForm : WaitForm {
   #region Constructors

   public LoadingWaitForm() {
      this.InitializeComponent();
      // Set after InitializeComponent because the panel is created there; with AutoHeight the
      // panel works out its own height instead of keeping the designer's fixed height.
      this.progressPanel1.AutoHeight = true;
   }

   #endregion

   #region Overrides

   public override void SetCaption(string caption) {
      base.SetCaption(caption);
      this.progressPanel1.Caption = caption;
   }
   public override void SetDescription(string description) {
      base.SetDescription(description);
      this.progressPanel1.Description = description;
   }
   public override void ProcessCommand(Enum? cmd, object? arg) {
      base.ProcessCommand(cmd, arg);
   }

   #endregion
}
