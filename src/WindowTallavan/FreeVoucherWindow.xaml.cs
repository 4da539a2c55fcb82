/*
 * A WPF window that attaches vouchers to one order: the user types a code on the on-screen
 * keyboard, the uploader looks it up, and only vouchers whose CtcId is -1 are accepted. On the
 * order screen an accepted voucher is only stored locally. From any other screen it is first
 * redeemed through a basket request, and the redemption response is stored with it. On load, the
 * window redraws the stored vouchers of the order that have no Clients. Use the five-argument
 * constructor and set Calling before the window is shown, because every handler reads order,
 * uploader, os and vm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Newtonsoft.Json;
using Resto.Front.Api.DalneNix.Enums;
using Resto.Front.Api.DalneNix.Helpers;
using Resto.Front.Api.DalneNix.Properties;
using Resto.Front.Api.DalneNix.Resources;
using Resto.Front.Api.DalneNix.Sql;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.DalneNix.WindowTallavan
{
    /// <summary>
    /// Окно добавления бесплатных ваучеров
    /// </summary>
    public partial class FreeVoucherWindow
    {
        /// <summary>
        /// These fields are set only by the five-argument constructor. After the parameterless one
        /// they stay null, and the handlers would throw on order.Id.
        /// </summary>
        private TallavanUploader uploader;
        private IOrder order;
        private bool isFree;
        private IOperationService os;
        private IViewManager vm;

        public VoucherHelper VoucherHelper;
        /// <summary>
        /// BtnAdd_OnClick reads this: EnumScreenType.Order stores the voucher without redeeming it,
        /// and any other value redeems it at once.
        /// </summary>
        public EnumScreenType Calling;
        
        /// <summary>
        /// Minimizes the window so the keyboard is not hidden behind it, logs any exception instead
        /// of rethrowing it, and restores the Normal state in finally even on failure.
        /// </summary>
        public void HandleInput(Action action)
        {
            WindowState = WindowState.Minimized;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
            }
            finally
            {
                WindowState = WindowState.Normal;
            }
        }

        public FreeVoucherWindow()
        {
            this.InitializeComponent();
            var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
            // Set on the current thread so resource strings and date formatting follow the host
            // terminal's culture.
            Thread.CurrentThread.CurrentCulture = hostTerminalSettings.Culture;
            Thread.CurrentThread.CurrentUICulture = hostTerminalSettings.UICulture;
        }
        /// <summary>
        /// The helper is given the same references, so both objects work on one order and one
        /// uploader.
        /// </summary>
        public FreeVoucherWindow(TallavanUploader _uploader, IOrder _order, IOperationService _os, IViewManager _vm, bool _isFree = true)
            : this()
        {
            uploader = _uploader;
            order = _order;
            isFree = _isFree;
            os = _os;
            vm = _vm;

            VoucherHelper = new VoucherHelper()
            {
                uploader = _uploader,
                order = _order,
                isFree = _isFree,
                os = _os,
                vm = _vm,
            };
        }

        private void BtnAdd_OnClick(object sender, RoutedEventArgs e)
        {
            // если количество ваучеров в одном заказе ограничено, проверяем
            if (Settings.Default.VouchersLimit > 0)
            {
                // если количество уже зарегистрированных ваучеров >= разрешенному количеству - выводим ошибку
                var orderVouchers = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(order.Id);
                // A limit of zero or below turns the check off, and a null list counts as no
                // vouchers. Example: with a limit of 3, two stored vouchers allow another, but
                // three show the error.
                if (orderVouchers != null && orderVouchers.Count() >= Settings.Default.VouchersLimit)
                {
                    new ConfirmWindow(EnumConfirmWindowDialog.Ok) { Message = String.Format(global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_NoMoreVouchersInOneOrder, Settings.Default.VouchersLimit), Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error }.ShowDialog();
                    return;
                }
            }

            var resultVoucher = string.Empty;
            HandleInput(() =>
            {
                resultVoucher = vm.ShowKeyboard(global::Resto.Front.Api.DalneNix.Resources.Language.lblVoucher_MouseLeftButtonDown_EnterVoucherNumber, string.Empty, false, 30, false, false);
            });
            // If the keyboard is cancelled or throws inside HandleInput, resultVoucher stays empty
            // and the click ends here without recalculating.
            if (string.IsNullOrEmpty(resultVoucher)) return;
            if (PluginHelpers.TallavanStorage.CheckVoucherExist(resultVoucher))
            {
                var errorResponse =
                    new ConfirmWindow(EnumConfirmWindowDialog.Ok)
                    {
                        Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error,
                        Message = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_VoucherAlreadyRegistred
                    };
                errorResponse.ShowDialog();
                return;
            }


            var result = uploader.VoucherGet(resultVoucher);
            // A voucher is accepted only when the result exists, Response is true and there are no
            // redemption errors.
            if (result != null && result.Response && !result.Redemptionerrors.Any())
            {

                // Any CtcId other than -1 is refused with the "just free vouchers" message.
                if (result.Voucher.CtcId == -1)
                {
                    if (Calling == EnumScreenType.Order)
                    {
                        //не регистрируем, добавляем в список
                        AddToStackPanel(result);
                        // No response is stored and no sum is shown, because nothing has been
                        // redeemed yet.
                        PluginHelpers.TallavanStorage.AddFreeVoucher(order.Id, result.Voucher.VoucherCode, result, null);
                    }
                    else
                    {
                        // The basket is built for this order and voucher, using the uploader's
                        // location.
                        var req = PluginHelpers.PrepareBasket(order.Id, resultVoucher, null, uploader.LocationID);
                        var response = uploader.PostBasketRedeemBenefit(req);
                        if (response != null && response.Response)
                        {
                            // The discount amount from the response is shown on the button; its Tag
                            // is the voucher code used later for removal.
                            AddToStackPanel(result, response.DiscountItem.DiscountAmount, response.DiscountItem.RedemptionId);
                            PluginHelpers.TallavanStorage.AddFreeVoucher(order.Id, result.Voucher.VoucherCode, result, response);
                        }
                        else
                        {
                            var errorResponse =
                                new ConfirmWindow(EnumConfirmWindowDialog.Ok, result) 
                                { 
                                    Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error,
                                    Message = String.Join(", ", (response?.Error ?? new List<string>() { global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_UnknownError })) 
                                };
                            errorResponse.ShowDialog();
                        }
                    }
                }
                else
                {
                    new ConfirmWindow(EnumConfirmWindowDialog.Ok, result) { Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error, Message = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_CanAddingJustFreeVouchers }.ShowDialog();
                }
            }
            else
            {
                // The message is built from up to three parts in a fixed order. Example: a result
                // with Response false, empty Redemptionerrors and a null Error gets only the
                // not-found text.
                var errMessage = string.Empty;
                if (result?.Redemptionerrors?.Any() ?? false) errMessage += String.Join(", ", result.Redemptionerrors);
                if (result?.Error == null && (!result?.Redemptionerrors?.Any() ?? false)) errMessage += global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_VoucherNotFound;
                if (result?.Error != null) errMessage += String.Join(", ", result.Error);
                new ConfirmWindow(EnumConfirmWindowDialog.Ok, result) { Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error, Message = errMessage }.ShowDialog();
            }
            // Runs after every lookup that got this far, whether it succeeded or failed.
            PluginHelpers.RecalculateVoucherSum(order.Id, os);
        }

        //добавление ваучера в список
        private void AddToStackPanel(ApiVoucherGetResponse result, decimal? sum = null, string redemptionId = null) 
        {
            // Without an expiry date the button shows the "without limit" text. The sum appears
            // only when it is given, as on redeemed or reloaded vouchers.
            var voucher = WindowHelpers.CreateVoucherButton(uploader, result.Voucher.SmallImage, result.Voucher.VoucherCode, result.Voucher?.ExpiryDate?.ToString("dd-MM-yyyy HH:mm:ss") ?? global::Resto.Front.Api.DalneNix.Resources.Language.AddToStackPanel_WoLimit, sum);
            voucher.Click += (sV, eV) =>
            {
                var button = sV as System.Windows.Controls.Button;
                // Clicks on a button whose Tag is null do nothing. Otherwise the Tag's text is
                // passed to RemoveVoucher together with the panel and the button.
                if (button.Tag != null)
                {
                    var confirmDelete = new ConfirmWindow(EnumConfirmWindowDialog.YesNo)
                    {
                        Header = global::Resto.Front.Api.DalneNix.Resources.Language.AddToStackPanel_Warning,
                        Message = String.Format(global::Resto.Front.Api.DalneNix.Resources.Language.AddToStackPanel_AreYouSureToDeleteVoucher0, result.Voucher.VoucherCode),
                    };
                    confirmDelete.ShowDialog();
                    // Removal happens only on an explicit Yes. Closing the dialog any other way
                    // keeps the voucher.
                    if (confirmDelete.WindowStateLocal == EnumWindowState.Yes) 
                        WindowHelpers.RemoveVoucher(order.Id, button.Tag.ToString(), uploader, os, stpVoucherList, voucher);
                }
            };
            stpVoucherList.Children.Add(voucher);
            // Recalculates after each added button, so loading N stored vouchers recalculates N
            // times.
            PluginHelpers.RecalculateVoucherSum(order.Id, os);
        }

        private void FreeVoucherWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var vouchers = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(order.Id);
            if (vouchers != null)
            {
                //рисуем только свободные ваучеры
                foreach (var voucher in vouchers.Where(v => v.Clients == null))
                {
                    // VoucherData is read as UTF-8 JSON of a lookup response, so the button can be
                    // rebuilt with its stored sum and redemption id.
                    var result = JsonConvert.DeserializeObject<ApiVoucherGetResponse>(System.Text.Encoding.UTF8.GetString(voucher.VoucherData.ToArray()));
                    AddToStackPanel(result, voucher.VoucherSum, voucher.RedemptionID);
                }
            }
        }

        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Recalculates once more before closing, so the order's voucher sum matches the final
            // list.
            PluginHelpers.RecalculateVoucherSum(order.Id, os);
            this.Close();
        }
    }
}
