/*
 * Claim document service that adds status and date setters, warning lookup and an FGIS export
 * query to document CRUD. The setters accept an optional transaction.
 */
using ExpertModels.Documents;
using ExpertModels;
using System.Data;
using Expert.Models;

namespace Expert.Services.Interfaces
{
    public interface IDocClaimsService : IBaseDocCrudService<DocClaimModel>
    {
        Task<bool> SetStatusAsync(int claimId, StatusModel status, IDbTransaction transaction = null);
        
        Task<bool> SetDatedAsync(int claimId, DateTime dated, IDbTransaction transaction = null);

        /// <summary>
        /// Unlike the status and date setters, this takes no transaction.
        /// </summary>
        Task<List<string>> GetWarningsAsync(int claimId);

        /// <summary>
        /// Для выгрузки во ФГИС
        /// </summary>
        /// <param name="claimsIds"></param>
        /// <returns></returns>
        Task<List<FgisDocClaimModel>> GetFgisDocClaimsAsync(List<int> claimsIds);
    }

}
