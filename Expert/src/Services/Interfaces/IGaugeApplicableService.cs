/*
 * CRUD for gauge applicability records, plus updating one record's start date, optionally inside a
 * transaction.
 */
using System;
using System.Threading.Tasks;
using Expert.Services.Interfaces;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;

namespace Expert.Services.Interfaces
{
    public interface IGaugeApplicableService : IBaseCrudService<GaugeApplicableModel>
    {
        Task<bool> SetStartDateAsync(int id, DateTime startDate, System.Data.IDbTransaction transaction = null);
    }
}
