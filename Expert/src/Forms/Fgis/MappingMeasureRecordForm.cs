/*
 * Edits one mapping-measure record through MappingMeasuresService, either as a new record, by id,
 * or from a given record. Before the base layout is built, four checked combo editors are
 * registered in Options.CustomControls under ClaimTypes, ConfigTypes, Transmissions and
 * Categories, each bound through EditValue. Pressing F1 opens an input box with a lookup of
 * measure values, and a non-blank string chosen there is written to Record.Value.
 */
using DevExpress.XtraBars;
using Expert.Controls;
using Expert.Controls.CheckedComboBox;
using Expert.LookUps;
using Expert.Services;
using ExpertModels.Fgis.Mapping;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Expert.Properties;
using Expert.Services.Interfaces;
using Expert.Utils;

namespace Expert.Forms.Fgis
{
	public class MappingMeasureRecordForm : BaseRecordForm<MappingMeasureModel>
	{
        /// <summary>
        /// Each form owns one instance of each editor, and SetDataLayout registers these same
        /// instances each time it runs.
        /// </summary>
        private readonly ClaimTypesCheckedComboBoxEdit _claimTypes = new();
        private readonly VehicleConfigTypesCheckedComboBoxEdit _configTypes = new();
        private readonly TransmissionTypesCheckedComboBoxEdit _transmissionTypes = new();
        private readonly VehicleCategoriesCheckedComboBoxEdit _vehicleCategories = new();

        public MappingMeasureRecordForm(BaseRecordFormOptions parameters = null) : base(new MappingMeasuresService(), parameters)
        {
        }

        public MappingMeasureRecordForm(int id, BaseRecordFormOptions parameters = null) : base(new MappingMeasuresService(), id, parameters)
        {
        }

        public MappingMeasureRecordForm(MappingMeasureModel record, BaseRecordFormOptions parameters = null) : base(new MappingMeasuresService(), record, parameters)
        {
        }

        /// <summary>
        /// The base key handling runs first for every key, and only F1 goes on to open the value
        /// picker.
        /// </summary>
        protected override void FormOnKeyDown(object sender, KeyEventArgs e)
        {
            base.FormOnKeyDown(sender, e);
            if (e.KeyCode != Keys.F1) return;
            ShowEditor();
        }

        private void ShowEditor()
        {
            var lookUpEdit = new FgisMeasureValuesLookupEdit
            {
                Width = 1000
            };
            // The lookup control serves as the input box's editor, so the value the user picks
            // becomes the box's result.
            var args = new XtraInputBoxArgs()
            {
                Caption = "Выбор значения показателя",
                Prompt = "Значение",
                DefaultButtonIndex = 0,
                Editor = lookUpEdit,
                DefaultResponse = string.Empty
            };
            var result = XtraInputBox.Show(args);
            // A null result, as on cancel, leaves the record unchanged.
            if (result == null)
            {
                return;
            }

            // The result becomes null if it is not a string, so a non-string result, an empty
            // string or a whitespace-only string also leaves Value unchanged.
            var value = result as string;
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            Record.Value = value;
        }

        protected override void SetDataLayout()
        {
            // Options can be null when a constructor got no parameters, so it and its control map
            // are created before use.
            Options ??= new BaseRecordFormOptions();
            Options.CustomControls ??= new();
            // Each key is removed first so that the Add calls below do not meet an existing entry.
            // This also replaces any control the caller passed under these names with this form's
            // own editor.
            Options.CustomControls.Remove("ConfigTypes");
            Options.CustomControls.Remove("ClaimTypes");
            Options.CustomControls.Remove("Transmissions");
            Options.CustomControls.Remove("Categories");

            // PropertyName names the property on the editor through which the field's value is
            // read and written.
            Options.CustomControls.Add("ClaimTypes", new BaseRecordFormControl
            {
                PropertyName = "EditValue", 
                Control = _claimTypes
            });
            Options.CustomControls.Add("ConfigTypes", new BaseRecordFormControl
            {
                PropertyName = "EditValue", 
                Control = _configTypes
            });
            Options.CustomControls.Add("Transmissions", new BaseRecordFormControl
            {
                PropertyName = "EditValue", 
                Control = _transmissionTypes
            });
            Options.CustomControls.Add("Categories", new BaseRecordFormControl
            {
                PropertyName = "EditValue", 
                Control = _vehicleCategories
            });
            // The base layout is built last, after all four custom controls are in place.
            base.SetDataLayout();
        }
    }
}
