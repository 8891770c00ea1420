using ExpertModels.Laboratory;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Поверки оборудования.
    /// </summary>
    public interface IGaugeChecksService : IBaseCrudService<GaugesCheckModel>
    {
    }
}
