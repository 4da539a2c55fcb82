/*
 * Takes payment from a gift card in several callbacks that share one GiftCardPay object kept as
 * custom data in the payment context. CollectData reads the card number and stores it there.
 * OnPaymentAdded checks the card's cash balance with the remote service and resizes the payment
 * item. Pay withdraws the sum, and ReturnPayment refunds it. TallavanStorage keeps a per-order
 * record of each card and its balance. A missing object or a failed server call either cancels the
 * operation or fails it; in OnPaymentAdded the payment item is deleted before the exception is
 * thrown.
 */
using System;
using System.Linq;
using Resto.Front.Api.DalneNix.Resources;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Language = Resto.Front.Api.DalneNix.Resources.Language;

namespace Resto.Front.Api.DalneNix.PaymentProcessors
{
    sealed class TallavanGiftCardProcessor : AbstractBasePaymentProcessor
    {
        private TallavanUploader uploader;

        private static readonly string key = "TallavanGiftCard";
        public static string name = "Tallavan GiftCard";

        public static IPaymentType PaymentType
        {
            get
            {
                // Same lookup as in TallavanDiscountProcessor, but with this processor's key.
                // Yields null when no active External type matches.
                return PluginContext.Operations.GetActivePaymentTypes(key).FirstOrDefault(
                    pt => pt.Kind == PaymentTypeKind.External &&
                          PluginContext.Operations.GetPaymentSystemKey(pt) == key);
            }
        }
        public TallavanGiftCardProcessor(TallavanUploader _uploader)
        {
            uploader = _uploader;
            paymentSystemKey = key;
            paymentSystemName = name;
        }
        #region methods

        public override void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var cardId = string.Empty;
            // The type of the result depends on how the cashier entered the card.
            var inputDialogResult = viewManager.ShowExtendedKeyboardDialog(
                    "Enter GiftCard Number:",
                    string.Empty,
                    false,
                    20,
                    false,
                    false,
                    true,
                    true);
            // A result of any other type leaves cardId as string.Empty, which still goes through
            // the duplicate check and into the context.
            if (inputDialogResult == null)
                throw new PaymentActionCancelledException();
            else if (inputDialogResult is BarcodeInputDialogResult barcodeResult)
                cardId = barcodeResult.Barcode;
            else if (inputDialogResult is StringInputDialogResult stringResult)
                cardId = stringResult.Result;
            else if (inputDialogResult is CardInputDialogResult cardResult)
                cardId = cardResult.Track2;

            // Checked before anything is stored, so adding the same card twice to one order ends
            // with a popup and a cancel.
            if (PluginHelpers.TallavanStorage.CheckExistGiftCardInOrder(orderId, cardId))
            {
                viewManager.ShowErrorPopup(PluginHelpers.FrontName + "\n" + string.Format(Language.CollectData_CardExistInOrder, cardId));
                throw new PaymentActionCancelledException();
            }

            // Only CardNumber is set here; Sum and Balance stay 0 until Pay replaces the object.
            context.SetCustomData(new GiftCardPay() { CardNumber = cardId });
        }

        public override void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Reads the object that CollectData stored. Without it nothing is withdrawn.
            var dataToWithdrawal = context.GetCustomData<GiftCardPay>();
            if (dataToWithdrawal == null)
            {
                throw new PaymentActionFailedException(Language.OnPaymentAdded_OperationFailedNoDataToReturn);
            }

            var request = new ApiGiftCardWithdrawRequest(order.Id, dataToWithdrawal.CardNumber, sum);
            var responseObj = uploader.GiftCardWithdraw(request);
            // A null response gives the no-response message, while a refused one passes the
            // server's own Error text to the exception.
            if (responseObj == null)
            {
                throw new PaymentActionFailedException(Language.ReturnPayment_NoResponseFromServer);
            }
            if (!responseObj.Response)
            {
                throw new PaymentActionFailedException(responseObj.Error);
            }

            // Reports show the card number under this processor's name.
            context.SetInfoForReports(dataToWithdrawal.CardNumber, name);
            // Replaces the context object so that ReturnPayment and OnPaymentDeleting see the
            // withdrawn Sum. Balance is copied from the incoming object.
            context.SetCustomData(new GiftCardPay() { CardNumber = dataToWithdrawal.CardNumber, Sum = sum, Balance = dataToWithdrawal.Balance });

