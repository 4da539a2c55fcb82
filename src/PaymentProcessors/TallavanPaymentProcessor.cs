/*
 * Lets the cashier pay part of an order with a member's loyalty points through the host's external
 * payment hooks. CollectData stores the chosen sum as PointsPay in the payment context.
 * OnPaymentAdded reads that sum back, asks the uploader for a reservation and writes the returned
 * code onto the order under the member's customer id. Deleting, returning and emergency-cancelling
 * the payment all end in CancelReservation, which finds the code again by that id. A return
 * without an order is refused.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.DalneNix.WindowTallavan;
using Language = Resto.Front.Api.DalneNix.Resources.Language;

namespace Resto.Front.Api.DalneNix.PaymentProcessors
{
    /// <summary>
    /// Payment with the member's loyalty points: CollectData asks the sum in the member window,
    /// OnPaymentAdded reserves the points and keeps the reservation code on the order, and
    /// OnPaymentDeleting and ReturnPayment give the reservation back. The sum is carried between
    /// calls in the context custom data.
    /// </summary>
    sealed class TallavanPaymentProcessor : AbstractBasePaymentProcessor
    {
        /// <summary>
        /// Payment system key; PaymentType picks the active external payment type whose system key
        /// equals it.
        /// </summary>
        private static readonly string key = "TallavanPayment";
        /// <summary>
        /// Shown as the first line of this processor's error popups.
        /// </summary>
        public static string name = "Tallavan Payment";

        public static IPaymentType PaymentType
        {
            get
            {
                // Gives null when no active external payment type is bound to this key.
                return PluginContext.Operations.GetActivePaymentTypes(key).FirstOrDefault(
                    pt => pt.Kind == PaymentTypeKind.External &&
                          PluginContext.Operations.GetPaymentSystemKey(pt) == key);
            }
        }

        private TallavanUploader uploader;

        public TallavanPaymentProcessor(TallavanUploader _uploader)
        {
            uploader = _uploader;
            // Gives the base class the same key and name that PaymentType and the popups use.
            paymentSystemKey = key;
            paymentSystemName = name;
        }

        #region methods
        public override void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var order = PluginContext.Operations.GetOrderById(orderId);
            // One reservation code is kept per member, so the order takes one points payment.
            if (order.Payments.Any(p => p.Type.Id == paymentTypeId))
            {
                viewManager.ShowErrorPopup(name + "\n" + Language.CollectData_CantUseMoreThanOnePaymentByTallavan);
                throw new PaymentActionCancelledException();
            }

            // Looks the order's member up at the service. A null result stops the payment before
            // any window opens.
            var clientDetail = order.GetCustomerDetailFromTallavan(uploader, PluginContext.Operations);
            if (clientDetail == null)
            {
                viewManager.ShowErrorPopup(name + "\n" + Language.CollectData_ErrorUserNotFoundPaymentCanceled);
                throw new PaymentActionCancelledException();
            }

            // Blocks until the member window closes. A window closed any way but Pay, or a sum of
            // 0 or less, cancels the payment.
            var amount = ShowPaymentWindow(clientDetail, order, viewManager);
            if (amount <= 0)
            {
                throw new PaymentActionCancelledException();
            }

            // OnPaymentAdded reads this back from the same context; if it is missing there, the
            // added payment is deleted.
            context.SetCustomData(new PointsPay { Amount = amount });
        }

        /// <summary>
        /// Opens the member window in payment mode on the UI dispatcher, as MenuHelper does, and
        /// returns the sum it was closed with, or 0 when it was not closed with Pay.
        /// </summary>
        private decimal ShowPaymentWindow(ApiLoyaltyGetCustomerDetailsResponse clientDetail, IOrder order, IViewManager viewManager)
        {
            // Captured by the lambda so the result can be read after the task ends. It stays null
            // if the window constructor throws.
            OrderEditScreenWindow wpfWindow = null;
            // The task only hands the work to the UI dispatcher. Invoke blocks it until the dialog
            // closes, and Wait below blocks the caller in turn.
            var windowTask = new Task(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        wpfWindow = new OrderEditScreenWindow(clientDetail, order, PluginContext.Operations, uploader, true, false, viewManager)
                        {
                            Calling = EnumScreenType.FromPayments
                        };
                        wpfWindow.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged, not thrown. A window that was never built gives 0
                        // below.
                        PluginContext.Log.Info(ex.ToString());
                    }
                });
            });
            windowTask.Start();
            windowTask.Wait();

            // Example: closed with Pay and 150 entered gives 150. Closed any other way gives 0,
            // whatever Amount holds.
            return wpfWindow?.WindowStateLocal == EnumWindowState.Payment ? wpfWindow.Amount : 0;
        }

        public override void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var data = context.GetCustomData<PointsPay>();
            var client = order.GetClientFromOrder();
            // A missing sum or member removes the payment row from a freshly read order and
            // reports a failure naming which one was missing.
            if (data == null || client == null)
            {
                operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), operationService.GetCredentials());
                throw new PaymentActionFailedException(data == null ? Language.OnPaymentAdded_SumNotEntered : Language.OnPaymentAdded_GuestNotRegistredInOrder);
            }

            // Amount is money, not points. The reply is a reservation code, or a description of
            // why the service refused.
            var (reservationCode, description) = uploader.PostApiLoyaltyReservePointsByAmount(client.CustomerId, data.Amount, order);
            // A code of 0 or none means the service refused the reservation.
            if (reservationCode.GetValueOrDefault() <= 0)
            {
                viewManager.ShowErrorPopup(name + "\n" + description);
                operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), operationService.GetCredentials());
                throw new PaymentActionCancelledException();
            }

            // Stored under the member's id, so CancelReservation can find it again from the order.
            order.AddPointsReservationCodeToOrder(client.CustomerId, reservationCode.Value);
            // Sets the payment row to the reserved sum, so 150 reserved gives a payment of 150.
            operationService.ChangePaymentItemSum(data.Amount, 0, data.Amount, paymentItem,
                operationService.GetOrderById(order.Id), operationService.GetCredentials());
        }

        public override void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            CancelReservation(order);
        }

        public override void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Needs an order id; Value throws when orderId is null.
            CancelReservation(PluginContext.Operations.GetOrderById(orderId.Value));
        }

        public override void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // An emergency cancel gives the reservation back the same way a return does.
            ReturnPayment(sum, orderId, paymentTypeId, transactionId, pointOfSale, cashier, printer, viewManager, context);
        }

        public override void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
            // With no order there is no stored reservation code to look up, so this is refused
            // with a localized message.
            throw new NotImplementedException(Language.ReturnPaymentWithoutOrderNotImplemented);
        }

        /// <summary>
        /// Gives the member's points reservation back; the stored code goes only when the service
        /// confirms.
        /// </summary>
        private void CancelReservation(IOrder order)
        {
            var client = order.GetClientFromOrder();
            // With no member on the order, or no stored code, the result is 0 and nothing is sent.
            var code = client == null ? 0 : order.GetPointsReservationCodeFromOrder(client.CustomerId);
            if (code <= 0)
            {
                return;
            }

            // If the service refuses, the code stays on the order, so a later delete or return can
            // try again.
            if (uploader.LoyaltyCancelReservePoints(code))
            {
                order.DeletePointsReservationCodeFromOrder(client.CustomerId);
                PluginContext.Log.Info($"TallavanPaymentProcessor :: Order : {order.Id} reservation {code} cancelled.");
            }
            else
            {
                PluginContext.Log.Error($"TallavanPaymentProcessor :: Order : {order.Id} reservation {code} not cancelled.");
            }
        }
        #endregion
    }

    /// <summary>
    /// Data passed from CollectData to OnPaymentAdded: the sum to pay with points.
    /// </summary>
    public class PointsPay
    {
        /// <summary>
        /// Money to pay with points, taken from the member window. It is above 0 whenever
        /// CollectData stores it.
        /// </summary>
        public decimal Amount { get; set; }
    }
}
