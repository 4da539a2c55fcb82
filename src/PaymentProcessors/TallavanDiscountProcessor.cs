/*
 * Redeems and reverts vouchers stored for an order in TallavanStorage by calling the remote
 * service through the injected TallavanUploader. Pay confirms each stored voucher whose Redeem
 * flag is false and marks the successful ones. ReturnPayment reverts only flagged vouchers and
 * removes them from storage. OnPaymentDeleting reverts every stored voucher whatever its flag, and
 * only logs the failures. Pay and ReturnPayment collect their failures, ask the cashier whether to
 * repeat, and throw PaymentActionFailedException if the cashier declines.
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
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Language = Resto.Front.Api.DalneNix.Resources.Language;

namespace Resto.Front.Api.DalneNix.PaymentProcessors
{
    /// <summary>
    /// Settles an order with vouchers already attached in TallavanStorage: Pay confirms each
    /// unredeemed voucher, and ReturnPayment and OnPaymentDeleting undo them. It cannot be started
    /// from the payment screen.
    /// </summary>
    sealed class TallavanDiscountProcessor : AbstractBasePaymentProcessor
    {
        /// <summary>
        /// Passed to GetActivePaymentTypes, compared with each type's payment system key, and
        /// copied into paymentSystemKey.
        /// </summary>
        private static readonly string key = "TallavanDiscount";
        /// <summary>
        /// Becomes paymentSystemName and is also the title of the retry popups.
        /// </summary>
        public static string name = "Tallavan Discount";

        public static IPaymentType PaymentType
        {
            get
            {
                // Evaluated again on every read. Returns the first active External type whose
                // system key equals key, or null when none matches.
                return PluginContext.Operations.GetActivePaymentTypes(key).FirstOrDefault(
                    pt => pt.Kind == PaymentTypeKind.External &&
                          PluginContext.Operations.GetPaymentSystemKey(pt) == key);
            }
        }

        /// <summary>
        /// Assigned once in the constructor and shared by Pay, ReturnPayment and OnPaymentDeleting.
        /// </summary>
        private TallavanUploader uploader;

        public TallavanDiscountProcessor(TallavanUploader _uploader)
        {
            uploader = _uploader;
            paymentSystemKey = key;
            paymentSystemName = name;
        }

        #region internal methods
        public override void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Pay reads vouchers only from TallavanStorage, never from the payment context, so
            // this method has nothing to collect.
            throw new NotImplementedException("This payment can't run from payment screen.");
        }

        public override void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Stays true when no voucher matches, so an order without redeemed vouchers returns at
            // once.
            bool allReturned = true;

            // Throws InvalidOperationException when orderId is null. The Redeem filter leaves out
            // vouchers that Pay never confirmed.
            var vouchersList = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(orderId.Value).Where(r => r.Redeem);
            foreach (var voucherItem in vouchersList)
            {
                viewManager.ChangeProgressBarMessage("Return voucher " + voucherItem.Voucher);
                // Returns revert the redemption that Pay confirmed.
                var responseObj = uploader.RevertBasketBenefitRedemption(voucherItem.RedemptionID);
                // A null response is treated the same as Response being false. A failed voucher
                // stays in storage with Redeem set, so the next pass tries it again.
                if (responseObj != null && responseObj.Response)
                {
                    // Runs only after the remote revert succeeded, so storage never loses a
                    // voucher the service still holds as redeemed.
                    PluginHelpers.TallavanStorage.DeleteVoucher(orderId.Value, voucherItem.Voucher);
                    PluginContext.Log.Info(string.Format("TallavanDiscountProcessor.ReturnPayment :: Order : {0} voucher {1} returned.", orderId, voucherItem.Voucher));
                }
                else
                {
                    PluginContext.Log.Error(string.Format("TallavanDiscountProcessor.ReturnPayment :: Order : {0} voucher {1} not returned.", orderId, voucherItem.Voucher));
                    allReturned = false;
                }
            }

            if (!allReturned)
            {
                // If the cashier answers yes, the whole method runs again and rereads storage.
                // Example: three redeemed vouchers, one revert fails, so the second pass handles
                // only that one voucher.
                if (viewManager.ShowYesNoPopup(name, Language.ReturnPayment_NotAllVouchersReturnedRepeat))
                {
                    ReturnPayment(sum, orderId, paymentTypeId, transactionId, pointOfSale, cashier, printer, viewManager, context);
                }
                else
                    throw new PaymentActionFailedException(Language.ReturnPayment_NotAllVoucherReturned);
            }
        }

        public override void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // An emergency cancel is a full voucher return, with the same retry popup and the same
            // exception.
            ReturnPayment(sum, orderId, paymentTypeId, transactionId, pointOfSale, cashier, printer, viewManager, context);
        }

        public override void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context)
        {
            // Stays true when storage holds no unredeemed voucher, so a repeated Pay after
            // everything is confirmed returns normally.
            bool allPaid = true;
            // Only unredeemed vouchers, so confirmations made on an earlier pass are not sent
            // twice.
            var vouchersList = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(order.Id).Where(r => r.Redeem == false);
            foreach (var voucherItem in vouchersList)
            {
                viewManager.ChangeProgressBarMessage("Paying voucher " + voucherItem.Voucher);
                // The confirmation is identified only by the RedemptionID kept in storage.
                var responseObj = uploader.BasketConfirmRedeemBenefit(voucherItem.RedemptionID);
                if (responseObj != null && responseObj.Response == true)
                {
                    // Setting the flag is what lets ReturnPayment find this voucher later, and it
                    // keeps a retry pass from confirming it again.
                    PluginHelpers.TallavanStorage.MarkAsRedeemed(order.Id, voucherItem.Voucher);
                    PluginContext.Log.Info(string.Format("TallavanDiscountProcessor.Pay :: Order : {0} voucher {1} paid.", order.Id, voucherItem.Voucher));
                }
                else
                {
                    PluginContext.Log.Error(string.Format("TallavanDiscountProcessor.Pay :: Order : {0} voucher {1} not paid.", order.Id, voucherItem.Voucher));
                    allPaid = false;
                }
            }

            if (!allPaid)
            {
                if (viewManager.ShowYesNoPopup(name, Language.Pay_NotAllVouchersRedeemRepeat))
                {
                    // Retries recursively for as long as the cashier keeps choosing yes; each pass
                    // only covers vouchers that are not redeemed yet.
                    Pay(sum, order, paymentItem, transactionId, pointOfSale, cashier, operationService, printer, viewManager, context);
                }
                else
                {
                    // Vouchers confirmed before the cashier declined stay marked as redeemed in
                    // storage.
                    throw new PaymentActionFailedException(Language.Pay_NotAllVouchersReedem);
                }
            }
        }

        public override void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // No Redeem filter here, so vouchers that were never confirmed are also sent for
            // reversal.
            var vouchersList = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(order.Id);
            foreach (var voucherItem in vouchersList)
            {
                viewManager.ChangeProgressBarMessage("Deleting voucher " + voucherItem.Voucher);
                var responseObj = uploader.RevertBasketBenefitRedemption(voucherItem.RedemptionID);
                if (responseObj != null && responseObj.Response)
                {
                    PluginHelpers.TallavanStorage.DeleteVoucher(order.Id, voucherItem.Voucher);
                    PluginContext.Log.Info(string.Format("TallavanDiscountProcessor.OnPaymentDeleting :: Order : {0} voucher {1} deleted.", order.Id, voucherItem.Voucher));
                }
                else
                {
                    // A failure is only logged. There is no retry and no exception, so the method
                    // finishes normally and the voucher stays in storage.
                    PluginContext.Log.Error(string.Format("TallavanDiscountProcessor.OnPaymentDeleting :: Order : {0} voucher {1} not deleted.", order.Id, voucherItem.Voucher));
                }
            }
        }

        public override void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
            throw new NotImplementedException(Language.ReturnPaymentWithoutOrderNotImplemented);
        }
        #endregion
    }
}
