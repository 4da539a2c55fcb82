/*
 * Maps a JSON payload carrying one voucher for Newtonsoft.Json to fill in. ApiVoucherGetResponse
 * adds the voucher and a list of redemption errors to DefaultResponse, whose error member is a
 * list of strings here. Voucher holds the offer's dates, discount figures, issuance and redemption
 * limits, and nested lists built from ScheduleLine, SelectableItem, DisplayChannel and OrderType.
 * Keys missing from the payload leave properties at their defaults, so absent lists stay null
 * rather than empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Error is a list of strings here, so the base "error" key must hold a JSON array or null for
    /// this response; Redemptionerrors is a second list read from its own key.
    /// </summary>
    public class ApiVoucherGetResponse : DefaultResponse<List<string>>
    {
        #region Public properties

        [JsonProperty("voucher")]
        public Voucher Voucher { get; set; }

        [JsonProperty("redemptionerrors")]
        public List<string> Redemptionerrors { get; set; }

        #endregion
    }

    public class Voucher
    {
        #region Public properties

        /// <summary>
        /// Nullable members accept JSON null and stay null when absent; non-nullable ones such as
        /// CategoryId, Disabled and DiscountAmount read 0 or false when absent but cannot take an
        /// explicit null under default settings.
        /// </summary>
        [JsonProperty("VoucherID")]
        public long? VoucherId { get; set; }

        [JsonProperty("OfferID")]
        public long? OfferId { get; set; }

        /// <summary>
        /// StartDate is not nullable, so a missing key leaves DateTimeOffset.MinValue instead of
        /// null, unlike ExpiryDate below.
        /// </summary>
        [JsonProperty("StartDate")]
        public DateTimeOffset StartDate { get; set; }

        [JsonProperty("ExpiryDate")]
        public DateTimeOffset? ExpiryDate { get; set; }

        [JsonProperty("Conditions")]
        public string Conditions { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("CategoryID")]
        public long CategoryId { get; set; }

        [JsonProperty("CategoryName")]
        public string CategoryName { get; set; }

        [JsonProperty("SubCategoryID")]
        public long? SubCategoryId { get; set; }

        [JsonProperty("SubCategoryName")]
        public string SubCategoryName { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("CtcID")]
        public long? CtcId { get; set; }

        [JsonProperty("CustomerName")]
        public string CustomerName { get; set; }

        [JsonProperty("Redeemed")]
        public bool? Redeemed { get; set; }

        [JsonProperty("RedeemedBy")]
        public string RedeemedBy { get; set; }

        [JsonProperty("Location")]
        public string Location { get; set; }

        [JsonProperty("RedemptionDate")]
        public DateTimeOffset? RedemptionDate { get; set; }

        [JsonProperty("URD")]
        public DateTimeOffset? Urd { get; set; }

        [JsonProperty("Disabled")]
        public bool Disabled { get; set; }

        [JsonProperty("Notes")]
        public string Notes { get; set; }

        [JsonProperty("ReactivationComment")]
        public string ReactivationComment { get; set; }

        /// <summary>
        /// WeekDays and DayHours are lists of SelectableItem, each entry with its own IsSelected
        /// flag, so unselected entries can appear in them as well.
        /// </summary>
        [JsonProperty("WeekDays")]
        public List<SelectableItem> WeekDays { get; set; }

        [JsonProperty("DayHours")]
        public List<SelectableItem> DayHours { get; set; }

        [JsonProperty("RandomID")]
        public string RandomId { get; set; }

        [JsonProperty("VoucherCode")]
        public string VoucherCode { get; set; }

        [JsonProperty("SmallImage")]
        public string SmallImage { get; set; }

        [JsonProperty("MediumImage")]
        public string MediumImage { get; set; }

        [JsonProperty("LargeImage")]
        public string LargeImage { get; set; }

        [JsonProperty("VoucherTypeName")]
        public string VoucherTypeName { get; set; }

        /// <summary>
        /// Value can be null, but DiscountAmount, DiscountPercentage and QualifiedBasketAmount read
        /// 0 when their keys are absent, so a 0 there does not prove the key was sent.
        /// </summary>
        [JsonProperty("Value")]
        public decimal? Value { get; set; }

        [JsonProperty("Products")]
        public List<string> Products { get; set; }

        [JsonProperty("DiscountType")]
        public string DiscountType { get; set; }

        [JsonProperty("DiscountAmount")]
        public decimal DiscountAmount { get; set; }

        [JsonProperty("DiscountPercentage")]
        public decimal DiscountPercentage { get; set; }

        [JsonProperty("QualifiedBasketAmount")]
        public decimal QualifiedBasketAmount { get; set; }

        [JsonProperty("QualifiedBasketProducts")]
        public List<string> QualifiedBasketProducts { get; set; }

        [JsonProperty("ProductKey")]
        public string ProductKey { get; set; }

        [JsonProperty("Source")]
        public string Source { get; set; }

        [JsonProperty("InterestNodeCode")]
        public long InterestNodeCode { get; set; }

        [JsonProperty("ActiveOffer")]
        public bool ActiveOffer { get; set; }

        [JsonProperty("BrandID")]
        public long? BrandId { get; set; }

        /// <summary>
        /// Each entry pairs an OrderTypeID with a text description; see OrderType at the end of
        /// this file.
        /// </summary>
        [JsonProperty("RedemptionTypes")]
        public List<OrderType> RedemptionTypes { get; set; }

        [JsonProperty("DisplayChannels")]
        public List<DisplayChannel> DisplayChannels { get; set; }

        /// <summary>
        /// Each ScheduleLine gives a day with a start and an end minute, all as longs.
        /// </summary>
        [JsonProperty("ScheduleLines")]
        public List<ScheduleLine> ScheduleLines { get; set; }

        [JsonProperty("DaypartID")]
        public int? DaypartId { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("SubDescription")]
        public string SubDescription { get; set; }

        [JsonProperty("MaxIssuancePermitted")]
        public long? MaxIssuancePermitted { get; set; }

        [JsonProperty("IssuanceLimitPerCustomer")]
        public long? IssuanceLimitPerCustomer { get; set; }

        [JsonProperty("ChannelHeadline")]
        public string ChannelHeadline { get; set; }

        [JsonProperty("ChannelMessage")]
        public string ChannelMessage { get; set; }

        [JsonProperty("DisplayFrom")]
        public DateTimeOffset? DisplayFrom { get; set; }

        [JsonProperty("DisplayTo")]
        public DateTimeOffset? DisplayTo { get; set; }

        /// <summary>
        /// These three are plain values, so a payload that omits them yields false and 0 rather
        /// than null.
        /// </summary>
        [JsonProperty("InfiniteVoucherRedemption")]
        public bool InfiniteVoucherRedemption { get; set; }

        [JsonProperty("MaxVoucherRedemption")]
        public long MaxVoucherRedemption { get; set; }

        [JsonProperty("MaxVoucherRedemptionOncePerNumberOfDays")]
        public long MaxVoucherRedemptionOncePerNumberOfDays { get; set; }

        #endregion
    }

    /// <summary>
    /// Its keys are lower case with underscores, unlike the rest of the file, so the attributes are
    /// what bind start_minute and end_minute, because the underscores keep them from matching the
    /// property names.
    /// </summary>
    public class ScheduleLine
    {
        #region Public properties

        [JsonProperty("day")]
        public long Day { get; set; }

        [JsonProperty("start_minute")]
        public long StartMinute { get; set; }

        [JsonProperty("end_minute")]
        public long EndMinute { get; set; }

        #endregion
    }

    public class SelectableItem
    {
        #region Public properties

        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("IsSelected")]
        public bool IsSelected { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Tags is typed as object, so Newtonsoft keeps JSON objects and arrays there as JTokens
        /// and primitives as plain values.
        /// </summary>
        [JsonProperty("Tags")]
        public object Tags { get; set; }

        #endregion
    }

    public class DisplayChannel
    {
        #region Public properties

        /// <summary>
        /// Read as a bool, unlike OrderTypeDescription below, which is text, so the payload must
        /// carry true or false here.
        /// </summary>
        [JsonProperty("DisplayChannelDescription")]
        public bool DisplayChannelDescription { get; set; }

        [JsonProperty("DisplayChannelID")]
        public long DisplayChannelID { get; set; }

        #endregion
    }

    public class OrderType
    {
        #region Public properties

        [JsonProperty("OrderTypeDescription")]
        public string OrderTypeDescription { get; set; }

        [JsonProperty("OrderTypeID")]
        public long OrderTypeID { get; set; }

        #endregion
    }
}
