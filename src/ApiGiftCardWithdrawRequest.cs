using System;
using Newtonsoft.Json;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Takes Amount off a gift card. Same shape as ApiGiftCardRefundRequest: the order Guid
    /// becomes the ExternalID, Date is stamped when the object is built, and LocationId is set
    /// by the uploader.
    /// </summary>
    public class ApiGiftCardWithdrawRequest : ARequest
    {
        public ApiGiftCardWithdrawRequest(Guid orderId, string giftCard, decimal sum) : this()
        {
            ExternalId = orderId.ToString();
            GiftCard = giftCard;
            Amount = sum;
            Date = DateTimeOffset.Now;
        }

        public ApiGiftCardWithdrawRequest()
        {
            Method = Method.POST;
            EnumTallavanCommands = EnumTallavanCommands.ApiGiftCardWithdraw;
        }

        #region Public properties

        [JsonProperty("GiftCard")]
        public string GiftCard { get; set; }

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
