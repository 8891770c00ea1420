using ExpertModels.Parameters;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Реквизиты.
    /// </summary>
    public interface IParametersService : IBaseCrudService<ParameterModel>
    {
    }
}
