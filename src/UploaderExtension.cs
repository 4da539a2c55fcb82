/*
 * Reflection-based extension methods for building requests to the remote service. TrySetProperty
 * writes a value into a named public instance property. CreateRequest turns any request object
 * into a RestSharp request by reading its Method, command, segment and parameter properties by
 * name. Those dictionaries become URL segments, query and form parameters, and the object
 * serialized as JSON becomes the body unless it serializes to "{}". Values whose key contains
 * PASSWORD are starred in the debug log.
 */
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Resto.Front.Api.Extensions;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    public static class UploaderExtension
    {
        /// <summary>
        /// Returns false when the property is missing or read-only, or when any step throws, for
        /// example when its type has no parameterless constructor. A string property receives value
        /// as it is. A List&lt;string&gt; property is replaced by a new one-element list holding
        /// value.ToString(), which drops its earlier entries.
        /// </summary>
        public static bool TrySetProperty(this object obj, string property, object value)
        {
            try
            {
                var prop = obj.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && prop.CanWrite)
                {
                    var instance = prop.PropertyType == typeof(string) ? null : System.Activator.CreateInstance(prop.PropertyType);

                    if (prop.PropertyType == typeof(string))
                    {
                        prop.SetValue(obj, value, null);
                    }

                    if (prop.PropertyType == typeof(List<string>))
                    {
                        var list = (List<string>)instance;
                        list.Add(value.ToString());
                        prop.SetValue(obj, list, null);
                    }

                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static IRestRequest CreateRequest<T>(this T requestBody)
        {
            PluginContext.Log.Debug($"{nameof(CreateRequest)} :: Operation started.");
            // The request object must expose Method, EnumTallavanCommands, Segments, QueryParams
            // and GetOrPostParams properties; a missing one throws here or below.
            var method = (Method)requestBody.GetType().GetProperty("Method").GetValue(requestBody);
            var command = (EnumTallavanCommands)requestBody.GetType().GetProperty("EnumTallavanCommands").GetValue(requestBody);

            // The command's enum member value fills the "path" URL segment without encoding.
            var request = new RestRequest(method) { RequestFormat = DataFormat.Json }
                                        .AddUrlSegment("path", command.GetEnumMemberValue(), false);

            request.AddHeader("Accept", "application/json");

            var segmentsCollection = (Dictionary<string, string>)requestBody.GetType().GetProperty("Segments").GetValue(requestBody);
            var queryParamsCollection = (Dictionary<string, string>)requestBody.GetType().GetProperty("QueryParams").GetValue(requestBody);
            var getOrPostParamsCollection = (Dictionary<string, string>)requestBody.GetType().GetProperty("GetOrPostParams").GetValue(requestBody);

            PluginContext.Log.Debug($"{nameof(CreateRequest)} :: Command {command} ({command.GetEnumMemberValue()}).");
            PluginContext.Log.Debug($"{nameof(CreateRequest)} :: Request method: {method}");

            if (segmentsCollection != null)
            {
                foreach (var parameter in segmentsCollection)
                {
                    request.AddUrlSegment(parameter.Key, parameter.Value, false);
                    // The PASSWORD match ignores case, and only the log line is masked; the
                    // request carries the real value.
                    PluginContext.Log.Debug($"{nameof(CreateRequest)} :: AddParameter (UrlSegment) {parameter.Key}: {(parameter.Key.ToUpper().Contains("PASSWORD") ? "******" : parameter.Value)}");
                }
            }

            if (queryParamsCollection != null)
            {
                foreach (var parameter in queryParamsCollection)
                {
                    // Query values are sent without URL encoding, so callers must pass them
                    // already encoded.
                    request.AddParameter(parameter.Key, parameter.Value, ParameterType.QueryStringWithoutEncode);
                    PluginContext.Log.Debug($"{nameof(CreateRequest)} :: AddParameter (QueryString) {parameter.Key}: {(parameter.Key.ToUpper().Contains("PASSWORD") ? "******" : parameter.Value)}");
                }
            }

            if (getOrPostParamsCollection != null)
            {
                foreach (var parameter in getOrPostParamsCollection)
                {
                    request.AddParameter(parameter.Key, parameter.Value, ParameterType.GetOrPost);
                    PluginContext.Log.Debug($"{nameof(CreateRequest)} :: AddParameter (QueryString) {parameter.Key}: {(parameter.Key.ToUpper().Contains("PASSWORD") ? "******" : parameter.Value)}");
                }
            }

            // Every serializable property of the request object goes into the body; an object that
            // serializes to an empty JSON object sends no body at all.
            var bodyRequest = JsonConvert.SerializeObject(requestBody, Formatting.Indented);
            if (!bodyRequest.Equals("{}"))
            {
                request.AddParameter("application/json", bodyRequest, ParameterType.RequestBody);
                PluginContext.Log.Debug(
                    $"{nameof(CreateRequest)} :: AddParameter (RequestBody)\n{bodyRequest.PrepareJson(Formatting.Indented)}");
            }

            PluginContext.Log.Debug($"{nameof(CreateRequest)} :: Operation completed.");
            return request;
        }
    }
}
