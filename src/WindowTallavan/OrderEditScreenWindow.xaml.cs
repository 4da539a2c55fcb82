/*
 * Shows a loyalty guest's details for an order and runs in one of two modes chosen by the main
 * constructor: a payment mode with a numeric keypad for an amount capped at the order's unpaid
 * remainder, or a voucher mode that lists, adds and removes vouchers. The closing buttons only
 * record the outcome in public fields (WindowStateLocal and, for payment, Amount) and close, so
 * the caller reads them after the dialog returns. The remainder lives in max. It is recomputed
 * from the live order after each voucher change, and this also resets the keypad text. Vouchers
 * are validated through the uploader and kept per order in TallavanStorage, which Window_Loaded
 * reads back to rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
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
    public partial class OrderEditScreenWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Outcome for the caller. Each closing path sets it before Close (AddMember, DeleteMember,
        /// Payment, Cancel), while ESC and RETURN on the keypad close with it left at New.
        /// </summary>
        public EnumWindowState WindowStateLocal = EnumWindowState.New;
        public bool CanAdd = false;
        public bool CanChange = false;
        public bool CanDelete = false;
        /// <summary>
        /// Payment amount parsed from Result when Pay is pressed; it stays 0 on other exits.
        /// </summary>
        public decimal Amount = 0;
        /// <summary>
        /// Unpaid remainder of the order (result sum minus payments so far), set by
        /// RecalculatePointSum. The keypad rejects any value above it, and Window_Loaded cancels
        /// payment mode when it is zero or less. It stays 0 in voucher mode until a voucher is
        /// added.
        /// </summary>
        private decimal max;
        private bool IsPayment = false;

        private TallavanUploader uploader;
        private ApiLoyaltyGetCustomerDetailsResponse apiLoyaltyGetCustomerDetailsResponse;
        private IOrder order;
        private IOperationService os;

        /// <summary>
        /// Chooses what adding a voucher does: OrderEditScreen only stores it, while any other
        /// value redeems it against the order's basket at once.
        /// </summary>
        public EnumScreenType Calling = EnumScreenType.OrderEditScreen;

        private IViewManager vm;

        private string _result = string.Empty;
        /// <summary>
        /// True once COMMA is pressed; digits then fill the fraction instead of the integer part,
        /// until CLEAR.
        /// </summary>
        private bool afterComma = false;

        /// <summary>
        /// Count of fraction digits typed so far. It resets on CLEAR.
        /// </summary>
        private int fractionDigits = 0;

        /// <summary>
        /// Cap on the keypad text length in characters, separator included; once reached, further
        /// digits are ignored.
        /// </summary>
        private int maxLength = 19;
        /// <summary>
        /// Custom format with as many zeros after the point as the currency has decimals, e.g.
        /// "#.00" for two. The "#" drops a lone leading zero, so 0.5 shows as ".50" and 0 as ".00".
        /// It is built when the instance is created, before the constructor sets the thread
        /// culture.
        /// </summary>
        private string CurrencyStringFormat = "#." + new string('0', CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits);


        public OrderEditScreenWindow()
        {
            InitializeComponent();
            if (CanDelete)
                btnDelete.IsEnabled = false;
            Amount = 0;
            WindowStateLocal = EnumWindowState.New;
            IsPayment = false;
            afterComma = false;
            fractionDigits = 0;

            // Applies the host terminal's culture to this thread, so separators, digit counts and
            // decimal.TryParse in the keypad follow the terminal settings.
            var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();

            Thread.CurrentThread.CurrentCulture = hostTerminalSettings.Culture;
            Thread.CurrentThread.CurrentUICulture = hostTerminalSettings.UICulture;
        }

        /// <summary>
        /// Copies the guest's name, ID, points and cash balances, birthday and last visit into the
        /// header fields; missing dates and email show as empty text.
        /// </summary>
        private void FillGuestData(ApiLoyaltyGetCustomerDetailsResponse apiLoyaltyGetCustomerDetailsResponse)
        {
            member_fio.Text = apiLoyaltyGetCustomerDetailsResponse.Firstname + " " + apiLoyaltyGetCustomerDetailsResponse.Lastname;
            member_id.Text = apiLoyaltyGetCustomerDetailsResponse.CustomerId.ToString();
            member_bonus.Text = apiLoyaltyGetCustomerDetailsResponse.LoyaltyPointsBalance.ToString();
            member_credit.Text = apiLoyaltyGetCustomerDetailsResponse.LoyaltyCashBalance.ToString();
            member_state.Text = apiLoyaltyGetCustomerDetailsResponse.BirthDate.HasValue
                ? apiLoyaltyGetCustomerDetailsResponse.BirthDate.Value.ToString("MMM,dd")
                : string.Empty;
            member_lastvisit.Text = apiLoyaltyGetCustomerDetailsResponse.LastVisiteDate.HasValue
                ? apiLoyaltyGetCustomerDetailsResponse.LastVisiteDate.Value.ToString("MMM,dd yyyy")
                : string.Empty;
            member_email.Text = string.IsNullOrEmpty(apiLoyaltyGetCustomerDetailsResponse?.Email)
                ? string.Empty
                : apiLoyaltyGetCustomerDetailsResponse.Email;
        }

        private void RecalculatePointSum()
        {
            // Reads the order again from the operation service so that payments added since the
            // window opened count; e.g. a result sum of 150 with 40 already paid gives 110.
            max = os.GetOrderById(order.Id).ResultSum - os.GetOrderById(order.Id).Payments.Sum(a => a.Sum);
            // Labels the separator key with the culture's decimal separator so it matches what the
            // keypad uses and parses.
            DotComma.Content = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Resets the keypad to the full remainder, so a partly entered amount is replaced
            // whenever this runs.
            Result = max.ToString(CurrencyStringFormat);
            pay_type.Text = $@"Max sum : {Result}";
        }

        #region Handle UI input

        public void HandleInput(Action action)
        {
            // Minimizes this window while the action runs, e.g. so the view manager's on-screen
            // keyboard is visible, and restores it in finally even when the action throws.
            // Exceptions are logged and swallowed, so the caller continues with whatever the
            // action had set.
            WindowState = WindowState.Minimized;
            try
            {
                action();
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error(exc.ToString());
            }
            finally
            {
                WindowState = WindowState.Normal;
            }
        }

        #endregion

        /// <summary>
        /// Main entry point. It chains to the parameterless constructor for setup and culture, then
        /// lays out the window for payment or voucher mode; only payment mode computes max here.
        /// </summary>
        public OrderEditScreenWindow(ApiLoyaltyGetCustomerDetailsResponse _apiLoyaltyGetCustomerDetailsResponse, IOrder _order, IOperationService _os, TallavanUploader _uploader, bool isPayment, bool firstStartWindow, IViewManager _vm) : this()
        {
            uploader = _uploader;
            apiLoyaltyGetCustomerDetailsResponse = _apiLoyaltyGetCustomerDetailsResponse;
            order = _order;
            os = _os;
            IsPayment = isPayment;

            vm = _vm;

            if (isPayment)
            {
                btnPayHeader.IsChecked = true;
                // The binding context is set only in payment mode, where the keypad shows Result.
                DataContext = this;
                btnPay.Visibility = Visibility.Visible;
                btnVouchers.Visibility = Visibility.Visible;
                btnPayHeader.Visibility = Visibility.Visible;
                grid_payment.Visibility = Visibility.Visible;
                btnDelete.Visibility = Visibility.Hidden;
                voucher_list.Visibility = Visibility.Hidden;
                btnVouchers.Visibility = Visibility.Visible;
                // The hidden Delete frees column 4, so OK moves there and Pay takes column 5. OK
                // is relabelled Cancel.
                btnOk.SetValue(Grid.ColumnProperty, 4);
                btnPay.SetValue(Grid.ColumnProperty, 5);

                lblBtnOk.Content = "Cancel";
                FillGuestData(_apiLoyaltyGetCustomerDetailsResponse);
                RecalculatePointSum();
            }
            else
            {
                btnVouchers.IsChecked = true;
                btnPay.Visibility = Visibility.Hidden;
                btnPayHeader.Visibility = Visibility.Hidden;
                grid_payment.Visibility = Visibility.Hidden;
                btnDelete.SetValue(Grid.ColumnProperty, 4);
                // Delete is offered only when firstStartWindow is false.
                if (firstStartWindow)
                {
                    btnDelete.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnDelete.Visibility = Visibility.Visible;
                }

                voucher_list.Visibility = Visibility.Visible;
                btnVouchers.Visibility = Visibility.Visible;
                gift_tab_button.Visibility = Visibility.Hidden;
                grid_gift_list.Visibility = Visibility.Hidden;

                FillGuestData(_apiLoyaltyGetCustomerDetailsResponse);

                btnDelete.IsEnabled = true;
            }
        }

        /// <summary>
        /// Updates the order's voucher sums before closing with AddMember, which is the result the
        /// OK button reports in both modes.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            PluginHelpers.RecalculateVoucherSum(order.Id, os);

            WindowStateLocal = EnumWindowState.AddMember;
            Close();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            WindowStateLocal = EnumWindowState.DeleteMember;
            Close();
        }

        /// <summary>
        /// Keypad text; the setter raises PropertyChanged so the bound display follows every edit.
        /// </summary>
        public string Result
        {
            get => _result;
            private set
            {
                _result = value;
                OnPropertyChanged("Result");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Keypad handler keyed on each button's CommandParameter. Any parameter not listed is
        /// treated as a digit whose text is the button's Content.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            switch (button.CommandParameter.ToString())
            {
                case "ESC":
                    Close();
                    break;
                case "CLEAR":
                    // Resets to zero with the currency's number of decimals, e.g. "0.00", and
                    // returns to integer entry.
                    Result = "0" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + new string('0', CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits);
                    afterComma = false;
                    fractionDigits = 0;
                    break;
                case "RETURN":
                    Close();
                    break;
                case "COMMA":
                    // Only switches mode; the separator already in Result is reused, so nothing is
                    // inserted.
                    afterComma = true;
                    break;
                case "BACK":
                    // Removes the last character only; fractionDigits and afterComma are left as
                    // they are.
                    if (Result.Length > 0)
                        Result = Result.Remove(Result.Length - 1);
                    break;
                default:
                    if (Result.Length < maxLength)
                    {
                        var digit = button.Content.ToString();
                        var result = Result;
                        int indexOfDecimalSeparator = Result.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                        if (afterComma)
                        {
                            // Stops at the culture's NumberDecimalDigits; e.g. with 2, a third
                            // fraction digit is ignored.
                            if (fractionDigits >= CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits)
                            {
                                break;
                            }

                            // Fraction digits enter from the right. The ones typed so far (the
                            // last fractionDigits characters) are passed to ReplaceAt one position
                            // further left, then the new digit goes to the last position. For
                            // "12.05" with one digit typed, "5" goes to index 3 and the new digit
                            // to index 4.
                            if (fractionDigits > 0)
                            {
                                var fraction = result.Substring(result.Length - fractionDigits, fractionDigits);
                                result = result.ReplaceAt(result.Length - 1 - fractionDigits, fractionDigits, fraction);
                            }
                            result = result.ReplaceAt(result.Length - 1, 1, digit);                                                        

                            decimal value;
                            if (decimal.TryParse(result, out value))
                            {
                                // The edit is kept and counted only if it parses and stays within
                                // the remainder; otherwise Result and fractionDigits are
                                // unchanged.
                                if (value <= max)
                                {
                                    Result = result;

                                    fractionDigits++;
                                }
                            }
                        }
                        else
                        {
                            // A leading zero, as after CLEAR, is replaced by the first digit:
                            // "0.00" with 3 becomes ".00" and then "3.00".
                            if (result.Length > 0 && result[0].Equals('0'))
                            {
                                result = result.Remove(0, 1);
                                indexOfDecimalSeparator = 0;
                            }
                            // Without a separator, e.g. after BACK removed it, the digit is
                            // appended. Otherwise it goes just before the separator, so "3.00"
                            // with 4 gives "34.00".
                            if (indexOfDecimalSeparator < 0)
                                indexOfDecimalSeparator = result.Length;
                            result = result.Insert(indexOfDecimalSeparator, digit);
                            decimal value;
                            if (decimal.TryParse(result, out value))
                            {
                                // Input above the remainder is rejected. With max 110, the initial
                                // "110.00" plus 1 would be "1110.00" and is dropped, so the user
                                // has to CLEAR first.
                                if (value <= max)
                                {
                                    Result = result;
                                }
                            }
                        }
                    }

                    break;
            }
        }

        private void btnPay_Click(object sender, RoutedEventArgs e)
        {
            // If parsing fails, TryParse sets Amount to 0 and the window still closes with
            // Payment.
            decimal.TryParse(Result, out Amount);
            WindowStateLocal = EnumWindowState.Payment;
            Close();
        }

        private void GiftTabClick(object sender, RoutedEventArgs e)
        {
        }

        private void RedeemTabClick(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing is left to pay, so payment mode ends at once with Cancel before anything
            // else is loaded.
            if (max <= 0 && IsPayment)
            {
                WindowStateLocal = EnumWindowState.Cancel;
                Close();
                return;
            }

            // Rebuilds the voucher list from storage. Only entries of this order whose client
            // matches the current customer are shown, each restored from its stored UTF-8 JSON
            // with the sum and redemption ID saved alongside it.
            var vouchersInOrder = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(order.Id);
            if (vouchersInOrder == null)
                return;
            foreach (var item in vouchersInOrder.Where(cl => cl.Clients != null && cl.Clients.CustomerId == apiLoyaltyGetCustomerDetailsResponse.CustomerId))
            {
                var voucherResponse = JsonConvert.DeserializeObject<ApiVoucherGetResponse>(System.Text.Encoding.UTF8.GetString(item.VoucherData.ToArray()));
                AddToStackPanel(voucherResponse, item.VoucherSum, item.RedemptionID);
            }
        }

        private void BtnAdd_OnClick(object sender, RoutedEventArgs e)
        {
            // A limit of 0 or less disables the check. Otherwise it counts every voucher stored
            // for the order, whatever client it belongs to.
            if (Settings.Default.VouchersLimit > 0)
            {
                var orderVouchers = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(order.Id);
                if (orderVouchers != null && orderVouchers.Count() >= Settings.Default.VouchersLimit)
                {
                    var dialog = new ConfirmWindow(EnumConfirmWindowDialog.Ok)
                    {
                        Message = string.Format(global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_NoMoreVouchersInOneOrder, Settings.Default.VouchersLimit),
                        Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error
                    };
                    dialog.ShowDialog();
                    return;
                }
            }

            string resultVoucher = string.Empty;
            // Input goes through HandleInput, so if the keyboard throws, resultVoucher stays empty
            // and the method returns below.
            HandleInput(() =>
            {
                resultVoucher = vm.ShowKeyboard(global::Resto.Front.Api.DalneNix.Resources.Language.lblVoucher_MouseLeftButtonDown_EnterVoucherNumber, string.Empty, false, 30);
            });

            if (string.IsNullOrEmpty(resultVoucher))
            {
                return;
            }

            // A code already in storage is refused before any remote request is made.
            if (PluginHelpers.TallavanStorage.CheckVoucherExist(resultVoucher))
            {
                var dialog = new ConfirmWindow(EnumConfirmWindowDialog.Ok);
                dialog.Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error;
                dialog.Message = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_VoucherAlreadyRegistred;
                dialog.ShowDialog();
                return;
            }

            ApiVoucherGetResponse voucherResponse = uploader.VoucherGet(resultVoucher);
            // Acceptance needs a response, a true Response flag and an empty Redemptionerrors
            // list.
            if (voucherResponse != null && voucherResponse.Response && !voucherResponse.Redemptionerrors.Any())
            {
                if (voucherResponse.Voucher.CtcId == apiLoyaltyGetCustomerDetailsResponse.CustomerId)
                {
                    // In the order edit screen the voucher is only stored, without sum or
                    // redemption ID. Elsewhere the basket is redeemed now, and the returned
                    // discount and redemption ID are shown and stored.
                    if (Calling == EnumScreenType.OrderEditScreen)
                    {
                        AddToStackPanel(voucherResponse, null, null);
                        PluginHelpers.TallavanStorage.AddCustomerVoucher(order.Id, apiLoyaltyGetCustomerDetailsResponse, voucherResponse.Voucher.VoucherCode, voucherResponse, null);
                    }
                    else
                    {
                        var request = PluginHelpers.PrepareBasket(order.Id, resultVoucher, voucherResponse.Voucher.CtcId, uploader.LocationID);
                        var redeemAnswer = uploader.PostBasketRedeemBenefit(request);
                        if (redeemAnswer != null && redeemAnswer.Response)
                        {
                            AddToStackPanel(voucherResponse, redeemAnswer.DiscountItem.DiscountAmount, redeemAnswer.DiscountItem.RedemptionId);
                            PluginHelpers.TallavanStorage.AddCustomerVoucher(order.Id, apiLoyaltyGetCustomerDetailsResponse, voucherResponse.Voucher.VoucherCode, voucherResponse, redeemAnswer);
                        }
                        else
                        {
                            // Shows the redemption answer's errors, or the unknown-error text when
                            // there is no answer or it has no error list.
                            var dialog = new ConfirmWindow(EnumConfirmWindowDialog.Ok, voucherResponse)
                            {
                                Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error,
                                Message = string.Join(", ", redeemAnswer?.Error ?? new List<string>() { global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_UnknownError })
                            };
                            dialog.ShowDialog();
                        }
                    }
                }
                else
                {
                    // Tallavan will lose money on this, if we will allow to switch clients during operation
                    // Redeem operation from one client does not mean client can exchange money among others

                    var dialog = new ConfirmWindow(EnumConfirmWindowDialog.Ok, voucherResponse)
                    {
                        Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error,
                        Message = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_CanAddedJustClientVouchers
                    };
                    dialog.ShowDialog();
                }
            }
            else
            {
                // Builds the message in order: redemption errors, then the not-found text when
                // Error is null and Redemptionerrors is an empty list, then Error.
                string errorMessage = string.Empty;
                if (voucherResponse?.Redemptionerrors?.Any() == true)
                {
                    errorMessage += string.Join(", ", voucherResponse.Redemptionerrors);
                }
                if (voucherResponse?.Error == null && voucherResponse?.Redemptionerrors?.Any() == false)
                {
                    errorMessage += global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_VoucherNotFound;
                }
                if (voucherResponse?.Error != null)
                {
                    errorMessage += string.Join(", ", voucherResponse.Error);
                }
                var dialog = new ConfirmWindow(EnumConfirmWindowDialog.Ok, voucherResponse)
                {
                    Header = global::Resto.Front.Api.DalneNix.Resources.Language.BtnAdd_OnClick_Error,
                    Message = errorMessage
                };

                dialog.ShowDialog();
            }

            // Runs after every outcome past the input checks, success or error, so voucher sums
            // and max reflect what is stored; it also resets Result to the new remainder. The
            // early returns above skip it.
            PluginHelpers.RecalculateVoucherSum(order.Id, os);

            RecalculatePointSum();
        }

        /// <summary>
        /// Adds a button for the voucher showing its expiry, or the no-limit text, and a sum when
        /// one is given; clicking it asks for confirmation before removal.
        /// </summary>
        private void AddToStackPanel(ApiVoucherGetResponse result, decimal? sum, string redemptionId)
        {
            var voucher = WindowHelpers.CreateVoucherButton(uploader, result.Voucher.SmallImage, result.Voucher.VoucherCode, result.Voucher?.ExpiryDate?.ToString("dd-MM-yyyy HH:mm:ss") ?? global::Resto.Front.Api.DalneNix.Resources.Language.AddToStackPanel_WoLimit, sum);
            voucher.Click += (sV, eV) =>
            {
                var sendBtn = sV as Button;
                // Removal is offered only for buttons whose Tag is set, and the Tag text is what
                // RemoveVoucher receives.
                if (sendBtn.Tag != null)
                {
                    var dialog = new ConfirmWindow(EnumConfirmWindowDialog.YesNo)
                    {
                        Header = global::Resto.Front.Api.DalneNix.Resources.Language.AddToStackPanel_Warning, Message = string.Format(global::Resto.Front.Api.DalneNix.Resources.Language.AddToStackPanel_AreYouSureToDeleteVoucher0, result.Voucher.VoucherCode)
                    };
                    dialog.ShowDialog();
                    if (dialog.WindowStateLocal == EnumWindowState.Yes)
                    {
                        WindowHelpers.RemoveVoucher(order.Id, sendBtn.Tag.ToString(), uploader, os, stpVoucherList, voucher);
                        // Removing a voucher changes the remainder, so max and Result are
                        // recomputed.
                        RecalculatePointSum();
                    }
                }
            };

            stpVoucherList.Children.Add(voucher);
            
            // Voucher sums are recalculated after every added button, including each one
            // Window_Loaded restores.
            PluginHelpers.RecalculateVoucherSum(order.Id, os);
        }


        /// <summary>
        /// Switches to the payment tab, keeping the two header buttons' checked states exclusive.
        /// Outside payment mode only the active tab's header stays visible.
        /// </summary>
        private void btnPayHeader_Click(object sender, RoutedEventArgs e)
        {
            if (!IsPayment)
            {
                btnVouchers.Visibility = Visibility.Hidden;
                btnPayHeader.Visibility = Visibility.Visible;
            }

            btnPayHeader.IsChecked = true;
            btnVouchers.IsChecked = false;
            voucher_list.Visibility = Visibility.Hidden;
            grid_payment.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches to the voucher list, mirroring btnPayHeader_Click.
        /// </summary>
        private void btnVouchers_Click(object sender, RoutedEventArgs e)
        {
            if (!IsPayment)
            {
                btnVouchers.Visibility = Visibility.Visible;
                btnPayHeader.Visibility = Visibility.Hidden;
            }

            btnPayHeader.IsChecked = false;
            btnVouchers.IsChecked = true;
            voucher_list.Visibility = Visibility.Visible;
            grid_payment.Visibility = Visibility.Hidden;
        }


        private void btnPayHeader_Checked(object sender, RoutedEventArgs e)
        {
        }
    }
}
