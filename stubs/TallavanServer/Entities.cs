// Stand-in of the loyalty REST service ("Tallavan"), written for the plug-in's tests and tries.
// The records the stand-in keeps. The seed file uses the same JSON names; the server hands out
// copies of them to tests (see LoyaltyServer's accessors), so changing a copy changes nothing.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TallavanServer
{
    /// <summary>The whole seed file.</summary>
    public class SeedData
    {
        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        /// <summary>Lifetime of an issued token; 3600 when absent.</summary>
        [JsonProperty("TokenLifetimeSeconds")]
        public int TokenLifetimeSeconds { get; set; } = 3600;

        /// <summary>Points worth one unit of money: points = cash * rate.</summary>
        [JsonProperty("PointsPerCurrencyUnit")]
        public decimal PointsPerCurrencyUnit { get; set; } = 10m;

        /// <summary>Brand that new product groups belong to.</summary>
        [JsonProperty("BrandID")]
        public long BrandId { get; set; }

        [JsonProperty("Locations")]
        public List<Location> Locations { get; set; } = new List<Location>();

        [JsonProperty("Contacts")]
        public List<Contact> Contacts { get; set; } = new List<Contact>();

        [JsonProperty("Vouchers")]
        public List<VoucherRecord> Vouchers { get; set; } = new List<VoucherRecord>();

        [JsonProperty("GiftCards")]
        public List<GiftCardRecord> GiftCards { get; set; } = new List<GiftCardRecord>();

        [JsonProperty("ProductGroups")]
        public List<ProductGroup> ProductGroups { get; set; } = new List<ProductGroup>();

        [JsonProperty("Products")]
        public List<Product> Products { get; set; } = new List<Product>();
    }

    public class Location
    {
        [JsonProperty("LocationID")]
        public long LocationId { get; set; }

        [JsonProperty("LocationName")]
        public string LocationName { get; set; }
    }

    public class Contact
    {
        [JsonProperty("CtcID")]
        public long CtcId { get; set; }

        [JsonProperty("Firstname")]
        public string Firstname { get; set; }

        [JsonProperty("Lastname")]
        public string Lastname { get; set; }

        [JsonProperty("BirthDate")]
        public DateTime? BirthDate { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        /// <summary>International form without '+', e.g. "447700900101".</summary>
        [JsonProperty("MobilePhone")]
        public string MobilePhone { get; set; }

        [JsonProperty("Address1")]
        public string Address1 { get; set; }

        [JsonProperty("PostCode")]
        public string PostCode { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("CountryCode")]
        public string CountryCode { get; set; }

        /// <summary>Every member number the contact holds; the first is the current one.</summary>
        [JsonProperty("MemberNumbers")]
        public List<long> MemberNumbers { get; set; } = new List<long>();

        [JsonProperty("LoyaltyCardNumber")]
        public string LoyaltyCardNumber { get; set; }

        [JsonProperty("CurrentTier")]
        public string CurrentTier { get; set; }

        [JsonProperty("PointsBalance")]
        public decimal PointsBalance { get; set; }

        /// <summary>What the points are worth: PointsBalance / PointsPerCurrencyUnit.</summary>
        [JsonProperty("CashBalance")]
        public decimal CashBalance { get; set; }

        /// <summary>Set when a sale naming this contact is recorded.</summary>
        [JsonProperty("LastVisit")]
        public DateTime? LastVisit { get; set; }
    }

    public class VoucherRecord
    {
        [JsonProperty("VoucherID")]
        public long VoucherId { get; set; }

        [JsonProperty("OfferID")]
        public long OfferId { get; set; }

        [JsonProperty("VoucherCode")]
        public string VoucherCode { get; set; }

        /// <summary>The member the voucher belongs to; -1 for a free voucher.</summary>
        [JsonProperty("CtcID")]
        public long CtcId { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>"Amount" or "Percentage".</summary>
        [JsonProperty("DiscountType")]
        public string DiscountType { get; set; }

        [JsonProperty("DiscountAmount")]
        public decimal DiscountAmount { get; set; }

        [JsonProperty("DiscountPercentage")]
        public decimal DiscountPercentage { get; set; }

        [JsonProperty("StartDate")]
        public DateTimeOffset StartDate { get; set; }

        /// <summary>Null: no end.</summary>
        [JsonProperty("ExpiryDate")]
        public DateTimeOffset? ExpiryDate { get; set; }

        [JsonProperty("Redeemed")]
        public bool Redeemed { get; set; }

        [JsonProperty("RedemptionDate")]
        public DateTimeOffset? RedemptionDate { get; set; }

        /// <summary>Name of the location where it was redeemed.</summary>
        [JsonProperty("RedeemedAt")]
        public string RedeemedAt { get; set; }

        [JsonIgnore]
        public bool IsPercentage => string.Equals(DiscountType, "Percentage", StringComparison.OrdinalIgnoreCase);
    }

    public class GiftCardRecord
    {
        [JsonProperty("GiftCard")]
        public string GiftCard { get; set; }

        [JsonProperty("CashBalance")]
        public decimal CashBalance { get; set; }
    }

    public class ProductGroup
    {
        [JsonProperty("GroupID")]
        public long GroupId { get; set; }

        [JsonProperty("BrandID")]
        public long BrandId { get; set; }

        [JsonProperty("GroupName")]
        public string GroupName { get; set; }
    }

    public class Product
    {
        [JsonProperty("ProductCode")]
        public string ProductCode { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("GroupID")]
        public long GroupId { get; set; }

        [JsonProperty("GroupName")]
        public string GroupName { get; set; }

        [JsonProperty("Price")]
        public decimal Price { get; set; }
    }

    public enum ReservationStatus
    {
        /// <summary>Points held; can be cancelled or used up by a sale.</summary>
        Active,
        /// <summary>Given back to the member.</summary>
        Cancelled,
        /// <summary>Used up by a recorded sale.</summary>
        Consumed
    }

    public class PointsReservation
    {
        public long Code { get; set; }
        public long CustomerId { get; set; }
        /// <summary>Money reserved.</summary>
        public decimal Amount { get; set; }
        /// <summary>Points reserved: Amount * PointsPerCurrencyUnit.</summary>
        public decimal Points { get; set; }
        public string ExternalId { get; set; }
        public string LocationId { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ReservationStatus Status { get; set; }
        public DateTimeOffset Created { get; set; }
    }

    public enum RedemptionStatus
    {
        /// <summary>Discount worked out, voucher not yet used.</summary>
        Pending,
        /// <summary>Voucher marked redeemed.</summary>
        Confirmed,
        /// <summary>Undone; the id is no longer accepted.</summary>
        Reverted
    }

    public class Redemption
    {
        public string RedemptionId { get; set; }
        public string VoucherCode { get; set; }
        public long? CustomerId { get; set; }
        public long OrderId { get; set; }
        public string LocationId { get; set; }
        public decimal BasketTotal { get; set; }
        public decimal DiscountAmount { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public RedemptionStatus Status { get; set; }
        public DateTimeOffset Created { get; set; }
    }

    public class GiftCardOperation
    {
        /// <summary>"Withdraw" or "Refund".</summary>
        public string Kind { get; set; }
        public string GiftCard { get; set; }
        public decimal Amount { get; set; }
        public decimal BalanceAfter { get; set; }
        public string ExternalId { get; set; }
        public string LocationId { get; set; }
        public DateTimeOffset Date { get; set; }
    }

    public class RecordedPayment
    {
        public string PaymentMethod { get; set; }
        public decimal Amount { get; set; }
    }

    public class RecordedBasketItem
    {
        public string Name { get; set; }
        public string ProductCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal TotalAmount { get; set; }
    }

    public class RecordedTransaction
    {
        public long LocationId { get; set; }
        public string ExternalId { get; set; }
        public long? CustomerId { get; set; }
        public long? PointsReservationCode { get; set; }
        public string OrderType { get; set; }
        public decimal? ServiceCharge { get; set; }
        public List<RecordedPayment> Payments { get; set; } = new List<RecordedPayment>();
        public List<RecordedBasketItem> BasketItems { get; set; } = new List<RecordedBasketItem>();
        /// <summary>Sum of the basket items' TotalAmount.</summary>
        public decimal BasketTotal { get; set; }
        /// <summary>The body as received.</summary>
        public string Json { get; set; }
        public DateTimeOffset Received { get; set; }
    }

    /// <summary>One HTTP call the server answered.</summary>
    public class RequestRecord
    {
        public string Method { get; set; }
        /// <summary>Path without the leading '/', e.g. "api/Voucher/Get".</summary>
        public string Path { get; set; }
        /// <summary>Raw query without '?', or "".</summary>
        public string Query { get; set; }
        /// <summary>The body; the token call's password is masked.</summary>
        public string Body { get; set; }
        public int StatusCode { get; set; }
        /// <summary>The reply body.</summary>
        public string Reply { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
