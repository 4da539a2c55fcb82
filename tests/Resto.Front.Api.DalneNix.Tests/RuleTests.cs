/*
 * Checks the plug-in's rules one by one against the shared PluginFixture: member lookups, voucher,
 * gift-card and points refusals, token renewal, queue expiry, storage reopening, discounts, basket
 * building, settings parsing and masking. All tests in the "plugin" collection share one fixture,
 * and with parallel runs disabled in the assembly they run one at a time over the same server,
 * host, static settings and storage. Tests that change Settings.Default put the shared values back
 * in a finally block. Internals are reached through the fixture's reflection helpers rather than
 * through the host's own flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Resto.Front.Api.DalneNix.PaymentProcessors;
using Resto.Front.Api.DalneNix.Properties;
using Resto.Front.Api.DalneNix.Resources;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.StandIn;
using Xunit;

namespace Resto.Front.Api.DalneNix.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    [Collection("plugin")]
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds the fixture once for the collection and passes it to each test class
        /// instance through the constructor.
        /// </summary>
        private readonly PluginFixture f;
        private StandInHost Host => f.Host;
        private ScriptedViewManager Vm => f.Host.ViewManager;
        /// <summary>
        /// Static, so rows added by one test stay for the rest of the run; tests work on fresh
        /// orders and their own card and voucher codes to avoid clashes.
        /// </summary>
        private static Sql.TallavanContext Storage => PluginHelpers.TallavanStorage;

        public RuleTests(PluginFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void Start_ReportsEachMissingPaymentTypeAndNamesEachProcessor()
        {
            // Logged while the fixture constructed the plug-in, before its constructor stopped in
            // WPF.
            Assert.Contains(Host.Log.Entries, e => e.Text == "Discount processor 'Tallavan Discount': has registered.");

            // A second domain gets its own statics, so a second plug-in can start there without
            // touching the fixture's settings, storage or host.
            var domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The callback below is static and captures nothing, so the endpoint goes in and
                // the warnings come out as domain data.
                domain.SetData("endpoint", f.Server.BaseUrl);
                domain.DoCallBack(StartWithoutDiscountType);
                // Exactly one warning is expected, naming the payment type that the inner host
                // lacks.
                Assert.Equal(new[] { "TallavanDiscount payment type not configured" }, (string[])domain.GetData("warnings"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the new domain, where Settings.Default starts from its defaults, so the
        /// endpoint and TriedCount are set again here.
        /// </summary>
        private static void StartWithoutDiscountType()
        {
            Settings.Default["EndPoint"] = (string)AppDomain.CurrentDomain.GetData("endpoint");
            Settings.Default["TriedCount"] = 1;
            var host = new StandInHost(Path.Combine(Path.GetTempPath(), "tallavan-start-" + Guid.NewGuid().ToString("N")), null, StandInHost.PaymentSystemDiscount);
            // The constructor is expected to throw this; the warnings it logged before that are
            // what the test checks.
            Assert.Throws<FileNotFoundException>(() => new TallavanLoyalty());
            AppDomain.CurrentDomain.SetData("warnings", host.Log.Entries.Where(e => e.Level == "Warn").Select(e => e.Text).ToArray());
        }

        [Fact]
        public void MemberLookups_ByPhoneEmailAndMemberNumber()
        {
            var u = f.Uploader;
            Assert.Equal(1001, u.GetContactBy(EnumTallavanCommands.ApiContactGetContactIDsByMobilePhone, "MobilePhone", "447700900101"));
            Assert.Equal(1001, u.GetContactBy(EnumTallavanCommands.ApiContactGetContactIDsByEmail, "Email", "alice.walker@mail.example"));
            Assert.Equal(1002, u.FindMemberNumber(EnumTallavanCommands.ApiContactFindContactByMemberNumber, "MemberNumber", "200002"));
            Assert.Equal(0, u.GetContactBy(EnumTallavanCommands.ApiContactGetContactIDsByMobilePhone, "MobilePhone", "440000000000"));
            Assert.Equal(0, u.FindMemberNumber(EnumTallavanCommands.ApiContactFindContactByMemberNumber, "MemberNumber", "999"));
            // An unknown customer id gives null instead of a details object.
            Assert.Null(u.GetCustomerDetail(new ApiLoyaltyGetCustomerDetailsRequest(999)));
            Assert.Equal("Alice", u.GetCustomerDetail(new ApiLoyaltyGetCustomerDetailsRequest(1001)).Firstname);
            Assert.True("a.b@c.example".IsValidEmail());
            Assert.False("+447700900101".IsValidEmail());
            // Empty and null input return false rather than throwing.
            Assert.False("".IsValidEmail());
            Assert.False(((string)null).IsValidEmail());
        }

        [Fact]
        public void VoucherRedemption_RefusesRedeemedAndOtherMembersVouchers()
        {
            var order = f.NewOrder();
            // Both redemptions are asked for as member 1002: the first voucher was already
            // redeemed, the second belongs to another member.
            var used = f.Uploader.PostBasketRedeemBenefit(PluginHelpers.PrepareBasket(order.Id, "MV10BOBUSED", 1002));
            var otherMember = f.Uploader.PostBasketRedeemBenefit(PluginHelpers.PrepareBasket(order.Id, "MV15ALICE", 1002));

            Assert.False(used.Response);
            Assert.NotEmpty(used.Error);
            Assert.False(otherMember.Response);
            // The voucher lookup itself reports the redemption errors for the used voucher.
            Assert.NotEmpty(f.Uploader.VoucherGet("MV10BOBUSED").Redemptionerrors);
        }

        [Fact]
        public void GiftCard_EmptyUnknownAndDuplicateCardsAreRefused()
        {
            var order = f.NewOrder();
            // Scripts the keyboard answer that the gift-card processor asks for; this card exists
            // but has no balance.
            Vm.AnswerKeyboard("6001000000000037");
            Assert.Throws<PaymentActionCancelledException>(() => Host.AddPayment(order, "TallavanGiftCard", 5m));
            Assert.EndsWith(string.Format(Language.OnPaymentAdded_CardBalanseIsNull, "6001000000000037"), Vm.ErrorPopups.Last());

            // An unknown card is refused with a popup that starts with the processor's name, and
            // neither attempt leaves a payment on the order.
            Vm.AnswerKeyboard("6001999999999999");
            Assert.Throws<PaymentActionCancelledException>(() => Host.AddPayment(order, "TallavanGiftCard", 5m));
            Assert.StartsWith(TallavanGiftCardProcessor.name, Vm.ErrorPopups.Last());
            Assert.Empty(order.Payments);

            // The card is first recorded against the order, so entering it again, here by barcode,
            // hits the already-in-order check.
            Storage.AddGiftCardBalance(order.Id, "6001000000000011", 50m);
            Vm.AnswerBarcode("6001000000000011");
            Assert.Throws<PaymentActionCancelledException>(() => Host.AddPayment(order, "TallavanGiftCard", 5m));
            Assert.EndsWith(string.Format(Language.CollectData_CardExistInOrder, "6001000000000011"), Vm.ErrorPopups.Last());
        }

        [Fact]
        public void PointsPayment_NeedsAMemberAndABalance()
        {
            var order = f.NewOrder();
            // The order has no guest yet, so the points payment is cancelled with the
            // user-not-found popup.
            Assert.Throws<PaymentActionCancelledException>(() => Host.AddPayment(order, "TallavanPayment", 1m));
            Assert.EndsWith(Language.CollectData_ErrorUserNotFoundPaymentCanceled, Vm.ErrorPopups.Last());

            var processor = f.Field<TallavanPaymentProcessor>("_tallavanPaymentProcessor");
            order.AddGuestInOrder(f.Uploader.GetCustomerDetail(new ApiLoyaltyGetCustomerDetailsRequest(1002)));
            // The item is added through IOperationService and OnPaymentAdded is called by hand, so
            // the 1000-point request reaches the processor's balance check directly for member
            // 1002.
            var item = (StandInPaymentItem)((IOperationService)Host).AddExternalPaymentItem(0m, false, null, null,
                TallavanPaymentProcessor.PaymentType, order, ((IOperationService)Host).GetCredentials());
            item.Context.SetCustomData(new PointsPay { Amount = 1000m });

            Assert.Throws<PaymentActionCancelledException>(() => processor.OnPaymentAdded(order, item, null, Host, null, Vm, item.Context));
            Assert.Empty(order.Payments);
            // No points reservation was stored for the member after the refusal.
            Assert.Equal(0, order.GetPointsReservationCodeFromOrder(1002));
        }

        [Fact]
        public void DirectRequest_RenewsAnExpiredTokenAndGivesNullWithoutAnswer()
        {
            var tokens = f.Server.IssuedTokenCount;
            f.ExpireToken();
            Assert.Equal(120m, f.Uploader.GetBalance(1001));
            Assert.Equal(tokens + 1, f.Server.IssuedTokenCount);

            // With the service stopped the lookup gives null rather than throwing; the server
            // restarts on the same port so later tests still reach it.
            f.WhileServiceIsDown(() => Assert.Null(f.Uploader.GetGiftCard("6001000000000011")));
        }

        [Fact]
        public void Queue_DropsAnUnansweredItemAfterMaxLiveTime()
        {
            var request = new ApiTransactionPostRequest { ExternalId = Guid.NewGuid().ToString() };
            // Each queue entry's bytes are read as UTF-8 and searched for this request's unique
            // ExternalId, so other entries in the shared queue never match.
            bool Queued() => PluginHelpers.QueueStorage.GetQueue().Any(q => System.Text.Encoding.UTF8.GetString(q.Data.ToArray()).Contains(request.ExternalId));
            try
            {
                // No login, so no answer at all.
                Settings.Default["Password"] = "wrong";
                // With a wrong password and an expired token the login fails, so the pass gets no
                // answer and the item stays queued.
                f.ExpireToken();
                PluginHelpers.QueueStorage.AddToQueue(request);
                f.SendQueue();
                Assert.True(Queued());

                // A zero limit makes the item's age exceed it on the next pass, so it is deleted
                // and the timeout message logged.
                Settings.Default["MaxLiveTime"] = 0d;
                f.SendQueue();
                Assert.False(Queued());
                Assert.Contains(Host.Log.Entries, e => e.Text.Contains("Operation has been deleted by timeout."));
            }
            finally
            {
                Settings.Default["Password"] = "PASSWORD_PLACEHOLDER";
                Settings.Default["MaxLiveTime"] = 3d;
            }
            // The service never received the dropped transaction.
            Assert.DoesNotContain(f.Server.Transactions, t => t.ExternalId == request.ExternalId);
        }

        [Fact]
        public void Storage_SurvivesASecondStartOnTheSameFiles()
        {
            var order = f.NewOrder();
            Storage.AddGiftCardBalance(order.Id, "6001000000000029", 12.34m);
            // The update lowers the stored balance: 12.34 - 2 = 10.34.
            Storage.UpdateGiftCardBalance(order.Id, "6001000000000029", 2m);
            Storage.AddFreeVoucher(order.Id, "FREE5", f.Uploader.VoucherGet("FREE5"), null);

            // Opens the existing database files again; the rows written above must still be there.
            Sql.TallavanContext.CreateDB();
            Sql.QueueContext.CreateDB();

            Assert.Equal(10.34m, Storage.GetGiftCardsInOrder(order.Id).Single().Balance);
            var voucher = Storage.GetAllVouchersInOrder(order.Id).Single();
            Assert.Null(voucher.Clients);
            // The voucher is stored as the UTF-8 JSON of the whole voucher response.
            Assert.Equal("FREE5", JsonConvert.DeserializeObject<ApiVoucherGetResponse>(System.Text.Encoding.UTF8.GetString(voucher.VoucherData.ToArray())).Voucher.VoucherCode);
            Assert.True(Storage.CheckVoucherExist("FREE5"));
            // Removes the voucher so that later existence checks start without it.
            Storage.DeleteVoucher(order.Id, "FREE5");
        }

        [Fact]
        public void Discounts_OtherDiscountsAndServiceCharges()
        {
            var order = f.NewOrder();
            var burger = order.Items.First();
            // A negative discount named as a service charge in settings is not counted as another
            // discount, and its sum is reported as positive: 1.5 in total and 1.5 on the burger.
            Host.AddDiscount(order, "Service charge", -1.5m, new Dictionary<Guid, decimal> { { burger.Id, -1.5m } });
            Assert.False(order.GetOtherDiscounts());
            var (byItem, total) = order.GetServiceChargeSum();
            Assert.Equal(1.5m, total);
            Assert.Equal(1.5m, byItem[burger.Id]);

            try
            {
                Settings.Default["ServiceCharges"] = new StringCollection { "Tips", "Service charge" };
                Assert.False(order.GetOtherDiscounts());
            }
            finally
            {
                Settings.Default["ServiceCharges"] = new StringCollection { "Service charge" };
            }

            // A name not in the ServiceCharges list counts as another discount.
            Host.AddDiscount(order, "Happy hour", 2m);
            Assert.True(order.GetOtherDiscounts());
            // An order without service charges gives a null total.
            Assert.Null(f.NewOrder().GetServiceChargeSum().Item2);
        }

        [Fact]
        public void Baskets_ModifiersCompoundHalvesAndDeletedItems()
        {
            var order = f.NewOrder();
            Host.AddCompoundItem(order, f.Burger);
            Host.AddCompoundItem(order, f.Burger, f.Cola);
            // Items[1] is the cola, so the basket keeps the first burger, the whole compound
            // burger and the two halves of the split one.
            Host.DeleteItem(order, order.Items[1]);

            // A whole compound item counts as one portion, each half of a split one as half.
            var basket = order.PrepareIOrderToBasket();
            Assert.Equal(new[] { "B1", "B1", "B1", "C1" }, basket.BasketItems.Select(i => i.ProductCode));
            // The two cheese on the first burger become one modifier line with quantity 2.
            Assert.Equal(2m, basket.BasketItems[0].ModifierItems.Single().Quantity);
            Assert.Equal(new[] { 1m, 0.5m, 0.5m }, basket.BasketItems.Skip(1).Select(i => i.Quantity));
            Assert.Equal(10m, basket.BasketItems[1].TotalAmount);

            // The redemption basket lists each modifier as its own line after its parent, and
            // every line carries the member id.
            var redeem = PluginHelpers.PrepareBasket(order.Id, "FREE5", 1001);
            Assert.Equal(new[] { "B1", "M1", "B1", "B1", "C1" }, redeem.Basket.BasketItems.Select(i => i.ProductCode));
            Assert.Equal(new[] { 1m, 0.5m, 0.5m }, redeem.Basket.BasketItems.Skip(2).Select(i => i.Quantity));
            Assert.All(redeem.Basket.BasketItems, i => Assert.Equal(1001, i.CustomerId));
        }

        [Fact]
        public void Settings_TypeListsAndEnumParsing()
        {
            // FillTypes is private and generic, so it is reached by reflection. Each line reads
            // "name, type" with trimming. The repeated "Eat In" is dropped, an unknown or missing
            // type takes the default Collection, and a line with three parts is left out.
            var fill = typeof(PluginHelpers).GetMethod("FillTypes", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(EnumOrderTypes));
            var lines = new StringCollection { "Eat In, InStore", "Eat In,Delivery", "Phone,Bogus", "Kiosk", "A,B,C" };
            var types = (List<Types<EnumOrderTypes>>)fill.Invoke(null, new object[] { lines, EnumOrderTypes.Collection });
            Assert.Equal(new[] { ("Eat In", EnumOrderTypes.InStore), ("Phone", EnumOrderTypes.Collection), ("Kiosk", EnumOrderTypes.Collection) },
                types.Select(t => (t.Name, t.Id)));

            // Input is trimmed and matched without case; blank or unknown text gives the fallback.
            Assert.Equal(EnumPaymentMethods.Cash, " cash ".ToEnum(EnumPaymentMethods.Other));
            Assert.Equal(EnumPaymentMethods.Other, " ".ToEnum(EnumPaymentMethods.Other));
            Assert.Equal(EnumPaymentMethods.Other, "Cheque".ToEnum(EnumPaymentMethods.Other));
            Assert.Equal("token", EnumTallavanCommands.AccessToken.GetEnumMemberValue());
            // The default comes from the OrderTypesDefault setting, read on each access.
            Assert.Equal(EnumOrderTypes.InStore, PluginHelpers.DefaultOrderTypes);
            try
            {
                Settings.Default["OrderTypesDefault"] = "Delivery";
                Assert.Equal(EnumOrderTypes.Delivery, PluginHelpers.DefaultOrderTypes);
            }
            finally
            {
                Settings.Default["OrderTypesDefault"] = "InStore";
            }
        }

        [Fact]
        public void Masking_NumbersAndLoggedJson()
        {
            // Keeps two characters at each end and masks the six between; a string no longer than
            // the kept ends is unchanged.
            Assert.Equal("12******90", "1234567890".MaskNumber(2, 2));
            Assert.Equal("1234", "1234".MaskNumber(2, 2));

            // Password and access_token values are hidden, also when nested, while other values
            // stay; JSON with nothing to hide comes back as given, even with indenting asked for.
            var masked = "{\"user\":\"u\",\"password\":\"p\",\"inner\":{\"access_token\":\"t\"}}".PrepareJson();
            Assert.DoesNotContain("\"p\"", masked);
            Assert.DoesNotContain("\"t\"", masked);
            Assert.Contains("\"u\"", masked);
            Assert.Equal("{\"a\":1}", "{\"a\":1}".PrepareJson(Formatting.Indented));
        }
    }
}
