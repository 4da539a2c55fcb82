using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Base of every request. CreateRequest reads these properties by name to build the HTTP
    /// call; they are marked JsonIgnore, so a request that declares no fields of its own
    /// serializes to "{}" and is sent without a body.
    /// </summary>
    public abstract class ARequest
    {
        #region Public properties

        /// <summary>
        /// HTTP method of the call; GET unless a request says otherwise.
        /// </summary>
        [JsonIgnore]
        public Method Method { get; set; } = Method.GET;

        /// <summary>
        /// The service call; its EnumMember value is the path.
        /// </summary>
        [JsonIgnore]
        public EnumTallavanCommands EnumTallavanCommands { get; set; }

        /// <summary>
        /// URL segments in addition to "{path}"; null when there are none.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> Segments { get; set; }

        /// <summary>
        /// Query string pairs, added without encoding; null when there are none.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> QueryParams { get; set; }

        /// <summary>
        /// Form (POST) or query (GET) pairs; the token request sends its credentials here.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> GetOrPostParams { get; set; }

        #endregion
    }
}
