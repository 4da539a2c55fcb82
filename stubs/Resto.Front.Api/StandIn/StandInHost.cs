// Stand-in of the point-of-sale host: a plain in-memory host. It does the host's part of each
// operation the plug-in calls, and lets a test or a try act as the cashier. It is no rebuild of a
// real host: one terminal, one cashier, one plug-in user, no licence.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Security.Authentication;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.StandIn
{
    public sealed class StandInHost : IOperationService, INotificationService, IIntegrationService
    {
        public const string PaymentSystemPoints = "TallavanPayment";
        public const string PaymentSystemDiscount = "TallavanDiscount";
        public const string PaymentSystemGiftCard = "TallavanGiftCard";

        private readonly string dataDirectory;
        private readonly Group thisGroup = new Group(), otherGroup = new Group();
        private readonly List<StandInProductGroup> groups = new List<StandInProductGroup>();
        private readonly List<StandInProduct> products = new List<StandInProduct>();
        private readonly List<StandInPaymentType> paymentTypes = new List<StandInPaymentType>();
        private readonly Dictionary<Guid, StandInOrder> orders = new Dictionary<Guid, StandInOrder>();
        private readonly Dictionary<string, IPaymentProcessor> processors = new Dictionary<string, IPaymentProcessor>();
        private readonly List<Button<(IOrder, IOperationService, IViewManager)>> orderEditButtons = new List<Button<(IOrder, IOperationService, IViewManager)>>();
        private readonly List<Button<(IOrder, IOperationService, IViewManager, (Guid, string, bool, string))>> paymentButtons = new List<Button<(IOrder, IOperationService, IViewManager, (Guid, string, bool, string))>>();
        private readonly List<Button<(IViewManager, IReceiptPrinter)>> pluginsMenuButtons = new List<Button<(IViewManager, IReceiptPrinter)>>();
        private readonly List<(string Kind, string Message, string Source)> messages = new List<(string Kind, string Message, string Source)>();
        private readonly Subject<(CultureInfo, CultureInfo)> cultureChanged = new Subject<(CultureInfo, CultureInfo)>();
        private readonly Subject<IScreen> screenChanged = new Subject<IScreen>();
        private readonly Subject<(IReceiptPrinter, IViewManager)> cafeSessionClosing = new Subject<(IReceiptPrinter, IViewManager)>();
        private readonly Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)> navigatingToPayment =
            new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        private readonly Subject<EntityChangedEventArgs<IOrder>> orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();
        private readonly ChequeNotification chequePrinting = new ChequeNotification();
        private readonly Terminal terminal = new Terminal();
        private StandInOrder currentOrder;

        /// <summary>
        /// Sets up the host and puts it into <see cref="PluginContext"/>. <paramref name="culture"/> is the
        /// terminal's culture (en-GB by default); <paramref name="withoutPaymentSystem"/> names one of the three
        /// external payment system keys whose payment type this host leaves out.
        /// </summary>
        public StandInHost(string dataDirectory, CultureInfo culture = null, string withoutPaymentSystem = null)
        {
            this.dataDirectory = Directory.CreateDirectory(dataDirectory).FullName;
            terminal.Culture = terminal.UICulture = culture ?? CultureInfo.GetCultureInfo("en-GB");
            paymentTypes.Add(new StandInPaymentType("Cash", PaymentTypeKind.Cash, null));
            paymentTypes.Add(new StandInPaymentType("Card", PaymentTypeKind.Card, null));
            foreach (var (key, name) in new[] { (PaymentSystemPoints, "Tallavan Points"), (PaymentSystemDiscount, "Tallavan Discount"), (PaymentSystemGiftCard, "Tallavan GiftCard") })
                if (key != withoutPaymentSystem)
                    paymentTypes.Add(new StandInPaymentType(name, PaymentTypeKind.External, key));

            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Log = Log;
            PluginContext.Integration = this;
        }

        public StandInLog Log { get; } = new StandInLog();
        public ScriptedViewManager ViewManager { get; } = new ScriptedViewManager();
        /// <summary>The PIN of the plug-in's user; operations that change an order need credentials from it.</summary>
        public string PluginUserPin { get; set; } = "12344321";
        public Guid TerminalsGroupId => thisGroup.Id;
        public Guid OtherTerminalsGroupId => otherGroup.Id;
        public CultureInfo Culture => terminal.Culture;
        public CultureInfo UICulture => terminal.UICulture;

        #region Licence
        /// <summary>
        /// Loads a plug-in as the host does: only when the licence holds the module its
        /// [PluginLicenseModuleId] names. There is no licence here, so this always refuses: it throws
        /// <see cref="LicenseRestrictionException"/> and never constructs the plug-in.
        /// </summary>
        public IFrontPlugin LoadPlugin(Type pluginType)
        {
            if (!typeof(IFrontPlugin).IsAssignableFrom(pluginType))
                throw new ArgumentException($"{pluginType} is not a plug-in.", nameof(pluginType));
            var module = (PluginLicenseModuleIdAttribute)Attribute.GetCustomAttribute(pluginType, typeof(PluginLicenseModuleIdAttribute));
            if (module == null)
                throw new LicenseRestrictionException($"{pluginType.Name} names no licence module.");
            if (!LicenceHoldsModule(module.ModuleId))
                throw new LicenseRestrictionException($"Licence does not hold module {module.ModuleId}: {pluginType.Name} not loaded.");
            return (IFrontPlugin)Activator.CreateInstance(pluginType);
        }

        /// <summary>No licence is installed on this stand-in, and nothing installs one.</summary>
        private static bool LicenceHoldsModule(int moduleId) => false;
        #endregion

        #region Menu, payment types, orders: set up by the test
        public StandInProductGroup AddProductGroup(string name, string number, StandInProductGroup parent = null)
        {
            var group = new StandInProductGroup(name, number, parent);
            groups.Add(group);
            return group;
        }

        /// <summary>A product in <paramref name="group"/> (top level when null), on the menu as <paramref name="placement"/> says.</summary>
        public StandInProduct AddProduct(string name, string number, decimal price, StandInProductGroup group = null,
            MenuPlacement placement = MenuPlacement.ThisTerminal)
        {
            var product = new StandInProduct(name, number, price, group, placement);
            products.Add(product);
            return product;
        }

        public IReadOnlyList<StandInPaymentType> PaymentTypes => paymentTypes;

        /// <summary>The payment type of this name ("Cash", "Card", ...) or payment system key.</summary>
        public StandInPaymentType GetPaymentType(string nameOrKey) =>
            paymentTypes.FirstOrDefault(t => t.Name == nameOrKey || t.PaymentSystemKey == nameOrKey)
            ?? throw new ArgumentException($"No payment type '{nameOrKey}'.", nameof(nameOrKey));

        public IReadOnlyList<StandInOrder> Orders => orders.Values.ToList();

        public StandInOrder CreateOrder(int number, DateTime? openTime = null, string orderTypeName = null)
        {
            var order = new StandInOrder(number, openTime ?? DateTime.Now, orderTypeName);
            orders.Add(order.Id, order);
            Changed(order, EntityEventType.Created);
            return order;
        }

        /// <summary>Adds <paramref name="amount"/> of a product at its price, with modifiers (product, amount).</summary>
        public StandInProductItem AddProductItem(IOrder order, IProduct product, decimal amount = 1, params (IProduct Product, decimal Amount)[] modifiers)
        {
            var o = Open(order);
            return AddItem(o, new StandInProductItem(o, product, amount, Modifiers(modifiers)));
        }

        /// <summary>Adds a service (e.g. delivery) at <paramref name="price"/>, or at its product's price.</summary>
        public StandInServiceItem AddServiceItem(IOrder order, IProduct service, decimal? price = null)
        {
            var o = Open(order);
            return AddItem(o, new StandInServiceItem(o, service, price ?? service.Price));
        }

        /// <summary>Adds a dish of two halves (or one when <paramref name="secondary"/> is null); each half costs its product's price.</summary>
        public StandInCompoundItem AddCompoundItem(IOrder order, IProduct primary, IProduct secondary = null,
            IEnumerable<(IProduct Product, decimal Amount)> primaryModifiers = null,
            IEnumerable<(IProduct Product, decimal Amount)> secondaryModifiers = null,
            IEnumerable<(IProduct Product, decimal Amount)> commonModifiers = null)
        {
            var o = Open(order);
            return AddItem(o, new StandInCompoundItem(o,
                new StandInCompoundComponent(primary, Modifiers(primaryModifiers)),
                secondary == null ? null : new StandInCompoundComponent(secondary, Modifiers(secondaryModifiers)),
                Modifiers(commonModifiers)));
        }

        /// <summary>
        /// Applies a discount of <paramref name="sum"/> (negative: a surcharge such as a service charge), split
        /// over items by <paramref name="sumByOrderItemId"/>. The order's ResultSum drops by <paramref name="sum"/>;
        /// an item's ResultSum by its share.
        /// </summary>
        public StandInAppliedDiscount AddDiscount(IOrder order, string discountTypeName, decimal sum, IDictionary<Guid, decimal> sumByOrderItemId = null)
        {
            var o = Open(order);
            var discount = new StandInAppliedDiscount(discountTypeName, sum, sumByOrderItemId);
            o.discounts.Add(discount);
            Changed(o);
            return discount;
        }

        public void DeleteItem(IOrder order, IOrderItem item)
        {
            var o = Open(order);
            (o.items.FirstOrDefault(i => i.Id == item.Id) ?? throw new ArgumentException("The item is not in the order.", nameof(item))).Deleted = true;
            Changed(o);
        }

        public void DeleteModifier(IOrder order, IOrderModifierItem modifier)
        {
            var o = Open(order);
            ((StandInModifierItem)modifier).Deleted = true;
            Changed(o);
        }

        private static List<StandInModifierItem> Modifiers(IEnumerable<(IProduct Product, decimal Amount)> modifiers) =>
            (modifiers ?? Enumerable.Empty<(IProduct, decimal)>()).Select(m => new StandInModifierItem(m.Product, m.Amount)).ToList();

        private T AddItem<T>(StandInOrder order, T item) where T : StandInOrderItem
        {
            order.items.Add(item);
            Changed(order);
            return item;
        }
        #endregion

        #region What the plug-in registered and reported
        public IReadOnlyCollection<string> RegisteredPaymentSystems => processors.Keys.ToList();
        public IReadOnlyList<string> OrderEditScreenButtons => orderEditButtons.Select(b => b.Caption).ToList();
        public IReadOnlyList<string> PaymentScreenButtons => paymentButtons.Select(b => b.Caption).ToList();
        public IReadOnlyList<string> PluginsMenuButtons => pluginsMenuButtons.Select(b => b.Caption).ToList();
        /// <summary>Messages the plug-in added; Kind is "Notification", "Error" or "Warning".</summary>
        public IReadOnlyList<(string Kind, string Message, string Source)> Messages
        {
            get { lock (messages) return messages.ToList(); }
        }
        #endregion

        #region The cashier
        public void PressOrderEditScreenButton(string caption, IOrder order) =>
            Find(orderEditButtons, caption).Callback((Order(order), this, ViewManager));

        public void PressPaymentScreenButton(string caption, IOrder order)
        {
            var button = Find(paymentButtons, caption);
            button.Callback((Order(order), this, ViewManager, (button.Id, button.Caption, button.IsChecked, button.Icon)));
        }

        public void PressPluginsMenuButton(string caption) =>
            Find(pluginsMenuButtons, caption).Callback((ViewManager, terminal));

        /// <summary>Opens the order on the order edit screen: it becomes the current order, and ScreenChanged reports the screen.</summary>
        public void ShowOrderEditScreen(IOrder order)
        {
            currentOrder = Order(order);
            screenChanged.OnNext(new OrderEditScreen());
        }

        /// <summary>
        /// Moves from the order to the payment screen. False when a subscriber cancelled (threw
        /// OperationCanceledException): the order stays on its screen. Other exceptions go out to the caller.
        /// </summary>
        public bool NavigateToPaymentScreen(IOrder order)
        {
            try
            {
                navigatingToPayment.OnNext((Order(order), terminal, this, ViewManager, new NavigationContext()));
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            currentOrder = null;
            screenChanged.OnNext(new PaymentScreen());
            return true;
        }

        public void CloseCafeSession() => cafeSessionClosing.OnNext((terminal, ViewManager));

        /// <summary>Prints the order's cheque: what each CashChequePrinting subscriber answered.</summary>
        public IReadOnlyList<CashCheque> PrintCheque(Guid orderId) => chequePrinting.Ask(orderId);

        public void SetCulture(CultureInfo culture, CultureInfo uiCulture)
        {
            terminal.Culture = culture;
            terminal.UICulture = uiCulture;
            cultureChanged.OnNext((culture, uiCulture));
        }

        public StandInPaymentItem AddPayment(IOrder order, string paymentTypeNameOrKey, decimal sum) =>
            AddPayment(order, GetPaymentType(paymentTypeNameOrKey), sum);

        /// <summary>
        /// Adds a payment as the cashier does on the payment screen. For an external type: the payment
        /// system's CollectData, then the item is added, then its OnPaymentAdded (which may change or delete
        /// the item). An exception from either goes out to the caller. Returns the item.
        /// </summary>
        public StandInPaymentItem AddPayment(IOrder order, IPaymentType paymentType, decimal sum)
        {
            var o = Open(order);
            var type = (StandInPaymentType)paymentType;
            var item = new StandInPaymentItem(type, sum, false);
            var processor = type.Kind == PaymentTypeKind.External ? Processor(type) : null;
            processor?.CollectData(o.Id, type.Id, terminal, terminal, ViewManager, item.Context);
            o.payments.Add(item);
            Changed(o);
            processor?.OnPaymentAdded(o, item, terminal, this, terminal, ViewManager, item.Context);
            return item;
        }

        /// <summary>Deletes a payment as the cashier does: the payment system's OnPaymentDeleting, then the item goes.</summary>
        public void DeletePayment(IOrder order, IPaymentItem paymentItem)
        {
            var o = Open(order);
            var item = Payment(o, paymentItem);
            if (item.Type.Kind == PaymentTypeKind.External)
                Processor(item.Type).OnPaymentDeleting(o, item, terminal, terminal, ViewManager, item.Context);
            o.payments.Remove(item);
            Changed(o);
        }

        /// <summary>
        /// Closes the order: each external payment not yet processed is paid through its payment system's Pay,
        /// then the order is Closed and OrderChanged reports it. If a Pay throws, the order stays open and the
        /// exception goes out (payments paid before it stay processed).
        /// </summary>
        public void CloseOrder(IOrder order)
        {
            var o = Open(order);
            foreach (var item in o.payments.ToList().Where(p => !p.IsProcessed))
            {
                if (item.Type.Kind == PaymentTypeKind.External)
                {
                    var transactionId = Guid.NewGuid();
                    Processor(item.Type).Pay(item.Sum, o, item, transactionId, terminal, terminal, this, terminal, ViewManager, item.Context);
                    item.TransactionId = transactionId;
                }
                item.IsProcessed = true;
            }
            o.Status = OrderStatus.Closed;
            Changed(o);
        }

        /// <summary>Returns a paid payment (e.g. of a closed order) through its payment system's ReturnPayment.</summary>
        public void ReturnPayment(IOrder order, IPaymentItem paymentItem)
        {
            var o = Order(order);
            var item = Payment(o, paymentItem);
            if (!item.IsProcessed) throw new InvalidOperationException("The payment was not paid.");
            if (item.Type.Kind == PaymentTypeKind.External)
                Processor(item.Type).ReturnPayment(item.Sum, o.Id, item.Type.Id, item.TransactionId ?? Guid.Empty, terminal, terminal, terminal, ViewManager, item.Context);
        }
        #endregion

        #region Helpers
        private StandInOrder Order(IOrder order) =>
            orders.TryGetValue(order?.Id ?? Guid.Empty, out var o) ? o : throw new ArgumentException("The order is not on this host.", nameof(order));

        /// <summary>An order that may still change: not closed or deleted.</summary>
        private StandInOrder Open(IOrder order)
        {
            var o = Order(order);
            if (o.Status == OrderStatus.Closed || o.Status == OrderStatus.Deleted)
                throw new InvalidOperationException($"Order {o.Number} is {o.Status}.");
            return o;
        }

        private static StandInPaymentItem Payment(StandInOrder order, IPaymentItem item) =>
            order.payments.FirstOrDefault(p => p.Id == item?.Id) ?? throw new InvalidOperationException("The payment item is not in the order.");

        private IPaymentProcessor Processor(IPaymentType type)
        {
            var key = ((StandInPaymentType)type).PaymentSystemKey;
            return processors.TryGetValue(key, out var processor) ? processor
                : throw new InvalidOperationException($"No payment system '{key}' is registered.");
        }

        private void Changed(StandInOrder order, EntityEventType eventType = EntityEventType.Updated) =>
            orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order, eventType));

        private void CheckCredentials(ICredentials credentials)
        {
            if (!(credentials is Credentials c) || c.Host != this)
                throw new AuthenticationException("The credentials were not issued by this host.");
        }

        private static Button<T> Find<T>(List<Button<T>> buttons, string caption) =>
            buttons.LastOrDefault(b => b.Caption == caption) ?? throw new InvalidOperationException($"No button '{caption}'.");

        private IDisposable Add<T>(List<Button<T>> buttons, Button<T> button)
        {
            buttons.Add(button);
            return Disposable.Create(() => buttons.Remove(button));
        }

        private sealed class Button<T>
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Caption { get; set; }
            public Action<T> Callback { get; set; }
            public bool IsChecked { get; set; }
            public string Icon { get; set; }
        }

        private sealed class Group : ITerminalsGroup, IRestaurantSection
        {
            public Guid Id { get; } = Guid.NewGuid();
            public ITerminalsGroup TerminalsGroup => this;
        }

        /// <summary>The terminal, its settings, restaurant and currency, printer, point of sale and cashier in one.</summary>
        private sealed class Terminal : ITerminal, ITerminalSettings, IRestaurant, ICurrency, IReceiptPrinter, IPointOfSale, IUser
        {
            public CultureInfo Culture { get; set; }
            public CultureInfo UICulture { get; set; }
            public ICurrency Currency => this;

            public NumberFormatInfo FormatInfo
            {
                get
                {
                    var format = (NumberFormatInfo)Culture.NumberFormat.Clone();
                    format.NumberDecimalDigits = format.CurrencyDecimalDigits;
                    return format;
                }
            }
        }

        private sealed class Credentials : ICredentials
        {
            public StandInHost Host { get; set; }
        }

        private sealed class Menu : IHierarchicalMenu
        {
            public IReadOnlyList<IProductGroup> ProductGroups { get; set; }
            public IReadOnlyList<IProduct> Products { get; set; }
        }

        private sealed class ChequeNotification : IRequestNotification<Guid, CashCheque>
        {
            private readonly List<Func<Guid, CashCheque>> handlers = new List<Func<Guid, CashCheque>>();

            public IDisposable Subscribe(Func<Guid, CashCheque> handler)
            {
                handlers.Add(handler);
                return Disposable.Create(() => handlers.Remove(handler));
            }

            public IReadOnlyList<CashCheque> Ask(Guid orderId) => handlers.ToList().Select(h => h(orderId)).ToList();
        }

        private sealed class OrderEditScreen : IOrderEditScreen { }
        private sealed class PaymentScreen : IScreen { }
        private sealed class NavigationContext : INavigatingToPaymentScreenOperationContext { }
        private sealed class Submitted : ISubmittedEntities { }
        #endregion

        #region IOperationService
        ITerminal IOperationService.GetHostTerminal() => terminal;
        ITerminalSettings IOperationService.GetHostTerminalSettings() => terminal;
        IRestaurant IOperationService.GetHostRestaurant() => terminal;
        ITerminalsGroup IOperationService.GetHostTerminalsGroup() => thisGroup;

        IDisposable IOperationService.RegisterPaymentSystem(IPaymentProcessor processor, bool isEmergencyCancelSupported)
        {
            if (processors.ContainsKey(processor.PaymentSystemKey))
                throw new PaymentSystemRegistrationException($"Payment system '{processor.PaymentSystemKey}' is registered already.");
            processors.Add(processor.PaymentSystemKey, processor);
            return Disposable.Create(() => processors.Remove(processor.PaymentSystemKey));
        }

        IDisposable IOperationService.AddButtonToOrderEditScreen(string caption, Action<(IOrder, IOperationService, IViewManager)> callback, string iconGeometry) =>
            Add(orderEditButtons, new Button<(IOrder, IOperationService, IViewManager)> { Caption = caption, Callback = callback, Icon = iconGeometry });

        (Guid, IDisposable) IOperationService.AddButtonToPaymentScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IOrder, IOperationService, IViewManager, (Guid, string, bool, string))> callback, string iconGeometry)
        {
            var button = new Button<(IOrder, IOperationService, IViewManager, (Guid, string, bool, string))> { Caption = caption, Callback = callback, IsChecked = isChecked, Icon = iconGeometry };
            return (button.Id, Add(paymentButtons, button));
        }

        IDisposable IOperationService.AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback) =>
            Add(pluginsMenuButtons, new Button<(IViewManager, IReceiptPrinter)> { Caption = caption, Callback = callback });

        IHierarchicalMenu IOperationService.GetHierarchicalMenu() => new Menu
        {
            ProductGroups = groups.Where(g => g.Parent == null).ToList(),
            Products = products.Where(p => p.Group == null && p.Placement != MenuPlacement.NotInMenu).ToList()
        };

        IReadOnlyList<IProduct> IOperationService.TryGetChildProductsByProductGroup(IProductGroup productGroup) =>
            products.Where(p => p.Group?.Id == productGroup.Id && p.Placement != MenuPlacement.NotInMenu).ToList();

        IReadOnlyList<IProductGroup> IOperationService.TryGetChildGroupsByProductGroup(IProductGroup productGroup) =>
            groups.Where(g => g.Parent?.Id == productGroup.Id).ToList();

        IReadOnlyList<IRestaurantSection> IOperationService.GetIncludedInMenuSectionsByProduct(IProduct product)
        {
            switch (products.FirstOrDefault(p => p.Id == product.Id)?.Placement)
            {
                case MenuPlacement.ThisTerminal: return new IRestaurantSection[] { thisGroup };
                case MenuPlacement.OtherTerminal: return new IRestaurantSection[] { otherGroup };
                default: return new IRestaurantSection[0];
            }
        }

        void IOperationService.TryEditCurrentOrder(Action<(IOrder, IOperationService, IViewManager)> callback)
        {
            if (currentOrder != null) callback((currentOrder, this, ViewManager));
        }

        IOrder IOperationService.GetOrderById(Guid orderId) =>
            orders.TryGetValue(orderId, out var o) ? o : throw new ArgumentException($"No order {orderId}.", nameof(orderId));

        IReadOnlyList<IPaymentType> IOperationService.GetActivePaymentTypes(string paymentSystemKey) => paymentTypes;

        string IOperationService.GetPaymentSystemKey(IPaymentType paymentType) => (paymentType as StandInPaymentType)?.PaymentSystemKey;

        IPaymentItem IOperationService.AddExternalPaymentItem(decimal sum, bool isProcessed, object additionalData, object customData,
            IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            CheckCredentials(credentials);
            var o = Open(order);
            if (!(paymentType is StandInPaymentType type) || type.Kind != PaymentTypeKind.External)
                throw new ArgumentException("Not an external payment type of this host.", nameof(paymentType));
            var item = new StandInPaymentItem(type, sum, isProcessed);
            o.payments.Add(item);
            Changed(o);
            return item;
        }

        void IOperationService.ChangePaymentItemSum(decimal sum, decimal minSum, decimal maxSum, IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            CheckCredentials(credentials);
            var o = Open(order);
            Payment(o, paymentItem).Sum = sum;
            Changed(o);
        }

        void IOperationService.DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            if (paymentItem?.Type.Kind != PaymentTypeKind.External)
                throw new ArgumentException("Not an external payment item.", nameof(paymentItem));
            ((IOperationService)this).DeletePaymentItem(paymentItem, order, credentials);
        }

        /// <summary>Removes the item; the payment system is not called (the plug-in itself asked).</summary>
        void IOperationService.DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            CheckCredentials(credentials);
            var o = Open(order);
            o.payments.Remove(Payment(o, paymentItem));
            Changed(o);
        }

        ICredentials IOperationService.AuthenticateByPin(string pin) =>
            pin == PluginUserPin ? new Credentials { Host = this } : throw new AuthenticationException("Wrong PIN.");

        /// <summary>
        /// In this stub the edit session is ignored: none of its changes reach an order and
        /// OrderChanged reports nothing, whereas the host applies the session's changes to its
        /// entities when they are submitted.
        /// </summary>
        ISubmittedEntities IOperationService.SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            CheckCredentials(credentials);
            return new Submitted();
        }

        /// <summary>
        /// Here the timeout is ignored and a message is only recorded in Messages, whereas the host
        /// shows notifications and errors to the cashier for that time.
        /// </summary>
        void IOperationService.AddNotificationMessage(string message, string source, TimeSpan timeout) => AddMessage("Notification", message, source);
        void IOperationService.AddErrorMessage(string message, string source, TimeSpan timeout) => AddMessage("Error", message, source);
        void IOperationService.AddWarningMessage(string source, string message) => AddMessage("Warning", message, source);

        private void AddMessage(string kind, string message, string source)
        {
            lock (messages) messages.Add((kind, message, source));
        }
        #endregion

        #region INotificationService, IIntegrationService
        IObservable<(CultureInfo culture, CultureInfo uiCulture)> INotificationService.CurrentCultureChanged => cultureChanged;
        IObservable<IScreen> INotificationService.ScreenChanged => screenChanged;
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> INotificationService.CafeSessionClosing => cafeSessionClosing;
        IRequestNotification<Guid, CashCheque> INotificationService.CashChequePrinting => chequePrinting;
        IObservable<(IOrder order, IPointOfSale pos, IOperationService os, IViewManager vm, INavigatingToPaymentScreenOperationContext context)> INotificationService.NavigatingToPaymentScreen => navigatingToPayment;
        IObservable<EntityChangedEventArgs<IOrder>> INotificationService.OrderChanged => orderChanged;

        string IIntegrationService.GetDataStorageDirectoryPath() => dataDirectory;
        #endregion
    }
}
