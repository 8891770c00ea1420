/*
 * A lookup of laboratory addresses that stores the selected address's Id and loads the addresses
 * through the CRUD service.
 */
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Laboratory;

namespace Expert.LookUps
{
    /// <summary>
    /// Выбор адреса лаборатории (значение - Id).
    /// </summary>
    public class LaboratoryAddressesLookupEdit : BaseSearchLookUpEdit<LaboratoryAddressModel>
    {
        /// <summary>
        /// Passing options replaces the default CRUD service entirely.
        /// </summary>
        public LaboratoryAddressesLookupEdit(BaseSearchLookUpEditOptions<LaboratoryAddressModel> options = null)
            : base(options ?? new BaseSearchLookUpEditOptions<LaboratoryAddressModel> { CrudService = UiExts.GetCrudService<LaboratoryAddressModel>() })
        {
        }
    }
}
