/*
 * Alert service that adds marking an alert as read and listing unread alerts to base CRUD.
 */
using ExpertModels;

namespace Expert.Services.Interfaces
{
    public interface IAlertService : IBaseCrudService<AlertModel>
    {
        Task SetReadAsync(AlertModel alert);

        Task<List<AlertModel>> GetUnReadListAsync();
    }
}
