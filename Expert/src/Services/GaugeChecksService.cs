/*
 * Guards gauge check records. A direct insert always fails, and a record linked to a document
 * header can be neither updated nor deleted here. A copy loses that link, so it stays editable.
 */
using System;
using System.Threading.Tasks;
using Expert.Services.Interfaces;
using ExpertModels.Laboratory;

namespace Expert.Services;

/// <summary>
/// Записи о поверках. Создаются и снимаются только документом поверки,
/// прямая запись запрещена.
/// </summary>
public class GaugeChecksService : BaseCrudService<GaugesCheckModel>, IGaugeChecksService
{
  public override Task<int> InsertAsync(GaugesCheckModel payload, System.Data.IDbTransaction? transaction = null)
  {
    throw new ArgumentException("Поверка заводится документом поверки. Создайте документ и проведите его.");
  }

  protected override void CheckBeforeUpdate(GaugesCheckModel payload)
  {
    base.CheckBeforeUpdate(payload);
    // The base checks run first; a HeaderId marks a record created by a document.
    if (payload != null && payload.HeaderId.HasValue)
    {
      throw new ArgumentException("Запись о поверке создана документом. Правьте документ поверки, а не запись.");
    }
  }

  protected override void CheckBeforeDelete(GaugesCheckModel payload)
  {
    base.CheckBeforeDelete(payload);
    if (payload != null && payload.HeaderId.HasValue)
    {
      throw new ArgumentException("Запись о поверке создана документом. Чтобы её снять, откатите документ поверки.");
    }
  }

  protected override Task ClearAfterCopyAsync(GaugesCheckModel? payload)
  {
    if (payload != null)
    {
      // Dropping HeaderId on a copy keeps the update and delete guards from blocking it.
      payload.HeaderId = null;
    }

    return base.ClearAfterCopyAsync(payload);
  }
}
