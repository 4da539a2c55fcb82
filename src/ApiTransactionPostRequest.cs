using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// A closed order as the service records it. It waits in the local queue as JSON and is read
    /// back with JsonConvert, so every member round-trips; the parameterless constructor sets the
    /// method and command again after reading. Null members are left out of the body.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ApiTransactionPostRequest : ARequest
    {
        public ApiTransactionPostRequest()
        {
            Method = Method.POST;
            EnumTallavanCommands = EnumTallavanCommands.ApiTransactionPost;
        }

        #region Public properties

        /// <summary>
        /// Numeric here, unlike the text LocationID of the other requests; the uploader sets it
        /// from its current location just before sending.
        /// </summary>
        [JsonProperty("LocationID")]
        public int LocationId { get; set; }

        /// <summary>
        /// The order's id.
        /// </summary>
        [JsonProperty("ExternalID")]
        public string ExternalId { get; set; }

        /// <summary>
        /// The member of the order, if any.
        /// </summary>
        [JsonProperty("CustomerID")]
        public long? CustomerId { get; set; }

        /// <summary>
        /// The points reservation paid with, if any; the service uses it up.
        /// </summary>
        [JsonProperty("PointsReservationCode")]
        public long? PointsReservationCode { get; set; }

        [JsonProperty("Basket")]
        public Basket Basket { get; set; }

        [JsonProperty("ServiceCharge")]
        public decimal? ServiceCharge { get; set; }

        /// <summary>
        /// Sent as the member's name, e.g. "InStore".
        /// </summary>
        [JsonProperty("OrderType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EnumOrderTypes OrderType { get; set; }

        [JsonProperty("Payments")]
        public List<TransactionPayment> Payments { get; set; } = new List<TransactionPayment>();

        #endregion
    }

    public class TransactionPayment
    {
        #region Public properties

        /// <summary>
        /// Sent as the member's name, e.g. "Cash".
        /// </summary>
        [JsonProperty("PaymentMethod")]
        [JsonConverter(typeof(StringEnumConverter))]
        public EnumPaymentMethods PaymentMethod { get; set; }

        [JsonProperty("Amount")]
        public decimal Amount { get; set; }

        #endregion
    }
}
