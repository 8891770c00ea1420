/*
 * Handles CRUD for VehicleConfigModel using only the inherited base behaviour.
 */
using ExpertModels.Vehicle;

namespace Expert.Services;

public class VehicleConfigsService : BaseCrudService<VehicleConfigModel>
{
    
}
