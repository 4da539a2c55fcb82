/*
 * Gives the plugin's payment processors a default for every payment callback. Each default writes
 * a debug line made of paymentSystemName and the callback's name, then returns without touching
 * the order, the payment or the payment context. CanPaySilently is the only default that decides
 * anything: it answers false. OnPreliminaryPaymentEditing logs and then throws
 * NotImplementedException. Subclasses fill the two protected fields in their constructors and
 * override only the callbacks they need, so any callback they leave alone keeps this log-only
 * behavior.
 */
using System;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.DalneNix.PaymentProcessors
{
    #region Paymets

    /// <summary>
    /// Abstract, so only subclasses are created. If a subclass leaves paymentSystemName null,
    /// concatenating null with a string gives just the suffix, so the debug lines still appear
    /// without a prefix.
    /// </summary>
    abstract class AbstractBasePaymentProcessor : IPaymentProcessor, IDisposable
    {
        #region fields
        /// <summary>
        /// Assigned by the subclass constructor and returned unchanged by PaymentSystemKey.
        /// </summary>
        protected string paymentSystemKey;
        /// <summary>
        /// Exposed through PaymentSystemName and used as the prefix of every debug line below.
        /// </summary>
        protected string paymentSystemName;
        #endregion

        #region public properties

        public string PaymentSystemKey
        {
            get { return paymentSystemKey; }
        }

        public string PaymentSystemName
        {
            get { return paymentSystemName; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Neither override adds to this log line: TallavanDiscountProcessor reverts its vouchers
        /// and TallavanGiftCardProcessor drops its card record instead.
        /// </summary>
        public virtual void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " OnPaymentDeleting");
            return;
        }

        /// <summary>
        /// Answers false for every sum, order and payment type. Neither subclass in this document
        /// overrides it.
        /// </summary>
        public virtual bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            return false;
        }

        /// <summary>
        /// Stores nothing in the context, so a later callback that reads custom data from it gets
        /// none unless the subclass overrides this method.
        /// </summary>
        public virtual void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " CollectData");
            return;
        }

        /// <summary>
        /// Holds no resources, so disposing only writes the log line.
        /// </summary>
        public virtual void Dispose()
        {
            PluginContext.Log.Debug(paymentSystemName + " Dispose");
            return;
        }

        /// <summary>
        /// Both subclasses override this and forward it to their ReturnPayment.
        /// </summary>
        public virtual void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " EmergencyCancelPayment");
            return;
        }

        /// <summary>
        /// Not overridden by either subclass, so a silent emergency cancel only logs.
        /// </summary>
        public virtual void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " EmergencyCancelPaymentSilently");
            return;
        }

        public virtual void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " OnPaymentAdded");
            return;
        }

        /// <summary>
        /// Unlike the other defaults, this one throws after logging. No subclass here overrides it,
        /// so the exception reaches every caller.
        /// </summary>
        public virtual bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " OnPreliminaryPaymentEditing");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not overridden by either subclass, so it only logs.
        /// </summary>
        public virtual void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " PaySilently");
            return;
        }

        /// <summary>
        /// Returns normally and throws nothing, so the caller does not see an error.
        /// </summary>
        public virtual void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " Pay");
            return;
        }

        public virtual void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            PluginContext.Log.Debug(paymentSystemName + " ReturnPayment");
            return;
        }

        /// <summary>
        /// Both subclasses override this to throw NotImplementedException instead of returning.
        /// </summary>
        public virtual void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
            PluginContext.Log.Debug(paymentSystemName + " ReturnPaymentWithoutOrder");
            return;
        }
        #endregion
    }
    #endregion
}
