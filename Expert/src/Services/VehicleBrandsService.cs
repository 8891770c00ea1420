/*
 * Handles CRUD for VehicleBrandModel using only the inherited base behaviour.
 */
using ExpertModels.Vehicle;

namespace Expert.Services;

public class VehicleBrandsService : BaseCrudService<VehicleBrandModel>
{
    
}
