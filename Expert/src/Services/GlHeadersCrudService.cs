/*
 * Service for GlHeaderModel records that keeps the base behaviour except update, which always
 * throws NotSupportedException.
 */
using ExpertModels;
using ExpertModels.Laboratory;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Expert.Services
{
    public class GlHeadersCrudService : BaseCrudService<GlHeaderModel>
    {
        public override Task<bool> UpdateAsync(GlHeaderModel payload, IDbTransaction transaction = null)
        {
            throw new NotSupportedException();
        }
    }
}
