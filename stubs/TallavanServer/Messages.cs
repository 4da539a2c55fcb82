// Stand-in of the loyalty REST service ("Tallavan"), written for the plug-in's tests and tries.
// Shapes of the JSON bodies the service accepts. Names match the plug-in's request classes;
// Newtonsoft matches them without regard to case. Everything is optional here, the rules check
// what they need.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TallavanServer
{
    internal class ReservePointsIn
    {
        [JsonProperty("CustomerID")] public long? CustomerId { get; set; }
        [JsonProperty("Amount")] public decimal? Amount { get; set; }
        [JsonProperty("ExternalID")] public string ExternalId { get; set; }
        [JsonProperty("LocationID")] public string LocationId { get; set; }
        [JsonProperty("Date")] public DateTimeOffset? Date { get; set; }
    }

    internal class CancelReservationIn
    {
        [JsonProperty("PointsReservationCode")] public long? PointsReservationCode { get; set; }
    }

    internal class GiftCardOperationIn
    {
        [JsonProperty("GiftCard")] public string GiftCard { get; set; }
        [JsonProperty("Amount")] public decimal? Amount { get; set; }
        [JsonProperty("ExternalID")] public string ExternalId { get; set; }
        [JsonProperty("LocationID")] public string LocationId { get; set; }
        [JsonProperty("Date")] public DateTimeOffset? Date { get; set; }
    }

    internal class BasketItemIn
    {
        [JsonProperty("ItemID")] public long? ItemId { get; set; }
        [JsonProperty("Name")] public string Name { get; set; }
        [JsonProperty("ProductCode")] public string ProductCode { get; set; }
        [JsonProperty("Quantity")] public decimal Quantity { get; set; }
        [JsonProperty("UnitPrice")] public decimal UnitPrice { get; set; }
        [JsonProperty("DiscountAmount")] public decimal DiscountAmount { get; set; }
        [JsonProperty("TotalAmount")] public decimal TotalAmount { get; set; }
        [JsonProperty("CustomerID")] public long? CustomerId { get; set; }
        [JsonProperty("ModifierItems")] public List<BasketItemIn> ModifierItems { get; set; }
    }

    internal class BasketIn
    {
        [JsonProperty("OrderID")] public long OrderId { get; set; }
        [JsonProperty("LocationID")] public string LocationId { get; set; }
        [JsonProperty("OrderDate")] public DateTimeOffset? OrderDate { get; set; }
        [JsonProperty("BasketItems")] public List<BasketItemIn> BasketItems { get; set; }
        [JsonProperty("TotalCost")] public decimal? TotalCost { get; set; }
        [JsonProperty("SourceID")] public string SourceId { get; set; }
    }

    internal class RedeemBenefitIn
    {
        [JsonProperty("CustomerID")] public long? CustomerId { get; set; }
        [JsonProperty("Basket")] public BasketIn Basket { get; set; }
        [JsonProperty("VoucherCode")] public string VoucherCode { get; set; }
        [JsonProperty("redemptionType")] public long? RedemptionType { get; set; }
    }

    internal class RedemptionIdIn
    {
        [JsonProperty("RedemptionID")] public string RedemptionId { get; set; }
    }

    internal class ProductGroupIn
    {
        [JsonProperty("GroupName")] public string GroupName { get; set; }
    }

    internal class ProductIn
    {
        [JsonProperty("Description")] public string Description { get; set; }
        [JsonProperty("GroupID")] public long? GroupId { get; set; }
        [JsonProperty("GroupName")] public string GroupName { get; set; }
        [JsonProperty("Price")] public decimal? Price { get; set; }
        [JsonProperty("ProductCode")] public string ProductCode { get; set; }
    }

    internal class ProductPostIn
    {
        [JsonProperty("ProductsList")] public List<ProductIn> ProductsList { get; set; }
    }

    internal class PaymentIn
    {
        [JsonProperty("PaymentMethod")] public string PaymentMethod { get; set; }
        [JsonProperty("Amount")] public decimal Amount { get; set; }
    }

    internal class TransactionIn
    {
        [JsonProperty("LocationID")] public string LocationId { get; set; }
        [JsonProperty("ExternalID")] public string ExternalId { get; set; }
        [JsonProperty("CustomerID")] public long? CustomerId { get; set; }
        [JsonProperty("PointsReservationCode")] public long? PointsReservationCode { get; set; }
        [JsonProperty("Basket")] public BasketIn Basket { get; set; }
        [JsonProperty("ServiceCharge")] public decimal? ServiceCharge { get; set; }
        [JsonProperty("OrderType")] public string OrderType { get; set; }
        [JsonProperty("Payments")] public List<PaymentIn> Payments { get; set; }
    }
}
