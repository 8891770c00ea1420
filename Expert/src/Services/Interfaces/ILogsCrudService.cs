using ExpertModels;

namespace Expert.Services.Interfaces
{
    /// <summary>
    /// Журнал изменений (запись без изменения и удаления).
    /// </summary>
    public interface ILogsCrudService : IBaseCrudService<LogModel>
    {
    }
}
