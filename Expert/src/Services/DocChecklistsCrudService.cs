/*
 * Handles checklist documents: it normalises the VIN on save, clears vehicle-specific fields on
 * copy, and validates before commit. CheckBeforeCommit first requires an environment conditions
 * document for the checklist's date and laboratory address. It then merges the checklist's
 * parameters and conditions into one value list, resolves the vehicle config type, and runs each
 * matching active compiled check in sort order. The base checks run last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Expert.Models;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;

namespace Expert.Services
{
  public class DocChecklistsCrudService : BaseDocCrudService<DocChecklistModel>, IBaseDocCrudService<DocChecklistModel>
  {
    public override Task<int> InsertAsync(DocChecklistModel payload, IDbTransaction transaction = null)
    {
      // The VIN is upper-cased with invariant culture and trimmed, so " wvw123 " is saved as
      // "WVW123"; a null VIN stays null.
      if(payload is not null)
        payload.Vin = payload.Vin?.ToUpperInvariant().Trim();

      return base.InsertAsync(payload, transaction);
    }

    public override Task<bool> UpdateAsync(DocChecklistModel payload, IDbTransaction transaction = null)
    {
      if(payload is not null)
        payload.Vin = payload.Vin?.ToUpperInvariant().Trim();

      return base.UpdateAsync(payload, transaction);
    }

    /// <summary>
    /// A copied checklist loses its VIN, laboratory address, configuration, drive type and
    /// transmission type. The two ids become 0, so these fields must be filled in again before the
    /// copy can pass the commit checks.
    /// </summary>
    protected override Task ClearAfterCopyAsync(DocChecklistModel payload)
    {
      if (payload is not null)
      {
        payload.Vin = null;
        payload.LaboratoryAddressId = 0;
        payload.ConfigId = 0;
        payload.DriveType = null;
        payload.TransmissionType = null;
      }
      return base.ClearAfterCopyAsync(payload);
    }

    protected override async Task CheckBeforeCommit(DocChecklistModel payload, IDbTransaction transaction)
    {
      if(payload is not null)
      {
        var conditionsCrud = new DocConditionsCrudService();
        // The lookup uses the checklist date and laboratory address id; when no document is found,
        // the commit is stopped.
        var doc = await conditionsCrud.GetAptAsync(payload.Dated, payload.LaboratoryAddressId);
        if(doc is null)
          throw new Exception($"Не существует документа изменения данных окружения на {payload.Dated:dd.MM.yyyy} " +
            $"для адреса лаборатории {payload.LaboratoryAddressName} #{payload.LaboratoryAddressId}");
      }

      // The compiled checks run before the base checks. An exception from either aborts the
      // commit.
      await ExecuteDocChecksAsync(payload, transaction); 
      await base.CheckBeforeCommit(payload, transaction);
    }


    private async Task ExecuteDocChecksAsync(DocChecklistModel payload, IDbTransaction transaction)
    {
      if (payload is null) return;

      var crudParams = UiExts.GetEntityService<DocChecklistParameterModel>();
      var crudConditions = UiExts.GetEntityService<DocChecklistConditionModel>();

      // Both queries run inside the caller's transaction and select rows by the checklist's Id
      // bound to @Id.
      var parameters = await crudParams.GetListAsync(" MasterId = @Id ", payload, transaction);
      var conditions = await crudConditions.GetListAsync(" MasterId = @Id ", payload, transaction);

      var crudConfigs = UiExts.GetCrudService<VehicleConfigTypeModel>();
      // The config type is resolved through vehicle_configs using payload.ConfigId. An id with no
      // matching row, such as the 0 set on copy when no config has that id, leaves the list empty
      // and throws.
      var configTypes = await crudConfigs.GetListAsync(" x.Id = (SELECT a.ConfigTypeId FROM vehicle_configs a WHERE a.Id = @ConfigId) ", payload);
      if (configTypes is null || configTypes.Count == 0)
        throw new Exception($"Тип исполнения для #{payload.ConfigId} не найден для чеклиста #{payload.Id}");

      var parametersInc = new List<ParameterValueModel>();
      foreach(var param in parameters)
      {
        var p = new ParameterValueModel()
        {
          MasterId = payload.Id,
          MasterName = payload.Name,
          ParameterId = param.ParameterId,
          ParameterName = param.ParameterName,
          ParameterType = param.ParameterType,
          ParameterFraction = param.ParameterFraction,
          ParameterComboValues = param.ParameterComboValues,
          Value = param.Value,
          Sort = param.Sort,
          Tag = param.ParameterTag,
          OutputFormat = param.OutputFormat,
          RangeFrom = param.RangeFrom,
          RangeTo = param.RangeTo,
        };
        parametersInc.Add(p);
      }

      foreach(var cond in conditions)
      {
        // A condition whose ParameterId is already in the list, whether from the parameters or an
        // earlier condition, throws, so each parameter appears only once in the evaluated set.
        var pp = parametersInc.FirstOrDefault(f => f.ParameterId == cond.ParameterId);
        if (pp is not null)
          throw new Exception($"Параметр {pp.Tag} #{pp.Id} существует уже в выборке изменяемых характеристик");

        var p = new ParameterValueModel()
        {
          MasterId = payload.Id,
          MasterName = payload.Name,
          ParameterId = cond.ParameterId,
          ParameterName = cond.ParameterName,
          ParameterType = cond.ParameterType,
          ParameterFraction = cond.ParameterFraction,
          ParameterComboValues = cond.ParameterComboValues,
          Value = cond.Value,
          Sort = cond.Sort,
          Tag = cond.ParameterTag,
          OutputFormat = cond.OutputFormat,
          RangeFrom = cond.RangeFrom,
          RangeTo = cond.RangeTo,
        };
        parametersInc.Add(p);
      }

      //обработка контроллов
      var eval = new RoslynCheckEvalModel()
      {
        Checklist = payload,
        Claim = null,
        Conditions = null,
        Parameters = parametersInc,
        ConfigType = configTypes.FirstOrDefault()
      };

      var crudDocChecks = UiExts.GetCrudService<CheckDocModel>();
      // The filter selects checklist-type checks that are either global (null laboratory address)
      // or tied to this address, are active, and have Start on or before the checklist date. A
      // null Expired counts as open-ended, because isnull substitutes the date itself.
      var where = $" {nameof(CheckDocModel.DocType)} = {(int)CheckDocType.ЧекЛист} " +
          $" AND ({nameof(CheckDocModel.LaboratoryAddressId)} IS NULL OR {nameof(CheckDocModel.LaboratoryAddressId)} = @{nameof(CheckDocModel.LaboratoryAddressId)} ) " +
          $" AND {nameof(CheckDocModel.IsActive)} = 1 " +
          $" AND @{nameof(DocChecklistModel.Dated)} between {nameof(CheckDocModel.Start)} AND isnull({nameof(CheckDocModel.Expired)}, @{nameof(DocChecklistModel.Dated)}) ";

      var checks = await crudDocChecks.GetListAsync(where, payload, transaction, " Sort asc ");
      // All check assemblies are loaded first. Each one is then taken per check inside a using
      // block, so it is disposed after its code runs. A throwing check stops the loop and fails
      // the commit.
      await RoslynCheckDocService.LoadAssembliesAsync(checks);

      foreach (var check in checks)
      {
        using var assembly = await RoslynCheckDocService.LoadAssemblyAsync(check);
        RoslynCheckDocService.ExecuteCode(assembly.Assembly, eval, check);
      }
      RoslynCheckDocService.CollectUnloadedAssemblies();
    }
  }
}
