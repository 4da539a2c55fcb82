// Stand-in of the point-of-sale host's plug-in API: the data the host hands to a plug-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        string Number { get; }
        decimal Price { get; }
    }

    public interface IProductGroup
    {
        Guid Id { get; }
        string Name { get; }
        string Number { get; }
    }

    /// <summary>The menu's top level: the root groups and the products outside any group.</summary>
    public interface IHierarchicalMenu
    {
        IReadOnlyList<IProductGroup> ProductGroups { get; }
        IReadOnlyList<IProduct> Products { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminal
    {
    }

    public interface ITerminalSettings
    {
        CultureInfo Culture { get; }
        CultureInfo UICulture { get; }
    }

    public interface ITerminalsGroup
    {
        Guid Id { get; }
    }

    public interface IRestaurant
    {
        ICurrency Currency { get; }
    }

    public interface ICurrency
    {
        NumberFormatInfo FormatInfo { get; }
    }

    public interface IPointOfSale
    {
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Data.Organization.Sections
{
    /// <summary>A menu section; it belongs to one terminals group.</summary>
    public interface IRestaurantSection
    {
        Organization.ITerminalsGroup TerminalsGroup { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    using Resto.Front.Api.Data.Assortment;
    using Resto.Front.Api.Data.Payments;

    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

    public interface IOrderType
    {
        string Name { get; }
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        DateTime OpenTime { get; }
        OrderStatus Status { get; }
        /// <summary>May be null.</summary>
        IOrderType OrderType { get; }
        /// <summary>The sum before discounts.</summary>
        decimal FullSum { get; }
        /// <summary>The sum to pay: <see cref="FullSum"/> less the applied discounts.</summary>
        decimal ResultSum { get; }
        IReadOnlyList<IOrderItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
        IReadOnlyList<IAppliedDiscountItem> AppliedDiscounts { get; }
    }

    public interface IOrderItem
    {
        Guid Id { get; }
        bool Deleted { get; }
    }

    public interface IOrderModifierItem
    {
        bool Deleted { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Price { get; }
        /// <summary>Amount × Price less this item's discounts; modifiers not included.</summary>
        decimal ResultSum { get; }
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderServiceItem : IOrderItem
    {
        IProduct Service { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        IProduct Product { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }

    /// <summary>A dish of two halves (or one); the secondary component may be null.</summary>
    public interface IOrderCompoundItem : IOrderItem
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    public interface IDiscountType
    {
        string Name { get; }
    }

    public interface IDiscount
    {
        IDiscountType DiscountType { get; }
    }

    /// <summary>A discount on the order; a negative sum is a surcharge (e.g. a service charge).</summary>
    public interface IAppliedDiscountItem
    {
        IDiscount Discount { get; }
        decimal DiscountSum { get; }
        IReadOnlyDictionary<Guid, decimal> DiscountSumByOrderItemId { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind
    {
        Cash,
        Card,
        External
    }

    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
        PaymentTypeKind Kind { get; }
    }

    public interface IPaymentItem
    {
        Guid Id { get; }
        IPaymentType Type { get; }
        decimal Sum { get; }
    }

    /// <summary>What a payment system keeps with one payment item between the host's calls.</summary>
    public interface IPaymentDataContext
    {
        void SetCustomData<T>(T data);
        /// <summary>The data last set, or default(T) when none of that type was set.</summary>
        T GetCustomData<T>();
        void SetInfoForReports(string data, string paymentTypeName);
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }

    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Data.Screens
{
    public interface IScreen
    {
    }

    public interface IOrderEditScreen : IScreen
    {
    }
}

namespace Resto.Front.Api.Data.Cheques
{
    /// <summary>A plug-in's addition to a printed cheque (cheque markup).</summary>
    public class CashCheque
    {
        public XElement BeforeCheque { get; set; }
        public XElement AfterCheque { get; set; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Created,
        Updated,
        Removed
    }

    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity, EntityEventType eventType)
        {
            Entity = entity;
            EventType = eventType;
        }

        public T Entity { get; }
        public EntityEventType EventType { get; }
    }
}

namespace Resto.Front.Api.Data.View
{
    /// <summary>What the extended keyboard dialog read: one of the three kinds below.</summary>
    public abstract class InputDialogResult
    {
    }

    public sealed class StringInputDialogResult : InputDialogResult
    {
        public StringInputDialogResult(string result) { Result = result; }
        public string Result { get; }
    }

    public sealed class BarcodeInputDialogResult : InputDialogResult
    {
        public BarcodeInputDialogResult(string barcode) { Barcode = barcode; }
        public string Barcode { get; }
    }

    public sealed class CardInputDialogResult : InputDialogResult
    {
        public CardInputDialogResult(string track2) { Track2 = track2; }
        public string Track2 { get; }
    }
}

namespace Resto.Front.Api.Data.Fidelity
{
    // The plug-in imports this namespace and uses nothing from it.
    internal static class FidelityNamespace
    {
    }
}
