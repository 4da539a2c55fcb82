using Newtonsoft.Json;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Gives back the points held by a reservation; POST with the reservation code in the body.
    /// </summary>
    public class ApiLoyaltyCancelReservePointsRequest : ARequest
    {
        public ApiLoyaltyCancelReservePointsRequest()
        {
            Method = Method.POST;
            EnumTallavanCommands = EnumTallavanCommands.ApiLoyaltyCancelReservePoints;
        }

        public ApiLoyaltyCancelReservePointsRequest(long code) : this()
        {
            PointsReservationCode = code;
        }

        #region Public properties

        [JsonProperty("PointsReservationCode")]
        public long PointsReservationCode { get; set; }

        #endregion
    }
}
