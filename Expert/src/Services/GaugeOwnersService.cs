using ExpertModels.Laboratory;

namespace Expert.Services;

/// <summary>
/// Движения владельца.
/// </summary>
public class GaugeOwnersService : RegisterCrudService<GaugeOwnerModel>
{
}
