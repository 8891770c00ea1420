/*
 * Contract for a report run asynchronously on one claim with parameters, returning result models.
 */
using ExpertModels.Documents;
using ExpertModels.Parameters;

namespace Expert.Reports
{
    public interface IDocClaimReport
    {
        Task<List<ReportResultModel>> ExecuteAsync(DocClaimModel claim, ParametersResultModel parameters);
    }
}
