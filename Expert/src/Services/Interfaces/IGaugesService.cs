using ExpertModels.Laboratory;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Оборудование лаборатории.
    /// </summary>
    public interface IGaugesService : IBaseCrudService<GaugeModel>
    {
    }
}
