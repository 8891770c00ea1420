/*
 * Puts an in-memory cache in front of an FgisApi: cached wrappers route calls through
 * GetOrAddAsync, which builds a string key from a key object, returns a stored value of the
 * requested type, or runs the factory and stores its result. The cache is counted by entries,
 * expires them at a fixed time after storing, and can be inspected or emptied.
 */
using FgisLibV2.Apis;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;

namespace FgisLibV2;

public class FgisApiCached
{
    public readonly FgisApi Api;
    internal readonly double DefaultExpirationTimeMin;
    readonly IMemoryCache _cache;

    public FgisApiCached(FgisApi api, double defaultExpirationTimeMin = 60.0, long sizeLimit = 50000)
    {
        this.Api = api;
        this.DefaultExpirationTimeMin = defaultExpirationTimeMin;
        this._cache = new MemoryCache(new MemoryCacheOptions
        {
            SizeLimit = sizeLimit,
            ExpirationScanFrequency = TimeSpan.FromMinutes(1.0),
            CompactionPercentage = 0.1,
            TrackStatistics = true
        });
    }

    public string? GetCacheStatistics()
    {
        // Statistics are only available because TrackStatistics is enabled and the cache is the
        // concrete MemoryCache.
        var stats = (_cache as MemoryCache)?.GetCurrentStatistics();
        if (stats != null)
        {
            return $"CurrentEntryCount={stats.CurrentEntryCount}, CurrentEstimatedSize={stats.CurrentEstimatedSize}, TotalHits={stats.TotalHits}, TotalMisses={stats.TotalMisses}";
        }
        return null;
    }

    public void ClearCache()
    {
        // A percentage of 1.0 removes every entry.
        if (_cache is MemoryCache memoryCache)
            memoryCache.Compact(1.0);
    }

    public async Task<T> GetOrAddAsync<T>(object keyObj, Func<Task<T>> factory, double? expirationTimeMin = null)
    {
        double effectiveExpiration = expirationTimeMin ?? DefaultExpirationTimeMin;
        // A zero or negative expiry bypasses the cache completely, and nothing is stored.
        if (effectiveExpiration <= 0)
        {
            return await factory();
        }

        // The key is the camel-case JSON of keyObj with null and default-valued members dropped,
        // so an object whose member is 0 or null gives the same key as one without it.
        string key = JsonConvert.SerializeObject(keyObj, new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
            {
                NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
            },
        });

        // An entry of another type under the same key counts as a miss and is overwritten below.
        if (_cache.TryGetValue(key, out var cachedObj) && cachedObj is T cachedT)
        {
            return cachedT;
        }

        // If the factory throws, nothing is stored. With no locking, two concurrent misses on the
        // same key each run the factory.
        var task = await factory();

        _cache.Set(key, task, new MemoryCacheEntryOptions
        {
            AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(effectiveExpiration),
            Size = 1,
        });

        return task;
    }

    public AddressesApiCached Addresses => new AddressesApiCached(this);

    public NsiApiCached Nsi => new NsiApiCached(this);

    public ProtocolsApiCached Protocols => new ProtocolsApiCached(this);
}
