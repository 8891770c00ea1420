namespace Expert.Controls
{
    public partial class BaseRecordFormFooterControl<T>
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            FooterLayoutCtrl = new DevExpress.XtraLayout.LayoutControl();
            _createdByEdt = new DevExpress.XtraEditors.ButtonEdit();
            _createdEdt = new DevExpress.XtraEditors.DateEdit();
            _idEdt = new DevExpress.XtraEditors.TextEdit();
            _commentsEdt = new DevExpress.XtraEditors.TextEdit();
            _root = new DevExpress.XtraLayout.LayoutControlGroup();
            _commentsCtrlItm = new DevExpress.XtraLayout.LayoutControlItem();
            _layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            _layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            _layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            _emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)FooterLayoutCtrl).BeginInit();
            FooterLayoutCtrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)_createdByEdt.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_createdEdt.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_createdEdt.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_idEdt.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_commentsEdt.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_root).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_commentsCtrlItm).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_layoutControlItem2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_layoutControlItem3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_layoutControlItem4).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_emptySpaceItem1).BeginInit();
            SuspendLayout();
            // 
            // FooterLayoutCtrl
            // 
            FooterLayoutCtrl.Controls.Add(_createdByEdt);
            FooterLayoutCtrl.Controls.Add(_createdEdt);
            FooterLayoutCtrl.Controls.Add(_idEdt);
            FooterLayoutCtrl.Controls.Add(_commentsEdt);
            FooterLayoutCtrl.Dock = System.Windows.Forms.DockStyle.Bottom;
            FooterLayoutCtrl.Location = new System.Drawing.Point(0, 0);
            FooterLayoutCtrl.Name = "FooterLayoutCtrl";
            FooterLayoutCtrl.Root = _root;
            FooterLayoutCtrl.Size = new System.Drawing.Size(572, 120);
            FooterLayoutCtrl.TabIndex = 0;
            FooterLayoutCtrl.Text = "layoutControl1";
            // 
            // _createdByEdt
            // 
            _createdByEdt.Location = new System.Drawing.Point(426, 88);
            _createdByEdt.Name = "_createdByEdt";
            _createdByEdt.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            _createdByEdt.Size = new System.Drawing.Size(134, 20);
            _createdByEdt.StyleController = FooterLayoutCtrl;
            _createdByEdt.TabIndex = 4;
            // 
            // _createdEdt
            // 
            _createdEdt.EditValue = null;
            _createdEdt.Location = new System.Drawing.Point(204, 88);
            _createdEdt.Name = "_createdEdt";
            _createdEdt.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            _createdEdt.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            _createdEdt.Size = new System.Drawing.Size(132, 20);
            _createdEdt.StyleController = FooterLayoutCtrl;
            _createdEdt.TabIndex = 3;
            // 
            // _idEdt
            // 
            _idEdt.Location = new System.Drawing.Point(25, 88);
            _idEdt.Name = "_idEdt";
            _idEdt.Size = new System.Drawing.Size(94, 20);
            _idEdt.StyleController = FooterLayoutCtrl;
            _idEdt.TabIndex = 2;
            // 
            // _commentsEdt
            // 
            _commentsEdt.Location = new System.Drawing.Point(12, 28);
            _commentsEdt.Name = "_commentsEdt";
            _commentsEdt.Size = new System.Drawing.Size(548, 20);
            _commentsEdt.StyleController = FooterLayoutCtrl;
            _commentsEdt.TabIndex = 0;
            // 
            // _root
            // 
            _root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            _root.GroupBordersVisible = false;
            _root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { _commentsCtrlItm, _layoutControlItem2, _layoutControlItem3, _layoutControlItem4, _emptySpaceItem1 });
            _root.Name = "_root";
            _root.Size = new System.Drawing.Size(572, 120);
            _root.TextVisible = false;
            // 
            // _commentsCtrlItm
            // 
            _commentsCtrlItm.Control = _commentsEdt;
            _commentsCtrlItm.Location = new System.Drawing.Point(0, 0);
            _commentsCtrlItm.Name = "_commentsCtrlItm";
            _commentsCtrlItm.Size = new System.Drawing.Size(552, 24);
            _commentsCtrlItm.Text = "Комментарий";
            _commentsCtrlItm.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.UseParentOptions;
            _commentsCtrlItm.TextLocation = DevExpress.Utils.Locations.Top;
            _commentsCtrlItm.TextSize = new System.Drawing.Size(67, 13);
            // 
            // _layoutControlItem2
            // 
            _layoutControlItem2.Control = _idEdt;
            _layoutControlItem2.Location = new System.Drawing.Point(0, 76);
            _layoutControlItem2.Name = "_layoutControlItem2";
            _layoutControlItem2.Size = new System.Drawing.Size(111, 24);
            _layoutControlItem2.Text = "#";
            _layoutControlItem2.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.UseParentOptions;
            _layoutControlItem2.TextSize = new System.Drawing.Size(8, 13);
            _layoutControlItem2.TextToControlDistance = 5;
            // 
            // _layoutControlItem3
            // 
            _layoutControlItem3.Control = _createdEdt;
            _layoutControlItem3.Location = new System.Drawing.Point(111, 76);
            _layoutControlItem3.Name = "_layoutControlItem3";
            _layoutControlItem3.Size = new System.Drawing.Size(217, 24);
            _layoutControlItem3.Text = "Дата создания";
            _layoutControlItem3.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.UseParentOptions;
            _layoutControlItem3.TextSize = new System.Drawing.Size(76, 13);
            _layoutControlItem3.TextToControlDistance = 5;
            // 
            // _layoutControlItem4
            // 
            _layoutControlItem4.Control = _createdByEdt;
            _layoutControlItem4.Location = new System.Drawing.Point(328, 76);
            _layoutControlItem4.Name = "_layoutControlItem4";
            _layoutControlItem4.Size = new System.Drawing.Size(224, 24);
            _layoutControlItem4.Text = "Ответственный";
            _layoutControlItem4.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.UseParentOptions;
            _layoutControlItem4.TextSize = new System.Drawing.Size(81, 13);
            _layoutControlItem4.TextToControlDistance = 5;
            // 
            // _emptySpaceItem1
            // 
            _emptySpaceItem1.AllowHotTrack = false;
            _emptySpaceItem1.Location = new System.Drawing.Point(0, 65);
            _emptySpaceItem1.Name = "_emptySpaceItem1";
            _emptySpaceItem1.Size = new System.Drawing.Size(552, 11);
            _emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // RecordFormFooterControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(FooterLayoutCtrl);
            Name = "RecordFormFooterControl";
            Size = new System.Drawing.Size(572, 120);
            ((System.ComponentModel.ISupportInitialize)FooterLayoutCtrl).EndInit();
            FooterLayoutCtrl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)_createdByEdt.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)_createdEdt.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)_createdEdt.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)_idEdt.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)_commentsEdt.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)_root).EndInit();
            ((System.ComponentModel.ISupportInitialize)_commentsCtrlItm).EndInit();
            ((System.ComponentModel.ISupportInitialize)_layoutControlItem2).EndInit();
            ((System.ComponentModel.ISupportInitialize)_layoutControlItem3).EndInit();
            ((System.ComponentModel.ISupportInitialize)_layoutControlItem4).EndInit();
            ((System.ComponentModel.ISupportInitialize)_emptySpaceItem1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        public DevExpress.XtraLayout.LayoutControl FooterLayoutCtrl;
        private DevExpress.XtraLayout.LayoutControlGroup _root;
        private DevExpress.XtraLayout.LayoutControlItem _commentsCtrlItm;
        private DevExpress.XtraEditors.ButtonEdit _createdByEdt;
        private DevExpress.XtraEditors.DateEdit _createdEdt;
        private DevExpress.XtraEditors.TextEdit _idEdt;
        private DevExpress.XtraEditors.TextEdit _commentsEdt;
        private DevExpress.XtraLayout.LayoutControlItem _layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem _layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem _layoutControlItem4;
        private DevExpress.XtraLayout.EmptySpaceItem _emptySpaceItem1;
    }
}
