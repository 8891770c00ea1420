/*
 * Startup splash showing a stretched image, a running marquee bar and one status line. The splash
 * screen manager passes commands to ProcessCommand. A Message command carrying a string replaces
 * the status text.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;

namespace Expert.Forms.Utils
{
    public class SplashScreenForm : SplashScreen
    {
        private System.ComponentModel.IContainer components;
        private MarqueeProgressBarControl progressBarControl;
        private LabelControl labelStatus;
        private PictureEdit peImage;

        public SplashScreenForm()
        {
            InitializeComponent();
        }

        #region Overrides

        /// <summary>
        /// The base handles the command first. Commands of other enum types are ignored, and a
        /// Message argument that is not a string leaves the label unchanged. Any other
        /// SplashScreenCommand value throws.
        /// </summary>
        public override void ProcessCommand(Enum cmd, object? arg)
        {
            base.ProcessCommand(cmd, arg);

            if (cmd is not SplashScreenCommand command)
                return;

            switch (command)
            {
                case SplashScreenCommand.Message:
                    if (arg is string s)
                        labelStatus.Text = s;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// The label keeps its designer text until the first Message command arrives. The progress
        /// bar widens with the form because it is anchored left and right.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreenForm));
            progressBarControl = new MarqueeProgressBarControl();
            labelStatus = new LabelControl();
            peImage = new PictureEdit();
            ((ISupportInitialize)progressBarControl.Properties).BeginInit();
            ((ISupportInitialize)peImage.Properties).BeginInit();
            SuspendLayout();
            // 
            // progressBarControl
            // 
            progressBarControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            progressBarControl.EditValue = 0;
            progressBarControl.Location = new System.Drawing.Point(24, 388);
            progressBarControl.Name = "progressBarControl";
            progressBarControl.Size = new System.Drawing.Size(402, 12);
            progressBarControl.TabIndex = 5;
            // 
            // labelStatus
            // 
            labelStatus.Location = new System.Drawing.Point(24, 365);
            labelStatus.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new System.Drawing.Size(47, 13);
            labelStatus.TabIndex = 7;
            labelStatus.Text = "Запуск...";
            // 
            // peImage
            // 
            peImage.Dock = System.Windows.Forms.DockStyle.Top;
            peImage.EditValue = resources.GetObject("peImage.EditValue");
            peImage.Location = new System.Drawing.Point(1, 1);
            peImage.Name = "peImage";
            peImage.Properties.AllowFocused = false;
            peImage.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            peImage.Properties.Appearance.Options.UseBackColor = true;
            peImage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            peImage.Properties.ShowMenu = false;
            peImage.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Stretch;
            peImage.Properties.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Full;
            peImage.Size = new System.Drawing.Size(448, 350);
            peImage.TabIndex = 9;
            // 
            // SplashScreenForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(450, 424);
            Controls.Add(peImage);
            Controls.Add(labelStatus);
            Controls.Add(progressBarControl);
            Name = "SplashScreenForm";
            Padding = new System.Windows.Forms.Padding(1);
            Text = "SplashScreenForm";
            ((ISupportInitialize)progressBarControl.Properties).EndInit();
            ((ISupportInitialize)peImage.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
