// Stand-in of the point-of-sale host's plug-in API: the entry points a plug-in sees.
using System;
using System.Collections.Generic;
using System.Globalization;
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
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>The class a plug-in exposes; the host constructs it and disposes it on unload.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>The host's services, set by the host before it constructs a plug-in.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
        public static ILog Log { get; internal set; }
        public static IIntegrationService Integration { get; internal set; }
    }

    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IIntegrationService
    {
        /// <summary>A directory the plug-in may keep its files in.</summary>
        string GetDataStorageDirectoryPath();
    }

    /// <summary>A notification whose subscribers answer: the host calls each and collects the answers.</summary>
    public interface IRequestNotification<TArg, TResult>
    {
        IDisposable Subscribe(Func<TArg, TResult> handler);
    }

    public interface INotificationService
    {
        IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; }
        IObservable<IScreen> ScreenChanged { get; }
        IObservable<(IReceiptPrinter printer, IViewManager viewManager)> CafeSessionClosing { get; }
        /// <summary>Called with the order id while a cheque prints; the answer adds text to the cheque.</summary>
        IRequestNotification<Guid, CashCheque> CashChequePrinting { get; }
        /// <summary>A subscriber that throws <see cref="OperationCanceledException"/> cancels the navigation.</summary>
        IObservable<(IOrder order, IPointOfSale pos, IOperationService os, IViewManager vm, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen { get; }
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
    }

    /// <summary>The external payment system a plug-in registers; the host calls it for payments of its type.</summary>
    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);
        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager);
    }

    public interface IOperationService
    {
        ITerminal GetHostTerminal();
        ITerminalSettings GetHostTerminalSettings();
        IRestaurant GetHostRestaurant();
        ITerminalsGroup GetHostTerminalsGroup();

        /// <summary>Throws <see cref="Exceptions.PaymentSystemRegistrationException"/> when the key is registered already.</summary>
        IDisposable RegisterPaymentSystem(IPaymentProcessor processor, bool isEmergencyCancelSupported);

        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback, string iconGeometry);
        /// <summary>Returns the button's id and the handle that removes it.</summary>
        (Guid buttonId, IDisposable subscription) AddButtonToPaymentScreen(string caption, bool isChecked, bool isEnabled,
            Action<(IOrder order, IOperationService os, IViewManager vm, (Guid buttonId, string caption, bool isChecked, string iconGeometry) state)> callback,
            string iconGeometry);
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback);

        IHierarchicalMenu GetHierarchicalMenu();
        IReadOnlyList<IProduct> TryGetChildProductsByProductGroup(IProductGroup productGroup);
        IReadOnlyList<IProductGroup> TryGetChildGroupsByProductGroup(IProductGroup productGroup);
        IReadOnlyList<IRestaurantSection> GetIncludedInMenuSectionsByProduct(IProduct product);

        /// <summary>Runs the callback on the order open on the order edit screen, if there is one.</summary>
        void TryEditCurrentOrder(Action<(IOrder order, IOperationService os, IViewManager vm)> callback);
        IOrder GetOrderById(Guid orderId);

        IReadOnlyList<IPaymentType> GetActivePaymentTypes(string paymentSystemKey);
        /// <summary>The key of an external type's payment system; null for other kinds.</summary>
        string GetPaymentSystemKey(IPaymentType paymentType);
        IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, object additionalData, object customData, IPaymentType paymentType, IOrder order, ICredentials credentials);
        /// <summary>Sets the item's sum to <paramref name="sum"/>; the two bounds are not used by the stand-in.</summary>
        void ChangePaymentItemSum(decimal sum, decimal minSum, decimal maxSum, IPaymentItem paymentItem, IOrder order, ICredentials credentials);
        void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);
        void DeletePaymentItem(IPaymentItem paymentItem, IOrder order, ICredentials credentials);

        /// <summary>Throws <see cref="System.Security.Authentication.AuthenticationException"/> for an unknown PIN.</summary>
        ICredentials AuthenticateByPin(string pin);
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);

        void AddNotificationMessage(string message, string source, TimeSpan timeout);
        void AddErrorMessage(string message, string source, TimeSpan timeout);
        void AddWarningMessage(string source, string message);
    }
}
