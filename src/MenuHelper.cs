/*
 * Extension and helper methods that link a front-end order to a loyalty customer kept in
 * PluginHelpers.TallavanStorage under the order's id, and turn the order into a Basket.
 * AddOrDeleteUserInOrder runs the main flow. It finds a customer from a scanned or typed value,
 * opens OrderEditScreenWindow as a modal dialog on the WPF dispatcher, and then acts on the state
 * the window reports: it attaches the guest, or removes the guest after clearing that guest's
 * vouchers and reserved points. AddOrDeleteVoucherInOrder opens FreeVoucherWindow in the same
 * blocking way. The service-charge helpers sort applied discounts by matching their type names
 * against Settings.ServiceCharges.
 */
using Resto.Front.Api.DalneNix.PaymentProcessors;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Resto.Front.Api.DalneNix.Resources;
using Resto.Front.Api.DalneNix.Sql;
using Resto.Front.Api.DalneNix.WindowTallavan;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.View;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Static holder of extension methods, so callers can write order.HasNoCustomer() or
    /// order.PrepareIOrderToBasket(); the storage methods only read ord.Id and leave the IOrder
    /// object itself unchanged.
    /// </summary>
    internal static class MenuHelper
    {
        public static void AddGuestInOrder(this IOrder ord, ApiLoyaltyGetCustomerDetailsResponse clientDetail)
        {
            PluginHelpers.TallavanStorage.GetOrAddGuestInOrder(ord.Id, clientDetail);
        }

        public static void DeleteGuestFromOrder(this IOrder ord, long ctcId)
        {
            PluginHelpers.TallavanStorage.DeleteGuestFromOrder(ord.Id, ctcId);
        }

        /// <summary>
        /// The order counts as having a customer exactly when storage returns a client record for
        /// its id; GetCustomerDetailFromTallavan and AddOrDeleteUserInOrder branch on this before
        /// doing any remote work.
        /// </summary>
        public static bool HasNoCustomer(this IOrder ord)
        {
            return PluginHelpers.TallavanStorage.GetClient(ord.Id) == null;
        }

        /// <summary>
        /// Opens the voucher window for the order and blocks the caller until that window is
        /// closed; the method returns nothing, so any result is whatever the window itself changed.
        /// </summary>
        internal static void AddOrDeleteVoucherInOrder(TallavanUploader uploader, IOrder order, IOperationService os, IViewManager vm, bool isPayment)
        {
            // An order without items gets an error popup and the method returns before any window
            // is created.
            if (!order.Items.Any())
            {
                vm.ShowErrorPopup(Language.AddOrDeleteVoucherInOrder_NoGoodsInOrder);
                return;
            }
            FreeVoucherWindow wpfWindow = null;
            PluginContext.Log.Debug("OrderEditScreenWindow external screen started.");
            // The window is created inside Dispatcher.Invoke so that it lives on the application
            // UI thread; the task only carries that call, and Wait keeps the caller blocked until
            // ShowDialog returns.
            var windowTask = new Task(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Calling tells the window whether it was opened from the payment screen
                        // or from the order edit screen, based on isPayment.
                        wpfWindow = new FreeVoucherWindow(uploader, order, os, vm, true)
                        {
                            Calling = isPayment ? EnumScreenType.FromPayments : EnumScreenType.FromOrderEditScreen
                        };
                        wpfWindow.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        // Any exception while building or showing the window is logged at Info
                        // level and swallowed, so the caller continues as if the dialog had
                        // closed.
                        PluginContext.Log.Info(ex.ToString());
                    }
                });
            });
            windowTask.Start();
            windowTask.Wait();
        }

        /// <summary>
        /// Reads the order again by id through the operation service and returns that result; of
        /// the order passed in, only its Id is used.
        /// </summary>
        public static IOrder Refresh(this IOrder order, IOperationService os)
        {
            return os.GetOrderById(order.Id);
        }
        public static void AddPointsReservationCodeToOrder(this IOrder ord, long ctcId, long code)
        {
            // The final false selects adding the code for this customer;
            // DeletePointsReservationCodeFromOrder calls the same storage method with true and a
            // code of 0.
            PluginHelpers.TallavanStorage.AddOrDeletePointsReservationCode(ord.Id, ctcId, code, false);
        }
        public static void DeletePointsReservationCodeFromOrder(this IOrder ord, long ctcId)
        {
            PluginHelpers.TallavanStorage.AddOrDeletePointsReservationCode(ord.Id, ctcId, 0, true);
        }
        public static long GetPointsReservationCodeFromOrder(this IOrder ord, long ctcId)
        {
            // A missing code comes back as 0, so callers treat a value greater than 0 as reserved
            // points.
            long result = 0;
            long? reservationCode = PluginHelpers.TallavanStorage.GetPointsReservationCode(ord.Id, ctcId);
            if (reservationCode.HasValue)
            {
                PluginContext.Log.Debug($"GetPointsReservationCodeFromOrder :: ReservationCode = {reservationCode.Value}");
                result = reservationCode.Value;
            }
            else
            {
                PluginContext.Log.Debug($"GetPointsReservationCodeFromOrder :: ReservationCode = unknown");
            }

            return result;
        }
        /// <summary>
        /// Returns the stored client record for the order id, or whatever storage returns when none
        /// exists, which HasNoCustomer compares with null.
        /// </summary>
        public static Sql.Clients GetClientFromOrder(this IOrder ord)
        {
            return PluginHelpers.TallavanStorage.GetClient(ord.Id);
        }
        /// <summary>
        /// Получение объекта клиента по Id клиента хранимой в order
        /// </summary>
        public static ApiLoyaltyGetCustomerDetailsResponse GetCustomerDetailFromTallavan(this IOrder order, TallavanUploader uploader, IOperationService os)
        {
            ApiLoyaltyGetCustomerDetailsResponse clientDetail = null;
            // With no stored client the method returns null without calling the uploader.
            if (HasNoCustomer(order))
            {
                return null;
            }
            var client = GetClientFromOrder(order);
            // Only a positive CustomerId leads to a remote request; a stored client with
            // CustomerId 0 yields null.
            if (client.CustomerId > 0)
            {
                clientDetail = uploader.GetCustomerDetail(new ApiLoyaltyGetCustomerDetailsRequest(client.CustomerId));
            }
            return clientDetail;
        }
        /// <summary>
        /// Interactive flow that looks up the customer when the order has none and otherwise
        /// reloads the stored one. It then shows OrderEditScreenWindow and applies the add or
        /// delete choice made there. It returns the customer details still attached afterwards, or
        /// null when none were found, the dialog was cancelled, or the guest was removed.
        /// </summary>
        public static ApiLoyaltyGetCustomerDetailsResponse AddOrDeleteUserInOrder(TallavanUploader uploader, IOrder order, IOperationService os,
            IViewManager vm, bool isPayment)
        {
            ApiLoyaltyGetCustomerDetailsResponse clientDetail = null;
            // Set to true only when the customer was looked up during this call rather than read
            // from storage; the window receives it as a constructor argument.
            bool firstStartWindow = false;
            if (HasNoCustomer(order))
            {
                var barcode = "";
                var barcodeInputDialogResult = vm.ShowExtendedKeyboardDialog(Language.AddButtonToOrderEditScreen_ReadQrOrEnterMemberId, "", false, 50, false, false, false, true);
                // A null dialog result ends the method with null and no error popup.
                if (barcodeInputDialogResult == null)
                    return null;
                // Both a scanned barcode and typed text reduce to one string; any other result
                // type leaves barcode empty, which then reports the client as not found.
                if (barcodeInputDialogResult is BarcodeInputDialogResult barcodeResult)
                {
                    barcode = barcodeResult.Barcode;
                }
                else if (barcodeInputDialogResult is StringInputDialogResult stringResult)
                {
                    barcode = stringResult.Result;
                }
                vm.ChangeProgressBarMessage(Language.AddButtonToOrderEditScreen_GettingDataFromTallavan);
                long memberId = 0;
                // The branches are checked in order: empty input, a leading '+', a valid email,
                // then digits. The '+' check must stay first because long.TryParse would also
                // accept a value such as "+123".
                if (string.IsNullOrEmpty(barcode))
                {
                    vm.ShowErrorPopup(Language.AddButtonToOrderEditScreen_ClientNotFound);
                    return null;
                }
                else if (barcode[0] == '+')
                {
                    // The leading '+' is stripped before the phone search, so "+123456" is sent as
                    // "123456".
                    memberId = uploader.GetContactBy(EnumTallavanCommands.ApiContactGetContactIDsByMobilePhone, "MobilePhone", barcode.Substring(1, barcode.Length - 1));
                }
                else if (barcode.IsValidEmail())
                {
                    memberId = uploader.GetContactBy(EnumTallavanCommands.ApiContactGetContactIDsByEmail, "Email", barcode);
                }
                else
                {
                    // Non-numeric text that is not an email is rejected locally without any remote
                    // call.
                    if (long.TryParse(barcode, out long value))
                        memberId = uploader.FindMemberNumber(EnumTallavanCommands.ApiContactFindContactByMemberNumber, "MemberNumber", barcode);
                    else
                    {
                        vm.ShowErrorPopup(Language.AddButtonToOrderEditScreen_ClientNotFound);
                        return null;
                    }
                }
                // A result of 0 from either lookup means no contact matched.
                if (memberId == 0)
                {
                    vm.ShowErrorPopup(Language.AddButtonToOrderEditScreen_ClientNotFound);
                    return null;
                }
                clientDetail = uploader.GetCustomerDetail(new ApiLoyaltyGetCustomerDetailsRequest(memberId));
                firstStartWindow = true;
            }
            else
                clientDetail = GetCustomerDetailFromTallavan(order, uploader, os);
            // This catches both a failed detail request after a lookup and the stored-client path
            // returning null.
            if (clientDetail == null)
            {
                vm.ShowErrorPopup(Language.AddButtonToOrderEditScreen_ClientNotFound);
                return null;
            }

            OrderEditScreenWindow wpfWindow = null;
            PluginContext.Log.Debug("OrderEditScreenWindow external screen started.");
            var windowTask = new Task(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The window receives the order reloaded by id from
                        // PluginContext.Operations, not the instance passed in.
                        wpfWindow = new OrderEditScreenWindow(clientDetail, PluginContext.Operations.GetOrderById(order.Id), os, uploader
                            , false, firstStartWindow, vm)
                        {
                            Calling = isPayment ? EnumScreenType.FromPayments : EnumScreenType.FromOrderEditScreen
                        };
                        wpfWindow.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        PluginContext.Log.Info(ex.ToString());
                    }
                });
            });
            windowTask.Start();
            windowTask.Wait();
            PluginContext.Log.Debug("OrderEditScreenWindow external screen finished.");

            // After the dialog closes, WindowStateLocal selects the follow-up; any other state
            // falls through to the voucher recalculation with clientDetail unchanged.
            switch (wpfWindow.WindowStateLocal)
            {
                case EnumWindowState.AddMember:
                    // AddMember stores the customer details against the order id.
                    AddGuestInOrder(order, clientDetail);
                    break;
                case EnumWindowState.DeleteMember:
                    PluginContext.Log.Debug("DeleteMember started");

                    // Choosing No skips all removal steps and the current clientDetail is
                    // returned.
                    if (vm.ShowYesNoPopup(PluginHelpers.FrontName
                        , Language.AddButtonToOrderEditScreen_AreDeleteGuestFromOrder))
                    {
                        // The payment check uses a freshly loaded order, so payments of
                        // TallavanPaymentProcessor.PaymentType added while the window was open
                        // also block removal.
                        if (os.GetOrderById(order.Id)
                            .Payments.Any(
                                z => z.Type.Id == TallavanPaymentProcessor.PaymentType.Id))
                        {
                            // Если есть ручная оплата активом запретить удаление участника 
                            vm.ShowErrorPopup(Language.MenuHelper_UserCantBeDeletetBecausePaymentExist);
                        }
                        else
                        {
                            // Only vouchers tied to the customer being removed are selected,
                            // matched by CustomerId.
                            var vouchersInOrder = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(order.Id).Where(
                                cl => cl.Clients.CustomerId == clientDetail.CustomerId);
                            if (vouchersInOrder.Any())
                            {
                                //вообще все ваучеры с акюолом не подтвержденные, не могут быть в заказе без Участника и нужно, чтоб они улетели
                                foreach (var vch in vouchersInOrder)
                                {
                                    // A voucher with a RedemptionID is first reverted remotely.
                                    // The local voucher record is deleted whether or not the
                                    // revert succeeds; only a successful revert is logged.
                                    if (!string.IsNullOrEmpty(vch.RedemptionID))
                                    {
                                        var revertResponse = uploader.RevertBasketBenefitRedemption(vch.RedemptionID);
                                        if (revertResponse != null && revertResponse.Response)
                                        {
                                            PluginContext.Log.Warn($"Voucher {vch.Voucher} in order {order.Number} ({order.Id}) had RedemptionID and was return.");
                                        }
                                    }
                                    PluginHelpers.TallavanStorage.DeleteVoucher(order.Id, vch.Voucher);
                                    PluginContext.Log.Warn($"Voucher {vch.Voucher} in order {order.Number} ({order.Id}) has deleted.");
                                }
                            }
                            PluginContext.Log.Info("Remove voucher completed");

                            // если участник программы проставил бонусы - их нужно отменить
                            var code = GetPointsReservationCodeFromOrder(order, GetClientFromOrder(order)?.CustomerId ?? 0);
                            if (code > 0)
                            {
                                // The local code is removed after the remote cancel call whether
                                // or not that call succeeds; the outcome only changes the log
                                // level.
                                if (uploader.LoyaltyCancelReservePoints(code))
                                {
                                    PluginContext.Log.Info($"AddOrDeleteUserInOrder :: Remove reservation code {code} from order #{order.Number} ({order.Id}) completed.");
                                }
                                else
                                {
                                    PluginContext.Log.Warn($"AddOrDeleteUserInOrder :: Remove reservation code {code} from order #{order.Number} ({order.Id}) not completed.");
                                }

                                var client = GetClientFromOrder(order);
                                PluginHelpers.TallavanStorage.AddOrDeletePointsReservationCode(order.Id, client.CustomerId, code, true);
                            }
                            PluginContext.Log.Info("Remove points completed");

                            // Removing the guest comes after the points step because
                            // GetClientFromOrder there still needs the stored client.
                            DeleteGuestFromOrder(order, clientDetail.CustomerId);
                            PluginContext.Log.Info("Customer Id removed");

                            // Returning null tells the caller that the order no longer has a
                            // customer.
                            clientDetail = null;
                        }
                    }
                    PluginContext.Log.Debug("DeleteMember finished");
                    break;
            }

            // Voucher sums are recalculated on every path that reaches this point, including when
            // the window closed without adding or deleting anyone.
            PluginHelpers.RecalculateVoucherSum(order.Id, os);
            return clientDetail;
        }
        public static bool GetOtherDiscounts(this IOrder _order)
        {
            PluginContext.Log.Debug($"GetOtherDiscounts :: started.");
            // Discounts are read from an order reloaded through PluginContext.Operations, so the
            // passed instance only supplies the id.
            var order = PluginContext.Operations.GetOrderById(_order.Id);
            var result = false;
            IReadOnlyList<IAppliedDiscountItem> orderDiscounts = order.AppliedDiscounts;
            // Returns true once any applied discount has a type name that is none of the
            // configured service-charge names. With no applied discounts the result is false.
            foreach (var appliedDiscount in orderDiscounts)
            {
                if (!Properties.Settings.Default.ServiceCharges.Contains(appliedDiscount.Discount.DiscountType.Name))
                {
                    result = true;
                    break;
                }
            }
            PluginContext.Log.Debug($"GetOtherDiscounts :: finished.");
            return result;
        }
        /// <summary>
        /// Collects the applied discounts whose type name equals a configured service charge and
        /// returns both sums negated. For example, matches of 10 and 5 give -15, and an item
        /// carrying 4 and 2 in those discounts maps to -6. With no match the dictionary is empty
        /// and the total is null.
        /// </summary>
        public static (Dictionary<Guid, decimal>, decimal?) GetServiceChargeSum(this IOrder order)
        {
            IReadOnlyList<IAppliedDiscountItem> orderDiscounts = order.AppliedDiscounts;
            Dictionary<Guid, decimal> serviceChargesByOrderItemId = new Dictionary<Guid, decimal>();
            decimal? serviceChargeSum = null;
            List<IAppliedDiscountItem> serviceChargeDiscounts = new List<IAppliedDiscountItem>();
            foreach (var serviceCharge in Properties.Settings.Default.ServiceCharges)
            {
                foreach (var appliedDiscount in orderDiscounts)
                {
                    if (appliedDiscount.Discount.DiscountType.Name.Equals(serviceCharge))
                    {
                        // The total starts as null and becomes 0 only at the first match, which
                        // keeps the "no service charge" result distinguishable from a zero sum.
                        serviceChargeSum ??= 0;
                        serviceChargeSum += appliedDiscount.DiscountSum;
                        serviceChargeDiscounts.Add(appliedDiscount);
                    }
                }
            }

            if (serviceChargeDiscounts.Any())
            {
                foreach (IAppliedDiscountItem d in serviceChargeDiscounts)
                {
                    // Per-item amounts from several matching discounts are added into one entry
                    // per order item id, each sign-flipped as it is added.
                    foreach (KeyValuePair<Guid, decimal> sc in d.DiscountSumByOrderItemId)
                    {
                        if (serviceChargesByOrderItemId.TryGetValue(sc.Key, out decimal value))
                        {
                            serviceChargesByOrderItemId[sc.Key] += -sc.Value;
                        }
                        else
                        {
                            serviceChargesByOrderItemId.Add(sc.Key, -sc.Value);
                        }
                    }
                }
            }

            // Negating a null decimal? keeps it null, so the no-match case survives this step.
            return (serviceChargesByOrderItemId, -serviceChargeSum);
        }

        /// <summary>
        /// Builds a Basket from the order, using its open time, a fixed source id and FullSum as
        /// the total cost. Product items become one basket line each, and compound items become one
        /// line per present component, with modifiers nested under their line.
        /// </summary>
        public static Basket PrepareIOrderToBasket(this IOrder order)
        {
            var result = new Basket()
            {
                OrderDate = order.OpenTime,
                SourceId = "iiko",
                TotalCost = order.FullSum,
                BasketItems = new List<BasketItem>()
            };
            // Deleted order items are left out of the basket entirely.
            var items = order.Items.Where(del => del.Deleted == false);
            foreach (var item in items)
            {
                // For a product line TotalAmount is Amount times Price, so 2 at 150 gives 300.
                if (item is IOrderProductItem productItem)
                {
                    var newBasketItem = new BasketItem()
                    {
                        Name = productItem.Product.Name,
                        ProductCode = productItem.Product.Number,
                        TotalAmount = productItem.Amount * productItem.Price,
                        UnitPrice = productItem.Price,
                        Quantity = productItem.Amount
                    };
                    // ModifierItems stays null when no modifiers are assigned; if every assigned
                    // modifier is deleted, it becomes an empty list.
                    if (productItem.AssignedModifiers.Any())
                    {
                        newBasketItem.ModifierItems = new List<BasketItem>();
                        var modifiers = productItem.AssignedModifiers?.Where(m => m.Deleted == false);
                        foreach (var modifier in modifiers)
                        {
                            newBasketItem.ModifierItems.Add(new BasketItem()
                            {
                                Name = modifier.Product.Name,
                                ProductCode = modifier.Product.Number,
                                TotalAmount = modifier.Amount * modifier.Price,
                                UnitPrice = modifier.Price,
                                Quantity = modifier.Amount
                            });
                        }
                    }

                    result.BasketItems.Add(newBasketItem);
                    // Skips the compound-item check for items already handled as products.
                    continue;
                }
                if (item is IOrderCompoundItem compoundItem)
                {
                    // A compound item without a secondary component is sent as quantity 1. With
                    // both components each half counts as 0.5: at price 12 that gives a total of 6.
                    decimal multiplier = compoundItem.SecondaryComponent == null
                        ? 1
                        : 0.5m;
                    // The primary component's line collects the compound item's common modifiers
                    // first and then its own modifiers, all in one list.
                    if (compoundItem.PrimaryComponent != null)
                    {
                        var pc = compoundItem.PrimaryComponent;
                        var newBasketPrimaryItem = new BasketItem()
                        {
                            Name = pc.Product.Name,
                            ProductCode = pc.Product.Number,
                            TotalAmount = multiplier * pc.Price,
                            UnitPrice = pc.Price,
                            Quantity = multiplier
                        };

                        if (compoundItem.CommonModifiers.Any())
                        {
                            newBasketPrimaryItem.ModifierItems = new List<BasketItem>();
                            var commonModifiers = compoundItem.CommonModifiers?.Where(m => m.Deleted == false);
                            foreach (var modifier in commonModifiers)
                            {
                                newBasketPrimaryItem.ModifierItems.Add(new BasketItem()
                                {
                                    Name = modifier.Product.Name,
                                    ProductCode = modifier.Product.Number,
                                    TotalAmount = modifier.Amount * modifier.Price,
                                    UnitPrice = modifier.Price,
                                    Quantity = modifier.Amount
                                });
                            }
                        }

                        if (pc.Modifiers.Any())
                        {
                            // The list may already exist from the common modifiers, so it is
                            // created only when still null to avoid dropping those entries.
                            if (newBasketPrimaryItem.ModifierItems == null)
                            newBasketPrimaryItem.ModifierItems = new List<BasketItem>();
                            var modifiers = pc.Modifiers?.Where(m => m.Deleted == false);
                            foreach (var modifier in modifiers)
                            {
                                newBasketPrimaryItem.ModifierItems.Add(new BasketItem()
                                {
                                    Name = modifier.Product.Name,
                                    ProductCode = modifier.Product.Number,
                                    TotalAmount = modifier.Amount * modifier.Price,
                                    UnitPrice = modifier.Price,
                                    Quantity = modifier.Amount
                                });
                            }
                        }

                        result.BasketItems.Add(newBasketPrimaryItem);
                    }
                    // The secondary component's line gets only its own modifiers; common modifiers
                    // are attached only to the primary line.
                    if (compoundItem.SecondaryComponent != null)
                    {
                        var sc = compoundItem.SecondaryComponent;
                        var newBasketSecondaryItem = new BasketItem()
                        {
                            Name = sc.Product.Name,
                            ProductCode = sc.Product.Number,
                            TotalAmount = multiplier * sc.Price,
                            UnitPrice = sc.Price,
                            Quantity = multiplier
                        };

                        if (sc.Modifiers.Any())
                        {
                            newBasketSecondaryItem.ModifierItems = new List<BasketItem>();
                            if (sc.Modifiers.Any())
                            {
                                var modifiers = sc.Modifiers?.Where(m => m.Deleted == false);
                                foreach (var modifier in modifiers)
                                {
                                    newBasketSecondaryItem.ModifierItems.Add(new BasketItem()
                                    {
                                        Name = modifier.Product.Name,
                                        ProductCode = modifier.Product.Number,
                                        TotalAmount = modifier.Amount * modifier.Price,
                                        UnitPrice = modifier.Price,
                                        Quantity = modifier.Amount
                                    });
                                }
                            }
                        }

                        result.BasketItems.Add(newBasketSecondaryItem);
                    }
                }
            }

            // Items that are neither product nor compound items add nothing to BasketItems.
            return result;
        }
    }
}
