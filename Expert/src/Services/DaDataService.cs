/*
 * Looks up banks, organisations and FMS units through DaData suggestion clients and standardises
 * addresses through its cleaning client, mapping each response onto the application's models. Each
 * public method first reads the system options record with id 1, throws when its DaData key is
 * blank, and then creates a new client for that single call. Address cleaning also passes the
 * token from the same options record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dadata.Model;
using ExpertModels;
using NameCaseLib;
using Newtonsoft.Json;
using Expert.Models;
using Expert.Utils;

namespace Expert.Services
{
  public static class DaDataService
  {
    #region General

    /// <summary>
    /// Runs on every request with no caching, so a key changed in the options is used on the next
    /// call.
    /// </summary>
    private static async Task<SysOptionModel> GetSysOptionsAsync()
    {
      return await(new SysOptionsCrudService()).GetAsync(1, null);
    }

    #endregion

    public static async Task<List<BankModel>> GetBanksAsync(string query)
    {
      var crudOptions = await GetSysOptionsAsync();

      // The null-conditional means a missing options record produces the same error as a blank
      // key.
      if (string.IsNullOrWhiteSpace(crudOptions?.DadataKey))
        throw new Exception("В системных настройках не указан API-ключ DaData");

      var client = new Dadata.SuggestClientAsync(crudOptions.DadataKey);
      var request = await client.FindBank(query);

      // One BankModel is produced per suggestion, in the order DaData returns them.
      return request.suggestions.Select(s => new BankModel
      {
        Account = s.data.correspondent_account,
        Bik = s.data.bic,
        Name = s.data.name.payment,
        Address = s.data.address.value
      }).ToList();
    }

    public static async Task<List<CustomerModel>> GetCustomersAsync(string query)
    {
      var crudOptions = await GetSysOptionsAsync();

      if (string.IsNullOrWhiteSpace(crudOptions?.DadataKey))
        throw new Exception("В системных настройках не указан API-ключ DaData");

      var client = new Dadata.SuggestClientAsync(crudOptions.DadataKey);
      var request = await client.FindParty(query);
      
      // When the emails or phones list is absent, the field holds the literal "нет"; otherwise the
      // values are joined with ", ", so two phones give "a, b". The Boss fields stay null when
      // there is no management data.
      return request.suggestions.Select(s => new CustomerModel
      {
        Name = s.data.name?.short_with_opf,
        FullName = s.data.name?.full_with_opf,
        Inn = s.data.inn,
        Kpp = s.data.kpp,
        Ogrn = s.data.ogrn,
        Okpo = s.data.okpo,
        Address = s.data.address?.value,
        Email = s.data?.emails != null ? string.Join(", ", s.data.emails.Select(se => se.value)) : "нет",
        Phone = s.data?.phones != null ? string.Join(", ", s.data.phones.Select(sp => sp.value)) : "нет",
        Boss = s.data.management?.name,
        BossPosition = s.data.management?.post?.InitCap()
      }).ToList();
    }

    public static async Task<List<CodeNameModel>> GetFmsUnitsAsync(string fmsUnit)
    {
      var crudOptions = await GetSysOptionsAsync();

      if (string.IsNullOrWhiteSpace(crudOptions?.DadataKey))
        throw new Exception("В системных настройках не указан API-ключ DaData");

      // The outward client receives an empty string as its second argument, and the suggestion
      // call asks for at most 5 FMS units.
      var client = new Dadata.OutwardClientAsync(crudOptions.DadataKey, "");
      var request = await client.Suggest<FmsUnit>(fmsUnit, 5);

      // The suggestion text becomes Name; the unit code becomes Code, or null when data is
      // missing.
      return request.suggestions.Select(s => new CodeNameModel
      {
        Name = s.value,
        Code = s.data?.code,
      }).ToList();
    }

    public static async Task<string> CleanAddressAsync(string address)
    {
      //Стандартизация входящих адресов
      var crudOptions = await GetSysOptionsAsync();

      if (string.IsNullOrWhiteSpace(crudOptions?.DadataKey))
        throw new Exception("В системных настройках не указан API-ключ DaData");

      var client = new Dadata.CleanClientAsync(crudOptions.DadataKey, crudOptions.DadataToken);
      var request = await client.Clean<Address>(address);

      var addressParts = new List<string>();
      // An address whose country ISO code is not "RU" keeps DaData's whole result string. A
      // Russian address is rebuilt part by part. For the region, "респ" puts the full type before
      // the name, "обл" and "край" put it after, so "Тверская" with "область" gives "Тверская
      // область", and any other type uses region_with_type.
      if(request.country_iso_code != "RU")
      {
        addressParts.Add(request.result);
      }
      else
      {
        // Почтовый индекс
        addressParts.Add(request.postal_code);

        // Страна (всегда добавляется первой после индекса)
        addressParts.Add("Российская Федерация");

        //регион
        if (string.Equals(request.region_type, "респ", StringComparison.InvariantCultureIgnoreCase))
          addressParts.Add(request.region_type_full + " " + request.region);
        else if (string.Equals(request.region_type, "обл", StringComparison.InvariantCultureIgnoreCase))
          addressParts.Add(request.region + " " + request.region_type_full);
        else if (string.Equals(request.region_type, "край", StringComparison.InvariantCultureIgnoreCase))
          addressParts.Add(request.region + " " + request.region_type_full);
        else
          addressParts.Add(request.region_with_type);

        //город
        addressParts.Add(request.area_type_full + " " + request.area);
        // Each part is "type name". When both are null, the part is a single space, which the
        // whitespace filter at the end drops; with no settlement, for example, that part simply
        // disappears.
        addressParts.Add(request.city_type_full + " " + request.city);
        addressParts.Add(request.settlement_type_full + " " + request.settlement);

        // Улица и дом
        addressParts.Add(request.street_type_full + " " + request.street);
        addressParts.Add(request.house_type_full + " " + request.house);

        // Корпус, строение, квартира
        addressParts.Add(request.block_type_full + " " + request.block);
        // The output order is index, country, region, area, city, settlement, street, house,
        // block, flat. A missing postal code is also removed by the final filter.
        addressParts.Add(request.flat_type_full + " " + request.flat);
      }

      // Фильтруем пустые значения и объединяем
      return string.Join(", ", addressParts.Where(w => !string.IsNullOrWhiteSpace(w)));
    }
  }
}
