using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Balances of one member; both are 0 when Response is false.
    /// </summary>
    public class ApiLoyaltyGetBalanceResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("PointBalance")]
        public decimal PointBalance { get; set; }

        /// <summary>
        /// The points' worth in money.
        /// </summary>
        [JsonProperty("CashBalance")]
        public decimal CashBalance { get; set; }

        #endregion
    }
}
