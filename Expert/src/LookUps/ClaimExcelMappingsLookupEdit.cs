using Expert.Controls;
using Expert.Utils;
using ExpertModels;

namespace Expert.LookUps
{
    /// <summary>
    /// Выбор настройки импорта заявок (значение - Id); условия отбора задает форма.
    /// </summary>
    public class ClaimExcelMappingsLookupEdit : BaseSearchLookUpEdit<ClaimExcelMappingModel>
    {
        public ClaimExcelMappingsLookupEdit(BaseSearchLookUpEditOptions<ClaimExcelMappingModel> options = null)
            : base(options ?? new BaseSearchLookUpEditOptions<ClaimExcelMappingModel> { CrudService = UiExts.GetCrudService<ClaimExcelMappingModel>() })
        {
        }
    }
}
