using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reply to a refund onto a gift card.
    /// </summary>
    public class ApiGiftCardRefundResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("GiftCard")]
        public string GiftCard { get; set; }

        /// <summary>
        /// The card's balance after the refund.
        /// </summary>
        [JsonProperty("CashBalance")]
        public decimal CashBalance { get; set; }

        #endregion
    }
}
