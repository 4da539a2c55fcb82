/*
 * Adds point and cash balances and a numeric reservation code, all whole numbers, to the base
 * success flag and text error.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    public class ApiLoyaltyReservePointsByAmountResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("PointBalance")]
        public long PointBalance { get; set; }

        [JsonProperty("CashBalance")]
        public long CashBalance { get; set; }

        [JsonProperty("PointsReservationCode")]
        public long PointsReservationCode { get; set; }

        #endregion
    }
}
