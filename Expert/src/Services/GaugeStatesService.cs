using ExpertModels;
using ExpertModels.Laboratory;

namespace Expert.Services
{
    /// <summary>
    /// Сервис для работы с реестром состояний прибора (gauge_states)
    /// </summary>
    public class GaugeStatesService : RegisterCrudService<GaugeStateModel>
    {
    }
}
