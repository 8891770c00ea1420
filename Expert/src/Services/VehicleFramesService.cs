/*
 * Handles CRUD for vehicle frames. It changes only the base step that clears a copied record.
 */
using ExpertModels.Documents;
using ExpertModels.Vehicle;

namespace Expert.Services;

public class VehicleFramesService : BaseCrudService<VehicleFrameModel>
{
    /// <summary>
    /// CategoryId and ModelId are set to 0 before the base clearing runs. A null payload skips this
    /// and goes straight to the base.
    /// </summary>
    protected override Task ClearAfterCopyAsync(VehicleFrameModel? payload)
    {
        if (payload != null)
        {
            payload.CategoryId = 0;
            payload.ModelId = 0;
        }
        return base.ClearAfterCopyAsync(payload);
    }
}
