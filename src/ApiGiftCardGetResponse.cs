using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// A gift card and what is left on it; an unknown card gives Response false and the reason
    /// in Error.
    /// </summary>
    public class ApiGiftCardGetResponse : DefaultResponse<string>
    {
        #region Public properties

        /// <summary>
        /// Settable: the payment processor rounds it to the currency's digits.
        /// </summary>
        [JsonProperty("CashBalance")]
        public decimal CashBalance { get; set; }

        #endregion
    }
}
