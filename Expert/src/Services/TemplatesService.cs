/*
 * Keeps the act template reference data, adding two checks and two lookups around the base CRUD
 * operations. On insert and update, a template that points to a laboratory address is rejected if
 * that address does not exist or belongs to a different laboratory than the template. On read, the
 * Categories and Configs fields hold comma-separated ids, which are turned into readable
 * CategoriesName and ConfigsName strings through the vehicle category and vehicle configuration
 * type services. A single read queries only the referenced ids. A list read loads each lookup
 * table once and matches ids in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using ExpertModels;
using Expert.Services.Interfaces;
using ExpertModels.Laboratory;
using ExpertModels.Vehicle;
using Expert.Utils;

namespace Expert.Services
{
    /// <summary>
    /// Сервис по операциям в справочнике "Шаблоны Актов"
    /// </summary>
    public class TemplatesService : BaseCrudService<TemplateModel>, IBaseCrudService<TemplateModel>
    {
        /// <summary>
        /// Used only to check the address on insert and update; the two vehicle services below are
        /// used only to build the display names on read.
        /// </summary>
        protected readonly IBaseCrudService<LaboratoryAddressModel> LabAddressService;

        protected readonly IBaseCrudService<VehicleCategoryModel> VehicleCategoriesService;
        protected readonly IBaseCrudService<VehicleConfigTypeModel> VehicleConfigTypesService;

        /// <summary>
        /// All three dependencies come from UiExts.GetCrudService when the service is constructed,
        /// so they must be obtainable at that point.
        /// </summary>
        public TemplatesService()
        {
            LabAddressService = UiExts.GetCrudService<LaboratoryAddressModel>();
            VehicleCategoriesService = UiExts.GetCrudService<VehicleCategoryModel>();
            VehicleConfigTypesService = UiExts.GetCrudService<VehicleConfigTypeModel>();
        }

        /// <summary>
        /// A null payload or an empty LaboratoryAddressId skips the check and goes straight to the
        /// base insert; otherwise the address is loaded before anything is written.
        /// </summary>
        public override async Task<int> InsertAsync(TemplateModel? payload, IDbTransaction transaction = null)
        {
            if (payload is not null)
            {
                if (payload.LaboratoryAddressId is not null)
                {
                    var address = await LabAddressService.GetAsync(payload.LaboratoryAddressId.Value);
                    if (address == null)
                        throw new Exception($"Адрес лаборатории #{payload.LaboratoryAddressId} не существует");
                    // For example, LaboratoryId 3 with an address whose LaboratoryId is 5 throws
                    // here, and no row is inserted.
                    if (payload.LaboratoryId != address.LaboratoryId)
                        throw new Exception("Адрес не принадлежит лаборатории");
                }
            }
            return await base.InsertAsync(payload, transaction);
        }

        /// <summary>
        /// Runs the same address check as InsertAsync, so a template cannot be moved to another
        /// laboratory's address by an update either.
        /// </summary>
        public override async Task<bool> UpdateAsync(TemplateModel? payload, IDbTransaction transaction = null)
        {
            if (payload is not null)
            {
                if (payload.LaboratoryAddressId is not null)
                {
                    var address = await LabAddressService.GetAsync(payload.LaboratoryAddressId.Value);
                    if (address == null)
                        throw new Exception($"Адрес лаборатории #{payload.LaboratoryAddressId} не существует");
                    if (payload.LaboratoryId != address.LaboratoryId)
                        throw new Exception("Адрес не принадлежит лаборатории");
                }
            }
            return await base.UpdateAsync(payload, transaction);
        }

        /// <summary>
        /// Fills CategoriesName and ConfigsName on the single record returned by the base class; a
        /// null record or blank id fields leave those names untouched.
        /// </summary>
        public override async Task<TemplateModel?> GetAsync(int id, IDbTransaction? transaction = null)
        {
            var data = await base.GetAsync(id, transaction);
            if (data != null && !string.IsNullOrWhiteSpace(data.Categories))
            {
                // Keeps only trimmed entries that parse as integers, so " 2, 7,abc," becomes
                // "2,7"; only such numeric text reaches the condition built on the next line.
                var categoryIds = string.Join(",", data.Categories.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray().Where(x => int.TryParse(x, out _)));
                var categories = await VehicleCategoriesService.GetListAsync($" {nameof(VehicleCategoryModel.Id)} in ({categoryIds}) ");
                // Names are the category Code values joined with ", ", in the order the query
                // returns them rather than the order stored in Categories.
                data.CategoriesName = string.Join(", ", categories.Select(s => s.Code));
            }
            if (data != null && !string.IsNullOrWhiteSpace(data.Configs))
            {
                var configIds = string.Join(",", data.Configs.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray().Where(x => int.TryParse(x, out _)));
                var configs = await VehicleConfigTypesService.GetListAsync($" {nameof(VehicleConfigTypeModel.Id)} in ({configIds}) ");
                // Configurations are shown by Name, while categories use Code.
                data.ConfigsName = string.Join(", ", configs.Select(s => s.Name));
            }
            return data;
        }

        /// <summary>
        /// Instead of one lookup query per row, each reference table is read once for the whole
        /// page of results and looked up in memory.
        /// </summary>
        public override async Task<List<TemplateModel>> GetListAsync(string? conditions = null, object? parameters = null, IDbTransaction? transaction = null, string? orderBy = null, bool useView = true, int? page = null, int? rows = null)
        {
            var data = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);
            if (data != null && data.Count > 0)
            {
                // Loaded only when the base query returned at least one row.
                var categories = await VehicleCategoriesService.GetListAsync();
                foreach (var item in data.Where(w => !string.IsNullOrWhiteSpace(w.Categories)))
                {
                    var list = new List<string>();
                    var ids = item.Categories!.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
                    foreach (var x in ids)
                    {
                        // Entries that are not integers are skipped without an error.
                        if (int.TryParse(x, out var categoryId))
                        {
                            var vehicleCategory = categories.FirstOrDefault(f => f.Id == categoryId);
                            // Ids that have no matching category are dropped, so Categories "2,9"
                            // with only id 2 present (Code "B") gives CategoriesName "B".
                            if (vehicleCategory is not null)
                                list.Add(vehicleCategory.Code);
                        }
                    }
                    // Here the names follow the order of ids in the stored string.
                    item.CategoriesName = string.Join(", ", list);
                }
                var configs = await VehicleConfigTypesService.GetListAsync();
                foreach (var item in data.Where(w => !string.IsNullOrWhiteSpace(w.Configs)))
                {
                    var list = new List<string>();
                    var ids = item.Configs!.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
                    foreach (var x in ids)
                    {
                        if (int.TryParse(x, out var configId))
                        {
                            var vehicleConfig = configs.FirstOrDefault(f => f.Id == configId);
                            if (vehicleConfig is not null)
                                list.Add(vehicleConfig.Name!);
                        }
                    }
                    // A row whose Configs holds no known ids gets an empty ConfigsName.
                    item.ConfigsName = string.Join(", ", list);
                }
            }
            return data!;
        }
    }
}
