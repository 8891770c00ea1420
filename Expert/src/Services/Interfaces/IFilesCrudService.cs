/*
 * File service that adds reads including the file body, by id or by SQL condition with parameters,
 * to base CRUD. It also adds a change of file type by id.
 */
using System.Threading.Tasks;
using ExpertModels;

namespace Expert.Services.Interfaces
{
    public interface IFilesCrudService : IBaseCrudService<FileModel>
    {
        Task<FileModel> GetWithBodyAsync(int id, System.Data.IDbTransaction transaction = null);

        /// <summary>
        /// Unlike the base list query, this takes no orderBy, paging or view flag.
        /// </summary>
        Task<List<FileModel>> GetListWithBodyAsync(string conditions = null, object parameters = null, System.Data.IDbTransaction transaction = null);

        /// <summary>
        /// Устанавливает новый тип файла
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<bool> ChangeFileTypeAsync(int id, FileType type);
    }
}
