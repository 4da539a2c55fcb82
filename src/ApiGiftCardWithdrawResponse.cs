using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reply to a withdrawal; when refused (e.g. the balance does not cover the amount) Error
    /// says why.
    /// </summary>
    public class ApiGiftCardWithdrawResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("GiftCard")]
        public string GiftCard { get; set; }

        /// <summary>
        /// The card's balance after the withdrawal.
        /// </summary>
        [JsonProperty("CashBalance")]
        public decimal CashBalance { get; set; }

        #endregion
    }
}
