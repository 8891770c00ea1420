/*
 * Handles CRUD for VehicleModelModel using only the inherited base behaviour.
 */
using ExpertModels.Vehicle;

namespace Expert.Services;

public class VehicleModelsService : BaseCrudService<VehicleModelModel>
{
    
}
