using System;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reply to the token call (password grant). On success AccessToken and Expires are set;
    /// when the credentials are refused ErrorDescription carries the reason.
    /// </summary>
    public class AccessTokenResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// When the token stops being accepted; a reply without it leaves MinValue, which makes
        /// the next call log in again.
        /// </summary>
        [JsonProperty(".expires")]
        public DateTimeOffset Expires { get; set; }

        /// <summary>
        /// Non-empty when the service refused the credentials.
        /// </summary>
        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }

        #endregion
    }
}
