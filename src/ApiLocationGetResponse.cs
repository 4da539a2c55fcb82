using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// The locations of the account; the plug-in picks the one named as its LocationName setting.
    /// </summary>
    public class ApiLocationGetResponse : DefaultResponse<string>
    {
        #region Public properties

        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        [JsonProperty("Locations")]
        public List<LocationItem> Locations { get; set; }

        #endregion
    }

    public class LocationItem
    {
        #region Public properties

        /// <summary>
        /// Numeric text, e.g. "1207"; sent back as text or, for transactions, as a number.
        /// </summary>
        [JsonProperty("LocationID")]
        public string LocationId { get; set; }

        [JsonProperty("LocationName")]
        public string LocationName { get; set; }

        #endregion
    }
}