            // Passes +sum here, and ReturnPayment passes -sum for the same order and card.
            PluginHelpers.TallavanStorage.UpdateGiftCardBalance(order.Id, dataToWithdrawal.CardNumber, sum);
        }

        public override void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var dataFromWithdrawal = context.GetCustomData<GiftCardPay>();
            if (dataFromWithdrawal == null)
            {
                // The payment item is deleted from a freshly fetched copy of the order before the
                // failure is thrown, so the order does not keep a gift-card payment that has no
                // card.
                operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), operationService.GetCredentials());
                throw new PaymentActionFailedException(Language.OnPaymentAdded_OperationFailedNoDataToReturn);
            }

            var giftCard = uploader.GetGiftCard(dataFromWithdrawal.CardNumber);
            // A null response shows "No data"; a refused one shows the server's Error.
            if (giftCard == null || !giftCard.Response)
            {
                viewManager.ShowErrorPopup(name + "\n" + (giftCard?.Error ?? "No data"));
                operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), operationService.GetCredentials());
                throw new PaymentActionCancelledException();
            }
            // A zero or negative balance is rejected the same way, with the item deleted and the
            // operation cancelled.
            if (giftCard.CashBalance <= 0)
            {
                viewManager.ShowErrorPopup(name + "\n" + string.Format(Language.OnPaymentAdded_CardBalanseIsNull, dataFromWithdrawal.CardNumber));
                operationService.DeletePaymentItem(paymentItem, operationService.GetOrderById(order.Id), operationService.GetCredentials());
                throw new PaymentActionCancelledException();
            }

            giftCard.CashBalance = giftCard.CashBalance.ToDecimalN();
            // Records the fetched balance for this card under the order.
            PluginHelpers.TallavanStorage.AddGiftCardBalance(order.Id, dataFromWithdrawal.CardNumber, giftCard.CashBalance);

            // Controlled by a plugin setting; when it is off the cashier sees no balance.
            if (Properties.Settings.Default.ShowGiftCardBalanceToCashier)
            {
                viewManager.ShowClosePopup(PluginHelpers.FrontName, string.Format(Language.OnPaymentAdded_CardBalance, dataFromWithdrawal.CardNumber, giftCard.CashBalance));
            }

            // Adds up the order's other payments, other gift cards included, then caps the item at
            // the remaining amount or the card balance, whichever is smaller. Example: order 100,
            // other payments 30, balance 50 gives 50; with balance 90 it gives 70.
            var otherPaymentsSum =
                order.Payments?.Where(p => p.Id != paymentItem.Id)?.Sum(x => x.Sum) ?? 0;
            // Example: if other payments already exceed the order total, say 120 against 100,
            // itemSum becomes -20.
            var itemSum = Math.Min(order.ResultSum - otherPaymentsSum, giftCard.CashBalance);
            // Applies the capped sum to the payment item through the operation service, using the
            // current order and the current credentials.
            operationService.ChangePaymentItemSum(itemSum, 0, itemSum, paymentItem,
                operationService.GetOrderById(order.Id), operationService.GetCredentials());
        }

        public override void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            var dataFromWithdrawal = context.GetCustomData<GiftCardPay>();
            if (dataFromWithdrawal == null)
            {
                // Without context data only a popup is shown. The method returns without throwing,
                // so the payment is still deleted and storage is left unchanged.
                viewManager.ShowErrorPopup(PluginHelpers.FrontName + "\n" + Language.OnPaymentAdded_OperationFailedNoDataToReturn);
                return;
            }

            // Removes this card's record from the order, so CollectData will accept the same card
            // again.
            PluginHelpers.TallavanStorage.DeleteGiftCardFromOrder(order.Id, dataFromWithdrawal.CardNumber);
        }

        public override void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Reads the object that Pay stored; the refund uses its card number and this call's
            // sum.
            var dataToWithdrawal = context.GetCustomData<GiftCardPay>();
            if (dataToWithdrawal == null)
            {
                throw new PaymentActionFailedException(Language.OnPaymentAdded_OperationFailedNoDataToReturn);
            }

            // Throws InvalidOperationException when orderId is null.
            var request = new ApiGiftCardRefundRequest(orderId.Value, dataToWithdrawal.CardNumber, sum);
            var responseObj = uploader.GiftCardRefund(request);
            if (responseObj == null)
            {
                throw new PaymentActionFailedException(Language.ReturnPayment_NoResponseFromServer);
            }
            if (!responseObj.Response)
            {
                throw new PaymentActionFailedException(responseObj.Error);
            }

            // Undoes Pay's storage update. Example: Pay of 40 records +40 and the refund of 40
            // records -40.
            PluginHelpers.TallavanStorage.UpdateGiftCardBalance(orderId.Value, dataToWithdrawal.CardNumber, -1 * sum);
        }

        public override void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // An emergency cancel is a full refund, with the same exceptions as ReturnPayment.
            ReturnPayment(sum, orderId, paymentTypeId, transactionId, pointOfSale, cashier, printer, viewManager, context);
        }

        public override void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
            throw new NotImplementedException(Language.ReturnPaymentWithoutOrderNotImplemented);
        }

        #endregion

    }

    /// <summary>
    /// Payload kept as custom data in IPaymentDataContext. CollectData fills CardNumber, and Pay
    /// stores a new instance that also carries Sum.
    /// </summary>
    public class GiftCardPay
    {
        public string CardNumber { get; set; }
        public decimal Sum { get; set; }
        /// <summary>
        /// Copied forward by Pay from the object it received.
        /// </summary>
        public decimal Balance { get; set; }
    }
}
