// Stand-in of the point-of-sale host: the in-memory menu, orders and payments of the plain host.
// Tests read these; they change them through StandInHost, which reports the changes.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.StandIn
{
    /// <summary>Where a product appears in the menu: this terminal's section, another terminals group's, or nowhere.</summary>
    public enum MenuPlacement
    {
        ThisTerminal,
        OtherTerminal,
        NotInMenu
    }

    public sealed class StandInProduct : IProduct
    {
        internal StandInProduct(string name, string number, decimal price, StandInProductGroup group, MenuPlacement placement)
        {
            Name = name;
            Number = number;
            Price = price;
            Group = group;
            Placement = placement;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; }
        public string Number { get; }
        public decimal Price { get; }
        public StandInProductGroup Group { get; }
        public MenuPlacement Placement { get; }
    }

    public sealed class StandInProductGroup : IProductGroup
    {
        internal StandInProductGroup(string name, string number, StandInProductGroup parent)
        {
            Name = name;
            Number = number;
            Parent = parent;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; }
        public string Number { get; }
        public StandInProductGroup Parent { get; }
    }

    internal sealed class Named : IOrderType, IDiscountType, IDiscount
    {
        public Named(string name) { Name = name; }
        public string Name { get; }
        public IDiscountType DiscountType => this;
    }

    public sealed class StandInOrder : IOrder
    {
        internal readonly List<StandInOrderItem> items = new List<StandInOrderItem>();
        internal readonly List<StandInPaymentItem> payments = new List<StandInPaymentItem>();
        internal readonly List<StandInAppliedDiscount> discounts = new List<StandInAppliedDiscount>();

        internal StandInOrder(int number, DateTime openTime, string orderTypeName)
        {
            Number = number;
            OpenTime = openTime;
            OrderType = orderTypeName == null ? null : new Named(orderTypeName);
        }

        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; }
        public DateTime OpenTime { get; }
        public OrderStatus Status { get; internal set; } = OrderStatus.New;
        public IOrderType OrderType { get; }
        public decimal FullSum => items.Where(i => !i.Deleted).Sum(i => i.BaseSum);
        public decimal ResultSum => FullSum - discounts.Sum(d => d.DiscountSum);
        public IReadOnlyList<IOrderItem> Items => items.ToList();
        public IReadOnlyList<IPaymentItem> Payments => payments.ToList();
        public IReadOnlyList<IAppliedDiscountItem> AppliedDiscounts => discounts.ToList();

        internal decimal DiscountOn(Guid itemId) =>
            discounts.Sum(d => d.DiscountSumByOrderItemId.TryGetValue(itemId, out var sum) ? sum : 0m);
    }

    public abstract class StandInOrderItem : IOrderItem
    {
        internal StandInOrderItem(StandInOrder order) { Order = order; }
        internal StandInOrder Order { get; }
        public Guid Id { get; } = Guid.NewGuid();
        public bool Deleted { get; internal set; }
        /// <summary>The item's sum before discounts, its undeleted modifiers included.</summary>
        internal abstract decimal BaseSum { get; }

        internal static decimal SumOf(IEnumerable<StandInModifierItem> modifiers) =>
            modifiers.Where(m => !m.Deleted).Sum(m => m.ResultSum);
    }

    public sealed class StandInModifierItem : IOrderModifierItem
    {
        internal StandInModifierItem(IProduct product, decimal amount)
        {
            Product = product;
            Amount = amount;
            Price = product.Price;
        }

        public bool Deleted { get; internal set; }
        public IProduct Product { get; }
        public decimal Amount { get; }
        public decimal Price { get; }
        public decimal ResultSum => Amount * Price;
    }

    public sealed class StandInProductItem : StandInOrderItem, IOrderProductItem
    {
        internal StandInProductItem(StandInOrder order, IProduct product, decimal amount, IEnumerable<StandInModifierItem> modifiers)
            : base(order)
        {
            Product = product;
            Amount = amount;
            Price = product.Price;
            Modifiers = modifiers.ToList();
        }

        internal List<StandInModifierItem> Modifiers { get; }
        public IProduct Product { get; }
        public decimal Amount { get; }
        public decimal Price { get; }
        public decimal ResultSum => Amount * Price - Order.DiscountOn(Id);
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers => Modifiers;
        internal override decimal BaseSum => Amount * Price + SumOf(Modifiers);
    }

    public sealed class StandInServiceItem : StandInOrderItem, IOrderServiceItem
    {
        internal StandInServiceItem(StandInOrder order, IProduct service, decimal price) : base(order)
        {
            Service = service;
            Price = price;
        }

        public IProduct Service { get; }
        public decimal Price { get; }
        public decimal ResultSum => Price - Order.DiscountOn(Id);
        internal override decimal BaseSum => Price;
    }

    public sealed class StandInCompoundComponent : IOrderCompoundItemComponent
    {
        internal StandInCompoundComponent(IProduct product, IEnumerable<StandInModifierItem> modifiers)
        {
            Product = product;
            Price = product.Price;
            ModifierItems = modifiers.ToList();
        }

        internal List<StandInModifierItem> ModifierItems { get; }
        internal Func<decimal> Discount { get; set; } = () => 0m;
        public IProduct Product { get; }
        /// <summary>The component's own share of the dish's price.</summary>
        public decimal Price { get; }
        public decimal ResultSum => Price - Discount();
        public IReadOnlyList<IOrderModifierItem> Modifiers => ModifierItems;
    }

    /// <summary>The item's discounts are taken from its primary component.</summary>
    public sealed class StandInCompoundItem : StandInOrderItem, IOrderCompoundItem
    {
        private readonly StandInCompoundComponent primary;

        internal StandInCompoundItem(StandInOrder order, StandInCompoundComponent primary, StandInCompoundComponent secondary,
            IEnumerable<StandInModifierItem> common) : base(order)
        {
            this.primary = primary;
            primary.Discount = () => Order.DiscountOn(Id);
            SecondaryComponent = secondary;
            Common = common.ToList();
        }

        internal List<StandInModifierItem> Common { get; }
        public IOrderCompoundItemComponent PrimaryComponent => primary;
        public IOrderCompoundItemComponent SecondaryComponent { get; }
        public IReadOnlyList<IOrderModifierItem> CommonModifiers => Common;

        internal IEnumerable<StandInModifierItem> AllModifiers =>
            Common.Concat(primary.ModifierItems).Concat(((StandInCompoundComponent)SecondaryComponent)?.ModifierItems ?? Enumerable.Empty<StandInModifierItem>());

        internal override decimal BaseSum => primary.Price + (SecondaryComponent?.Price ?? 0m) + SumOf(AllModifiers);
    }

    public sealed class StandInAppliedDiscount : IAppliedDiscountItem
    {
        internal StandInAppliedDiscount(string typeName, decimal sum, IDictionary<Guid, decimal> sumByOrderItemId)
        {
            Discount = new Named(typeName);
            DiscountSum = sum;
            DiscountSumByOrderItemId = new Dictionary<Guid, decimal>(sumByOrderItemId ?? new Dictionary<Guid, decimal>());
        }

        public IDiscount Discount { get; }
        public decimal DiscountSum { get; }
        public IReadOnlyDictionary<Guid, decimal> DiscountSumByOrderItemId { get; }
    }

    public sealed class StandInPaymentType : IPaymentType
    {
        internal StandInPaymentType(string name, PaymentTypeKind kind, string paymentSystemKey)
        {
            Name = name;
            Kind = kind;
            PaymentSystemKey = paymentSystemKey;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; }
        public PaymentTypeKind Kind { get; }
        /// <summary>The key of the payment system behind an external type; null for cash and card.</summary>
        public string PaymentSystemKey { get; }
    }

    public sealed class StandInPaymentItem : IPaymentItem
    {
        internal StandInPaymentItem(StandInPaymentType type, decimal sum, bool isProcessed)
        {
            Type = type;
            Sum = sum;
            IsProcessed = isProcessed;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public IPaymentType Type { get; }
        public decimal Sum { get; internal set; }
        /// <summary>Paid: the payment system's Pay ran (at the order's closing) or the item was added as processed.</summary>
        public bool IsProcessed { get; internal set; }
        /// <summary>The transaction of the Pay call; null until then.</summary>
        public Guid? TransactionId { get; internal set; }
        public StandInPaymentDataContext Context { get; } = new StandInPaymentDataContext();
    }

    public sealed class StandInPaymentDataContext : IPaymentDataContext
    {
        private object customData;

        public void SetCustomData<T>(T data) => customData = data;
        public T GetCustomData<T>() => customData is T data ? data : default;

        public void SetInfoForReports(string data, string paymentTypeName)
        {
            InfoForReports = data;
            InfoForReportsPaymentTypeName = paymentTypeName;
        }

        public string InfoForReports { get; private set; }
        public string InfoForReportsPaymentTypeName { get; private set; }
    }
}
