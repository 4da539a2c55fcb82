/*
 * Drives the plugin through one scripted cashier action per test and checks the effects in three
 * places: the host's orders, payments, popups and buttons, the plugin's local storage, and the
 * loyalty server's recorded state. Most tests get a new order from the fixture and may seed
 * storage with a member voucher, a free voucher or a gift card balance. They then press a button,
 * navigate, add or delete a payment, or close the order. Dialog answers are queued on the view
 * manager before the action that shows the dialog. Counts of choosers, questions, messages or
 * tokens are taken first, so only new entries are checked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Resto.Front.Api.DalneNix.PaymentProcessors;
using Resto.Front.Api.DalneNix.Resources;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.StandIn;
using TallavanServer;
using Xunit;

namespace Resto.Front.Api.DalneNix.Tests
{
    /// <summary>
    /// One short test a job, acting as the cashier through the stand-in host.
    /// </summary>
    [Collection("plugin")]
    public class JobTests
    {
        /// <summary>
        /// Contact id of the member used for every member voucher, points reservation and sent
        /// transaction here; the tests read this contact from the server, so the server's seed has
        /// to contain it.
        /// </summary>
        private const long Alice = 1001;
        /// <summary>
        /// Passed in by xUnit; because the class is in the "plugin" collection, xUnit runs these
        /// tests one at a time with the other tests of that collection rather than in parallel.
        /// </summary>
        private readonly PluginFixture f;
        private StandInHost Host => f.Host;
        private ScriptedViewManager Vm => f.Host.ViewManager;

        public JobTests(PluginFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Static, so every test reads and writes the same local database; the tests keep their
        /// data apart by querying with each order's own id.
        /// </summary>
        private static Sql.TallavanContext Storage => PluginHelpers.TallavanStorage;

        /// <summary>
        /// Attaches the member to the order and stores the voucher, as the member window does.
        /// </summary>
        private void AddMemberVoucher(IOrder order, string voucherCode)
        {
            // The member details are fetched from the server, so the order gets the member exactly
            // as the server returns it; the voucher row then stores both that member and the
            // voucher data fetched for the code.
            var member = f.Uploader.GetCustomerDetail(new ApiLoyaltyGetCustomerDetailsRequest(Alice));
            order.AddGuestInOrder(member);
            Storage.AddCustomerVoucher(order.Id, member, voucherCode, f.Uploader.VoucherGet(voucherCode), null);
        }

        [Fact]
        public void Start_RegistersEverythingAndConnects()
        {
            // The plugin's start is expected to fail because PresentationFramework, the WPF
            // assembly, cannot be found in this process; the remaining asserts show that payment
            // systems, buttons, login and both database files were set up despite that failure.
            Assert.IsType<FileNotFoundException>(f.StartFailure);
            Assert.Contains("PresentationFramework", f.StartFailure.Message);
            // Sorted before comparing, so the order in which the three payment systems were
            // registered does not matter.
            Assert.Equal(new[] { "TallavanDiscount", "TallavanGiftCard", "TallavanPayment" }, Host.RegisteredPaymentSystems.OrderBy(k => k));
            Assert.Equal(new[] { PluginHelpers.FrontName }, Host.OrderEditScreenButtons);
            Assert.Equal(new[] { PluginHelpers.FrontName }, Host.PaymentScreenButtons);
            Assert.Equal(new[] { "Tallavan : Load products", "Tallavan : Reconnect" }, Host.PluginsMenuButtons);
            Assert.Contains(Host.Messages, m => m.Message == Language.TallavanUploader_Login_ConnectionEstablished);
            Assert.Equal("1207", f.Uploader.LocationID);
            Assert.DoesNotContain(Host.Log.Entries, e => e.Text.Contains("not configured"));
            Assert.True(File.Exists(Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "Tallavan.sdf")));
            Assert.True(File.Exists(Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "Queue.sdf")));
        }

        [Fact]
        public void GuestCheckIn_ChooserLeadsToTheMemberWindow()
        {
            var order = f.NewOrder();
            // The answer is queued before the press, so the chooser the button opens picks guest
            // check-in without input.
            Vm.AnswerChooser(Language.PluginMenu_GuestCheckIn);
            // Record.Exception returns the exception instead of failing the test, so its message
            // can be checked below.
            var e = Record.Exception(() => Host.PressOrderEditScreenButton(PluginHelpers.FrontName, order));

            Assert.Equal(Language.AddButtonToOrderEditScreen_DoAction, Vm.ChooserTitles.Last());
            // The member lookup and its window share one method, which WPF stops here.
            Assert.Contains("PresentationFramework", e.Message);
            // MenuHelper in the message places the failure inside the menu code, after the chooser
            // shown above has returned.
            Assert.Contains(nameof(MenuHelper), e.Message);
        }

        [Fact]
        public void Vouchers_ChooserLeadsToTheVoucherWindow()
        {
            var order = f.NewOrder();
            Vm.AnswerChooser(Language.PluginMenu_VouchersAction);
            var e = Record.Exception(() => Host.PressOrderEditScreenButton(PluginHelpers.FrontName, order));

            Assert.Contains("PresentationFramework", e.Message);
            Assert.Contains(nameof(MenuHelper), e.Message);

            // A voucher image that could not be fetched leaves no file, so the next window tries again.
            Assert.False(File.Exists(f.Uploader.DownloadImage(f.Server.BaseUrl + "images/none.png", "NOIMAGE")));
        }

        [Fact]
        public void PaymentScreenButton_RefusesAnOrderWithAnotherDiscount()
        {
            var order = f.NewOrder();
            Host.AddDiscount(order, "Happy hour", 2m);
            // Taken before the press, so the final assert proves that no chooser was shown once
            // the other discount was found.
            var chooserCount = Vm.ChooserTitles.Count;

            Host.PressPaymentScreenButton(PluginHelpers.FrontName, order);

            Assert.EndsWith(Language.TallavanLoyalty_AddButtonToPaymentScreen_OrderHadOtherDiscount, Vm.ErrorPopups.Last());
            Assert.Equal(chooserCount, Vm.ChooserTitles.Count);
        }

        [Fact]
        public void LoadProducts_UploadsTheGroupTreeAndThisTerminalsProducts()
        {
            Host.PressPluginsMenuButton("Tallavan : Load products");

            var groups = f.Server.ProductGroups;
            // Products are linked to the group ids the upload created on the server: C1 to the
            // drinks group, B1 to the food group, while L1 must not be sent at all.
            Assert.Contains(groups, g => g.GroupName == "Highest level group");
            var drinks = groups.Single(g => g.GroupName == "(2) Drinks");
            var products = f.Server.Products;
            Assert.Equal(drinks.GroupId, products.Single(p => p.ProductCode == "C1").GroupId);
            Assert.Equal(groups.Single(g => g.GroupName == "(1) Food").GroupId, products.Single(p => p.ProductCode == "B1").GroupId);
            Assert.DoesNotContain(products, p => p.ProductCode == "L1");

            // A second load finds the groups instead of creating them again.
            Host.PressPluginsMenuButton("Tallavan : Load products");
            // groups was read before the second press, so an equal count means no group was
            // created a second time.
            Assert.Equal(groups.Count, f.Server.ProductGroups.Count);
        }

        [Fact]
        public void Reconnect_LogsInAgain()
        {
            // Both counts are taken first, so the asserts see exactly one new token and exactly
            // one new message from the reconnect.
            var tokens = f.Server.IssuedTokenCount;
            var messages = Host.Messages.Count;

            Host.PressPluginsMenuButton("Tallavan : Reconnect");

            Assert.Equal(tokens + 1, f.Server.IssuedTokenCount);
            Assert.Equal(Language.TallavanUploader_Login_ConnectionEstablished, Host.Messages.Skip(messages).Single().Message);
        }

        [Fact]
        public void NavigatingToPayment_RedeemsVouchersAndSetsTheDiscountPayment()
        {
            var order = f.NewOrder();
            AddMemberVoucher(order, "MV10ALICE");
            // The gift card balance is stored beforehand to show that going to payment removes it.
            Storage.AddGiftCardBalance(order.Id, "6001000000000011", 50m);

            Assert.True(Host.NavigateToPaymentScreen(order));

            var voucher = Storage.GetAllVouchersInOrder(order.Id).Single();
            // MV10ALICE gives a voucher sum of 10, and the plugin adds a TallavanDiscount payment
            // of the same 10 to the order.
            Assert.Equal(10m, voucher.VoucherSum);
            // The redemption stays Pending after navigation; closing the order is what confirms
            // it.
            Assert.Equal(RedemptionStatus.Pending, f.Server.Redemptions.Single(r => r.RedemptionId == voucher.RedemptionID).Status);
            Assert.Equal(10m, order.Payments.Single(p => p.Type.Id == TallavanDiscountProcessor.PaymentType.Id).Sum);
            Assert.Empty(Storage.GetGiftCardsInOrder(order.Id));

            // Going there again reverts the first redemption and redeems anew.
            var first = voucher.RedemptionID;
            Assert.True(Host.NavigateToPaymentScreen(order));
            Assert.Equal(RedemptionStatus.Reverted, f.Server.Redemptions.Single(r => r.RedemptionId == first).Status);
            Assert.NotEqual(first, Storage.GetAllVouchersInOrder(order.Id).Single().RedemptionID);
        }

        [Fact]
        public void NavigatingToPayment_DeletesARefusedVoucherAndCancels()
        {
            var order = f.NewOrder();
            // The server refuses FREEOLD when it is redeemed, which makes NavigateToPaymentScreen
            // return false, removes the voucher row and names the code in an error popup.
            Storage.AddFreeVoucher(order.Id, "FREEOLD", f.Uploader.VoucherGet("FREEOLD"), null);

            Assert.False(Host.NavigateToPaymentScreen(order));

            Assert.Empty(Storage.GetAllVouchersInOrder(order.Id));
            Assert.Contains("FREEOLD", Vm.ErrorPopups.Last());
            Assert.Empty(order.Payments);
        }

        [Fact]
        public void OrderEditScreenShownAgain_CancelsThePointsReservation()
        {
            var order = f.NewOrder();
            AddMemberVoucher(order, "MV15ALICE");
            // Reserves 5 currency units worth of points for the member and stores the returned
            // code on the order.
            var code = f.Uploader.PostApiLoyaltyReservePointsByAmount(Alice, 5m, order).reservationCode.Value;
            order.AddPointsReservationCodeToOrder(Alice, code);

            // Showing the order edit screen again cancels that reservation on the server and
            // resets the order's stored code to 0.
            Host.ShowOrderEditScreen(order);

            Assert.Equal(ReservationStatus.Cancelled, f.Server.Reservations.Single(r => r.Code == code).Status);
            Assert.Equal(0, order.GetPointsReservationCodeFromOrder(Alice));
        }

        [Fact]
        public void CafeSessionClosing_CleansLocalData()
        {
            var order = f.NewOrder();
            AddMemberVoucher(order, "MV15ALICE");
            Storage.AddGiftCardBalance(order.Id, "6001000000000011", 50m);

            // Closing the cafe session clears the order's voucher rows, gift card balances and
            // stored client.
            Host.CloseCafeSession();

            Assert.Empty(Storage.GetAllVouchersInOrder(order.Id));
            Assert.Empty(Storage.GetGiftCardsInOrder(order.Id));
            Assert.Null(Storage.GetClient(order.Id));
        }

        [Fact]
        public void ChequePrinting_AddsMaskedGiftCardBalances()
        {
            var order = f.NewOrder();
            // With no gift card rows for the order, nothing is printed after the cheque.
            Assert.Null(Host.PrintCheque(order.Id).Single().AfterCheque);

            Storage.AddGiftCardBalance(order.Id, "6001000000000011", 37.5m);
            var after = Host.PrintCheque(order.Id).Single().AfterCheque.ToString();

            // The 16-digit number keeps its first 4 and last 3 digits with the 9 between masked:
            // 6001, nine stars, 011.
            Assert.Contains("6001*********011", after);
            // 37.5 is printed with two decimals.
            Assert.Contains("37.50", after);
        }

        [Fact]
        public void DiscountPayment_PayConfirmsReturnReverts()
        {
            var order = f.NewOrder();
            Storage.AddFreeVoucher(order.Id, "FREE5", f.Uploader.VoucherGet("FREE5"), null);
            Assert.True(Host.NavigateToPaymentScreen(order));
            var redemption = Storage.GetAllVouchersInOrder(order.Id).Single().RedemptionID;
            // Cash covers all but 5, leaving exactly the 5 that the FREE5 voucher pays.
            Host.AddPayment(order, "Cash", order.ResultSum - 5m);

            // A confirmation that fails is tried again on yes, and the payment stops on no.
            var asked = Vm.YesNoQuestions.Count;
            // One yes is queued: the first failed confirmation is retried, the retry fails again
            // while the service is down, a second question follows, and the close throws
            // PaymentActionFailedException with the redemption still Pending.
            Vm.AnswerYesNo(true);
            f.WhileServiceIsDown(() => Assert.Throws<PaymentActionFailedException>(() => Host.CloseOrder(order)));
            Assert.Equal(2, Vm.YesNoQuestions.Skip(asked).Count(q => q.Message == Language.Pay_NotAllVouchersRedeemRepeat));
            Assert.Equal(RedemptionStatus.Pending, f.Server.Redemptions.Single(r => r.RedemptionId == redemption).Status);

            // With the service reachable again, the close confirms the redemption and marks the
            // stored voucher as redeemed.
            Host.CloseOrder(order);
            Assert.True(Storage.GetAllVouchersInOrder(order.Id).Single().Redeem);
            Assert.Equal(RedemptionStatus.Confirmed, f.Server.Redemptions.Single(r => r.RedemptionId == redemption).Status);

            // Returning the discount payment after the close reverts the confirmed redemption and
            // deletes the voucher row.
            Host.ReturnPayment(order, order.Payments.Single(p => p.Type.Id == TallavanDiscountProcessor.PaymentType.Id));
            Assert.Equal(RedemptionStatus.Reverted, f.Server.Redemptions.Single(r => r.RedemptionId == redemption).Status);
            Assert.Empty(Storage.GetAllVouchersInOrder(order.Id));
        }

        [Fact]
        public void DiscountPayment_DeletingRevertsAndManualUseIsRefused()
        {
            var order = f.NewOrder();
            Storage.AddFreeVoucher(order.Id, "FREE20PC", f.Uploader.VoucherGet("FREE20PC"), null);
            Assert.True(Host.NavigateToPaymentScreen(order));
            var redemption = Storage.GetAllVouchersInOrder(order.Id).Single().RedemptionID;

            // The discount payment is the only payment, so deleting it reverts the pending
            // redemption and removes the voucher row.
            Host.DeletePayment(order, order.Payments.Single());

            Assert.Equal(RedemptionStatus.Reverted, f.Server.Redemptions.Single(r => r.RedemptionId == redemption).Status);
            Assert.Empty(Storage.GetAllVouchersInOrder(order.Id));
            // The discount payment type cannot be added by hand; the processor throws
            // NotImplementedException.
            Assert.Throws<NotImplementedException>(() => Host.AddPayment(order, "TallavanDiscount", 1m));
        }

        [Fact]
        public void GiftCardPayment_CapsWithdrawsAndRefunds()
        {
            var order = f.NewOrder();
            // The card number is queued for the card prompt that adding the payment shows.
            Vm.AnswerCard("6001000000000029");

            var item = Host.AddPayment(order, "TallavanGiftCard", order.ResultSum);

            // The whole order sum is asked for, but the payment is capped at 12.34, the card's
            // balance, which is also stored as its local balance.
            Assert.Equal(12.34m, item.Sum);
            Assert.Contains("6001000000000029", Vm.ClosePopups.Last().Message);
            Assert.Equal(12.34m, Storage.GetGiftCardsInOrder(order.Id).Single().Balance);

            // A second card only covers what the first one leaves.
            Vm.AnswerCard("6001000000000011");
            // The second card is also asked for the whole sum but gets only what the first card
            // leaves, ResultSum minus 12.34.
            var second = Host.AddPayment(order, "TallavanGiftCard", order.ResultSum);
            Assert.Equal(order.ResultSum - 12.34m, second.Sum);
            Host.DeletePayment(order, second);

            Host.AddPayment(order, "Cash", order.ResultSum - 12.34m);
            // Closing withdraws 12.34 from the first card, so its server cash balance and its
            // local balance both drop to 0; the return below refunds both back to 12.34.
            Host.CloseOrder(order);
            Assert.Equal(0m, f.Server.GetGiftCard("6001000000000029").CashBalance);
            Assert.Equal(0m, Storage.GetGiftCardsInOrder(order.Id).Single().Balance);

            Host.ReturnPayment(order, item);
            Assert.Equal(12.34m, f.Server.GetGiftCard("6001000000000029").CashBalance);
            Assert.Equal(12.34m, Storage.GetGiftCardsInOrder(order.Id).Single().Balance);
        }

        [Fact]
        public void PointsPayment_ReservesAndCancelsOnDeleteAndReturn()
        {
            var processor = f.Field<TallavanPaymentProcessor>("_tallavanPaymentProcessor");
            var order = f.NewOrder();
            AddMemberVoucher(order, "MV15ALICE");
            // The balance before any reservation, compared after the first reservation and again
            // after the final return.
            var points = f.Server.GetContact(Alice).PointsBalance;

            // What the member window hands on when it closes with Pay.
            StandInPaymentItem AddPoints(decimal amount)
            {
                // The item starts with a sum of 0; the processor's OnPaymentAdded sets the sum
                // from the PointsPay amount and reserves the points.
                var item = (StandInPaymentItem)((IOperationService)Host).AddExternalPaymentItem(0m, false, null, null,
                    TallavanPaymentProcessor.PaymentType, order, ((IOperationService)Host).GetCredentials());
                item.Context.SetCustomData(new PointsPay { Amount = amount });
                processor.OnPaymentAdded(order, item, null, Host, null, Vm, item.Context);
                return item;
            }

            var added = AddPoints(5m);
            var code = order.GetPointsReservationCodeFromOrder(Alice);
            // Paying 5 reserves 50 points, so the server converts at 10 points per currency unit
            // here.
            Assert.Equal(5m, added.Sum);
            Assert.Equal(points - 50, f.Server.GetContact(Alice).PointsBalance);

            // Deleting the payment cancels the reservation and clears the order's code to 0.
            Host.DeletePayment(order, added);
            Assert.Equal(ReservationStatus.Cancelled, f.Server.Reservations.Single(r => r.Code == code).Status);
            Assert.Equal(0, order.GetPointsReservationCodeFromOrder(Alice));

            var paid = AddPoints(4m);
            code = order.GetPointsReservationCodeFromOrder(Alice);
            Host.AddPayment(order, "Cash", order.ResultSum - 4m);
            Host.CloseOrder(order);
            // Returning the paid points after the close cancels the reservation, bringing the
            // contact's balance back to where it started.
            Host.ReturnPayment(order, paid);
            Assert.Equal(ReservationStatus.Cancelled, f.Server.Reservations.Single(r => r.Code == code).Status);
            Assert.Equal(points, f.Server.GetContact(Alice).PointsBalance);
        }

        [Fact]
        public void ClosedOrder_IsQueuedAndSentByTheTimer()
        {
            // The "Take Away" order type is sent as "Collection".
            var order = f.NewOrder("Take Away");
            AddMemberVoucher(order, "MV15ALICE");
            Host.AddPayment(order, "Card", order.ResultSum);
            // An entry counts as this order's when its data, decoded as UTF-8, contains the order
            // id.
            bool Queued() => PluginHelpers.QueueStorage.GetQueue().Any(q => System.Text.Encoding.UTF8.GetString(q.Data.ToArray()).Contains(order.Id.ToString()));

            Host.CloseOrder(order);

            // Closing only queues the transaction; it reaches the server later.
            Assert.True(Queued());
            // While the service cannot be reached, the transaction stays queued.
            f.WhileServiceIsDown(() =>
            {
                f.SendQueue();
                Assert.True(Queued());
            });
            RecordedTransaction sent = null;
            // Polls up to 40 times 500 ms, about 20 seconds, for the timer to deliver the
            // transaction.
            for (var i = 0; i < 40 && sent == null; i++)
            {
                Thread.Sleep(500);
                sent = f.Server.Transactions.SingleOrDefault(t => t.ExternalId == order.Id.ToString());
            }
            Assert.NotNull(sent);
            Assert.Equal(Alice, sent.CustomerId);
            Assert.Equal("Collection", sent.OrderType);
            Assert.Equal("Card", sent.Payments.Single().PaymentMethod);
            // Gives the sender time to remove the entry after a successful send before the queue
            // is checked.
            Thread.Sleep(500);
            Assert.False(Queued());
        }

        [Fact]
        public void CultureChange_FollowsTheTerminal()
        {
            // Saves all four culture settings so the finally block can restore them; otherwise
            // later tests in this process would run under de-DE and fr-FR.
            var before = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture, CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
            try
            {
                // Two different cultures show that the formatting and UI cultures are passed on
                // separately.
                Host.SetCulture(new CultureInfo("de-DE"), new CultureInfo("fr-FR"));

                Assert.Equal("de-DE", CultureInfo.DefaultThreadCurrentCulture.Name);
                Assert.Equal("fr-FR", CultureInfo.DefaultThreadCurrentUICulture.Name);
            }
            finally
            {
                CultureInfo.CurrentCulture = before.Item1;
                CultureInfo.CurrentUICulture = before.Item2;
                CultureInfo.DefaultThreadCurrentCulture = before.Item3;
                CultureInfo.DefaultThreadCurrentUICulture = before.Item4;
            }
        }
    }
}
