using ExpertModels.Parameters;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Значения реквизитов сущности (строки, привязанные к MasterId).
    /// </summary>
    public interface IBaseEntityParameterService<T> : IBaseCrudService<T> where T : BaseEntityParameterModel
    {
    }
}
