using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reply to a voucher redemption on a basket. Like the voucher lookup, the error payload is a
    /// list of strings. The redemption stays pending until it is confirmed or reverted by its
    /// RedemptionID.
    /// </summary>
    public class ApiBasketRedeemBenefitResponse : DefaultResponse<List<string>>
    {
        #region Public properties

        /// <summary>
        /// Null when Response is false.
        /// </summary>
        [JsonProperty("DiscountItem")]
        public DiscountItem DiscountItem { get; set; }

        #endregion
    }

    public class DiscountItem
    {
        #region Public properties

        [JsonProperty("VoucherCode")]
        public string VoucherCode { get; set; }

        /// <summary>
        /// The discount the voucher gives on this basket, in money.
        /// </summary>
        [JsonProperty("DiscountAmount")]
        public decimal DiscountAmount { get; set; }

        [JsonProperty("RedemptionID")]
        public string RedemptionId { get; set; }

        #endregion
    }
}
