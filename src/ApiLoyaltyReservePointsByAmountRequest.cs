using System;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Orders;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reserves a member's points worth Amount (money) for an order. The order's id goes as the
    /// external reference; LocationId is set by the uploader just before sending.
    /// </summary>
    public class ApiLoyaltyReservePointsByAmountRequest : ARequest
    {
        public ApiLoyaltyReservePointsByAmountRequest()
        {
            Method = Method.POST;
            EnumTallavanCommands = EnumTallavanCommands.ApiLoyaltyReservePointsByAmount;
        }

        public ApiLoyaltyReservePointsByAmountRequest(long ctcId, decimal amount, IOrder order) : this()
        {
            CustomerId = ctcId;
            Amount = amount;
            ExternalId = order?.Id.ToString();
            Date = DateTimeOffset.Now;
        }

        #region Public properties

        [JsonProperty("CustomerID")]
        public long CustomerId { get; set; }

        /// <summary>
        /// Money, not points.
        /// </summary>
        [JsonProperty("Amount")]
        public decimal Amount { get; set; }

        [JsonProperty("ExternalID")]
        public string ExternalId { get; set; }

        [JsonProperty("LocationID")]
        public string LocationId { get; set; }

        [JsonProperty("Date")]
        public DateTimeOffset Date { get; set; }

        #endregion
    }
}
