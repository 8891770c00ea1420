/*
 * CRUD for measure mapping records, plus updating one record's start date, optionally inside a
 * transaction.
 */
using System;
using System.Threading.Tasks;
using Expert.Services.Interfaces;
using ExpertModels.Fgis.Mapping;
using ExpertModels.Parameters;

namespace Expert.Services.Interfaces
{
    public interface IMappingMeasureService : IBaseCrudService<MappingMeasureModel>
    {
        Task<bool> SetStartDateAsync(int id, DateTime startDate, System.Data.IDbTransaction transaction = null);
    }
}
