/*
 * Handles CRUD for VehicleEngineModel using only the inherited base behaviour.
 */
using ExpertModels.Vehicle;

namespace Expert.Services;

public class VehicleEnginesService : BaseCrudService<VehicleEngineModel>
{
    
}
