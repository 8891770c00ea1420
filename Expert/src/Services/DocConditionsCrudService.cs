/*
 * Looks up the conditions document that applies to a laboratory address on a given date.
 */
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels;
using ExpertModels.Documents;
using System.Threading.Tasks;

namespace Expert.Services
{
    public class DocConditionsCrudService : BaseDocCrudService<DocConditionModel>, IDocConditionsCrudService
    {
        /// <summary>
        /// Matches the exact date and address and ignores documents whose HeaderId is null or not
        /// positive; when several match, the Dated DESC, Id DESC order makes the one with the
        /// highest Id win, and no match returns null.
        /// </summary>
        public async Task<DocConditionModel?> GetAptAsync(DateTime dated, int laboratoryAddressId)
        {
            List<DocConditionModel> list = await GetListAsync(@$" {nameof(DocConditionModel.Dated)} = @dated " +
                                                              @$" AND {nameof(DocConditionModel.LaboratoryAddressId)} = @laboratoryAddressId " +
                                                              @$" AND isnull({nameof(DocConditionModel.HeaderId)}, 0) > 0 ",
                                                              new { dated, laboratoryAddressId }, null,
                                                              $" {nameof(DocConditionModel.Dated)} DESC, {nameof(DocConditionModel.Id)} DESC ");
            var result = list.FirstOrDefault();
            return result;
        }
    }
}
