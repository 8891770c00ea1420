/*
 * A lookup of FGIS measure values whose stored value is the Name string itself, not an Id.
 */
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Fgis;

namespace Expert.LookUps
{
    /// <summary>
    /// Выбор значения показателя ФГИС (значение - сама строка).
    /// </summary>
    public class FgisMeasureValuesLookupEdit : BaseSearchLookUpEdit<FgisMeasureValueModel>
    {
        /// <summary>
        /// Passing options replaces both the CRUD service and the Name value and display members.
        /// </summary>
        public FgisMeasureValuesLookupEdit(BaseSearchLookUpEditOptions<FgisMeasureValueModel> options = null)
            : base(options ?? new BaseSearchLookUpEditOptions<FgisMeasureValueModel> { CrudService = UiExts.GetCrudService<FgisMeasureValueModel>(), ValueMember = nameof(FgisMeasureValueModel.Name), DisplayMember = nameof(FgisMeasureValueModel.Name) })
        {
        }
    }
}
