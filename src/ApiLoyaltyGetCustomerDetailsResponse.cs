/*
 * Maps a customer details payload for Newtonsoft.Json to fill in: names, contact and address
 * fields, loyalty balances, tier data, expiry dates and member numbers. Unlike the other response
 * types here, it does not derive from DefaultResponse, so it carries no Response flag or error
 * field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    public class ApiLoyaltyGetCustomerDetailsResponse
    {
        #region Public properties

        [JsonProperty("Firstname")]
        public string Firstname { get; set; }

        [JsonProperty("Lastname")]
        public string Lastname { get; set; }

        /// <summary>
        /// Dates and balances are nullable, so a JSON null or a missing key leaves them null rather
        /// than a default date or 0.
        /// </summary>
        [JsonProperty("BirthDate")]
        public System.DateTime? BirthDate { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("MobilePhone")]
        public string MobilePhone { get; set; }

        [JsonProperty("Address1")]
        public string Address1 { get; set; }

        [JsonProperty("Address2")]
        public string Address2 { get; set; }

        [JsonProperty("PostCode")]
        public string PostCode { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("CountryCode")]
        public string CountryCode { get; set; }

        [JsonProperty("LastVisiteDate")]
        public System.DateTime? LastVisiteDate { get; set; }

        [JsonProperty("LoyaltyPointsBalance")]
        public decimal? LoyaltyPointsBalance { get; set; }

        [JsonProperty("LoyaltyCashBalance")]
        public decimal? LoyaltyCashBalance { get; set; }

        /// <summary>
        /// CustomerId is a plain long, read from the "CustomerID" key: it reads 0 when the key is
        /// missing and cannot take a JSON null under Newtonsoft's default settings.
        /// </summary>
        [JsonProperty("CustomerID")]
        public long CustomerId { get; set; }

        [JsonProperty("LoyaltyCardNumber")]
        public string LoyaltyCardNumber { get; set; }

        [JsonProperty("CurrentTiers")]
        public string CurrentTiers { get; set; }

        [JsonProperty("NextTiers")]
        public string NextTiers { get; set; }

        [JsonProperty("NextTiersAmountLeft")]
        public decimal? NextTiersAmountLeft { get; set; }

        /// <summary>
        /// Property is typed as object, so its content stays whatever Newtonsoft builds for an
        /// untyped member, a JToken for JSON objects and arrays.
        /// </summary>
        [JsonProperty("Property")]
        public object Property { get; set; }

        [JsonProperty("TiersExpirationDate")]
        public System.DateTime? TiersExpirationDate { get; set; }

        [JsonProperty("PointsExpirationDate")]
        public System.DateTime? PointsExpirationDate { get; set; }

        /// <summary>
        /// Member numbers arrive as a list of longs, while CurrentMemberNumber is a string, so
        /// matching one against the other needs a conversion.
        /// </summary>
        [JsonProperty("MemberNumbersList")]
        public List<long> MemberNumbersList { get; set; }

        [JsonProperty("CurrentMemberNumber")]
        public string CurrentMemberNumber { get; set; }

        #endregion
    }
}
