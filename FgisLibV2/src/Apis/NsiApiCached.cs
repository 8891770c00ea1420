/*
 * Each public method forwards to the matching method of _cachedApi.Api.Nsi through
 * _cachedApi.GetOrAddAsync, passing a key and a lambda that makes the real call only when invoked.
 * Lookups by a scalar argument build a string key from a fixed prefix plus that argument. Lookups
 * by a request model use the request object itself as the key. The class keeps no state of its own
 * beyond the FgisApiCached it was built with.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FgisLibV2.Models;
using FgisLibV2.Models.Bi;
using FgisLibV2.Models.Nsi;
using FgisLibV2.Models.Request;

namespace FgisLibV2.Apis;

public class NsiApiCached(FgisApiCached cachedApi)
{
    /// <summary>
    /// The only dependency: it provides GetOrAddAsync, and through Api it provides the uncached
    /// endpoints that every lambda calls.
    /// </summary>
    private readonly FgisApiCached _cachedApi = cachedApi;

    public async Task<List<EquipmentModel>> EquipmentAsync(int laboratoryId)
    {
        // Key example: laboratoryId 42 gives "equipments_lab_42". The prefix keeps it apart from
        // "employees_lab_42" and "company_42" for the same laboratory.
        return await _cachedApi.GetOrAddAsync($"equipments_lab_{laboratoryId}", () => _cachedApi.Api.Nsi.EquipmentAsync(laboratoryId));
    }

    public async Task<ResponseModel<LaboratoryModel>> LaboratoryAsync(string cert)
    {
        // The certificate string is embedded unchanged, so two spellings of the same certificate
        // produce two different keys.
        return await _cachedApi.GetOrAddAsync($"laboratory_{cert}", () => _cachedApi.Api.Nsi.LaboratoryAsync(cert));
    }

    public async Task<CompanyModel> CompanyAsync(int laboratoryId)
    {
        return await _cachedApi.GetOrAddAsync($"company_{laboratoryId}", () => _cachedApi.Api.Nsi.CompanyAsync(laboratoryId));
    }

    public async Task<ResponseModel<NormDocModel>> MeasuredNormDocsAsync(MeasuredNormDocRequestModel? request = null)
    {
        // The request object is the key, and the lambda captures the same variable. The call
        // therefore receives exactly the request that keyed it, including null when the caller
        // omits it.
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.MeasuredNormDocsAsync(request));
    }

    public async Task<ResponseModel<TestingMethodModel>> TestingMethodsAsync(TestingMethodRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.TestingMethodsAsync(request));
    }

    public async Task<ResponseModel<NormDocModel>> ObjectNormDocsAsync(ObjectNormDocRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.ObjectNormDocsAsync(request));
    }

    public async Task<ResponseModel<MeasuredPropertyModel>> MeasuredPropertiesAsync(MeasuredPropertyRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.MeasuredPropertiesAsync(request));
    }

    public async Task<ResponseModel<MeasuringUnitModel>> MeasuringUnitsAsync(MeasuringUnitRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.MeasuringUnitsAsync(request));
    }

    public async Task<ResponseModel<TestConditionIndexModel>> TestConditionIndexesAsync(TestConditionIndexRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.TestConditionIndexesAsync(request));
    }

    public async Task<ConsumerTypeModel> GetConsumerTypeAsync(ConsumerBiType t)
    {
        // The G format writes the enum member name, so keys follow names rather than underlying
        // numbers. A value with no defined name is written as its number instead.
        return await _cachedApi.GetOrAddAsync($"consumer_type_{t:G}", () => _cachedApi.Api.Nsi.GetConsumerTypeAsync(t));
    }

    public async Task<ResponseModel<EgrulModel>> EgrulViewAsync(string ogrn)
    {
        // EgrulViewAsync and EgripViewAsync use different prefixes, so the same number passed to
        // both yields two distinct keys.
        return await _cachedApi.GetOrAddAsync($"consumer_jur_orgn_{ogrn}", () => _cachedApi.Api.Nsi.EgrulViewAsync(ogrn));
    }

    public async Task<ResponseModel<EgripModel>> EgripViewAsync(string ogrnIp)
    {
        return await _cachedApi.GetOrAddAsync($"consumer_ip_orgn_{ogrnIp}", () => _cachedApi.Api.Nsi.EgripViewAsync(ogrnIp));
    }

    public async Task<ResponseModel<ObjectTypeModel>> ObjectTypesAsync(ObjectTypeRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.ObjectTypesAsync(request));
    }

    public async Task<List<EmployeeModel>> EmployeesAsync(int laboratoryId)
    {
        return await _cachedApi.GetOrAddAsync($"employees_lab_{laboratoryId}", () => _cachedApi.Api.Nsi.EmployeesAsync(laboratoryId));
    }

    public async Task<ResponseModel<EmployeeFunctionModel>> EmployeeFunctionsAsync(EmployeeFunctionRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Nsi.EmployeeFunctionsAsync(request));
    }
}
