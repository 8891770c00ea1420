/*
 * Shared helpers and types: reflection lookup of a property's JSON key, a loop that pulls every
 * page of an NSI request, truncation of dates to midnight, two exception types and two date
 * converters for Newtonsoft.Json. The paging helper changes the Offset of the request object it is
 * given.
 */
using FgisLibV2.Models.Request;
using Newtonsoft.Json;
using System.Reflection;

namespace FgisLibV2.Utils
{
    public static class Exts
    {
        /// <summary>
        /// The JSON name of the property <paramref name="propertyName"/> of <paramref name="type"/>.
        /// </summary>
        public static string GetJsonProperty(this string propertyName, Type type) => type.GetJsonProperty(propertyName);

        /// <summary>
        /// Throws on a null type, a blank name or a missing public instance property; otherwise
        /// returns the JsonProperty name when it is non-blank, else the CLR name, e.g.
        /// typeof(CompanyModel) with "FullName" gives "fullName".
        /// </summary>
        public static string GetJsonProperty(this Type type, string propertyName)
        {
            ArgumentNullException.ThrowIfNull(type);
            if(string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException("Property name cannot be null or whitespace.", nameof(propertyName));
            }
            var prop = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance) ?? throw new ArgumentException($"Property '{propertyName}' does not exist in type '{type.FullName}'.");
            var jsonAttr = prop.GetCustomAttribute<JsonPropertyAttribute>();
            if (!string.IsNullOrWhiteSpace(jsonAttr?.PropertyName))
            {
                return jsonAttr.PropertyName;
            }
            return prop.Name;
        }

        /// <summary>
        /// Requests the first page, then keeps raising Offset by one and asking again while the
        /// reported Size is at least Limit; with Limit 100 and pages reporting Size 100, 100, 40,
        /// three requests are made and process gets the running item total after each.
        /// </summary>
        public static async Task<List<T>> GetNsiAllAsync<T>(
            Func<NsiRequestModel, Task<Models.ResponseModel<T>>> func,
            NsiRequestModel start,
            Action<int> process)
        {
            var response = await func(start);
            var result = new List<T>(response.Items ?? []);
            process?.Invoke(result.Count);

            // If either Size or Limit is null, only the first page is fetched.
            while (response.Size != null && start.Limit != null && response.Size >= start.Limit)
            {
                // Offset grows by one per request, not by Limit, and the new value stays on start
                // after return.
                start.Offset = start.Offset + 1;
                response = await func(start);
                result.AddRange(response.Items ?? []);
                process?.Invoke(result.Count);
            }

            return result;
        }

        public static DateTime Trunc(this DateTime dt)
        {
            // The result has DateTimeKind.Unspecified, whatever kind dt had.
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        }

        public static DateTime? Trunc(this DateTime? dt)
        {
            if (dt.HasValue)
            {
                return new DateTime(dt.Value.Year, dt.Value.Month, dt.Value.Day, 0, 0, 0);
            }
            return null;
        }

    }

    /// <summary>
    /// Carries only a message; FgisLogicException is a separate type, so catching one does not
    /// catch the other.
    /// </summary>
    public class FgisException : Exception
    {
        public FgisException(string message)
            : base(message)
        {
        }
    }

    public class FgisLogicException : Exception
    {
        public FgisLogicException(string message)
            : base(message)
        {
        }
    }

    public class ProtocolDateTimeConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        /// <summary>
        /// The caller's format is used both for writing and for parsing.
        /// </summary>
        public ProtocolDateTimeConverter(string format)
        {
            DateTimeFormat = format;
        }
    }

    public class ProtocolDateFormatConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public ProtocolDateFormatConverter()
        {
            // In this custom format the trailing Z is a literal character, copied as is into the
            // output.
            DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
        }

        /// <summary>
        /// An ISO date (the format written here) comes already read by the reader; empty or
        /// whitespace strings go to the base converter; any other string is parsed with the
        /// current culture.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (reader.Value is DateTime date)
                return date;
            string? value = reader.Value as string;

            if (string.IsNullOrWhiteSpace(value))
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            // Throws FormatException when the current culture cannot parse the string as a date.
            return DateTime.Parse(value);
        }
    }
}
